/*
 * Shows the Facebook leaderboard. When logged in, RankPanel shows the ranked list. Otherwise it
 * shows a placeholder with the selected role's icon, the best score and, if not yet connected, a
 * connect reward. It redoes this choice whenever the RankDataRefresh event fires while it is
 * active. The list holds one RankCell per entry of GameMain.rank.RankDatas. Each cell loads its
 * avatar asynchronously, shows a cup or a number for the rank, styles the player's own row, and
 * lets the player send a life to others, saving the send on success.
 */
using System.Collections.Generic;
using UnityEngine;

public class RankCell : ListCell
{
	public UISprite rankSprite;
	public UILabel rankLabel;
	public UITexture avatar;
	public Color myColor;
	public Color myOutlineColor;
	public Color theirsColor;
	public UILabel nameLabel;
	public UILabel scoreLabel;
    public GameObject sendLifeBlock;
    public UIButton sendLifeButton;
	
	private GameRank.Data _data;

	public override object data {
		set {
			_data = value as GameRank.Data;
		}
	}

	public override void OnActive()
	{
		base.OnActive();

		RefreshUI();
	}

	public override void RefreshUI()
	{
		base.RefreshUI();

		if (_data == null) return;
		
		FacebookTool fb = GameMain.fb;
		// In the fetch callback, the avatar is applied whenever a texture is cached for the id,
		// whatever isSucceed says. If none is cached, the previous texture stays.
		fb.FetchAvatar(_data.id, delegate(bool isSucceed) {
			Texture2D tex = fb.GetAvatar(_data.id);
			if (tex != null)
			{
                avatar.mainTexture = tex;
			}
		});

		// Ranks of 3 or below use sprites named "cup" plus the rank, so rank 1 shows cup1. Higher
		// ranks show the number as text, for example "7".
		if (_data.rank <= 3)
		{
			rankLabel.enabled = false;
			rankSprite.enabled = true;
			rankSprite.spriteName = "cup" + _data.rank.ToString();
		}
		else
		{
			rankSprite.enabled = false;
			rankLabel.enabled = true;
			rankLabel.text = _data.rank.ToString();
		}

		nameLabel.text = _data.name;
		scoreLabel.text = _data.score.ToString("n0");

		// The player's own row gets the highlight color, an outline offset by 2 on both axes, and
		// no send-life block. Other rows clear the outline and enable the button only when
		// PlayerData allows sending a life to that id.
		if (_data.isMe)
		{
			nameLabel.color = myColor;
            nameLabel.effectStyle = UILabel.Effect.Outline;
            nameLabel.effectColor = myOutlineColor;
            nameLabel.effectDistance = Vector2.one * 2;

            sendLifeBlock.SetActive(false);
		}
		else
		{
			nameLabel.color = theirsColor;
            nameLabel.effectStyle = UILabel.Effect.None;

            sendLifeBlock.SetActive(true);

            var playerData = GameData.playerData;
            if (playerData.IsAvilibleForSendLife(_data.id))
            {
                sendLifeButton.isEnabled = true;
            }
            else
            {
                sendLifeButton.isEnabled = false;
            }
		}
	}

    /// <summary>
    /// Sends a life to this row's friend through Facebook. Only a successful send marks the friend
    /// in PlayerData, saves it locally and refreshes the row, so the button state is checked again.
    /// </summary>
    public void SendLife()
    {
        if (_data == null) return;

        var fb = GameMain.fb;
        string[] friendIds = new string[]{_data.id};
        Debug.Log(_data.id);
        fb.SendObjectToFriends("YOUR_FACEBOOK_APP_ID", friendIds, delegate(bool isSucceed) {
            if (!isSucceed) return;
            var playerData = GameData.playerData;
            playerData.SetFriendLifeSend(_data.id);

            playerData.SaveToLocal();

            RefreshUI();
        });

        GameMain.analytics.ToggleEvent("fb_sendlife");
    }

}







public class RankPanel : ListPanel
{

    public GameObject ListPanel;
    public GameObject NoListPanel;

    public UILabel bestScoreLabel;
    public UIWidget fbReward;
    public UISprite fbRewardIcon;
    public UILabel fbRewardCount;
    public UISprite avatarIcon;

    /// <summary>
    /// Subscribes once at init, and the handler skips the update while the panel's GameObject is
    /// inactive.
    /// </summary>
    public override void InitUI()
    {
        base.InitUI();
        ui.RegisterEvent("RankDataRefresh", delegate() {

            if (NGUITools.GetActive(gameObject))
            {
                UpdateUI();
            }
        });
    }

    /// <summary>
    /// base.OnActive is not called here directly. UpdateUI calls it only in the logged-in branch.
    /// </summary>
    public override void OnActive()
    {
        UpdateUI();
    }

    public void UpdateUI()
    {

        if (FacebookTool.IsLoggedIn)
        {
            ListPanel.SetActive(true);
            NoListPanel.SetActive(false);
            base.OnActive();
        }
        else
        {
            ListPanel.SetActive(false);
            NoListPanel.SetActive(true);

            avatarIcon.spriteName = GameMain.role.selectedRoleData.icon;

            int best = GameData.playerData.bestScore;
            bestScoreLabel.text = best.ToString("n0");


            var playerData = GameData.playerData;
            // The connect reward is shown only while the player has not connected. Its icon and
            // "+value" text come from the game config.
            if (playerData.isFBConnected)
            {
                fbReward.gameObject.SetActive(false);
            }
            else
            {
                fbReward.gameObject.SetActive(true);

                GameConfig config = GameData.gameConfig;
                fbRewardIcon.spriteName = GameConfig.GetCostIcon(config.fbConnectedRewardType);
                fbRewardCount.text = string.Format("+{0}", config.fbConnectedRewardValue);
            }
        }

    }

    public override void RefreshUI()
    {
        base.RefreshUI();

        // Cells are created in list order, and the grid then sorts its children by name.
        List<GameRank.Data> sortedRankDatas = GameMain.rank.RankDatas;
        for (int i = 0; i < sortedRankDatas.Count; ++i)
        {
            GameRank.Data cellData = sortedRankDatas[i];
            
            CreateCell(i, cellData);
        }

        uiGrid.animateSmoothly = false;
        uiGrid.sorting = UIGrid.Sorting.Alphabetic;
        uiGrid.repositionNow = true;
    }

    /// <summary>
    /// Whatever the login result, activation runs again to choose between the list and the
    /// placeholder.
    /// </summary>
    public void ConnectFacebook()
    {
        var fb = GameMain.fb;
        fb.Login(delegate(bool isSucceed) {
            OnActive();
        });
    }

    public void InviteFriends()
    {
        var fb = GameMain.fb;
        // When logged out this only starts login, and no invite follows in the same call.
        if (!FacebookTool.IsLoggedIn)
        {
            fb.Login();
            return;
        }

        fb.InviteFriends();

        GameMain.analytics.ToggleEvent("fb_invite");
    }
}
