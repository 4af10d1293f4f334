/*
 * Central audio player that survives scene loads and is reached through the static Instance. Sound
 * effects are gated by the sound setting and music by the music setting, and any GameManager state
 * other than 1 counts as off. One-shot effects go through AudioSource.PlayClipAtPoint at this
 * object's position. Rolling ball, candy blast, win and the two background tracks use their own
 * AudioSources so they can be stopped, repitched or faded. Music transitions are one-second
 * coroutines that move volumes toward a 0.8 ceiling, and a "MusicChange" event reapplies the music
 * setting to the current scene.
 */
using UnityEngine;
using System.Collections;

public class SoundManager : MonoBehaviour
{
    public	AudioClip		m_CharacterAppearClip;
	public	AudioClip		m_StarBonusClip;
    public AudioClip        m_CandyDropDown;
    public AudioClip        m_ButterFlyStart;
    public AudioClip        m_ButterFlyEnd;
    public AudioClip        m_CoockieCrack;
    public AudioClip        m_DissapointOrder;
    public AudioClip        m_DissapointTwin;
    public AudioClip        m_DissapointFish;
    public AudioClip        m_DissapointQueen;
    public AudioClip        m_SpawnJam;
    public AudioClip        m_MatchWrong;
    /// <summary>
    /// PlayBoostBounce picks one of these at random on each call, so the array needs at least one
    /// clip.
    /// </summary>
    public AudioClip[]      m_BoostBouncClip;
    /// <summary>
    /// PlayInGameBG picks one of these at random each time it starts the in-game track, so turning
    /// music back on can change the song.
    /// </summary>
    public AudioClip[]      m_PlaySceneBGClips;
	/// <summary>
	/// Background track for the ProgMap scene. Its volume is set by the fade coroutines and
	/// OnMusicChange, up to 0.8.
	/// </summary>
	public	AudioSource		m_ProgmapBG;
	public	AudioSource		m_PlaySceneBG;
	public	AudioSource		m_RollingBall;
    /// <summary>
    /// Kept as its own source so PlayCandyBlast can raise its pitch across quick successive blasts.
    /// </summary>
    public	AudioSource		m_CandyBlast;
	/// <summary>
	/// The fades set this source's volume to 0, so PlayWinEffect puts it back to 1 before playing.
	/// </summary>
	public	AudioSource		m_WinSound;
	public	AudioClip		m_Starup;
	public	AudioClip		m_Win;
	public	AudioClip		m_StripExplode;
	public	AudioClip		m_UseBoost;
    public	AudioClip		m_Strip;
    public AudioClip        m_Wrapped;
    /// <summary>
    /// PlayAfterEat chooses one of these at random.
    /// </summary>
    public AudioClip[]      m_AfterEat;
    public AudioClip        m_CheshireAppear;
    public AudioClip        m_Chocolate;
    public AudioClip        m_FlamingoEat;
    public AudioClip        m_NoMove;
    public AudioClip        m_SwapCandy;
    public AudioClip        m_RainBowCombo;
    public AudioClip        m_StarEffect;
	public AudioClip		m_CollectFish;
	public AudioClip		m_RandomTile;
    public AudioClip        m_Lose;
    public AudioClip        m_StartUseBoost;
    public AudioClip        m_Sweet;
    public AudioClip        m_Delicious;
    public AudioClip        m_Wonderful;
    public AudioClip        m_Fantastic;
    public AudioClip        m_NoMoveVoice;
    public AudioClip        m_Juicy;
    public AudioClip        m_SpinSound;
    public AudioClip        m_WrappedSound;
    public AudioClip        m_FiveMatch;
    public AudioClip        m_BossLose;
    public AudioClip        m_ChillyCollected;
    public AudioClip        m_FriendRescued;
    public AudioClip        m_CookieCollected;
    public AudioClip        m_SpinWinSound;
    public AudioClip        m_BossHurt;
    public AudioClip        m_ChickenStart;
    public AudioClip        m_ChickenStep;
    public AudioClip        m_ChickenEnd;


