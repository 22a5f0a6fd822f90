/*
 * Plays one of four strike effects. InitArgs picks the side and the kind; the Start step shows
 * only the effectList child whose name matches the kind and plays the matching EffectController
 * clip; the unit is destroyed once it leaves the screen.
 */
using UnityEngine;

public class UnitSkillEffect : UnitBase {
	private enum UnitStatus {
		Idle,
		Start,
		Running,
		Die,
	}

	private enum StrikeType {
		Phoenix,					//凤凰
		GorillaLand,				//大猩猩着陆
		GorillaJump,				//大猩猩跳十字
		Missile,					//导弹	
	}

	private UnitStatus status;
	private StrikeType type;

	public Transform[] effectList;
	private Transform effectTrans;

	private EffectController effect;

	protected override void Init() {
		effect = GetComponent<EffectController>();
	}

	public override void Play () {
		base.Play();
		// A unit not on the left side is mirrored before its first Update.
		if(isLeft == false) {
			FlipUnit();
		}
		status = UnitStatus.Start;
		Update();
	}

	void Update () {
		switch (status) {
			case UnitStatus.Start: // 初始化
				for(int i=0; i<effectList.Length; i++) {
					Transform trans = effectList[i];
					// A child is shown only if its name equals the enum text exactly, for example
					// "GorillaJump". Every other child is hidden.
					if(trans.name.Equals(type.ToString())) {
						effectTrans = trans;
						trans.gameObject.SetActive(true);
					} else {
						trans.gameObject.SetActive(false);
					}
				}
				switch(type) {
					case StrikeType.Phoenix:
						if(isLeft) {
							// Stop comes before Play so that a clip still running restarts from
							// its beginning.
							effect.Stop("Phoenix_Left");
							effect.Play("Phoenix_Left");
						} else {
							effect.Stop("Phoenix_Right");
							effect.Play("Phoenix_Right");
						}
						break;
					case StrikeType.GorillaLand:
						if(isLeft) {
							effect.Stop("Gorilla_LeftLand");
							effect.Play("Gorilla_LeftLand");
						} else {
							effect.Stop("Gorilla_RightLand");
							effect.Play("Gorilla_RightLand");
						}
						break;
					case StrikeType.GorillaJump:
						if(isLeft) {
							effect.Stop("Gorilla_LeftJump");
							effect.Play("Gorilla_LeftJump");
						} else {
							effect.Stop("Gorilla_RightJump");
							effect.Play("Gorilla_RightJump");
						}
						break;
					case StrikeType.Missile:
						// The missile ignores the side and always starts both of its clips.
						effect.Stop("Missile1");
						effect.Play("Missile1");

						effect.Stop("Missile2");
						effect.Play("Missile2");
						break;
				}
				status = UnitStatus.Running;
				break;
			case UnitStatus.Running: // 运行
				if(UnitBase.IsOutOfScreen(transform)) {
					status = UnitStatus.Die;
				}
				break;
			case UnitStatus.Die: // 死亡
				SceneBuild.Instance.DestroyUnit(transform);
				status = UnitStatus.Idle;
				break;
		}
	}

	public override void InitArgs(string args) {
		if(args == null) {
			return;
		}
		
		// Expected format is "side#kind", where kind is phoenix, gorilla_land, gorilla_jump or
		// missile. Any other kind, or a missing one, leaves type as it was.
		string[] argList = args.Split('#');
		if(argList == null) {
			return;
		}

		isLeft = GameUtils.ParseLeftRightArg(argList, 0);
		if(argList.Length > 1) {
			if(argList[1].Equals("phoenix")) {
				type = StrikeType.Phoenix;
			} else if(argList[1].Equals("gorilla_land")) {
				type = StrikeType.GorillaLand;
			} else if(argList[1].Equals("gorilla_jump")) {
				type = StrikeType.GorillaJump;
			} else if(argList[1].Equals("missile")) {
				type = StrikeType.Missile;
			}
		}
	}
}
