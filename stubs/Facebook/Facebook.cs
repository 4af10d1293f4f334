// Stand-in for the Facebook SDK for Unity: no account, no network; its data comes from the JSON file FB.DataFile names,
// what the game sends is recorded (FB.Requests, FB.Posts, FB.Shares) and printed, callbacks come on a later frame.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json.Nodes;
using UnityEngine;

namespace Facebook.Unity
{
    public delegate void FacebookDelegate<T>(T result) where T : IResult;

    public enum HttpMethod { GET, POST, DELETE }

    public interface IResult
    {
        string Error { get; }
        bool Cancelled { get; }
        string RawResult { get; }
    }

    public interface ILoginResult : IResult { }
    public interface IGraphResult : IResult { Texture2D Texture { get; } }
    public interface IShareResult : IResult { }

    class Result : ILoginResult, IGraphResult, IShareResult
    {
        public string Error { get; set; }
        public bool Cancelled { get; set; }
        public string RawResult { get; set; } = "{}";
        public Texture2D Texture { get; set; }
    }

    public class AccessToken
    {
        public static AccessToken CurrentAccessToken { get; internal set; }
        public IEnumerable<string> Permissions { get; internal set; }
    }

    public static class FB
    {
        // The data file of this run: {"me": {"id", "name"}, "friends": [{"id", "name", "progress": PlayerProfile JSON}],
        // "invitable": [{"id", "name"}], "requests": [{"id", "from": {"id", "name"}, "data", "message"}]}.
        public static string DataFile = Environment.GetEnvironmentVariable("FACEBOOK_DATA_FILE");
        // What the game sent since Init: app requests (data "AskLive", "SendLive", "Invite"...), graph posts, shares.
        public static readonly List<(string Data, string[] To)> Requests = new List<(string, string[])>();
        public static readonly List<(string Path, Dictionary<string, string> Form)> Posts = new List<(string, Dictionary<string, string>)>();
        public static readonly List<string> Shares = new List<string>();

        static JsonObject s_Data = new JsonObject();

        public static bool IsLoggedIn => AccessToken.CurrentAccessToken != null;

        // Starts the SDK for this run: reads the data file, no one logged in, nothing sent yet.
        public static void Init()
        {
            s_Data = DataFile != null ? JsonNode.Parse(File.ReadAllText(DataFile)).AsObject() : new JsonObject();
            if (s_Data["me"] == null)
                s_Data["me"] = new JsonObject { ["id"] = "1", ["name"] = "Player" };
            AccessToken.CurrentAccessToken = null;
            Requests.Clear();
            Posts.Clear();
            Shares.Clear();
        }

        public static void LogInWithReadPermissions(IEnumerable<string> permissions = null, FacebookDelegate<ILoginResult> callback = null)
        {
            LogIn(permissions, callback);
        }

        public static void LogInWithPublishPermissions(IEnumerable<string> permissions = null, FacebookDelegate<ILoginResult> callback = null)
        {
            LogIn(permissions, callback);
        }

        // The user always accepts: the token holds the permissions granted so far.
        static void LogIn(IEnumerable<string> permissions, FacebookDelegate<ILoginResult> callback)
        {
            LaterRunner.Later(() =>
            {
                IEnumerable<string> had = IsLoggedIn ? AccessToken.CurrentAccessToken.Permissions : new string[0];
                AccessToken.CurrentAccessToken = new AccessToken { Permissions = had.Union(permissions ?? new string[0]).ToArray() };
                Debug.Log("[Facebook] logged in as " + s_Data["me"]["id"] + " (" + string.Join(",", AccessToken.CurrentAccessToken.Permissions) + ")");
                callback?.Invoke(new Result());
            });
        }

        public static void LogOut()
        {
            AccessToken.CurrentAccessToken = null;
            Debug.Log("[Facebook] logged out");
        }

        // Graph API: GET me, me/friends, me/invitable_friends, me/apprequests, <id>/picture; POST me (the
        // "progress" field), me/feed (needs publish_actions); DELETE <request id>. The query string is ignored.
        public static void API(string query, HttpMethod method, FacebookDelegate<IGraphResult> callback = null, IDictionary<string, string> formData = null)
        {
            string path = query.Split('?')[0].Trim('/');
            Result result = new Result();
            JsonObject me = s_Data["me"].AsObject();
            if (!IsLoggedIn)
                result.Error = "An active access token must be used to query information about the current user.";
            else if (method == HttpMethod.GET && path.EndsWith("/picture"))
                result.Texture = new Texture2D(100, 100);
            else if (method == HttpMethod.GET && path == "me")
                result.RawResult = new JsonObject { ["id"] = me["id"].DeepClone(), ["name"] = me["name"].DeepClone() }.ToJsonString();
            else if (method == HttpMethod.GET && (path == "me/friends" || path == "me/invitable_friends" || path == "me/apprequests"))
                result.RawResult = new JsonObject { ["data"] = (s_Data[path == "me/friends" ? "friends" : path == "me/apprequests" ? "requests" : "invitable"] ?? new JsonArray()).DeepClone() }.ToJsonString();
            else if (method == HttpMethod.POST && (path == "me" || path == "me/feed"))
            {
                if (path == "me/feed" && !AccessToken.CurrentAccessToken.Permissions.Contains("publish_actions"))
                    result.Error = "(#200) The user hasn't authorized the application to perform this action";
                else
                {
                    Dictionary<string, string> form = new Dictionary<string, string>(formData ?? new Dictionary<string, string>());
                    Posts.Add((path, form));
                    if (form.ContainsKey("progress"))
                        me["progress"] = JsonNode.Parse(form["progress"]);
                    Debug.Log("[Facebook] POST " + path + " " + string.Join(" ", form.Select(f => f.Key + "=" + f.Value)));
                    result.RawResult = path == "me" ? "{\"success\":true}" : "{\"id\":\"" + me["id"] + "_" + Posts.Count + "\"}";
                }
            }
            else if (method == HttpMethod.DELETE && s_Data["requests"] is JsonArray requests && requests.Any(r => (string)r["id"] == path))
            {
                requests.Remove(requests.First(r => (string)r["id"] == path));
                Debug.Log("[Facebook] DELETE request " + path);
                result.RawResult = "{\"success\":true}";
            }
            else
                result.Error = "Unsupported " + method + " " + path;
            if (result.Error != null)
                Debug.Log("[Facebook] " + method + " " + path + ": " + result.Error);
            LaterRunner.Later(() => callback?.Invoke(result));
        }

        // The request dialog: with no one to send to, the user can only cancel it.
        public static void AppRequest(string message, IEnumerable<string> to = null, string data = "", string title = "")
        {
            string[] ids = (to ?? new string[0]).ToArray();
            if (ids.Length == 0 || !IsLoggedIn) return;
            Requests.Add((data, ids));
            Debug.Log("[Facebook] AppRequest " + data + " to " + string.Join(",", ids) + ": " + message);
        }

        // The share dialog: the user shares.
        public static void ShareLink(Uri contentURL = null, string contentTitle = "", FacebookDelegate<IShareResult> callback = null)
        {
            Shares.Add(contentURL + " " + contentTitle);
            Debug.Log("[Facebook] ShareLink " + contentURL + " " + contentTitle);
            LaterRunner.Later(() => callback?.Invoke(new Result { RawResult = "{\"postId\":\"" + Shares.Count + "\"}" }));
        }
    }

}

namespace Facebook.MiniJSON
{
    // The SDK's JSON helper: the game imports the namespace but calls nothing in it.
    public static class Json { }
}