	/// <summary>
	/// Set in Awake and null before any Awake has run. A later instance's Awake replaces it.
	/// </summary>
	static private	SoundManager	m_sInstnace = null;
    /// <summary>
    /// Cleared when a strip explosion plays and set again by OnWaitingNextStripEffect after the
    /// Yielders.Get(0.1f) wait.
    /// </summary>
    private         bool            IsReadyStrip = true;
    /// <summary>
    /// Time.time of the last drop sound that actually played.
    /// </summary>
    private         float           lastDropTime = 0;
    private         float           lastWrappedTime = 0;
    /// <summary>
    /// Time.time of the previous candy blast, used to decide whether the pitch keeps rising.
    /// </summary>
    private         float           lastTimePlayCandyBlast;

	static public SoundManager Instance
	{
		get { return m_sInstnace; }
	}

	bool IsSoundOn
	{
		get
		{
			return GameManager.Instance.GetSoundState() == 1;
		}
	}

	bool IsMusicOn
	{
		get
		{
			return GameManager.Instance.GetMusicState() == 1;
		}
	}

	/// <summary>
	/// DontDestroyOnLoad keeps the background sources playing through scene changes. The listener
	/// makes OnMusicChange run when the music setting flips.
	/// </summary>
	void Awake()
	{
		m_sInstnace = this;
		GameObject.DontDestroyOnLoad(gameObject);

		EventManager.StartListening("MusicChange", OnMusicChange);
	}
    public AudioClip        m_ButtonClick;	
    /// <summary>
    /// Plays the AudioSource on this same GameObject and is gated by the music setting, not the
    /// sound setting.
    /// </summary>
    public void PlayOpenSound()
    {
        if (IsMusicOn)
        {
            GetComponent<AudioSource>().Play();
        }
    }

	public void PlayMainMenuBG()
	{
        if(IsMusicOn)
		    m_ProgmapBG.Play();
	}

	/// <summary>
	/// Integer Random.Range excludes the upper bound, so with three clips rand is 0, 1 or 2. The
	/// array must not be empty.
	/// </summary>
	public void PlayInGameBG(){
		if (IsMusicOn) {
			int rand = Random.Range (0, m_PlaySceneBGClips.Length);
			m_PlaySceneBG.clip = m_PlaySceneBGClips [rand];
			m_PlaySceneBG.Play ();
		}
	}

	public void FadeFromProgMapToGame()
	{
		// Started without checking the music setting, unlike the other fades; the coroutine itself
		// holds both tracks at 0 while music is off.
		this.StartCoroutine (coFadeFromProgMapToGame());
	}

	private IEnumerator coFadeFromProgMapToGame()
	{
		float progVol = 1f;
		float ingameVol = 0f;
        float time = 0f;
		// time accumulates frame time, so the crossfade lasts about one second. At time 0.25 the
		// map track is at 0.75×0.8=0.6 and the in-game track at 0.25×0.8=0.2.
		while (time < 1f) 
        {
            time += Time.deltaTime;
			progVol = 1f * (1f - time);
			ingameVol = 1f * time;	

			// Muted on every frame, so any win jingle still playing stays silent through the whole
			// fade.
			m_WinSound.volume = 0f;
            if (IsMusicOn)
            {
                m_ProgmapBG.volume = progVol * 0.8f;
                m_PlaySceneBG.volume = ingameVol * 0.8f;
            }
            else
            {
                m_ProgmapBG.volume = 0f;
                m_PlaySceneBG.volume = 0f;
            }

            // Only volumes change here, so both tracks must already be playing, for example
            // started by PlayMainMenuBG and PlayInGameBG.
            yield return Yielders.EndOfFrame;
		};
	}

	public void FadeFromGameToProgMap()
	{
		if (IsMusicOn) {
			this.StartCoroutine (coFadeFromGameToProgMap ());
		}
	}

	private IEnumerator coFadeFromGameToProgMap()
	{
		float progVol = 0f;
		// Fades from the in-game track's current volume rather than from 1. Starting from 0.8, it
		// is at 0.4 when time reaches 0.5.
		float startIngame = m_PlaySceneBG.volume;
		float ingameVol = startIngame;
		float winVol = 1f;
		float time = 0f;
		while (time < 1f) {
			time += Time.deltaTime;
			progVol = 1f * time;
			ingameVol = startIngame * (1f - time);
			// The win jingle fades from full volume to silence over the same second.
			winVol = 1f * (1f - time);
            if (IsMusicOn)
            {
                m_ProgmapBG.volume = progVol * 0.8f;
                // startIngame already holds the 0.8 music level.
                m_PlaySceneBG.volume = ingameVol;
                m_WinSound.volume = winVol;
            }
            else
            {
                m_ProgmapBG.volume = 0f;
                m_PlaySceneBG.volume = 0f;
                m_WinSound.volume = 0f;
            }
			yield return Yielders.EndOfFrame;
		};
		// After the fade the win source is stopped and zeroed, which is why PlayWinEffect sets its
		// volume before playing.
		m_WinSound.Stop ();
		m_WinSound.volume = 0f;
	}

