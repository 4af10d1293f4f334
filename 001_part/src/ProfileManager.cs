using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

/// <summary>
/// The player's profile and the link to Facebook: login, friends and their progress, requests
/// between friends, sharing. Also holds the quests and the daily gift. Persistent.
/// </summary>
public class ProfileManager : MonoBehaviour
{
    static ProfileManager m_sInstance;

    public static ProfileManager Instance
    {
        get { return m_sInstance; }
    }

    public QuestManager questManager;
    public DailyGift dailyGift;

    PlayerProfile m_LocalProfile = new PlayerProfile();
    bool m_IsLogined;
    List<Friend> m_FriendList = new List<Friend>();
    List<InviteAbleFriend> m_InviteAbleList = new List<InviteAbleFriend>();
    List<Request> m_RequestList = new List<Request>();

    void Awake()
    {
        m_sInstance = this;
        DontDestroyOnLoad(gameObject);
        questManager = new QuestManager();
        dailyGift = new DailyGift();
    }

    void Start()
    {
        m_LocalProfile.LoadLocalProfile();
        dailyGift.OnUserLogged();
    }

    public bool IsFacebookLogined()
    {
        return m_IsLogined;
    }

    public void LoginFacebook(Action callback)
    {
        throw new NotImplementedException("issue 7");
    }

    public void Disconnect()
    {
        throw new NotImplementedException("issue 7");
    }

    public string GetMyAvatarFilePath()
    {
        return Path.Combine(Application.persistentDataPath, "myAvatar.png");
    }

    public string GetAvatarFilePathFromFacebookID(string id)
    {
        if (id == "myAvatar")
            return GetMyAvatarFilePath();
        return Path.Combine(Application.persistentDataPath, id + ".png");
    }

    public List<string> GetFriendOnLevel(int level)
    {
        List<string> ids = new List<string>();
        foreach (Friend f in m_FriendList)
        {
            if (f.level == level)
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
        throw new NotImplementedException("issue 7");
    }

    public void SendLives(List<string> ids)
    {
        throw new NotImplementedException("issue 7");
    }

    public void SendInvites(List<string> ids)
    {
        throw new NotImplementedException("issue 7");
    }

    public void CheckRequest()
    {
        if (m_IsLogined)
            throw new NotImplementedException("issue 7");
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

    public void FinishRequest(Request r)
    {
        m_RequestList.Remove(r);
    }

    /// <summary>
    /// Refreshes the local profile from the saved progress; logged in, it is also uploaded.
    /// </summary>
    public void SaveData()
    {
        m_LocalProfile.LoadLocalProfile();
        if (m_IsLogined)
            throw new NotImplementedException("issue 7");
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
        throw new NotImplementedException("issue 7");
    }

    public bool HasSharePermission()
    {
        return false;
    }

    public void ShareStory(int level, int gamemode)
    {
        throw new NotImplementedException("issue 7");
    }
}
