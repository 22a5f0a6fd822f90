/*
 * Plays a chosen clip on the timeLine Animation and handles its named events. A strike spawns a
 * skill-effect unit, shakes the camera and plays a sound; flap and dive only play sounds. OnReset
 * must pick the clip by name before Play is called.
 */
using UnityEngine;

public class PhoenixStrikeEffect : MonoBehaviour {
    private GameController game;

    private string strikeUnit = "UnitSkillEffect";
    private string strikeUnitArgs = "{0}#phoenix";
    public AudioClip strikeSound;
    public AudioClip flapSound;
    public AudioClip diveSound;

    public Animation timeLine;
    public float shakeMin = 3f;
    public float shakeMax = 6f;
    public float shakeTime = 0.4f;
    void Start() {
        game = GameController.Instance;
    }

    public void OnReset(string anim) {
        timeLine.Stop();
        timeLine.clip = timeLine.GetClip(anim);
    }

    public void Play() {
        timeLine.Play();
    }

	/// <summary>
	/// args is split on '#'. The first part is a side tag, formatted into the unit's args, so
	/// "left#..." becomes "left#phoenix". The second part is read by GameUtils.ParseFloatArg as the
	/// unit's local y.
	/// </summary>
	public void StrikeEvent(string args) {
        if (args == null) return;
        string[] arg = args.Split('#');
        if (arg == null || arg.Length < 1) return;
        string lr = arg[0];
        float y = GameUtils.ParseFloatArg(arg, 1);

        UnitBase unit = SceneBuild.CreateUnit(strikeUnit);
        if (unit) {
            unit.InitArgs(string.Format(strikeUnitArgs, lr));
            Vector3 position = unit.transform.localPosition;
            position.y = y;
            unit.transform.localPosition = position;
            unit.Play();
        }
        game.gameCamera.CameraShake(shakeMin, shakeMax, shakeTime);
        AudioCenter.PlaySound("gorilla_land", strikeSound);
    }

    public void FlapEvent() {
        AudioCenter.PlaySound("phoenix_flap", flapSound);
    }

    public void DiveEvent() {
        AudioCenter.PlaySound("phoenix_dive", diveSound);
    }
}
