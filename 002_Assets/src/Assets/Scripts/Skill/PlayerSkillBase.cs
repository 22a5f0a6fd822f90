/*
 * Base class for player skills run by PlayerSkillCtrl. The controller calls OnInit once, reads the
 * three flags before and after each run, and calls SkillStart after activating the object. The
 * default OnReset deactivates the object.
 */
using UnityEngine;

public class PlayerSkillBase : MonoBehaviour {
    protected GameController game;
    protected GamePlayer player;
    protected Transform playerTrans;

    public PlayerSkillCtrl skillCtrl { get; set; }

    public bool lockControl = true;
    public bool hideEffect = true;
    public bool clearUnits = true;

    public virtual void OnInit() {
        game = GameController.Instance;
        player = GamePlayer.Instance;
        playerTrans = player.transform;
    }

    public virtual void SkillStart() {

    }

    public virtual void OnGameInit() {

    }

    public virtual void OnReset() {
        gameObject.SetActive(false);
    }

}