	public void FadeOutInGame()
	{
		if (IsMusicOn) {
			this.StartCoroutine (coFadeOutInGame ());
		}
	}
    
	private IEnumerator coFadeOutInGame()
	{
		// Fades only the in-game track, from 0.8 toward 0 over about a second. The track is not
		// stopped at the end.
		float ingameVol = 1f;
		float time = 0f;
		while (time < 1f) {
			time += Time.deltaTime;
			ingameVol = 1f * (1f - time);
			if (IsMusicOn) {
				m_PlaySceneBG.volume = ingameVol * 0.8f;
			} else {
				m_PlaySceneBG.volume = 0f;
			}
			yield return Yielders.EndOfFrame;
		};
	}

    public void PlayCharacterAppear()
    {
        if(IsSoundOn)
			AudioSource.PlayClipAtPoint(m_CharacterAppearClip, transform.position, 1f);
    }
	public void PlayStarBonus()
	{
		if(IsSoundOn)
			AudioSource.PlayClipAtPoint(m_StarBonusClip, transform.position, 1f);
	}

    public void PlayBoostBounce()
    {
        if(IsSoundOn)
        AudioSource.PlayClipAtPoint(m_BoostBouncClip[Random.Range(0, m_BoostBouncClip.Length)], transform.position, 1);
    }

    public void PlayCandyDropDown()
    {
        // A drop played at Time.time 10.0 blocks further drops until after 10.3. Blocked calls are
        // discarded rather than queued and do not move the timestamp.
        if (IsSoundOn && Time.time - lastDropTime > 0.3f)
        {
            AudioSource.PlayClipAtPoint(m_CandyDropDown, transform.position, 1);            
            lastDropTime = Time.time;
        }
    }

	public void PlayButterFlyStart()
	{
		if(IsSoundOn)
			AudioSource.PlayClipAtPoint(m_ButterFlyStart, transform.position, 1);
	}

	public void PlayButterFlyEnd()
	{
		if(IsSoundOn)
			AudioSource.PlayClipAtPoint(m_ButterFlyEnd, transform.position, 1);
	}

    public void PlayCookieCrack()
    {
    }

    public void PlayCandyBlast()
    {
		if (IsSoundOn) {
			// Blasts less than 2 s apart raise the pitch by 0.1 each, clamped to 1–1.3, so a quick
			// chain plays at 1.0, 1.1, 1.2, 1.3, 1.3. A gap of 2 s or more resets the pitch to 1.
			if (Time.time - lastTimePlayCandyBlast < 2f) {
				m_CandyBlast.pitch += 0.1f;
				m_CandyBlast.pitch = Mathf.Clamp (m_CandyBlast.pitch, 1f, 1.3f);
			} else {
				m_CandyBlast.pitch = 1f;
			}
			// Updated on every blast that plays, so a steady stream of blasts under 2 s apart
			// stays at the top pitch.
			lastTimePlayCandyBlast = Time.time;
			m_CandyBlast.Play ();
		}
    }

    public void PlayDisappointOrder()
    {
        if (IsSoundOn)
            AudioSource.PlayClipAtPoint(m_DissapointOrder, transform.position, 1);
    }

    public void PlayDisappointTwin()
    {
        if (IsSoundOn)
            AudioSource.PlayClipAtPoint(m_DissapointTwin, transform.position, 1);
    }

    public void PlayDisappointFish()
    {
        if (IsSoundOn)
            AudioSource.PlayClipAtPoint(m_DissapointFish, transform.position, 1);
    }

    public void PlayDisappointQueen()
    {
        if (IsSoundOn)
            AudioSource.PlayClipAtPoint(m_DissapointQueen, transform.position, 1);
    }

    public void PlayMatchWrong()
    {
        if (IsSoundOn)
            AudioSource.PlayClipAtPoint(m_MatchWrong, transform.position, 1);
    }

