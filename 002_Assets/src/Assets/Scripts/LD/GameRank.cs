/*
 * Builds the leaderboard from Facebook friend scores, or shows a single "Me" row when Facebook is
 * not logged in or not initialized. RefreshRankData fetches scores, reconciles the local best
 * score with the Facebook score, then rebuilds. It runs on GameEnd, on FBConnected and every
 * refreshTimeInterval seconds while at Home.
 */
using UnityEngine;
using System.Collections.Generic;

public class GameRank : MonoBehaviour {

	private FacebookTool fb;
	private PlayerData me;

	private List<Data> rankDatas = new List<Data>();

	private float refreshTimeStamp;
	public float refreshTimeInterval = 30f;

	#region [ GET / SET ]
	public List<Data> RankDatas { get { return rankDatas; } }
	#endregion [ GET / SET ]

	public void Init() {
		fb = GameMain.fb;
		me = GameData.playerData;
		
		// register events
		GameController.Instance.gameEvent.RegisterEvent("GameEnd", RefreshRankData);
		UIController.Instance.uiEvent.RegisterEvent("FBConnected", RefreshRankData);

		// Update Data
		UpdateRankList();
		refreshTimeStamp = Time.realtimeSinceStartup;
	}

	public void UpdateRankList() {
		rankDatas.Clear();
		// In the offline case the method returns before the refresh and analytics events are
		// raised.
		if(!FacebookTool.IsLoggedIn || !FacebookTool.IsInitialized) {
			Data d = new Data();
			d.id = string.Empty;
			d.name = "Me";
			d.rank = 1;
			d.score = me.bestScore;
			d.isMe = true;
			rankDatas.Add(d);
			return;
		}
		for(int i=0; i<fb.ScoreList.Count; i++) {
			Data d = new Data();
			d.id = fb.ScoreList[i].id;
			d.name = fb.ScoreList[i].name;
			d.score = fb.ScoreList[i].score;
			d.isMe = FacebookTool.selfID.Equals(d.id);
			// The player's own row always shows the local best score instead of the fetched one.
			if(d.isMe) {
				d.score = me.bestScore;
			}
			rankDatas.Add(d);
		}
		// Sorted by score, highest first, then ranked by position; equal scores get different
		// ranks, so scores 90, 50, 50 give ranks 1, 2, 3.
		rankDatas.Sort((Data x, Data y)=> {
			return y.score.CompareTo(x.score);
		});

		for(int i=0; i<rankDatas.Count; i++) {
			rankDatas[i].rank = i+1;
		}

		UIController ui = UIController.Instance;
		ui.ToggleEvent("RankDataRefresh");
		EventManager e = GameController.Instance.gameEvent;
		e.ToggleEvent("FBStatusChanged");
		// Reports the row count minus one as the number of friends.
		GameMain.analytics.ToggleEvent("fb_friends", (rankDatas.Count - 1).ToString());
	}

	public void RefreshRankData() {
		if(!FacebookTool.IsLoggedIn) return;
		fb.FetchScores((isSucceed) => {
			if(!isSucceed) return;
			PlayerData me = GameData.playerData;
			// A higher local score is uploaded; otherwise the Facebook score replaces the local
			// best and is saved.
			if(me.bestScore > FacebookTool.selfScore) {
				fb.UploadScore(me.bestScore);
			} else {
				me.bestScore = FacebookTool.selfScore;
				me.SaveToLocal();
			}
			UpdateRankList();
		});
	}

	private void Update() {
		if(GameMain.status != GameMain.GameStatus.Home) return;
		if(Time.realtimeSinceStartup - refreshTimeStamp >= refreshTimeInterval) {
			refreshTimeStamp = Time.realtimeSinceStartup;
			RefreshRankData();
		}
	}

	#region [ Struct Define ]
	[System.Serializable]
	public class Data {
		public string id;
		public string name;
		public int rank;
		public int score;
		public bool isMe;
	}
	#endregion [ Struct Define ]
}
