/*
 * Runs one game round as a per-frame state machine: OnGameInit sets GameInit, Update resets the
 * subsystems and moves to GameReady, OnGameStart switches to GamePlaying, a fall leads to
 * GameRevive, and OnGameEnd sets GameEnd, which Update turns back into Idle after closing
 * analytics. In the ready and playing states each frame writes a downward world offset into a
 * static field and ticks player, scene and pets; only GamePlaying advances GameTime, distance,
 * bonus and high-score checks. Handlers registered in Start react to bonus end, green-hand begin
 * and end, and game end, where round statistics are reported in bucketed ranges.
 */
using UnityEngine;

public class GameController : MonoBehaviour
{
    //background music
    public AudioClip gameBGM;

	//Game management
	enum GameStatus
	{
        Idle,
        GameInit,
        GameReady,
        GameStart,
        GameBeforePlay,
        GamePlaying,
        GameRevive,
        GameResult,
        GameEnd,
	}
    /// <summary>
    /// States with no case in Update, such as GameRevive, GameStart and GameBeforePlay, do nothing
    /// per frame.
    /// </summary>
    GameStatus status;

	//Global Status Data
	public static float gCameraY = 0;
    /// <summary>
    /// Per-frame offsets: Update zeroes their y before any state writes it, so a value lasts only
    /// one frame.
    /// </summary>
    public static Vector3 gSelfTranslate = Vector3.zero;
    public static Vector3 gWorldTranslate = Vector3.zero;

    // Singleton
    public static GameController Instance
    {
        get;
        private set;
    }

    // Use this for initialization
    void Awake()
    {
        Instance = this;
    }

    //gameController first init
    void Start()
    {
        //Init status and variables
        Screen.sleepTimeout = SleepTimeout.NeverSleep; //not sleep

        //Register UI/Event
        gameUI.onGamePause = () =>
            {
                // The GameTime.pause setter also sets Time.timeScale to 0, so Unity time freezes
                // with the game.
                GameTime.pause = true;
                AudioCenter.GamePause(true);
            };
        gameUI.onGameResume = () =>
            {
                GameTime.pause = false;
                AudioCenter.GamePause(false);
            };

        // Resets the bonus coin counter and advances the requirement; clearing isInBonus lets
        // UpdateBonus test the threshold again.
        gameEvent.RegisterEvent("BonusEnd", () =>
            {
                GameData.runtimeData.ClearBonusCoin();
                GameData.runtimeData.MoveNextBonusNeed();
                
                isInBonus = false;
            });

        gameEvent.RegisterEvent("GreenHandBegin", () =>
            {
                // Control stays locked until GreenHandEnd, which also clears the saved flag so
                // later inits no longer fire GreenHandBegin.
                isInGreenHand = true;
                player.LockControl();
            });
        gameEvent.RegisterEvent("GreenHandEnd", () =>
            {
                isInGreenHand = false;
                PlayerData playerData = GameData.playerData;
                playerData.isGreenHand = false;
                playerData.SaveToLocal();
                player.ReleaseControl();
            });

		gameEvent.RegisterEvent("GameEnd", () =>
			{
				//Analytics
				AnalyticsTool analytics = GameMain.analytics;
				RuntimeData runtimeData = GameData.runtimeData;
                
                PlayerData playerData = GameData.playerData;
                // Round count is saved before the statistics below are sent.
                playerData.playRoundCount++;
                playerData.SaveToLocal();

                string desc = string.Empty;

				/*gold_count*/
				int goldCount = runtimeData.coinCount;
				// Integer division gives 100-wide buckets: 257 coins gives "200-300", 0 gives
				// "0-100".
				desc = string.Format("{0}-{1}", goldCount / 100 * 100, (goldCount / 100 + 1) * 100);
				analytics.ToggleEvent("round_coin", desc);

				/*run_distance*/
				int runDistance = Mathf.RoundToInt(runtimeData.distance);
				// 200-wide buckets after rounding, e.g. 450.6 rounds to 451 and gives "400-600".
				desc = string.Format("{0}-{1}", runDistance / 200 * 200, (runDistance / 200 + 1) * 200);
				analytics.ToggleEvent("round_distance", desc);

				/*time_cost*/
				int timeCost = Mathf.RoundToInt(GameTime.time);
				// 30-second buckets of scaled game time, e.g. 75 gives "60-90".
				desc = string.Format("{0}-{1}", timeCost / 30 * 30, (timeCost / 30 + 1) * 30);
				analytics.ToggleEvent("round_time", desc);

				/*get_gift_count*/
				var giftDict = new System.Collections.Generic.Dictionary<string, string>();
				// The "all" entry is the sum of the three pickup counters.
				giftDict["all"] = (runtimeData.shellGet + runtimeData.ironGet + runtimeData.magnetGet).ToString();
				giftDict["shell"] = runtimeData.shellGet.ToString();
				giftDict["iron"] = runtimeData.ironGet.ToString();
				giftDict["magnet"] = runtimeData.magnetGet.ToString();
				analytics.ToggleEvent("round_goods", giftDict);

				/*transform_count*/
				var transformDict = new System.Collections.Generic.Dictionary<string, string>();
				transformDict["all"] = (runtimeData.phoenixSkillCount + runtimeData.gorillaSkillCount + runtimeData.rocketSkillCount).ToString();
				transformDict["phoenix"] = runtimeData.phoenixSkillCount.ToString();
				transformDict["gorilla"] = runtimeData.gorillaSkillCount.ToString();
				transformDict["rocket"] = runtimeData.rocketSkillCount.ToString();
				analytics.ToggleEvent("round_transform", transformDict);
			});

        //Init Status
        ui = UIController.Instance;
        // Nothing happens in Update until OnGameInit sets GameInit.
        status = GameStatus.Idle;
    }