    public void PlaySpawnJam()
    {
        if (IsSoundOn)
            AudioSource.PlayClipAtPoint(m_SpawnJam, transform.position, 1);
    }

	public void PlayRollingBall()
	{
		if (IsSoundOn) {
			// Uses the dedicated source so that StopRollingBall can end the sound.
			m_RollingBall.Play ();
		}
	}

	/// <summary>
	/// Stops whether sound is on or not, so a roll started before sound was turned off ends too.
	/// </summary>
	public void StopRollingBall()
	{
		m_RollingBall.Stop ();
	}
	public void PlayStarUp()
	{
		if (IsSoundOn) {
			AudioSource.PlayClipAtPoint (m_Starup, transform.position, 1f);
		}
	}

	public void PlayWinEffect()
	{
		if (IsSoundOn) {
            m_WinSound.volume = 1f;
			m_WinSound.Play ();
		}
		// The music fade does not depend on the sound setting. With sound off and music on, the
		// in-game track still fades.
		if (IsMusicOn) {
            FadeOutInGame();
        }
	}

	public void PlayStripEffect()
	{
		if (IsSoundOn) {
            // Strip explosions that arrive while the flag is clear are discarded. The one that
            // plays is at half volume.
            if (IsReadyStrip)
            {

                IsReadyStrip = false;
                AudioSource.PlayClipAtPoint(m_StripExplode, transform.position, 0.5f);
                this.StartCoroutine(OnWaitingNextStripEffect());
            }
		}
	}
    /// <summary>
    /// Re-arms PlayStripEffect when the wait ends. It runs as a coroutine on this component, so it
    /// needs the GameObject to stay active.
    /// </summary>
    private IEnumerator OnWaitingNextStripEffect()
    {
        yield return Yielders.Get(0.1f);
        IsReadyStrip = true;
    }
	public void PlayUseBoost()
	{
		if (IsSoundOn) {
			AudioSource.PlayClipAtPoint (m_UseBoost, transform.position, 1f);
		}
	}

	public void PlayStrip()
	{
		if (IsSoundOn) {
			AudioSource.PlayClipAtPoint (m_Strip, transform.position, 1f);
		}
	}

    public void PlayWrapped()
    {
        if (IsSoundOn)
            AudioSource.PlayClipAtPoint(m_Wrapped, transform.position, 1);
    }

	public void PlayAfterEat()
	{
		if (IsSoundOn) {
			AudioSource.PlayClipAtPoint (m_AfterEat[Random.Range(0, m_AfterEat.Length)], transform.position, 1f);
		}
	}

    public void PlayCheshireAppear()
    {
		if (IsSoundOn) {
			AudioSource.PlayClipAtPoint (m_CheshireAppear, transform.position, 1f);
		}
    }

    public void PlayChocolate()
    {
		if (IsSoundOn) {
			AudioSource.PlayClipAtPoint (m_Chocolate, transform.position, 1f);
		}
    }

    public void PlayFlamingoEat()
    {
		if (IsSoundOn) {
			AudioSource.PlayClipAtPoint (m_FlamingoEat, transform.position, 1f);
		}
    }

	public void PlayNoMove()
	{
		if (IsSoundOn) {
			AudioSource.PlayClipAtPoint (m_NoMove, transform.position, 1f);
		}
	}

	public void PlaySwapCandy()
	{
		if (IsSoundOn) {
			AudioSource.PlayClipAtPoint (m_SwapCandy, transform.position, 1f);
		}
	}

    public void PlayRainbowBomb()
    {
		if (IsSoundOn) {
			AudioSource.PlayClipAtPoint (m_RainBowCombo, transform.position, 1f);
		}
    }

    public void PlayStarEffect()
    {
        if (IsSoundOn)
        {
            AudioSource.PlayClipAtPoint(m_StarEffect, transform.position, 1f);
        }
    }

