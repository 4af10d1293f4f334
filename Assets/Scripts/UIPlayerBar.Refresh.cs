/*
 * Rebuilds the leaderboard strip under m_Root on each Refresh. The previous slot objects are
 * destroyed, then the player's score (from the event or the regular table) and each friend's
 * positive score on m_Level are ranked, and one slot prefab is laid out per rank.
 */
using UnityEngine;
using System.Collections.Generic;

public partial class UIPlayerBar
{
    const int SLOT_COUNT = 5;
    const float SLOT_WIDTH = 200f;

    /// <summary>
    /// Ranks the player and the friends who played m_Level by score, highest first, then fills the
    /// free slots with virtual friends.
    /// </summary>
    public void Refresh(bool isEvent)
    {
        for (int i = 0; i < m_UIFriendList.Count; i++)
        {
            Destroy(m_UIFriendList[i].gameObject);
        }
        m_UIFriendList.Clear();

        List<Friend> players = new List<Friend>();
        Friend me = new Friend();
        me.id = "myAvatar";
        me.name = "Me";
        players.Add(me);
        int myScore = isEvent ? GameManager.Instance.GetLevelScoreEvent(m_Level) : GameManager.Instance.GetLevelScore(m_Level);
        Dictionary<Friend, int> scores = new Dictionary<Friend, int>();
        scores[me] = myScore;
        for (int i = 0; i < ProfileManager.Instance.GetFriendCount(); i++)
        {
            Friend friend = ProfileManager.Instance.GetFriendByIndex(i);
            int score = friend.profile.GetLevelScore(m_Level);
            // Friends without a score on this level are left out, while the player is always
            // listed, even at zero.
            if (score > 0)
            {
                players.Add(friend);
                scores[friend] = score;
            }
        }
        // Sorted highest first by looking up each Friend in the dictionary; List.Sort is not
        // stable, so tied players may come out in either order.
        players.Sort((a, b) => scores[b].CompareTo(scores[a]));

        // There are at least SLOT_COUNT slots: with three players, ranks 3 and 4 get virtual
        // friends; with seven players, seven slots run from x 0 to x 1200.
        for (int rank = 0; rank < Mathf.Max(SLOT_COUNT, players.Count); rank++)
        {
            GameObject slot = Instantiate(m_FriendSlotPrefab, m_Root);
            slot.transform.localPosition = new Vector3(rank * SLOT_WIDTH, 0, 0);
            UIFriendScore friendScore = slot.GetComponent<UIFriendScore>();
            if (rank < players.Count)
                friendScore.SetInfo(rank, players[rank].id, players[rank].name, scores[players[rank]], players[rank] == me);
            else
                friendScore.SetVirtualFriend(rank, 0, false);
            m_UIFriendList.Add(friendScore);
        }
    }
}