    //per frame update
    void Update()
    {
        gWorldTranslate.y = 0;
        gSelfTranslate.y = 0;

        switch (status)
        {
            //################################
            //           gameInit
            //################################
            case GameStatus.GameInit:
                // Clears the clock and all time scales back to 1 before the subsystems reset.
                GameTime.Reset();
                GameData.runtimeData.Clear();

                isSceneMoving = false;
                sceneMovingTime = 0;

                isReadyForHighScore = false;
                isReadyForBonus = false;
                isInBonus = false;

				gCameraY = 0;
                transform.localPosition = Vector3.zero;
                gameCamera.ToNormal(0, 0);

                if (player)
                {
                    player.OnGameInit();
                }

                if (petManager)
                {
                    petManager.OnGameInit();
                }

                if (sceneView)
                {
                    sceneView.OnGameInit();
                }

                if (gameRule)
                {
                    gameRule.OnGameInit();
                }

                GameEffect.Instance.OnReset();
				AudioCenter.StopBGM(); //stop bgm

				//Analytics begin game
				GameMain.analytics.BeginGame();

                //############################
                //gameController optimize -- prewarm, unload unused assets, gc
                Shader.WarmupAllShaders();
                // Unloading and a full collection run during init, before play starts.
                Resources.UnloadUnusedAssets();
                System.GC.Collect();

                GameMain.Instance.OnGameInitDone();

                //Open green hand
                PlayerData playerData = GameData.playerData;
                // Fired after the reset, so player control is locked before the ready phase
                // begins.
                if (playerData.isGreenHand)
                {
                    gameEvent.ToggleEvent("GreenHandBegin");
                }

                // Init runs for a single frame; the next frame is handled as GameReady.
                status = GameStatus.GameReady;

                break;

            //################################
            //           gameReady
            //################################
            case GameStatus.GameReady:
                //Pause
                if (GameTime.pause)
                {
                    // A pause skips every tick of this frame, leaving the zeroed offsets in place.
                    break;
                }

                // The world scrolls at gameBaseMoveY per second of scaled time, e.g. 100 × 0.016 s
                // = 1.6 units down, while GameTime.time does not advance.
                gWorldTranslate.y = -gameBaseMoveY * GameTime.deltaTime;

                if (player)
                {
                    player.OnUpdate();
                }

                if (sceneView)
                {
                    sceneView.OnUpdate();
                }

                if (petManager)
                {
                    petManager.OnUpdate();
                }

                break;

            //################################
            //           gamePlay
            //################################
            case GameStatus.GamePlaying:
                //pause
                if (GameTime.pause)
                {
                    break;
                }

                // Set before deltaTime is read below, so this frame already uses the rule's scale;
                // a value near zero pauses game time.
                GameTime.gameTimeScale = gameRule.UpdateGameScale();
                // unityTime adds Time.deltaTime, which Unity's timeScale affects but the game and
                // skill factors do not.
                GameTime.unityTime += Time.deltaTime;
                GameTime.time += GameTime.deltaTime;

                //scene move
                if (isSceneMoving)
                {
                    gWorldTranslate.y = -gameBaseMoveY * GameTime.deltaTime;

                    sceneMovingTime += GameTime.deltaTime;

                    // Distance is derived from total moving time, so frames without movement add
                    // nothing.
                    GameData.runtimeData.UpdateDistance(sceneMovingTime);
                }

                //bonus
                UpdateBonus();

                //high score
                UpdateHighScore();

                // Tick order here is scene, player, pets, then rule; GameReady ticks player before
                // scene.
                if (sceneView)
                {
                    sceneView.OnUpdate();
                }

                if (player)
                {
                    player.OnUpdate();
                }

                if (petManager)
                {
                    petManager.OnUpdate();
                }

                if (gameRule)
                {
                    gameRule.OnUpdate();
                }

                break;

            //################################
            //           gameResult
            //################################
            case GameStatus.GameResult:
                // Waits here until OnGameEnd or another call changes the state.
                break;

            //################################
            //           gameEnd
            //################################
            case GameStatus.GameEnd:
				//Analytics
				GameMain.analytics.EndGame();
                // GameEnd lasts one frame before returning to Idle.
                status = GameStatus.Idle;
                break;
        }
    }