    public void OnMusicChange()
    {
        if (IsMusicOn)
        {
            // Only the ProgMap and PlayScene scenes have a track to restart. In any other scene,
            // turning music on changes nothing here.
            if (UnityEngine.SceneManagement.SceneManager.GetActiveScene().name.Equals("ProgMap"))
            {
                m_ProgmapBG.volume = 0.8f;
                // AudioSource.Play restarts the track from the beginning. In PlayScene a different
                // random clip may be chosen.
                PlayMainMenuBG();
            }
            else if (UnityEngine.SceneManagement.SceneManager.GetActiveScene().name.Equals("PlayScene"))
            {
                m_PlaySceneBG.volume = 0.8f;
                PlayInGameBG();
            }
        }
        else
        {
            // Turning music off only mutes both tracks and does not stop them, so turning it back
            // on calls Play again.
            m_ProgmapBG.volume = 0f;
            m_PlaySceneBG.volume = 0f;
        }
    }

	public void PlayCollectFish()
	{
		if (IsSoundOn) {
			AudioSource.PlayClipAtPoint (m_CollectFish, transform.position, 1f);
		}
	}

	public void PlayRandomTile()
	{
		if (IsSoundOn) {
			AudioSource.PlayClipAtPoint (m_RandomTile, transform.position, 1f);
		}
	}

    public void PlayLoseAnimation()
    {
        if (IsSoundOn)
        {
            AudioSource.PlayClipAtPoint(m_Lose, transform.position, 1f);
        }
    }

    public void PlayStartuseBooster()
    {
        if (IsSoundOn)
        {
            AudioSource.PlayClipAtPoint(m_StartUseBoost, transform.position, 1f);
        }
    }

    public void PlayButtonClick()
    {
        if (IsSoundOn)
            AudioSource.PlayClipAtPoint(m_ButtonClick, transform.position, 1);
    }

    public void PlaySweet()
    {
        if (IsSoundOn)
        {
            
        }
    }

    public void PlayDelicious()
    {
        if (IsSoundOn)
        {

        }
    }

    public void PlayWonderful()
    {
        if (IsSoundOn)
        {
        }
    }

    public void PlayFantastic()
    {
        if (IsSoundOn)
        {

        }
    }

    public void PlayNoMoveVoice()
    {
        if (IsSoundOn)
        {

        }
    }

    public void PlayJuicy()
    {
        if (IsSoundOn)
        {

        }
    }

    public void PlaySpin()
    {
        if (IsSoundOn)
        {
            AudioSource.PlayClipAtPoint(m_SpinSound, transform.position, 1);
        }
    }

    public void PlayWrappedExplosion()
    {
		// Plays the same clip as PlayWrapped, but is throttled to one play per 0.3 s with its own
		// timestamp, separate from the drop throttle.
		if (IsSoundOn && Time.time - lastWrappedTime > 0.3f) {
			AudioSource.PlayClipAtPoint (m_Wrapped, transform.position, 1);
			lastWrappedTime = Time.time;
		}
    }

    public void PlayFiveMatch()
    {
        if (IsSoundOn)
        {
            AudioSource.PlayClipAtPoint(m_FiveMatch, transform.position, 1);
        }
    }

    public void PlayFriendRescued()
    {
        if (IsSoundOn)
        {
            AudioSource.PlayClipAtPoint(m_FriendRescued, transform.position, 1);
        }
    }

    public void PlayCookieCollected()
    {
        if (IsSoundOn)
            AudioSource.PlayClipAtPoint(m_CookieCollected, transform.position, 1);
    }

    public void PlaySpinWinSound()
    {
        if (IsSoundOn)
        {
            AudioSource.PlayClipAtPoint(m_SpinWinSound, transform.position, 1);
        }
    }
    public void PlayBossLoseSound()
    {
        if (IsSoundOn)
            AudioSource.PlayClipAtPoint(m_BossLose, transform.position, 1);
    }

    public void PlayBossHurtSound()
    {
        if (IsSoundOn)
            AudioSource.PlayClipAtPoint(m_BossHurt, transform.position, 1);
    }

    public void PlayCollectChilly()
    {
        if (IsSoundOn)
            AudioSource.PlayClipAtPoint(m_ChillyCollected, transform.position, 1);
    }

    public void PlayChickenStartSound()
    {
        if (IsSoundOn)
            AudioSource.PlayClipAtPoint(m_ChickenStart, transform.position, 1);
    }

    public void PlayChickenEndSound()
    {
        if (IsSoundOn)
            AudioSource.PlayClipAtPoint(m_ChickenEnd, transform.position, 1);
    }

    public void PlayChickenStepSound()
    {
        if (IsSoundOn)
            AudioSource.PlayClipAtPoint(m_ChickenStep, transform.position, 1);
    }
}
