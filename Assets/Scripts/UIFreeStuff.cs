/*
 * Handles the free-coin offers. Each button acts only while its free-stuff status slot reads 0,
 * and then marks that slot: 0 for the Facebook like, 1 for sharing. Sharing opens a Facebook share
 * dialog, and OnShareCallback adds 10 coins only when the share completes.
 */
using UnityEngine;
using LitJson;
using Facebook.Unity;

public class UIFreeStuff : MonoBehaviour
{
	public void OnLikeFB()
	{
		SoundManager.Instance.PlayButtonClick();
		
		if (GameManager.Instance.GetFreeStuffStatus(0) == 0)
		{
			GameManager.Instance.SetFreeStuffStatus(0);
		}
	}
	
	public void OnShare()
	{
		SoundManager.Instance.PlayButtonClick();
		
		if (GameManager.Instance.GetFreeStuffStatus(1) == 0)
		{
			GameManager.Instance.SetFreeStuffStatus(1);
			FB.ShareLink(new System.Uri("http://www.studio.example"), "Alice", callback: (IShareResult result) => OnShareCallback(result.Cancelled ? "cancelled" : "completed"));
		}
	}
	
	public void OnShareCallback(string message)
	{
		if (message == "completed")
		{
			GameManager.Instance.AddCoin(10);
		}
		
		if (message == "cancelled")
		{
		}
	}
	
	public void OnShareFacebookCallback(int responseCode, string responseMessage)
	{
	}
	
	public void PlayCloseSound()
	{
		SoundManager.Instance.PlayButtonClick ();
	}
}