    public void Hide(bool isHide)
    {
        // Deactivating the object also stops its Update.
        gameObject.SetActive(!isHide);
    }

    void OnApplicationPause(bool isPause)
    {
        // During GameRevive, pause and focus changes are ignored entirely.
        if (status == GameStatus.GameRevive)
        {
            return;
        }

        Debug.Log("OnApplicationPause: " + isPause);

        if (isPause)
        {
            gameUI.PauseGame();
        }

        if (!isPause)
        {
            // On resume the game continues by itself only in green-hand mode; otherwise it stays
            // paused.
            if (isInGreenHand)
            {
                gameUI.ResumeGame();
            }
        }
    }

    void OnApplicationFocus(bool isFocus)
    {
        if (status == GameStatus.GameRevive)
        {
            return;
        }

        Debug.Log("OnApplicationFocus: " + isFocus);

        if (!isFocus)
        {
            gameUI.PauseGame();
        }
    }

    public void OnBackClick()
    {
        // Back input is ignored entirely during green-hand mode.
        if (isInGreenHand)
        {
            return;
        }

        if (status == GameStatus.GameEnd || status == GameStatus.Idle)
        {
            // Outside a round, back goes to GameMain; during one it is passed to the in-game UI.
            GameMain.Instance.OnGameReturn();
        }
        else if (gameUI)
        {
            gameUI.OnBackClick();
        }
    }

    public void OnGameInit()
    {
        status = GameStatus.GameInit;
    }

    public void OnGameStart()
    {
        if (player)
        {
            player.OnGameStart();
            // Gives the player one immediate update before the next Update tick.
            player.OnUpdate();
        }

        // Clears any pause left from the ready phase before play begins.
        GameTime.pause = false;
        gameUI.ShowStartDashPanel();
        status = GameStatus.GamePlaying;
    }

    public void OnPlayerFallDown()
    {
        if (isInGreenHand)
        {
            // A fall in green-hand mode restarts the round through GameMain instead of offering a
            // revive.
            GameMain.Instance.OnGameInit();
        }
        else
        {
            status = GameStatus.GameRevive;
            // Lowers the music with 0.5; OnRevive restores it with 1.0 using the same first
            // argument.
            AudioCenter.TweenBGMVolumeScale(0.6f, 0.5f);
            gameUI.ShowEndDashPanel();
        }
    }

    public void OnRevive()
    {
        status = GameStatus.GamePlaying;
        AudioCenter.TweenBGMVolumeScale(0.6f, 1.0f);

        // Restarts scrolling and the distance count halted when the player fell.
        ResumeMove();

        if (player)
        {
            player.OnRevive();
        }
    }

