/*
 * Opens another game's store page when the promo bubble is pressed, and picks the page from the
 * platform the game runs on.
 */
using UnityEngine;

public class UICrossPromo : MonoBehaviour
{
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }

    public void OnOpenBubble()
    {
        // Android and every platform other than iPhone open the same page; only the iPhone player
        // opens the other one.
        if(Application.platform == RuntimePlatform.Android)
        {
            Application.OpenURL("https://play.google.com/store/apps/details?id=com.example.promogame");
        }else if(Application.platform == RuntimePlatform.IPhonePlayer)
        {
            Application.OpenURL("https://itunes.apple.com/us/app/promo-game/id0000000000?ls=1&mt=8");
        }
        else
        {
            Application.OpenURL("https://play.google.com/store/apps/details?id=com.example.promogame");
        }
    }

        

}
