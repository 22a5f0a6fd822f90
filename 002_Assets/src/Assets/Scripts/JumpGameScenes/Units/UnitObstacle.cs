/*
 * A base for enemies with a breakable look. SetBroken switches two sets of objects in opposite
 * directions: brokenShow pieces appear and start their animations when broken, and brokenHide
 * pieces appear when intact.
 */
using UnityEngine;

public class UnitObstacle : UnitEnemy
{
    // broken show
    public GameObject[] brokenShow;
    // broken hide
    public GameObject[] brokenHide;

    #region function of obstacle
    protected virtual void SetBroken(bool isBroken)
    {
        if (this.brokenShow != null)
        {
            for (int i = 0; i < this.brokenShow.Length; i++)
            {
                this.brokenShow[i].SetActive(isBroken);
                if (isBroken)
                {
                    // Animations start only when breaking, so a subclass can check isPlaying to
                    // hide each piece once it has finished.
                    Animation ani = this.brokenShow[i].animation;
                    if (ani != null)
                    {
                        ani.Play();
                    }
                }
            }
        }
        if (this.brokenHide != null)
        {
            for (int i = 0; i < this.brokenHide.Length; i++)
            {
                this.brokenHide[i].SetActive(!isBroken);
            }
        }
    }
    #endregion
}
