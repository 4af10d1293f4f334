/*
 * Shows a friend's avatar on either a UI Image or a SpriteRenderer on the same object.
 * SetFacebookID only records the id, and the next Update starts the load coroutine. That coroutine
 * waits until the avatar file exists, takes the texture from AvatarTextureManager and wraps it in
 * a centered sprite.
 */
using UnityEngine;
using System.Collections;
using System.IO;

public class FriendAvatar : MonoBehaviour {

    private string m_FacebookID;
    private bool needLoadAvatar = false;

    public Sprite m_UnknowSprite;
    public Texture2D m_Texture;
	// Use this for initialization
	void Start () 
    {

	}
	
	// Update is called once per frame
	void Update () 
    {
        if (needLoadAvatar)
        {
            // Cleared right after starting, so each SetFacebookID call starts one load.
            StartCoroutine(LoadAvatar());
            needLoadAvatar = false;
        }
	}

    public void SetFacebookID(string id)
    {
        m_FacebookID = id;
        needLoadAvatar = true;
    }

    public void SetSprite(Sprite s)
    {
        if (GetComponent<UnityEngine.UI.Image>())
            GetComponent<UnityEngine.UI.Image>().sprite = s;
        else
            GetComponent<SpriteRenderer>().sprite = s;
    }

    private IEnumerator LoadAvatar()
    {
		if (m_FacebookID.Equals ("myAvatar")) 
		{

			if (GetComponent<UnityEngine.UI.Image> ())
				GetComponent<UnityEngine.UI.Image> ().sprite = m_UnknowSprite;
			else
				GetComponent<SpriteRenderer> ().sprite = m_UnknowSprite;
		}
		
        string path = ProfileManager.Instance.GetAvatarFilePathFromFacebookID(m_FacebookID);

        // Polls once per frame, with no time limit, until the file appears.
        while (!File.Exists(path))
        {
            yield return Yielders.EndOfFrame;
        }

        // A local, not the m_Texture field, so the field stays null and OnDestroy does not
        // destroy the shared cached texture.
        Texture2D texture = AvatarTextureManager.LoadTexture(path);
        Sprite s = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2(0.5f,0.5f));

        if (GetComponent<UnityEngine.UI.Image>())
		{
            GetComponent<UnityEngine.UI.Image>().sprite = s;
		}
        else
        {
			
            GetComponent<SpriteRenderer>().sprite = s;
            float AvatarSize = 80;
            // Scaling by 80 over the texture width makes the displayed size independent of the
            // width. The Frame child gets 1 / scale, so a 160-wide texture gives a scale of 0.5
            // and a frame of 2.0, keeping the frame's overall size fixed.
            float scale = AvatarSize / texture.width;
            transform.localScale = new Vector3(scale, scale, scale);
			transform.Find ("Frame").localScale = new Vector3 (2.5f / scale * 0.4f, 2.5f / scale *0.4f, 2.5f / scale * 0.4f);
        }
    }

    public void OnDestroy()
    {
        if (m_Texture != null)
        {
            DestroyImmediate(m_Texture, true);
        }
    }
}
