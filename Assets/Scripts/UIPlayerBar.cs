/*
 * Keeps the level a player bar shows, along with a root, a friend slot prefab and friend score
 * entries; SetLevel stores the level, then calls Refresh for event or normal play.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;


public partial class UIPlayerBar : MonoBehaviour {

    private	int				m_Level;  
    public RectTransform	m_Root;
    public GameObject		m_FriendSlotPrefab;

    public List<UIFriendScore> m_UIFriendList = new List<UIFriendScore>();


    // Use this for initialization
    void Awake (){
	}
	
	void Start () {
    }

    void Update()
    {
	
	}

    public  void    SetLevel(int level, 
        bool isEvent
	)
    {
        m_Level = level;
			Refresh(isEvent);
    }

    public void OnDisable(){
    }
}
