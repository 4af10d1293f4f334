using UnityEngine;
using UnityEngine.UI;

public class UIFreeSpinTimer : MonoBehaviour
{
  private Text m_Text;
  
	//Use this for initialization
	  void Start () {
    m_Text = GetComponent<Text>();
	}

  //Update is called once per frame
  void Update()
  {
    int freeSpin = GameManager.Instance.GetFreeSpin();

    if (freeSpin > 0)
    {
      m_Text.text = "Free Spin Avaiable!";
    }
    else
    {
      // Polled every frame. The line break puts the countdown on a second line.
      m_Text.text = "Next free spin\r\nin " + GameManager.Instance.GetTimeToNextFreeSpin();
    }
  }
}
