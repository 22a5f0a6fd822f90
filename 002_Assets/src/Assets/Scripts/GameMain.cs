/*
 * Boots the game and runs its top-level state machine. Start sets up game data, the UI, the logic
 * managers and the platform tools, then Update moves status from StartLoading through LoadingDone
 * to Home, or straight into Gaming for a green-hand player. Other scripts reach the managers
 * through static properties that read the single Instance set in Awake. The public On* methods are
 * called as a round moves along, and they switch the hall and game scenes, the UI panel stack and
 * the background music. Ad and Facebook callbacks grant rewards into playerData and save it
 * locally.
 */
using UnityEngine;
using System;

public class GameMain : MonoBehaviour {
	/// <summary>
	/// Assigned in Awake. Every static manager accessor below dereferences it, so reading one
	/// before Awake throws a NullReferenceException.
	/// </summary>
	public static GameMain Instance { get; private set; }

	public enum GameStatus {
		StartLoading,
		LoadingDone,
		Home,
		Gaming,
	}

	/// <summary>
	/// Static, and read by Update each frame. Start resets it to StartLoading, OnGameInit sets
	/// Gaming, and OnGameRetry and OnGameReturn set Home.
	/// </summary>
	public static GameStatus status = GameStatus.StartLoading;

	/*****************************************************/
	// 場景Controller
	public HallController hallScene;
	public GameController gameScene;
	
	private UIController ui;

	/*****************************************************/
	// 遊戲邏輯管理器
	public GameTask _task;
	public GameMail _mail;
	public GameRank _rank;
	public GameRole _role;
	public GamePet _pet;
	public GameShop _shop;

	// FB管理器
	public FacebookTool _fb;
	
	// 廣告管理器
	public ADTool _ad;

	// 分析管理器
	public AnalyticsTool _analytics;

	// 充值管理器
	public PurchaseTool _purchase;

	/*****************************************************/
	// 除錯選項
	public bool testGreenHand = false;

	/*****************************************************/
	
	public static GameTask task {
		get { return Instance._task; }
	}

	public static GameMail mail {
		get { return Instance._mail; }
	}

	public static GameRank rank {
		get { return Instance._rank; }
	}

	public static GameRole role {
		get { return Instance._role; }
	}

	public static GamePet pet {
		get { return Instance._pet; }
	}

	public static GameShop shop {
		get { return Instance._shop; }
	}

	public static FacebookTool fb {
		get { return Instance._fb; }
	}

	public static ADTool ad {
		get { return Instance._ad; }
	}

	public static AnalyticsTool analytics {
		get { return Instance._analytics; }
	}

	public static PurchaseTool purchase {
		get { return Instance._purchase; }
	}	

	void Awake() {
		Instance = this;

		Application.targetFrameRate = 60;
	}

	void Start () {
		GameData.InitGameData();

		gameScene.Hide(false);
		hallScene.Hide(false);

		ui = UIController.Instance;
		ui.InitUIPanel();
		
		task.Init();
		mail.Init();
		shop.Init();
		rank.Init();
		role.Init();
		pet.Init();
		GameData.playerData.Init();	// after the managers, so that they see a new day
		CoinGroup.LoadCoinData();

		ImageCache cache = ImageCache.Instance;
		cache.Init();

		// The handler is subscribed before fb.Init runs, so it is already in place when
		// initialization starts.
		fb.onLoginCompleted += OnFacebookLoggedIn;
		fb.Init();

		analytics.Init();

		ad.RegisterVedioADFinishedEvent(OnVideoADFinished);
		ad.RegisterDownloadADFinishedEvent(OnDownloadADFinished);

		purchase.Init();

		// Set last, so the first Update frame takes the StartLoading branch with every manager
		// already initialized.
		status = GameStatus.StartLoading;
	}

	void Update () {
		switch(status) {
			case GameStatus.StartLoading:
				PlayerData playerData = GameData.playerData;
				// This debug option forces the green-hand path whatever the saved data says.
				if(testGreenHand) {
					playerData.isGreenHand = true;
				}
				
				// A green hand gets the cover and hall panels pushed without being shown, and
				// OnGameInit starts a round at once, skipping the hall. Everyone else sees the
				// cover, and the hall appears one frame later through LoadingDone.
				if(playerData.isGreenHand) {
					ui.PushPanel<CoverUI>();
					ui.PushPanel<HallUI>();
					OnGameInit();
				} else {
					ui.PushAndActivePanel<CoverUI>();
					
					gameScene.Hide(false);
					hallScene.Hide(false);

					status = GameStatus.LoadingDone;
				}
				break;
			case GameStatus.LoadingDone:
				// Runs one frame after loading. It hides the game scene, shows the hall, starts
				// the current role's BGM and settles in Home.
				gameScene.Hide(true);
				hallScene.Hide(false);
				
				hallScene.PlayBGM();
				status = GameStatus.Home;
				break;
			case GameStatus.Home:
				// Escape in Home is handled in order: HallUI handles it if it is active; with at
				// most one panel on the stack the exit ad is shown; otherwise the top panel is
				// popped and the one beneath it is reactivated.
				if(Input.GetKeyDown(KeyCode.Escape)) {
					HallUI hallUI = ui.GetUIScript<HallUI>();
					if(hallUI.gameObject.activeInHierarchy) {
						hallUI.OnBackClick();
					} else if(ui.PanelStackCount() <= 1) {
						ad.ShowExitAD();
					} else {
						ui.PopAndInactivePanel();
						ui.ActiveCurrentPanel(false);
					}
				}
				break;
			case GameStatus.Gaming:
				if(Input.GetKeyDown(KeyCode.Escape)) {
					gameScene.OnBackClick();
				}
				break;
		}
	}

