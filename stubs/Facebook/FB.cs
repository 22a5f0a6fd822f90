// Stand-in for the Facebook SDK for Unity 6.x (FB, FBResult, HttpMethod, OGActionType, the delegates) as a local
// sign-in service: Init and Login succeed as one local player, named by the setting GAME_FB_PLAYER ("id:name").
// The Graph API calls the game makes are answered from a small JSON store, the file named by GAME_FB_FILE
// (default <persistentDataPath>/facebook.json):
//   { "logged_in": true,
//     "scores": [ { "user": { "id": "10001", "name": "Player" }, "score": 120 }, ... ],        (friends' too)
//     "apprequests": [ { "id": "...", "from": { "id", "name" }, "to": "10002", "created_time": "2016-01-02T03:04:05Z",
//                        "action_type": "send", "object": { "id": "..." }, "message": "..." }, ... ] }
// POST me/scores and AppRequest write to it, GETs read it, DELETE removes. Callbacks run at once.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using Facebook;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UnityEngine;

namespace Facebook
{
    public enum HttpMethod { GET, POST, DELETE }
}

public delegate void InitDelegate();
public delegate void FacebookDelegate(FBResult result);

public enum OGActionType { Send, AskFor }

public class FBResult
{
    public FBResult(string text, string error = null, Texture2D texture = null)
    {
        Text = text;
        Error = error;
        Texture = texture;
    }

    public string Text { get; private set; }
    public string Error { get; private set; }
    public Texture2D Texture { get; private set; }
}

public static class FB
{
    public static bool IsInitialized { get; private set; }
    public static bool IsLoggedIn { get; private set; }
    public static string UserId { get { return IsLoggedIn ? Me[0] : string.Empty; } }

    static string[] Me
    {
        get { return (Environment.GetEnvironmentVariable("GAME_FB_PLAYER") ?? "10001:Player").Split(new[] { ':' }, 2); }
    }

    static JObject User() { return new JObject { ["id"] = Me[0], ["name"] = Me[1] }; }

    static string StorePath
    {
        get { return Environment.GetEnvironmentVariable("GAME_FB_FILE") ?? Path.Combine(Application.persistentDataPath, "facebook.json"); }
    }

    static JObject Load()
    {
        if (!File.Exists(StorePath)) return new JObject();
        JsonTextReader reader = new JsonTextReader(new StringReader(File.ReadAllText(StorePath))) { DateParseHandling = DateParseHandling.None };
        return JObject.Load(reader);
    }