    public void OnGameEnd()
    {
        status = GameStatus.GameEnd;
        AudioCenter.TweenBGMVolumeScale(0.6f, 0.5f);

        ui.PopAndInactivePanel<RuntimeUI>(null);
        // Swaps the in-game panel for the result panel before the end event fires.
        ui.PushAndActivePanel<ResultUI>(true);

        // Triggers the GameEnd handler, which saves the round count and sends statistics.
        gameEvent.ToggleEvent("GameEnd");
    }

    /// <summary>
    /// The four move methods set gameRule.isMoving and isSceneMoving the same way and differ only
    /// in the sceneView call.
    /// </summary>
    public void StartMove()
    {
        if (sceneView)
        {
            sceneView.StartMove();
        }
        if (gameRule)
        {
            gameRule.isMoving = true;
        }
        isSceneMoving = true;
    }

    public void PauseMove()
    {
        if (sceneView)
        {
            sceneView.PauseMove();
        }
        if (gameRule)
        {
            gameRule.isMoving = false;
        }
        isSceneMoving = false;
    }

    public void ResumeMove()
    {
        if (sceneView)
        {
            sceneView.ResumeMove();
        }
        if (gameRule)
        {
            gameRule.isMoving = true;
        }
        // isSceneMoving gates both the world scroll and distance accumulation in GamePlaying.
        isSceneMoving = true;
    }

    public void StopMove()
    {
        if (sceneView)
        {
            sceneView.StopMove();
        }
        if (gameRule)
        {
            gameRule.isMoving = false;
        }
        isSceneMoving = false;
    }

    public void StartBGM()
    {
        AudioCenter.PlayBGM(gameBGM);
        AudioCenter.SetBGMVolumeScale(1.0f);
    }

    void UpdateBonus()
    {
        if (!isInBonus)
        {
            RuntimeData runtimeData = GameData.runtimeData;
            // Once the counter reaches the need, e.g. 50 of 50, a bonus is queued.
            if (runtimeData.bonusCoinCount >= runtimeData.bonusCoinNeed)
            {
                isReadyForBonus = true;
            }
        }

        //waiting for last skill end
        if (isReadyForBonus && !player.inSkill)
        {
            // The begin is held until the player is not in a skill; player must be assigned here.
            gameEvent.ToggleEvent("BonusBegin");
            isInBonus = true;
            // Setting isInBonus stops further begins until BonusEnd clears it.
            isReadyForBonus = false;
        }
    }

    void UpdateHighScore()
    {
        //check if read to break best score
        if (!GameData.runtimeData.isBestScore)
        {
            // With no stored best score there is nothing to beat, so it is flagged at once and no
            // effect is queued.
            if (GameData.playerData.bestScore == 0)
            {
                //nothing to break
                GameData.runtimeData.isBestScore = true;
            }
            else
            {
                if (GameData.runtimeData.score >= GameData.playerData.bestScore)
                {
                    // isBestScore set here keeps the effect from being queued again within the
                    // round.
                    isReadyForHighScore = true;
                    GameData.runtimeData.isBestScore = true;
                }
            }
        }
            

        //waiting for last skill end
        if (isReadyForHighScore && !player.inSkill)
        {
            gameEvent.ToggleEvent("HighScoreEffect");
            isReadyForHighScore = false;
        }
    }

    /// <summary>
    /// Scroll speed in units per second of scaled game time.
    /// </summary>
    public float gameBaseMoveY = 100;
    public EventManager gameEvent = new EventManager();

    bool isSceneMoving = false;
    /// <summary>
    /// Accumulated moving time in game seconds, cleared at init and passed to UpdateDistance.
    /// </summary>
    float sceneMovingTime = 0;

    bool isReadyForBonus = false;
    bool isInBonus = false;
    bool isInGreenHand = false;
    bool isReadyForHighScore = false;

    public GameCamera gameCamera;
    public GamePlayer player;
    public PetManager petManager;
    public SceneViewCtrl sceneView;
    public GameRule gameRule;

    public RuntimeUI gameUI;
    UIController ui;
}
