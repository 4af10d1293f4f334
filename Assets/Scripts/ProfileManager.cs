/*
 * Keeps one persistent ProfileManager that holds the local profile and mirrors the player's
 * Facebook data. Login runs a chain of callbacks: OnLogin fetches me, OnMeLoaded fetches friends,
 * OnFriendsLoaded fetches invitable friends, and OnInviteAbleLoaded uploads progress, fetches
 * requests, fires DataSyncComplete and calls the login callback. An error at any step ends the
 * chain there, without calling that callback. Each fetched person's picture is saved as a PNG
 * named by their id, and EventManager events tell listeners when status, friends, invitable
 * friends or messages change.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Facebook.Unity;
using LitJson;

/// <summary>
/// The player's profile and the link to Facebook: login, friends and their progress, requests
/// between friends, sharing. Also holds the quests and the daily gift. Persistent.
/// </summary>
public class ProfileManager : MonoBehaviour
{
    /// <summary>
    /// Set in Awake, so Instance returns null until a ProfileManager has woken.
    /// </summary>
    static ProfileManager m_sInstance;

    /// <summary>
    /// A level button has four friend avatar slots (LevelButton.m_FriendAvatarList).
    /// </summary>
    const int MAX_FRIEND_ON_LEVEL = 4;

    public static ProfileManager Instance
    {
        get { return m_sInstance; }
    }

    /// <summary>
    /// Created anew in Awake, so they can be used only after that Awake has run.
    /// </summary>
    public QuestManager questManager;
    public DailyGift dailyGift;

    PlayerProfile m_LocalProfile = new PlayerProfile();
    /// <summary>
    /// Set true only once OnLogin sees FB.IsLoggedIn, false by Disconnect, and copied from
    /// FB.IsLoggedIn after a publish-permission request.
    /// </summary>
    bool m_IsLogined;
    List<Friend> m_FriendList = new List<Friend>();
    List<InviteAbleFriend> m_InviteAbleList = new List<InviteAbleFriend>();
    List<Request> m_RequestList = new List<Request>();
    /// <summary>
    /// Filled together with m_RequestList in OnRequestsLoaded and read by FinishRequest to find the
    /// Graph id of the request to delete.
    /// </summary>
    Dictionary<Request, string> m_RequestIds = new Dictionary<Request, string>();
    /// <summary>
    /// Stored by LoginFacebook and called only at the end of OnInviteAbleLoaded; a later
    /// LoginFacebook replaces it.
    /// </summary>
    Action m_LoginCallback;

    void Awake()
    {
        m_sInstance = this;
        DontDestroyOnLoad(gameObject);
        questManager = new QuestManager();
        dailyGift = new DailyGift();
        // Starts the SDK here so it is under way before Start or any login request.
        FB.Init();
    }

    void Start()
    {
        m_LocalProfile.LoadLocalProfile();
        // Runs after the saved profile has been loaded on the line above.
        dailyGift.OnUserLogged();
    }

    public bool IsFacebookLogined()
    {
        return m_IsLogined;
    }

    public void LoginFacebook(Action callback)
    {
        m_LoginCallback = callback;
        // The user_friends permission is what lets OnMeLoaded's friends query return anyone.
        FB.LogInWithReadPermissions(new List<string>() { "public_profile", "user_friends" }, OnLogin);
    }

    /// <summary>
    /// Logged in: the data sync runs me, friends with their progress, invitable friends, then the
    /// upload of the local progress and the requests, and ends with DataSyncComplete.
    /// </summary>
    void OnLogin(ILoginResult result)
    {
        // Checks FB.IsLoggedIn rather than the result, so a cancelled login also ends here and
        // logs result.Error, which may be empty.
        if (!FB.IsLoggedIn)
        {
            Debug.Log("Facebook login failed: " + result.Error);
            return;
        }
        m_IsLogined = true;
        // Fires before the sync, so listeners see the logged-in state while friends are still
        // loading.
        EventManager.TriggerEvent("FacebookStatusChanged");
        LoadAvatar("me", GetMyAvatarFilePath(), "MyAvatarLoaded");
        FB.API("/me?fields=id,name", HttpMethod.GET, OnMeLoaded);
    }

    void OnMeLoaded(IGraphResult result)
    {
        if (!string.IsNullOrEmpty(result.Error))
            return;
        // Kept so OnRequestsLoaded can fill in each Request's to field.
        m_LocalProfile.m_FacebookID = (string)JsonMapper.ToObject(result.RawResult)["id"];
        FB.API("/me/friends?fields=id,name,progress", HttpMethod.GET, OnFriendsLoaded);
    }

    void OnFriendsLoaded(IGraphResult result)
    {
        if (!string.IsNullOrEmpty(result.Error))
            return;
        // Cleared before it is rebuilt, so a repeated login replaces the list instead of appending
        // to it.
        m_FriendList.Clear();
        JsonData data = JsonMapper.ToObject(result.RawResult)["data"];
        for (int i = 0; i < data.Count; i++)
        {
            Friend friend = new Friend();
            friend.id = (string)data[i]["id"];
            friend.name = (string)data[i]["name"];
            // The friend's progress is the JSON that SaveData uploads; its current level is what
            // GetFriendOnLevel compares, so a friend at level 12 shows on level 12's button.
            friend.profile = JsonMapper.ToObject<PlayerProfile>(data[i]["progress"].ToJson());
            friend.level = friend.profile.GetCurrentLevel();
            m_FriendList.Add(friend);
            // Downloads run in the background with no event; the file appears once the picture
            // arrives.
            LoadAvatar(friend.id, GetAvatarFilePathFromFacebookID(friend.id), null);
        }
        EventManager.TriggerEvent("IngameFriendLoaded");
        EventManager.TriggerEvent("FriendListUpdated");
        FB.API("/me/invitable_friends?fields=id,name", HttpMethod.GET, OnInviteAbleLoaded);
    }

    void OnInviteAbleLoaded(IGraphResult result)
    {
        if (!string.IsNullOrEmpty(result.Error))
            return;
        m_InviteAbleList.Clear();
        JsonData data = JsonMapper.ToObject(result.RawResult)["data"];
        for (int i = 0; i < data.Count; i++)
        {
            InviteAbleFriend friend = new InviteAbleFriend();
            friend.id = (string)data[i]["id"];
            friend.name = (string)data[i]["name"];
            m_InviteAbleList.Add(friend);
            LoadAvatar(friend.id, GetAvatarFilePathFromFacebookID(friend.id), null);
        }
        EventManager.TriggerEvent("InvitableLoaded");
        SaveData();
        // CheckRequest answers asynchronously, so DataSyncComplete fires before requests arrive;
        // FBMessageUpdated marks their arrival.
        CheckRequest();
        EventManager.TriggerEvent("DataSyncComplete");
        if (m_LoginCallback != null)
            m_LoginCallback();
    }

    /// <summary>
    /// Downloads a profile picture to path, then triggers eventName if there is one.
    /// </summary>
    void LoadAvatar(string id, string path, string eventName)
    {
        FB.API("/" + id + "/picture?type=square&width=200&height=200", HttpMethod.GET, (IGraphResult result) =>
        {
            // With no texture, nothing is written and no event fires, so MyAvatarLoaded is not
            // raised for that download.
            if (result.Texture == null)
                return;
            // Overwrites any earlier picture saved for the same id.
            File.WriteAllBytes(path, result.Texture.EncodeToPNG());
            if (eventName != null)
                EventManager.TriggerEvent(eventName);
        });
    }

    public void Disconnect()
    {
        FB.LogOut();
        m_IsLogined = false;
        // Emptying the lists makes the count getters return zero; avatar files already on disk
        // stay.
        m_FriendList.Clear();
        m_InviteAbleList.Clear();
        m_RequestList.Clear();
        EventManager.TriggerEvent("FacebookStatusChanged");
    }

    public string GetMyAvatarFilePath()
    {
        return Path.Combine(Application.persistentDataPath, "myAvatar.png");
    }

    public string GetAvatarFilePathFromFacebookID(string id)
    {
        // "myAvatar" maps to the player's own file; any other id, such as "42", maps to 42.png in
        // the persistent data path.
        if (id == "myAvatar")
            return GetMyAvatarFilePath();
        return Path.Combine(Application.persistentDataPath, id + ".png");
    }

    public List<string> GetFriendOnLevel(int level)
    {
        List<string> ids = new List<string>();
        foreach (Friend f in m_FriendList)
        {
            // Takes friends in list order until four are found; six friends on level 5 give the
            // first four ids.
            if (f.level == level && ids.Count < MAX_FRIEND_ON_LEVEL)
                ids.Add(f.id);
        }
        return ids;
    }

    public int GetFriendCount()
    {
        return m_FriendList.Count;
    }

    public Friend GetFriendByIndex(int i)
    {
        // No range check: i must be below GetFriendCount.
        return m_FriendList[i];
    }

    public int GetInviteAbleFriendCount()
    {
        return m_InviteAbleList.Count;
    }

    public InviteAbleFriend GetInviteAbleFriendByIndex(int i)
    {
        return m_InviteAbleList[i];
    }

    public void AskLives(List<string> ids)
    {
        // The data tag is what OnRequestsLoaded filters on: AskLive and SendLive are kept, Invite
        // is not.
        FB.AppRequest("Please send me a life!", ids, data: "AskLive", title: "Ask for lives");
    }

    public void SendLives(List<string> ids)
    {
        FB.AppRequest("Here is a life for you!", ids, data: "SendLive", title: "Send a life");
    }

    public void SendInvites(List<string> ids)
    {
        FB.AppRequest("Come and play with me!", ids, data: "Invite", title: "Let's play together");
    }

    public void CheckRequest()
    {
        // Logged out, nothing is fetched, but FBMessageUpdated still fires so listeners refresh
        // from the current list.
        if (m_IsLogined)
            FB.API("/me/apprequests?fields=id,from,data", HttpMethod.GET, OnRequestsLoaded);
        else
            EventManager.TriggerEvent("FBMessageUpdated");
    }

    /// <summary>
    /// Keeps the life requests ("SendLive", "AskLive"); other requests such as invites are not shown.
    /// </summary>
    void OnRequestsLoaded(IGraphResult result)
    {
        if (!string.IsNullOrEmpty(result.Error))
            return;
        m_RequestList.Clear();
        m_RequestIds.Clear();
        JsonData data = JsonMapper.ToObject(result.RawResult)["data"];
        for (int i = 0; i < data.Count; i++)
        {
            string kind = (string)data[i]["data"];
            if (kind != "SendLive" && kind != "AskLive")
                continue;
            Request rq = new Request();
            rq.from = (string)data[i]["from"]["id"];
            rq.fromName = (string)data[i]["from"]["name"];
            rq.to = m_LocalProfile.m_FacebookID;
            rq.data = kind;
            m_RequestList.Add(rq);
            // Stored so FinishRequest can delete this request on Facebook later.
            m_RequestIds[rq] = (string)data[i]["id"];
            LoadAvatar(rq.from, GetAvatarFilePathFromFacebookID(rq.from), null);
        }
        EventManager.TriggerEvent("FBMessageUpdated");
    }

    public int GetRequestCount()
    {
        return m_RequestList.Count;
    }

    public Request GetRequestByIndex(int i)
    {
        return m_RequestList[i];
    }

    /// <summary>
    /// Deletes the request on Facebook so it is not fetched again.
    /// </summary>
    public void FinishRequest(Request r)
    {
        // r must come from the latest OnRequestsLoaded, since the dictionary indexer throws for a
        // Request it does not hold; the delete is not awaited, and the local list drops r at once.
        FB.API("/" + m_RequestIds[r], HttpMethod.DELETE);
        m_RequestList.Remove(r);
    }

    /// <summary>
    /// Refreshes the local profile from the saved progress; logged in, it is also uploaded.
    /// </summary>
    public void SaveData()
    {
        // Reloading first makes the uploaded JSON reflect the latest saved progress.
        m_LocalProfile.LoadLocalProfile();
        if (m_IsLogined)
        {
            Dictionary<string, string> form = new Dictionary<string, string>();
            form["progress"] = m_LocalProfile.ToJsonString();
            // Posted with no callback, so the outcome of the upload is not checked.
            FB.API("/me", HttpMethod.POST, null, form);
        }
    }

    public PlayerProfile GetLocalProfile()
    {
        return m_LocalProfile;
    }

    public void UpdateDailyQuest()
    {
        questManager.Save();
    }

    public void RequestPublishAction()
    {
        // The publish_actions permission is what HasSharePermission checks for.
        FB.LogInWithPublishPermissions(new List<string>() { "publish_actions" }, OnPublishPermission);
    }

    void OnPublishPermission(ILoginResult result)
    {
        // No data sync runs here; only the login flag and the status event are refreshed.
        m_IsLogined = FB.IsLoggedIn;
        EventManager.TriggerEvent("FacebookStatusChanged");
    }

    public bool HasSharePermission()
    {
        // The && checks FB.IsLoggedIn first, so the access token is read only while logged in.
        return FB.IsLoggedIn && new List<string>(AccessToken.CurrentAccessToken.Permissions).Contains("publish_actions");
    }

    /// <summary>
    /// Posts the level passed to the player's feed; needs the publish permission.
    /// </summary>
    public void ShareStory(int level, int gamemode)
    {
        Dictionary<string, string> form = new Dictionary<string, string>();
        // The cast prints the enum name, so gamemode 2 gives "COOKIE"; a value outside zero to
        // four prints as its number.
        form["message"] = "I passed level " + level + " (" + ((LevelTargetType)gamemode) + ") in Alice!";
        FB.API("/me/feed", HttpMethod.POST, null, form);
    }
}
