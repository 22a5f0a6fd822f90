/*
 * Coordinates the scrolling scenery. It finds any unassigned wall, background or bonus component
 * on itself or its children, and subscribes the bonus view to the BonusBegin and BonusEnd game
 * events. Per-frame updates go to the wall and bonus only while moving; the background is driven
 * separately through Play, Resume, Pause and Stop.
 */
using UnityEngine;

public class SceneViewCtrl : MonoBehaviour {

	public WallMove wall;
	public BackgroundMove background;
	public BonusView bonus;

	public float startWait = 0.5f;
	
	private float passTime;
	private bool isMoving;

	// Use this for initialization
	void Start () {
		if (!wall) {
			wall = GetComponentInChildren<WallMove> ();
		}
		if (!background) {
			background = GetComponentInChildren<BackgroundMove> ();
		}
		if (!bonus) {
			bonus = GetComponent<BonusView> ();
		}
		if (bonus) {
			var gameEvent = GameController.Instance.gameEvent;
			gameEvent.RegisterEvent( "BonusBegin", bonus.BeginBonus );
			gameEvent.RegisterEvent( "BonusEnd", bonus.EndBonus );
		}
	}

	public void OnGameInit() {
		if (wall)
			wall.OnGameInit ();
		if (background)
			background.Reset ();
		if (bonus)
			bonus.OnGameInit ();
		
		isMoving = false;
	}

	public void OnUpdate() {
		if (!isMoving)
			return;
		
		if (wall)
			wall.OnUpdate ();
		if (bonus)
			bonus.OnUpdate ();
	}

	public void StartMove ()
	{
		isMoving = true;

		// These movement methods use background without a check, so one must be assigned or found
		// in Start.
		background.Play ();
	}

	public void ResumeMove() {
		isMoving = true;
		background.Resume ();
	}

	public void PauseMove() {
		isMoving = false;
		
		background.Pause ();
	}
	
	public void StopMove() {
		isMoving = false;
		
		background.Stop ();
	}
}