	void OnApplicationFocus(bool isFocus) {
		// Re-runs playerData.Init each time the app regains focus. The call is skipped while
		// GameData holds no player.
		if(isFocus) {
			PlayerData playerData = GameData.playerData;
			if(playerData != null) {
				playerData.Init();
			}
		}
	}
	
	public void EnterHall() {
		ui.PushAndActivePanel<HallUI>();
		hallScene.Hide(false);
	}

	public void OnGameInit() {
		// Switches to Gaming and stops the hall music. The hall scene stays visible until
		// OnGameInitDone hides it and pushes RuntimeUI.
		status = GameStatus.Gaming;
		AudioCenter.StopBGM();

		gameScene.Hide(false);
		gameScene.OnGameInit();

		ui.PopPanelTo<HallUI>(false);
	}

	public void OnGameInitDone() {
		ui.PushAndActivePanel<RuntimeUI>();
		hallScene.Hide(true);
	}

	public void OnGameStart() {
		gameScene.OnGameStart();
	}

	public void OnRevive() {
		gameScene.OnRevive();
	}

	public void OnGameEnd() {
		gameScene.OnGameEnd();
	}

	public void OnGameRetry() {
		// Does the same return-to-hall steps as OnGameReturn, then presses Ready on HallUI so the
		// next round starts straight away. GameTime is unpaused here so the hall is not left
		// frozen.
		status = GameStatus.Home;
		GameTime.pause = false;

		gameScene.Hide(true);
		hallScene.Hide(false);

		hallScene.PlayBGM();
		AudioCenter.TweenBGMVolumeScale(0.6f, 1f);

		ui.PopPanelTo<HallUI>(true);
		EnterHall();

		HallUI hallUI = ui.GetUIScript<HallUI>();
		hallUI.OnReadyClick();
	}

	public void OnGameReturn() {
		status = GameMain.GameStatus.Home;
		GameTime.pause = false;

		gameScene.Hide(true);
		hallScene.Hide(false);

		hallScene.PlayBGM();
		AudioCenter.TweenBGMVolumeScale(0.6f, 1f);

		ui.PopPanelTo<HallUI>(true);

		HallUI hallUI = ui.GetUIScript<HallUI>();
		// Read before EnterHall runs. On the first hall entry neither the download ad nor the rate
		// box is offered.
		bool isFirstHallEnter = hallUI.isFirstHallEnter;
		
		EnterHall();

		if(isFirstHallEnter == false) {
			// The download ad comes first until it has been shown once. After that the rate box
			// may appear, and its UTC tick stamp is saved so the interval restarts from now.
			if(GameMain.ad.downloadADShowCount < 1) {
				ad.ShowDownloadAD();
			} else if(IsRateBoxAvilible()) {
				ui.PushAndActivePanel<RateBox>(false);
				PlayerData playerData = GameData.playerData;
				playerData.rateBoxShowTimeStamp = System.DateTime.UtcNow.Ticks;
				playerData.SaveToLocal();
			}
		}
	}

	/// <summary>
	/// Each of these must hold: rating enabled, player not yet rated, enough rounds played, and
	/// more than rateShowInterval seconds since the last show. For example, with an interval of
	/// 86400 and a last show 2 days ago, 172800 &gt; 86400 gives true. A stamp of 0 ticks means
	/// year 1, so the interval check passes.
	/// </summary>
	private bool IsRateBoxAvilible() {
		PlayerData playerData = GameData.playerData;
		EventData eventData = GameData.eventData;
		if(eventData.isRateAvilible == false) {
			return false;
		}

		if(playerData.isPlayerRated) {
			return false;
		}

		if(playerData.playRoundCount < eventData.rateMinPlayRound) {
			return false;
		}

		System.DateTime nowTime = System.DateTime.UtcNow;
		System.DateTime lastShowTime = new System.DateTime(playerData.rateBoxShowTimeStamp, System.DateTimeKind.Utc);
		
		if((nowTime - lastShowTime).TotalSeconds > eventData.rateShowInterval) {
			return true;
		}

		return false;
	}

	public void QuitGame() {
		Application.Quit();
	}

	void OnApplicationQuit() {
		GameData.playerConfig.SaveToLocal();
	}

	// fb登錄成功回掉
	private void OnFacebookLoggedIn(bool isSucceed) {
		// Failed logins are ignored. Every success raises FBConnected, but the isFBConnected flag
		// lets the reward be paid and saved only on the first success.
		if(isSucceed == false) {
			return;
		}
		
		ui.ToggleEvent("FBConnected");

		PlayerData playerData = GameData.playerData;
		if(playerData.isFBConnected == false) {
			GameConfig gameConfig = GameData.gameConfig;
			playerData.isFBConnected = true;
			playerData.Earn(gameConfig.fbConnectedRewardType, gameConfig.fbConnectedRewardValue);
			playerData.SaveToLocal();

			ui.ToggleEvent("RefreshPlayerProperty");
		}
	}

	public void OnVideoADFinished() {
		// Forwards the video-ad completion to the game scene as its revive event.
		gameScene.gameEvent.ToggleEvent("OnVideoAdReviveFinished");
	}

	/// <summary>
	/// args carries the diamond count as text, so "50" earns 50 diamonds. Text that does not parse
	/// is caught and logged, and nothing is granted or saved.
	/// </summary>
	public void OnDownloadADFinished(string args) {
		try {
    		int diamond =  int.Parse(args);
    		PlayerData playerData = GameData.playerData;
	    	playerData.Earn(GameConfig.TradeType.Diamond, diamond);
	    	playerData.SaveToLocal();
			ui.ToggleEvent("RefreshPlayerProperty");
    	} catch(System.Exception e) {
    		Debug.Log(e.StackTrace);
    	}
	}
}
