/*
 * Builds the mailbox and on-sale lists from two sources: Facebook life requests and the server
 * event JSON held in GameData.eventData. Init must run first because it sets the player and event
 * references and registers the FBConnected and event-refresh callbacks, then does a first refresh;
 * Update repeats both checks every refreshTimeInterval seconds while the game is at Home. Facebook
 * requests are mirrored into PlayerData.fbLifeReciveRequests, and the valid ones become reward
 * mail in fbRequestList. Server events from the "event2" array are filtered by collection record
 * and time window, then sorted into eventList or onSaleList. Collecting writes to
 * PlayerData.collectedReward and reparses, so the entry drops out.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using LitJson;
using System;

public class GameMail : MonoBehaviour {

	protected string eventsURL;
	
	private FacebookTool fb;
	private UIController ui;
	private PlayerData me;
	private EventData events;

	private List<OnSaleData> onSaleList = new List<OnSaleData>();
	private List<Data> eventList = new List<Data>();
	private List<Data> fbRequestList = new List<Data>();

	/// <summary>
	/// Number of parsed server events that carry reward_info; ParseEventsData resets it to 0 on
	/// every pass.
	/// </summary>
	private int mailEventCount;
	/// <summary>
	/// Stored as real time since startup, so the refresh period ignores Time.timeScale.
	/// </summary>
	private float refreshTimeStamp;
	public float refreshTimeInterval = 30f;

	#region [ GET / SET ]
	public List<OnSaleData> OnSaleList { get { return onSaleList; } }

	public List<Data> EventList { get { return eventList; } }

	public List<Data> FBRequestList { get { return fbRequestList; } }

	/// <summary>
	/// Every entry in fbRequestList counts, because all of them are built as mailbox rewards, while
	/// server events count only when they carry reward_info.
	/// </summary>
	public int newMailCount {
		get {
			return mailEventCount + fbRequestList.Count;
		}
	}
	#endregion [ GET / SET ]

	public void Init() {
		ui = UIController.Instance;
		ui.RegisterEvent("FBConnected", CheckDataFromFacebook);

		me = GameData.playerData;
		events = GameData.eventData;
		events.onEventsRefreshCallback += CheckServerEventData;

		RefreshMailData();

		refreshTimeStamp = Time.realtimeSinceStartup;
	}

	public void RefreshMailData() {
		CheckDataFromFacebook();
		CheckServerEventData();
	}

	private void Update() {
		// The timer only advances here, so after a long stay outside Home the first Home frame
		// refreshes at once.
		if(GameMain.status != GameMain.GameStatus.Home) return;
		if(Time.realtimeSinceStartup - refreshTimeStamp >= refreshTimeInterval) {
			refreshTimeStamp = Time.realtimeSinceStartup;
			CheckDataFromFacebook();
			CheckServerEventData();
		}
	}

	private void CheckDataFromFacebook() {
		// fb is read again on every call; when not logged in nothing is fetched and fbRequestList
		// keeps its previous contents.
		fb = GameMain.fb;
		if(!FacebookTool.IsLoggedIn) return; 
		
		GameConfig config = GameData.gameConfig;
		GameConfig_Language lang = config.language;
		me = GameData.playerData;

		fb.FetchRequests((isSucceed) => {
			for(int i=0; i<fb.RequestList.Count; i++) {
				FacebookTool.RequestData data = fb.RequestList[i];
				// A request with no objectID is deleted on the server and never stored locally.
				if(string.IsNullOrEmpty(data.objectID)) {
					fb.DeleteRequests(data.id);
					continue;
				}
				PlayerData.LifeReciveRequest localData = null;
				// TryGetValue leaves localData null when the id is unknown, so null means this
				// request is being seen for the first time and is stored as valid.
				me.fbLifeReciveRequests.TryGetValue(data.id, out localData);
				if(localData == null) {
					localData = new PlayerData.LifeReciveRequest();
					localData.id = data.id;
					localData.time = data.createdTime;
					localData.sender = data.fromName;
					localData.isValid = true;
					me.fbLifeReciveRequests.Add(localData.id, localData);
				}
				// isValid is false only after RemoveFBRequest has collected the request, so this
				// retries a server delete that did not succeed earlier, and drops the local record
				// once the delete succeeds.
				if(localData != null && !localData.isValid) {
					fb.DeleteRequests(data.id, (isSucceed1) => {
						if(isSucceed1) {
							me.fbLifeReciveRequests.Remove(localData.id);
						}
					});
				}
			}
			me.SaveToLocal();
			UpdateFacebookRequestsData();
		});
	}

	/// <summary>
	/// Rebuilds fbRequestList from the stored requests, not from the fetch result. Each valid
	/// request becomes a OneTimeReward mail with id 0 and one reward taken from config. Because id
	/// is 0, RemoveServerEvent ignores these entries, so they are cleared only through
	/// RemoveFBRequest.
	/// </summary>
	private void UpdateFacebookRequestsData() {
		fbRequestList.Clear();

		GameConfig config = GameData.gameConfig;
		GameConfig_Language lang = config.language;
		PlayerData me = GameData.playerData;
		foreach(KeyValuePair<string, PlayerData.LifeReciveRequest> kvp in me.fbLifeReciveRequests) {
			PlayerData.LifeReciveRequest lifeReciveRequest = kvp.Value;
			if(kvp.Value.isValid) {
				Data d = new Data();
				d.id = 0;
				d.fbID = lifeReciveRequest.id;
				d.type = EventType.OneTimeReward;
				d.time = new TimeInterval(lifeReciveRequest.time, 0);
				d.title = string.Format(lang.GetString("fb_life_get_message"), lifeReciveRequest.sender);
				d.icon = null;
				d.label = "Collect"; 
				d.isReward = true;
				d.rewards = new List<RewardData>();
				RewardData rd = new RewardData();
				rd.rewardType = (int)config.fbLifeSendGetType;
				rd.rewardValue = config.fbLifeSendGetValue;
				d.rewards.Add(rd);
				d.isRedirect = false;
				d.isInMailbox = true;
				d.isShowStartUp = false;
				fbRequestList.Add(d);
			}
		}

		UIController ui = UIController.Instance;
		ui.ToggleEvent("MailDataRefresh");
		ui.ToggleEvent("RefreshMessageNotification");
	}

	/// <summary>
	/// Records today's date under the event id, which IsEventCollected reads back, then reparses so
	/// the event leaves the lists. Id 0, which Facebook mail uses, is ignored.
	/// </summary>
	public void RemoveServerEvent(int id) {
		if(id == 0) return;
		DateTime now = DateTime.Now;
		// Packs the date as yyyymmdd digits: month 3 and day 7 add 300 + 7 = 307 to year × 10000.
		// IsEventCollected compares against the same string.
		int today = now.Year * 10000 + now.Month * 100 + now.Day;
		me.collectedReward[id.ToString()] = today.ToString();
		me.SaveToLocal();
		ParseEventsData();
	}

	/// <summary>
	/// The request is marked invalid and saved before the server delete is attempted. If the delete
	/// fails, the next CheckDataFromFacebook sees isValid false and tries again; the record leaves
	/// the dictionary only after a successful delete.
	/// </summary>
	public void RemoveFBRequest(string fbID) {
		fbRequestList.RemoveAll(new Predicate<Data>((Data data) => {
			return data.fbID == fbID;
		}));
		PlayerData me = GameData.playerData;
		PlayerData.LifeReciveRequest localData = null;
		me.fbLifeReciveRequests.TryGetValue(fbID, out localData);
		if(localData != null) {
			localData.isValid = false;
			me.SaveToLocal();
			
			FacebookTool fb = GameMain.fb;
			fb.DeleteRequests(localData.id, (isSucceed) => {
				if(isSucceed) {
					me.fbLifeReciveRequests.Remove(localData.id);
					me.SaveToLocal();
				}
			});
		}
	}

	private void ParseEventsData() {
		// All outputs are cleared first, so every early return below leaves empty lists and a zero
		// mail count.
		eventList.Clear();
		onSaleList.Clear();
		mailEventCount = 0;

		JsonData jd = null;
		try {
			string eventsString = events.events;
			// An empty string returns silently, without logging and without toggling the refresh
			// events at the end.
			if(string.IsNullOrEmpty(eventsString)) return;
			jd = JsonMapper.ToObject(eventsString);
			jd = jd["event2"];
		} catch(Exception ex) {
			Debug.LogError("Events Data Parse Error!");
			Debug.LogError(ex.StackTrace);
			return;
		}
		if(jd == null) {
			Debug.LogError("Events Data Parse Error!");
			return;
		}
		if(!jd.IsArray) {
			Debug.LogError("Events Data Parse Error!");
			return;
		}

		for(int i=0; i<jd.Count; i++) {
			JsonData data = jd[i];

			int id = GameUtils.GetIntValue(data, "id", 0);
			EventType type = (EventType)(int)data["type"].GetNatural();
			// The collection record is checked before the time window and the payload are parsed.
			if(IsEventCollected(id, type)) continue;

			TimeInterval timeInterval = new TimeInterval();
			timeInterval.beginTime = GameUtils.GetLongValue(data, "begin_time", 0);
			// begin_time and end_time arrive as epoch values and are converted to ticks before the
			// window check; a missing field becomes 0 before conversion.
			timeInterval.beginTime = GameUtils.ConvertEpochTimeToTicks(timeInterval.beginTime);
			timeInterval.endTime = GameUtils.GetLongValue(data, "end_time", 0);
			timeInterval.endTime = GameUtils.ConvertEpochTimeToTicks(timeInterval.endTime);
			if(!GameUtils.IsNowInTimeInterval(timeInterval)) continue;

			Data d = new Data();
			d.id = id;
			d.type = type;
			d.time = timeInterval;
			d.fbID = null;
			d.isReward = false;
			// In the on-sale cases, continue applies to the for loop, so an on-sale event is added
			// to onSaleList and also kept in eventList, unless its list is empty, in which case it
			// is skipped entirely. PropOnSale has no case and reaches eventList without payload
			// parsing.
			switch(d.type) {
				case EventType.ShopOnSale:
				List<OnSaleData> onSaleList = ParseOnSaleData(data["data"], OnSaleData.Type.Shop);
				if(onSaleList != null && onSaleList.Count > 0) {
					this.onSaleList.AddRange(onSaleList);
				} else {
					continue;
				}
				break;
				case EventType.RoleOnSale:
				List<OnSaleData> roleOnSale = ParseOnSaleData(data["data"], OnSaleData.Type.Role);
				// remove unlocked role
				List<GameRole.Data> roleList = GameMain.role.roleList;
				for(int j=0; j<roleList.Count; j++) {
					if(roleOnSale != null && !roleList[j].isLocked) {
						roleOnSale.RemoveAll(new Predicate<OnSaleData>((OnSaleData x) => {
							return x.id == roleList[j].id;
						}));
					}
				}
				if(roleOnSale != null && roleOnSale.Count > 0) {
					this.onSaleList.AddRange(roleOnSale);
				} else {
					continue;
				}
				break;
				case EventType.PetOnSale:
				List<OnSaleData> petOnSale = ParseOnSaleData(data["data"], OnSaleData.Type.Pet);
				// Same filtering as the role case, applied to unlocked pets.
				List<GamePet.Data> petList = GameMain.pet.petList;
				for(int j=0; j<petList.Count; j++) {
					if(petOnSale != null && !petList[j].isLocked) {
						petOnSale.RemoveAll(new Predicate<OnSaleData>((OnSaleData x) => {
							return x.id == petList[j].id;
						}));
					}
				}
				if(petOnSale != null && petOnSale.Count > 0) {
					this.onSaleList.AddRange(petOnSale);
				} else {
					continue;
				}
				break;
				case EventType.OneTimeReward:
				case EventType.DailyReward:
				JsonData gifts = data["data"];
				if(gifts != null) {
					d.isReward = true;
					d.rewards = ParseRewardData(gifts);
				}
				break;
				// PurchaseReward gets rewards but isReward stays false; its rewards are paid in
				// the Purchase branch of Redirect.
				case EventType.PurchaseReward:
				JsonData giftItems = data["data"];
				if(giftItems != null) {
					d.rewards = ParseRewardData(giftItems);
				}
				break;
			}

			if(data.Contains("redirect")) {
				d.isRedirect = true;
				JsonData redirect = data["redirect"];
				d.redirectType = (Data.RedirectType)GameUtils.GetIntValue(redirect, "type", 0);
				d.redirectDetail = GameUtils.GetStringValue(redirect, "detail", string.Empty);
			} else {
				d.isRedirect = false;
			}

			// Only events with reward_info appear in the mailbox and count toward newMailCount.
			if(data.Contains("reward_info")) {
				d.isInMailbox = true;
				mailEventCount++;
				JsonData reward_info = data["reward_info"];
				d.title = GameUtils.GetStringValue(reward_info, "title", string.Empty);
				d.icon = GameUtils.GetStringValue(reward_info, "icon", string.Empty);
				d.label = GameUtils.GetStringValue(reward_info, "label", string.Empty);
			} else {
				d.isInMailbox = false;
			}

			if(data.Contains("ad_info")) {
				d.isShowStartUp = true;
				JsonData ad_info = data["ad_info"];
				d.adImage = GameUtils.GetStringValue(ad_info, "img", string.Empty);
				d.adImageMD5 = GameUtils.GetStringValue(ad_info, "img_md5", string.Empty);
				// Called with a null callback, so this only preloads the image into the cache, or
				// starts the download if it is missing.
				GetImage(d.adImage, d.adImageMD5, null);
			} else {
				d.isShowStartUp = false;
			}
			
			eventList.Add(d);
		}

		UIController ui = UIController.Instance;
		ui.ToggleEvent("RefreshMessageNotification");
		EventManager e = GameController.Instance.gameEvent;
		e.ToggleEvent("OnSaleDataRefresh");
	}

	/// <summary>
	/// Flattens recursively: an array, even a nested one, contributes every reward found in its
	/// elements, and an object yields one RewardData with missing fields set to 0. For example,
	/// [{a}, [{b}, {c}]] yields three rewards.
	/// </summary>
	private List<RewardData> ParseRewardData(JsonData data) {
		if(data == null) return null;

		List<RewardData> rewards = new List<RewardData>();
		if(data.IsArray) {
			for(int i=0; i<data.Count; i++) {
				List<RewardData> rd = ParseRewardData(data[i]);
				if(rd != null) {
					rewards.AddRange(rd);
				}
			}
		} else {
			RewardData rd = new RewardData();
			rd.rewardType = GameUtils.GetIntValue(data, "reward_type", 0);
			rd.rewardValue = GameUtils.GetIntValue(data, "reward_value", 0);
			rewards.Add(rd);
		}
		return rewards;
	}

	/// <summary>
	/// Same recursive flattening as ParseRewardData. "on_sale" maps to onSaleOff, "extra" maps to
	/// extraPresent, and every entry gets the given type.
	/// </summary>
	private List<OnSaleData> ParseOnSaleData(JsonData data, OnSaleData.Type type) {
		if(data == null) return null;

		List<OnSaleData> rewards = new List<OnSaleData>();
		if(data.IsArray) {
			for(int i=0; i<data.Count; i++) {
				List<OnSaleData> rd = ParseOnSaleData(data[i], type);
				if(rd != null) {
					rewards.AddRange(rd);
				}
			}
		} else {
			OnSaleData rd = new OnSaleData();
			rd.id = GameUtils.GetIntValue(data, "id", 0);
			rd.type = type;
			rd.extraPresent = GameUtils.GetIntValue(data, "extra", 0);
			rd.onSaleOff = GameUtils.GetIntValue(data, "on_sale", 0);
			rewards.Add(rd);
		}
		return rewards;
	}

	private void CheckServerEventData() {
		ParseEventsData();
		UIController ui = UIController.Instance;
		ui.ToggleEvent("MailDataRefresh");
	}

	/// <summary>
	/// With no stored date the event is not collected. OneTimeReward and every other type stay
	/// collected for good once a date exists. DailyReward counts as collected only while the stored
	/// date equals today, so it comes back the next day.
	/// </summary>
	private bool IsEventCollected(int eventID, EventType type) {
		string date = null;
		me.collectedReward.TryGetValue(eventID.ToString(), out date);
		if(string.IsNullOrEmpty(date)) return false;
		switch(type) {
			case EventType.OneTimeReward:
			return true;
			case EventType.DailyReward:
			DateTime now = DateTime.Now;
			int today = now.Year * 10000 + now.Month * 100 + now.Day;
			if(date.Equals(today.ToString())) {
				return true;
			} else {
				return false;
			}
			default:
			return true;
		}
	}

	public Texture2D GetImage(string md5) {
		ImageCache cache = ImageCache.Instance;
		// Only checks the cache, under the key md5 + ".jpg"; nothing is downloaded here.
		return cache.GetCacheImage(md5 + ".jpg");
	}

	public void GetImage(string url, string md5, Action<Texture2D> callback) {
		ImageCache cache = ImageCache.Instance;
		Debug.Log("load " + url + " " + md5);
		Texture2D texture = cache.GetCacheImage(md5 + ".jpg");
		if(texture == null) {
			// On a cache miss the callback runs later from the coroutine; on a hit it runs
			// synchronously.
			StartCoroutine(_GetImage(url, md5, callback));
		} else {
			if(callback != null) callback(texture);
		}
	}

	private IEnumerator _GetImage(string url, string md5, Action<Texture2D> callback) {
		WWW www = new WWW(url);
		yield return www;
		// On a download error the coroutine ends without calling the callback.
		if(!string.IsNullOrEmpty(www.error)) {
			Debug.Log(url + " " + www.error);
			yield break;
		}
		// With an empty md5 the texture is still passed to the callback but is not cached.
		if(!string.IsNullOrEmpty(md5)) {
			ImageCache cache = ImageCache.Instance;
			cache.CacheImageToJPG(md5 + ".jpg", www.texture);
		}
		if(callback != null) callback(www.texture);
	}

	/// <summary>
	/// Returns false only for null or non-redirect data; any other case returns true, including an
	/// empty URL or a Prop type, which has no case here and does nothing.
	/// </summary>
	public bool Redirect(Data data) {
		if(data == null) return false;
		if(!data.isRedirect) return false;
		HallUI hallUI = ui.GetUIScript<HallUI>();
		switch(data.redirectType) {
			case Data.RedirectType.URL: {
				if(!string.IsNullOrEmpty(data.redirectDetail)) {
					Application.OpenURL(data.redirectDetail);
				}
				break;
			}
			case Data.RedirectType.Coin: {
				hallUI.OpenShopPanel("Coin");
				break;
			}
			case Data.RedirectType.Diamond: {
				hallUI.OpenShopPanel("Diamond");
				break;
			}
			case Data.RedirectType.Life: {
				hallUI.OpenShopPanel("Life");
				break;
			}
			case Data.RedirectType.Role: {
				// redirectDetail must hold the role id as an integer string, or int.Parse throws.
				int roleID = int.Parse(data.redirectDetail);
				hallUI.OpenRoleSelectorWithID(roleID);
				break;
			}
			case Data.RedirectType.Pet: {
				hallUI.OpenPetSelector();
				break;
			}
			case Data.RedirectType.Purchase: {
				PurchaseTool purchase = GameMain.purchase;
				// Inside the completion delegate, rewards are paid before RemoveServerEvent marks
				// the event collected and reparses the lists. After that, the analytics, shop and
				// notification events fire.
				purchase.PurchaseItem(data.redirectDetail, delegate() {
					CollectRewards(data);
					RemoveServerEvent(data.id);

					Dictionary<string, string> sendParams = new Dictionary<string,string>();
					sendParams["event"] = "300";
					GameMain.analytics.ToggleEvent("purchase", sendParams);
					GameMain.analytics.Purchase(1.99, 300);
					
					EventManager e = GameController.Instance.gameEvent;
					e.ToggleEvent("PurchaseInShop");

					ui.ToggleEvent("RefreshPlayerProperty");
					ui.ToggleEvent("RefreshMessageNotification");
				});
				break;
			}
		}
		return true;
	}

	/// <summary>
	/// Reward types below PropBegin are currencies passed to Earn, and only Coin is also reported
	/// to analytics. Other types are treated as prop ids and added to the current count: a prop
	/// held 2 times with rewardValue 3 ends at 5. Everything is saved once, at the end.
	/// </summary>
	public void CollectRewards(Data data) {
		if(data == null) return;
		if(data.rewards == null) return;
		for(int i=0; i<data.rewards.Count; i++) {
			RewardData rd = data.rewards[i];
			if(rd.rewardType < (int)GameConfig.TradeType.PropBegin) {
				me.Earn((GameConfig.TradeType)rd.rewardType, rd.rewardValue);
				if(rd.rewardType == (int)GameConfig.TradeType.Coin) {
					GameMain.analytics.MailRewardCoin(rd.rewardValue);
				}
			} else {
				int count = me.GetPropCount(rd.rewardType);
				me.SetPropCount(rd.rewardType, count + rd.rewardValue);
				GameConfig_Prop.PropType p = (GameConfig_Prop.PropType)rd.rewardType;
				GameMain.analytics.MailRewardItem(p.ToString(), rd.rewardValue);
			}
		}
		me.SaveToLocal();
	}

	#region [ Struct Define ]
	// Common Events
	public enum EventType {
		ShopOnSale = 1,
		RoleOnSale = 2,
		PetOnSale = 3,
		PropOnSale = 4,
		PurchaseReward = 10,
		OneTimeReward = 11,
		DailyReward = 12,
	}

	[Serializable]
	public class Data {
		public int id;
		public string fbID;
		public EventType type;
		public TimeInterval time;

		public bool isInMailbox;
		public string title;
		public string icon;
		public string label;
		
		public bool isReward;
		public List<RewardData> rewards;

		public bool isRedirect;
		public RedirectType redirectType;
		public string redirectDetail;

		public bool isShowStartUp;
		public string adImage;
		public string adImageMD5;

		// 转跳类型
		public enum RedirectType {
			URL,
			Coin,
			Diamond,
			Life,
			Role,
			Pet,
			Prop,
			Purchase = 10,	
		}
	}

	/// <summary>
	/// A discount entry; GamePet copies onSaleOff into the pet data whose id and type match.
	/// </summary>
	public class OnSaleData {
		public Type type;
		public int id;
		public int onSaleOff;
		public int extraPresent;

		// 商品类型
		public enum Type {
			Shop,
			Role,
			Pet,
			Prop
		}
	}
	#endregion [ Struct Define ]
}
