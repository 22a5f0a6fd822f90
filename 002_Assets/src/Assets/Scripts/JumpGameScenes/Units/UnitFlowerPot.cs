/*
 * A breakable flower pot obstacle. Play sets its side and enters Start, whose first Update
 * re-enables the collider, resets the particles and shows the unbroken model. A hit counts a
 * flowerPotKill, plays the particles and a flare, and swaps to the broken pieces. Each broken
 * piece is hidden once its animation finishes, and the pot is removed only after leaving the
 * screen, even when broken.
 */
using UnityEngine;

public class UnitFlowerPot : UnitObstacle
{
    enum UnitStatus
    {
        Idle,
        Start,
        Running,
        GetHit,
        InDie,
        Die,
    }

    public ParticleSystem particle;

    private UnitStatus status;
    private Transform flare;

    public override void Play()
    {
        // base
        base.Play();

        // flip
        if (!this.isLeft)
        {
            this.FlipUnit();
        }

        // next state
        this.status = UnitStatus.Start;

        this.Update();
    }


    void Update()
    {
        switch (this.status)
        {
            case UnitStatus.Start:
            {
                // collider
                if (base.collider2D)
                {
                    base.collider2D.enabled = true;
                }
                // particle
                if (this.particle)
                {
                    this.particle.Stop();
                    // Stop and Clear remove any particles still showing from a previous break.
                    this.particle.Clear();
                }
                // broken
                this.SetBroken(false);
                // next state
                this.status = UnitStatus.Running;
            }
            break;

            case UnitStatus.Running:
                if (IsOutOfScreen(this.transform))
                {
                    this.status = UnitStatus.Die;
                }
                break;

            case UnitStatus.GetHit:
                if (this.particle)
                {
                    this.particle.Play();
                }

                // flare
                this.flare = KillFlare.CreateFlare(this.transform, 1.5f);
                // The flare starts at the pot's origin and is shifted by centerOffset.
                this.flare.localPosition += this.centerOffset;
                KillFlare.ScheduleFlare(this.flare, -1f);

                // broken show
                this.SetBroken(true);
                // next state
                this.status = UnitStatus.InDie;
                break;

            case UnitStatus.InDie:
                // A piece is hidden only when it has an Animation that has stopped playing. Pieces
                // without an Animation stay visible.
                if (this.brokenShow != null)
                {
                    for (int i = 0; i < this.brokenShow.Length; i++)
                    {
                        Animation ani = this.brokenShow[i].animation;
                        if (ani == null || ani.isPlaying)
                        {
                            continue;
                        }
                        this.brokenShow[i].SetActive(false);
                    }
                }

                // out of screen
                if (IsOutOfScreen(this.transform))
                {
                    this.status = UnitStatus.Die;
                }
                break;

            case UnitStatus.Die:
                // release flare
                if (this.flare)
                {
                    KillFlare.ReleaseFlare(this.flare);
                }
                // destroy self
                SceneBuild.Instance.DestroyUnit(this.transform);
                // next state
                this.status = UnitStatus.Idle;
                break;
        }
    }


    /**
     * events
     */
    public override void GetHit(GamePlayer player)
    {
        // A disabled collider means the pot is already broken, so flowerPotKill and score are
        // counted once.
        if (this.collider2D && !this.collider2D.enabled)
        {
            return;
        }

        GameData.runtimeData.flowerPotKill++;
        // 基类事件
        base.GetHit(player);
        //collider
        if (this.collider2D)
        {
            this.collider2D.enabled = false;
        }
        // state
        this.status = UnitStatus.GetHit;
    }
}
