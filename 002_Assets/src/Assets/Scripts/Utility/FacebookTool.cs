/*
 * Wraps the Facebook Unity SDK. It handles initialization and login, the player's own profile and
 * friends' avatars cached through ImageCache. It also uploads scores, reads the friends'
 * leaderboard, sends or asks for objects through app requests, and posts feeds or photos. Each
 * network call is asynchronous: its SDK callback logs, updates shared state and then reports the
 * outcome through an optional FBCallback. FetchScores fills scoreList and the static selfScore,
 * FetchRequests fills requestList, and onLoginCompleted fires on each login outcome. Login
 * initializes the SDK first when needed, and server avatar fetches require an active session.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using Facebook;
using LitJson;

public class FacebookTool : MonoBehaviour
{
    /// <summary>
    /// Holds one app request as parsed by FetchRequests. createdTime holds UTC ticks, and objectID
    /// is null when the request carries no object.
    /// </summary>
    public class RequestData
    {
        public string id;
        public string fromID;
        public string fromName;
        public string objectID;
        public long createdTime;
    }

    /// <summary>
    /// A true argument means the SDK reported no error.
    /// </summary>
    public delegate void FBCallback(bool isSucceed);

    /// <summary>
    /// Defaults to an empty lambda because Login invokes it without a null check. Init does check
    /// it, but it must stay non-null.
    /// </summary>
    public FBCallback onLoginCompleted = (bool isSucceed) => { };

    /// <summary>
    /// 刷新符数据
    /// </summary>
    public struct ScoreData
    {
        public string id;
        public string name;
        public int score;
    }

    /// <summary>
    /// Static, and set only when FetchScores finds the player's own id in the results. Otherwise it
    /// keeps its previous value, which is 0 at start.
    /// </summary>
    public static int selfScore = 0;

    /// <summary>
    /// Returns the live list, which FetchScores clears and refills, so a held reference sees later
    /// updates.
    /// </summary>
    public List<ScoreData> ScoreList
    {
        get { return scoreList; }
    }

    public List<RequestData> RequestList
    {
        get
        {
            return requestList;
        }
    }

    List<ScoreData> scoreList = new List<ScoreData>();

    /// <summary>
    /// Age limit in whole days for cached avatars. FetchAvatar refreshes an entry once it is this
    /// old or older.
    /// </summary>
    public int avatarCacheDay = 7;

    public static string selfID
    {
        get { return FB.UserId; }
    }

    public static bool IsInitialized
    {
        get { return FB.IsInitialized; }
    }

    public static bool IsLoggedIn
    {
        get { return FB.IsLoggedIn; }
    }

    List<RequestData> requestList = new List<RequestData>();

    /// <summary>
    /// 初始化FB
    /// </summary>
    /// <param name="callback">Callback.</param>
    public void Init(InitDelegate callback = null)
    {
        // Delegate addition runs the caller's callback first and then the login check; a null
        // callback leaves only the check. After init, an existing session reports
        // onLoginCompleted(true) without any Login call.
        FB.Init(callback + delegate() {
            if (FB.IsLoggedIn)
            {
                if (onLoginCompleted != null)
                {
                    onLoginCompleted(true);
                }
            }
        });
    }

    /// <summary>
    /// 登录
    /// </summary>
    /// <param name="callback">Callback.</param>
    public void Login(FBCallback callback = null)
    {
        // When the SDK is uninitialized, Login initializes it and retries itself only if init
        // succeeded. If init fails, neither the callback nor onLoginCompleted is called.
        if (!IsInitialized)
        {
            Init(delegate () {
                if (IsInitialized)
                {
                    Login(callback);
                }
            });
            return;
        }

        // Both outcomes notify onLoginCompleted before the per-call callback.
        FB.Login("user_friends,publish_actions", delegate(FBResult ret) {
            if (!string.IsNullOrEmpty(ret.Error))
            {
                Debug.LogWarning("Login: " + ret.Error);

                onLoginCompleted(false);

                if (callback != null)
                {
                    callback(false);
                }
            }
            else
            {
                Debug.Log("Login: " + ret.Text);

                onLoginCompleted(true);

                if (callback != null)
                {
                    callback(true);
                }
            }

        });
    }

    public void FetchSelfData(FBCallback callback = null)
    {
        // The response body is not read, so callers only learn whether the request for the
        // player's id and name succeeded.
        Dictionary<string, string> query = new Dictionary<string, string>();
        query.Add("fields", "id,name");

        FB.API("me", HttpMethod.GET, delegate (FBResult ret) {
            if (!string.IsNullOrEmpty(ret.Error))
            {
                Debug.LogWarning(ret.Error);

                if (callback != null)
                {
                    callback(false);
                }
            }
            else
            {
                if (callback != null)
                {
                    callback(true);
                }                
            }
        },query);
    }

    /// <summary>
    /// 注销
    /// </summary>
    public void Logout()
    {
        // Ends the SDK session and leaves the cached avatars and the score and request lists as
        // they are.
        FB.Logout();
    }

    /// <summary>
    /// 将头像缓存至本地
    /// </summary>
    /// <param name="userID">User ID.</param>
    /// <param name="texture">Texture.</param>
    void SaveAvatarCache(string userID, Texture2D texture)
    {
        if (string.IsNullOrEmpty(userID))
        {
            return;
        }
        
        ImageCache ic = ImageCache.Instance;
        // The cache key is "fb" plus the user id plus ".jpg", for example fb123.jpg. GetAvatar and
        // FetchAvatar build the same key, so all three must change together.
        ic.CacheImageToJPG(string.Format("fb{0}.jpg", userID), texture);
    }


    public Texture2D GetAvatar(string userID = null)
    {
        // Reads only the cache and never calls the server. A null id means the player, and a
        // missing entry or image returns null.
        if (userID == null)
        {
            userID = selfID;
        }
        
        ImageCache ic = ImageCache.Instance;
        ImageCache.CacheData data = ic.GetCacheData(string.Format("fb{0}.jpg", userID));

        if (data == null || data.image == null)
        {
            return null;
        }

        return data.image;
    }

    /// <summary>
    /// 从服务器获取头像
    /// </summary>
    public void FetchAvatar(string userID = null, FBCallback callback = null)
    {        
        if (userID == null)
        {
            userID = selfID;
        }

        ImageCache ic = ImageCache.Instance;
        ImageCache.CacheData data = ic.GetCacheData(string.Format("fb{0}.jpg", userID));

        //缓存中不存在，从服务器获取
        if (data == null || data.image == null)
        {
            // On a miss, the callback waits for the server result.
            _FetchAvatar(userID, callback);
        }
        else
        {
            // timeStamp is read as UTC ticks. With avatarCacheDay 7, an entry 6 days 23 hours old
            // has Days 6 and is kept, while one 7 days old is refreshed.
            System.DateTime time = new System.DateTime(data.timeStamp, System.DateTimeKind.Utc);
            //缓存已经过期，更新缓存
            if ((System.DateTime.UtcNow - time).Days >= avatarCacheDay)
            {
                // The refresh passes no callback, so the caller is told of success at once and
                // keeps the old image until a GetAvatar after the refresh lands.
                _FetchAvatar(userID, null);
            }
            //执行回调
            if (callback != null)
            {
                callback(true);
            }
        }
    }

    void _FetchAvatar(string userID = null, FBCallback callback = null)
    {
        // Server fetches need an initialized SDK and a session; without them, failure is reported
        // at once.
        if (!IsLoggedIn || !IsInitialized)
        {
            if (callback != null)
            {
                callback(false);
            }
            return;
        }

        if (string.IsNullOrEmpty(userID))
        {
            userID = selfID;
        }

        FB.API(userID + "/picture", HttpMethod.GET, delegate (FBResult ret) {
            if (!string.IsNullOrEmpty(ret.Error))
            {
                Debug.LogWarning(userID + "/picture: " + ret.Error);

                if (callback != null)
                {
                    callback(false);
                }
            }
            else
            {
                Debug.Log(userID + "/picture: " + ret.Text);

                // Storing the texture here is what later GetAvatar calls read.
                SaveAvatarCache(userID, ret.Texture);

                if (callback != null)
                {
                    callback(true);
                }
            }
        });
    }

    /// <summary>
    /// 上传刷新符
    /// </summary>
    /// <param name="score">Score.</param>
    public void UploadScore(int score, FBCallback callback = null)
    {
        Dictionary<string, string> post = new Dictionary<string, string>();
        // The score is sent as a string form field.
        post.Add("score", score.ToString());

        // A POST to me/scores posts the player's own score.
        FB.API("me/scores", HttpMethod.POST, delegate (FBResult ret) {
            if (!string.IsNullOrEmpty(ret.Error))
            {
                Debug.LogWarning("POST me/scores: " + ret.Error);
                Debug.LogWarning("POST me/scores: " + ret.Text);

                if (callback != null)
                {
                    callback(false);
                }
            }
            else
            {
                Debug.Log("POST me/scores: " + ret.Error);

                if (callback != null)
                {
                    callback(true);
                }
            }
        }, post);
    }

    public void DeleteScore(int score)
    {
        // The delete is issued with no callback, so its result is never observed.
        FB.API("me/scores", HttpMethod.DELETE);
    }

    /// <summary>
    /// 从服务器获取好友的刷新符数据
    /// </summary>
    /// <param name="callback">Callback.</param>
    /// <returns>返回刷新符数据列表</returns>
    public void FetchScores(FBCallback callback = null)
    {        
        Dictionary<string, string> query = new Dictionary<string, string>();
        // Requests the user and score fields of each entry in the app's scores.
        query.Add("fields", "user,score");

        FB.API("app/scores", HttpMethod.GET, delegate(FBResult ret) {
            if (!string.IsNullOrEmpty(ret.Error))
            {
                Debug.LogWarning("GET app/scores: " + ret.Error);
                // On failure the list is emptied, so readers do not see scores from an earlier
                // fetch.
                if (scoreList != null)
                {
                    scoreList.Clear();
                }

                if(callback != null)
                {
                    callback(false);
                }
            }
            else
            {
                Debug.Log("GET app/scores: " + ret.Text);

                JsonData jsonData = JsonMapper.ToObject(ret.Text);
                // The expected shape is a data array of entries with user.id, user.name and score.
                jsonData = jsonData["data"];

                // Cleared after a successful response and refilled in response order.
                scoreList.Clear();

                for (int i = 0; i < jsonData.Count; i++)
                {
                    ScoreData scoreData;

                    scoreData.id = jsonData[i]["user"]["id"].GetString();
                    scoreData.name = jsonData[i]["user"]["name"].GetString();
                    // Convert.ToInt32 throws OverflowException for scores beyond the int range.
                    scoreData.score = System.Convert.ToInt32(jsonData[i]["score"].GetNatural());

                    scoreList.Add(scoreData);

                    // The player's own entry also updates the static selfScore.
                    if (scoreData.id.Equals(selfID))
                    {
                        selfScore = scoreData.score;
                    }
                }

                // The callback runs after the list and selfScore are updated, so it can read them
                // directly.
                if(callback != null)
                {
                    callback(true);
                }
            }
        },query);
    }

    /// <summary>
    /// 邀请好友
    /// </summary>
    /// <param name="callback">Callback.</param>
    public void InviteFriends(FBCallback callback = null)
    {
        GameConfig_Language language = GameData.gameConfig.language;

        // Only the localized message and title are set; the other request arguments are left null
        // or empty.
        FB.AppRequest(language.GetString("fb_invite_friends_message"), null, null, null, null, string.Empty, language.GetString("fb_invite_friends_title"),
            delegate(FBResult ret) {
                if (!string.IsNullOrEmpty(ret.Error))
                {
                    Debug.LogWarning(ret.Error);

                    if (callback != null)
                    {
                        callback(false);
                    }
                }
                else
                {
                    if (callback != null)
                    {
                        callback(true);
                    }
                }
            }
        );
    }

    /// <summary>
    /// 赐予朋友生命
    /// </summary>
    /// <param name="objID">Object ID.</param>
    /// <param name="userTo">User to.</param>
    /// <param name="callback">Callback.</param>
    public void SendObjectToFriends(string objID, string[] userTo, FBCallback callback = null)
    {
        GameConfig_Language language = GameData.gameConfig.language;

        // A Send request carries objID to the listed friends, and the outcome becomes the bool
        // passed to callback.
        FB.AppRequest(
            language.GetString("fb_send_friend_life_message"),
            OGActionType.Send,
            objID,
            userTo,
            string.Empty,
            language.GetString("fb_send_friend_life_title"),
            delegate (FBResult ret)
            {
                if (!string.IsNullOrEmpty(ret.Error))
                {
                    Debug.LogWarning(ret.Error);

                    if (callback != null)
                    {
                        callback(false);
                    }
                }
                else
                {
                    Debug.Log(ret.Text);

                    if (callback != null)
                    {
                        callback(true);
                    }
                }
            }
        );
    }

    /// <summary>
    /// 向朋友索取生命
    /// </summary>
    /// <param name="objID">Object ID.</param>
    /// <param name="userTo">User to.</param>
    /// <param name="callback">Callback.</param>
    public void AskForObjectFromFriends(string objID, string[] userTo, FacebookDelegate callback = null)
    {
        GameConfig_Language language = GameData.gameConfig.language;

        FB.AppRequest(
            language.GetString("fb_ask_friend_life_message"),
            OGActionType.AskFor,
            objID,
            userTo,
            string.Empty,
            language.GetString("fb_ask_friend_life_title"),
            delegate (FBResult ret)
            {
                if (!string.IsNullOrEmpty(ret.Error))
                {
                    Debug.LogWarning(ret.Error);
                }
                else
                {
                    Debug.Log(ret.Text);
                }

                if (callback != null)
                {
                    // Unlike the bool callbacks elsewhere, this one receives the raw FBResult on
                    // both outcomes.
                    callback(ret);
                }
            }
        );
    }

    /// <summary>
    /// 从服务器获取应用请求数据
    /// </summary>
    /// <param name="callback">Callback.</param>
    public void FetchRequests(FBCallback callback = null)
    {
        Dictionary<string, string> query = new Dictionary<string, string>();
        // object{id} nests the id of the request's object in each entry.
        query.Add("fields", "created_time,from,id,object{id}");

        FB.API("me/apprequests", HttpMethod.GET, delegate(FBResult ret) {
            if (!string.IsNullOrEmpty(ret.Error))
            {
                Debug.LogWarning(ret.Error);

                if (callback != null)
                {
                    callback(false);
                }
            }
            else
            {
                Debug.Log(ret.Text);

                // The list is replaced only on success; on error the previous requests stay.
                requestList.Clear();

                JsonData jsonData = JsonMapper.ToObject(ret.Text);
                jsonData = jsonData["data"];

                for (int i = 0; i < jsonData.Count; i++)
                {
                    RequestData data = new RequestData();

                    data.id = jsonData[i]["id"].GetString();
                    data.fromID = jsonData[i]["from"]["id"].GetString();
                    data.fromName = jsonData[i]["from"]["name"].GetString();

                    string timeStr = jsonData[i]["created_time"].GetString();

                    // Parse gives local time for strings that carry an offset, and ToUniversalTime
                    // converts back so that createdTime stores UTC ticks.
                    System.DateTime time = System.DateTime.Parse(timeStr);
                    data.createdTime = time.ToUniversalTime().Ticks;

                    data.objectID = null;

                    // Checked through IDictionary because an entry may lack the object field;
                    // objectID then stays null.
                    if (((IDictionary)jsonData[i]).Contains("object"))
                    {
                        data.objectID = jsonData[i]["object"]["id"].GetString();
                    }

                    requestList.Add(data);
                }

                if (callback != null)
                {
                    // Runs after requestList is rebuilt.
                    callback(true);
                }
            }
        }, query);
    }

    /// <summary>
    /// 删除应用请求
    /// </summary>
    /// <param name="requestID">Request I.</param>
    /// <param name="callback">Callback.</param>
    public void DeleteRequests(string requestID, FBCallback callback = null)
    {
        // The request id is used directly as the Graph path for the delete.
        FB.API(requestID, HttpMethod.DELETE, delegate(FBResult ret) {
            if (!string.IsNullOrEmpty(ret.Error))
            {
                Debug.LogWarning(ret.Error);

                if (callback != null)
                {
                    callback(false);
                }
            }
            else
            {
                Debug.Log(ret.Text);

                if (callback != null)
                {
                    callback(true);
                }
            }
        },null);
    }

    /// <summary>
    /// 向朋友圈发布图片
    /// </summary>
    /// <param name="screenshot">Screenshot.</param>
    /// <param name="callback">Callback.</param>
    public void FeedScreenshot(Texture2D screenshot, FacebookDelegate callback = null)
    {
        // The screenshot is encoded as JPG and posted as an image form field with an empty
        // message. The callback receives the raw result.
        byte[] screenData = screenshot.EncodeToJPG();

        WWWForm wwwForm = new WWWForm();
        wwwForm.AddBinaryData("image", screenData, "image.jpg");
        wwwForm.AddField("message", string.Empty);

        FB.API ("me/photos", HttpMethod.POST, callback, wwwForm);
    }

    /// <summary>
    /// 向朋友圈发布分数
    /// </summary>
    /// <param name="score">Score.</param>
    /// <param name="callback">Callback.</param>
    public void FeedScore(int score, FacebookDelegate callback = null)
    {
        GameConfig gameConfig = GameData.gameConfig;
        GameConfig_Language language = gameConfig.language;

        // The score fills the description's format placeholder: with a description of "Scored {0}"
        // and a score of 1500, the post reads "Scored 1500".
        FB.Feed(
            toId: string.Empty,
            link: gameConfig.fbShareLink,
            linkName: language.GetString("fb_share_title"),
            linkCaption: language.GetString("fb_share_caption"),
            linkDescription: string.Format(language.GetString("fb_share_score_description"),score),
            picture: gameConfig.fbSharePictureLink,
            mediaSource: string.Empty,
            actionName: string.Empty,
            actionLink: string.Empty,
            reference: string.Empty,
            properties: null,
            callback: callback
        );
    }

    /// <summary>
    /// 向朋友圈发布游戏介绍
    /// </summary>
    /// <param name="callback">Callback.</param>
    public void Feed(FacebookDelegate callback = null)
    {
        GameConfig gameConfig = GameData.gameConfig;
        GameConfig_Language language = gameConfig.language;

        // Makes the same post as FeedScore, but with a fixed description and no score.
        FB.Feed(
            toId: string.Empty,
            link: gameConfig.fbShareLink,
            linkName: language.GetString("fb_share_title"),
            linkCaption: language.GetString("fb_share_caption"),
            linkDescription: language.GetString("fb_share_description"),
            picture: gameConfig.fbSharePictureLink,
            mediaSource: string.Empty,
            actionName: string.Empty,
            actionLink: string.Empty,
            reference: string.Empty,
            properties: null,
            callback: callback
        );
    }
}
