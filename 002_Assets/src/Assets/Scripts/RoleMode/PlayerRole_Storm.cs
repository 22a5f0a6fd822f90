/*
 * Drives this role's intro and in-game visuals. OnGameInit parks it idle at startPosition with the
 * mesh cloak on. StartJump then launches a timed leap, and OnUpdate advances it each frame until
 * StartGame hands control to the game. The two cloak renderers are switched as a pair so only one
 * shows. The weapon flare is shown only by OnJump, and landing, falling and skill start hide it
 * again. The trail cloak chosen at StartJump stays on until the next OnGameInit.
 */
using UnityEngine;

public class PlayerRole_Storm : PlayerRoleBase {
    public GameObject weaponFlare;
    private bool isInJumping;
    private float passTime;
    public Vector3 startPosition = new Vector3(53f, 67f, -2f);
    public Vector3 startJumpPosition = new Vector3(40f, 67f, -2f);
    public Vector3 startJumpTarget = new Vector3(-50f, 28f, -5f);
    public float jumpTime = 0.6f;

    public AnimationCurve startJumpY;

    public AudioClip startAudio;

    public Renderer trailClock;
    public Renderer meshClock;

    public override void OnCreate() {
        base.OnCreate();
    }

    public override void OnGameInit() {
        base.OnGameInit();

        HideWeaponFlare(true);
        UseMeshCloak();
        animationManager.Play("StartIdle", 1f);
        playerTrans.localPosition = startPosition;
        isInJumping = false;
    }

    public override void OnUpdate() {
        base.OnUpdate();

        if (isInJumping) {
            passTime += Time.deltaTime;
            // Jump progress runs from 0 to 1 over jumpTime. With the default 0.6 s, 0.3 s in gives
            // 0.5, so Lerp sits midway at (-5, 47.5, -3.5) before the curve lifts y. Lerp clamps
            // its factor to 1, so overshoot on the last frame cannot carry x or z past
            // startJumpTarget.
            float percent = passTime / jumpTime;

            Vector3 position = Vector3.Lerp(startJumpPosition, startJumpTarget, percent);
            position.y += startJumpY.Evaluate(percent);
            playerTrans.localPosition = position;

            if (percent >= 1f) {
                StartGame(); 
            }
        }
    }

    public void StartJump() {
        animationManager.Play("StartJump", 1f);
        game.StartMove();
        game.StartBGM();
        UseTrailCloak();
        HideWeaponFlare(true);

        isInJumping = true;
        passTime = 0f;
    }

    public void StartGame() {
        HideWeaponFlare(true);
        isInJumping = false;
        game.OnGameStart();
    }

    public override void OnJump() {
        base.OnJump();
        HideWeaponFlare(false);
    }

    public override void OnLand() {
        base.OnLand();
        HideWeaponFlare(true);
    }

    public override void OnFall() {
        base.OnFall();
        HideWeaponFlare(true);
    }

    public override void OnSkillStart() {
        base.OnSkillStart();
        HideWeaponFlare(true);
    }

    private void HideWeaponFlare(bool isHide) {
        if (weaponFlare) {
            weaponFlare.SetActive(!isHide);
        }
    }

    public void PlayStartAudio() {
        AudioCenter.PlaySound(startAudio);
    }

    private void UseTrailCloak() {
        if (meshClock) {
            meshClock.enabled = false;
        }
        if (trailClock) {
            trailClock.enabled = true;
        }
    }

    private void UseMeshCloak() {
        if (meshClock) {
            meshClock.enabled = true;
        }
        if (trailClock) {
            trailClock.enabled = false;
        }
    }

}
