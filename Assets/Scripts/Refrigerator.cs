using UnityEngine;

/// <summary>
/// Carries the player's choices from one scene to the next (the level to play, the scenes to
/// leave and to load, the start boosts picked, the last result).
/// </summary>
public class Refrigerator
{
    static Refrigerator s_Instance;

    public static Refrigerator Instance
    {
        get
        {
            if (s_Instance == null)
                s_Instance = new Refrigerator();
            return s_Instance;
        }
        set { s_Instance = value; }
    }

    public int LevelToPlay = 1;
    public bool IsEvent;
    public string NextScene = "";
    public string PreviousScene = "";
    public Vector3 previousCameraPos = new Vector3(0, 0, -10);
    public bool[] PreboostSelect = new bool[3];
    public bool HaveNewLevel;
    public bool IsLastLevelWin;
    public int SaveLevelEvent;
    public bool PlaytestEnabled;
}