    static void Save(JObject store)
    {
        Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(StorePath)));
        File.WriteAllText(StorePath, store.ToString());
    }

    static JArray List(JObject store, string key)
    {
        if (!(store[key] is JArray list)) store[key] = list = new JArray();
        return list;
    }

    static JObject Data(IEnumerable<JToken> items) { return new JObject { ["data"] = new JArray(items.ToList()) }; }

    static void SetLoggedIn(bool value)
    {
        JObject store = Load();
        store["logged_in"] = value;
        Save(store);
        IsLoggedIn = value;
    }

    // A session kept from an earlier Login counts as logged in, as the SDK's saved token does.
    public static void Init(InitDelegate onInitComplete)
    {
        IsInitialized = true;
        IsLoggedIn = (bool?)Load()["logged_in"] == true;
        if (onInitComplete != null) onInitComplete();
    }

    public static void Login(string scope, FacebookDelegate callback)
    {
        SetLoggedIn(true);
        if (callback != null) callback(new FBResult(new JObject { ["user_id"] = Me[0] }.ToString(Formatting.None)));
    }

    public static void Logout()
    {
        SetLoggedIn(false);
    }

    public static void API(string query, HttpMethod method, FacebookDelegate callback = null, Dictionary<string, string> formData = null)
    {
        JObject store = Load();
        JArray scores = List(store, "scores");
        JArray requests = List(store, "apprequests");
        JToken mine = scores.FirstOrDefault(s => (string)s["user"]["id"] == Me[0]);
        FBResult result = new FBResult("true");

        if (method == HttpMethod.GET && query == "me") result = new FBResult(User().ToString(Formatting.None));
        else if (method == HttpMethod.GET && query.EndsWith("/picture")) result = new FBResult(string.Empty, null, new Texture2D(50, 50));
        else if (method == HttpMethod.GET && query == "app/scores") result = new FBResult(Data(scores).ToString(Formatting.None));
        else if (method == HttpMethod.GET && query == "me/scores") result = new FBResult(Data(scores.Where(s => s == mine)).ToString(Formatting.None));
        else if (method == HttpMethod.GET && query == "me/apprequests")
            result = new FBResult(Data(requests.Where(r => (string)r["to"] == Me[0])).ToString(Formatting.None));
        else if (method == HttpMethod.POST && query == "me/scores")
        {
            if (mine == null) scores.Add(mine = new JObject { ["user"] = User() });
            mine["score"] = int.Parse(formData["score"]);
        }
        else if (method == HttpMethod.DELETE && query == "me/scores") { if (mine != null) mine.Remove(); }
        else if (method == HttpMethod.DELETE)
        {
            JToken request = requests.FirstOrDefault(r => (string)r["id"] == query);
            if (request != null) request.Remove();
        }
        else result = new FBResult(null, "unsupported request: " + method + " " + query);

        if (method != HttpMethod.GET) Save(store);
        if (callback != null) callback(result);
    }

    // The form (a WWWForm, for POST me/photos) is taken as object so that a null fourth argument, as in
    // FacebookTool's API(id, HttpMethod.DELETE, cb, null), picks the Dictionary overload. The photo is not kept.
    public static void API(string query, HttpMethod method, FacebookDelegate callback, object form)
    {
        if (callback != null) callback(new FBResult(new JObject { ["id"] = Guid.NewGuid().ToString("N") }.ToString(Formatting.None)));
    }

    // Invite: nobody is named, so nothing is kept.
    public static void AppRequest(string message, string[] to, List<object> filters, string[] excludeIds, int? maxRecipients,
        string data, string title, FacebookDelegate callback)
    {
        if (callback != null) callback(new FBResult(new JObject { ["request"] = Guid.NewGuid().ToString("N"), ["to"] = new JArray() }.ToString(Formatting.None)));
    }

    // Send or ask for an object: one request per friend named in `to`, from the local player.
    public static void AppRequest(string message, OGActionType actionType, string objectId, string[] to, string data,
        string title, FacebookDelegate callback)
    {
        JObject store = Load();
        JArray requests = List(store, "apprequests");
        string requestId = Guid.NewGuid().ToString("N");
        foreach (string friend in to ?? new string[0])
        {
            requests.Add(new JObject
            {
                ["id"] = requestId + "_" + friend,
                ["from"] = User(),
                ["to"] = friend,
                ["created_time"] = DateTime.UtcNow.ToString("yyyy-MM-dd'T'HH:mm:ss'Z'", CultureInfo.InvariantCulture),
                ["action_type"] = actionType == OGActionType.Send ? "send" : "askfor",
                ["object"] = new JObject { ["id"] = objectId },
                ["message"] = message,
            });
        }
        Save(store);
        if (callback != null) callback(new FBResult(new JObject { ["request"] = requestId, ["to"] = new JArray(to ?? new string[0]) }.ToString(Formatting.None)));
    }

    public static void Feed(string toId, string link, string linkName, string linkCaption, string linkDescription, string picture,
        string mediaSource, string actionName, string actionLink, string reference, Dictionary<string, string[]> properties,
        FacebookDelegate callback)
    {
        if (callback != null) callback(new FBResult(new JObject { ["id"] = Me[0] + "_" + Guid.NewGuid().ToString("N") }.ToString(Formatting.None)));
    }
}
