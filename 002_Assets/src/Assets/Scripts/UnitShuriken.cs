/*
 * Spinning enemy that flies sideways until it leaves the screen. Update runs a state machine:
 * Start enables the collider and model, then Running moves it; GetHit hides the model and spawns a
 * kill flare, and Die releases the flare and returns the unit to SceneBuild.
 */
using UnityEngine;

public class UnitShuriken : UnitEnemy {

	public GameObject model;

	public float moveSpeed = 100f;
	public float rotateSpeed = 360f;

	private enum UnitStatus {
		Idle,
		Start,
		Running,
		GetHit,
		InDie,
		Die,
	}

	private Transform flare;
	private UnitStatus status;

	public override void Play() {
		base.Play();
		status = UnitStatus.Start;
		// Update is called at once so the Start branch enables the collider and model in the same
		// frame as Play.
		Update();
	}

	void Update() {
		switch (status) {
			case UnitStatus.Start: // 初始化
				if(collider2D) {
					collider2D.enabled = true;
				}
				if (model) {
					model.SetActive(true);
				}

				status = UnitStatus.Running;
				break;
			case UnitStatus.Running: // 运行
				if(model) {
					model.transform.Rotate(0, 0, rotateSpeed * Time.deltaTime);
				}

				// Movement scales by GameTime.deltaTime, while the spin above uses Time.deltaTime.
				// isLeft flips the direction to -x.
				float localPosX = moveSpeed * GameTime.deltaTime;
				if(isLeft) {
					localPosX = -localPosX;
				}

				transform.Translate(localPosX, 0, 0);
				if(UnitBase.IsOutOfScreen(transform)) {
					status = UnitStatus.Die;
				}

				break;
			case UnitStatus.GetHit: // 被打中
				if(model) {
					model.SetActive(false);
				}

				flare = KillFlare.CreateFlare(transform);
				KillFlare.ScheduleFlare(flare);

				status = UnitStatus.InDie;
				break;
			case UnitStatus.InDie:
				if(model && UnitBase.IsOutOfScreen(model.transform)) {
					status = UnitStatus.Die;
				}
				break;
			case UnitStatus.Die: //死亡
				if(flare) {
					KillFlare.ReleaseFlare(flare);
				}
				SceneBuild.Instance.DestroyUnit(transform);
				status = UnitStatus.Idle;
				break;
		}
	}

	public override void GetHit(GamePlayer player) {
		// A disabled collider means the unit was already hit, so a repeated hit is ignored before
		// it reaches base.GetHit.
		if(collider2D && !collider2D.enabled) {
			return;
		}

		base.GetHit(player);

		if(collider2D) {
			collider2D.enabled = false;
		}

		status = UnitStatus.GetHit;
	}
}
