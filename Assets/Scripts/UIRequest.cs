/*
 * Shows one friend request with sender avatar, message and button label, and hands it on when
 * clicked.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIRequest : MonoBehaviour {

    public Text m_Text;
    public FriendAvatar m_FriendAvatar;
    public StyleText m_ButtonText;
    Request m_Request;
	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}

    public void SetInfo(Request rq) {
        m_FriendAvatar.SetFacebookID(rq.from);
        // Only SendLive and AskLive set text and label; other data leaves them as they were, but
        // the request is stored.
        if (rq.data.Equals("SendLive")) {
            m_Text.text = rq.fromName + " send you a live!!";
            m_ButtonText.SetText("Accept");
        }
        else if (rq.data.Equals("AskLive")) {
            m_Text.text = rq.fromName + " ask you for a live!!";
            m_ButtonText.SetText("Send");
        }
        m_Request = rq;
    }

    public void OnClick() {
        SoundManager.Instance.PlayButtonClick();
        // UIPanelMessage sits three parents above this row and receives the row and its request.
        transform.parent.parent.parent.GetComponent<UIPanelMessage>().OnFinishRequest(this.gameObject, m_Request);
    }
}
