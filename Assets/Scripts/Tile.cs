/*
 * Runs one board piece in a match-three board: its kind and color, the child objects that draw
 * special kinds, its fall along a route of points, and how it breaks, scores and leaves the board.
 * The board queues points with AddRoute and calls StartMoveToOwner; while the piece is neither
 * falling nor flying, LateUpdate eases it onto its cell's anchor. StartExplode chooses a coroutine
 * by kind: multi-hit kinds lose a level and stay, and the rest run Explode, which unlinks the
 * piece from its cell, scores it, and then flies it to a mission target or plays its break
 * animation before returning it to the pool. SetTile changes kind by tearing down the old kind's
 * child object before building the new one. Per-round flags block repeat explosions until the
 * caller clears them.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Tile : MonoBehaviour
{
    /// <summary>
    /// The cell this piece sits on. SetOwner links both directions and Explode clears both sides,
    /// so null means the piece is off the board: falling in, flying, or gone.
    /// </summary>
    public Cell m_CellOwner;

    public Color[] m_TileColor;

    /// <summary>
    /// Color index for colored kinds (0 to 5 in coChangeColor) and the index into the sprite
    /// arrays. SetTile stores -1 for most uncolored kinds and 6 for chocolate balls. Cheshire and
    /// gift box pieces reuse this field as the countdown or hit points shown on their label.
    /// </summary>
    public int m_Color;

    public int m_Level;

    public TileType m_Type;

    /// <summary>
    /// True while an explosion coroutine runs; StartExplode starts no new one until it clears.
    /// </summary>
    bool m_IsExploding = false;

    /// <summary>
    /// SetTile indexes these arrays with m_Color; the ice cube array needs one sprite for each of
    /// the four levels.
    /// </summary>
    public Sprite[] m_NormalSprites;
    public Sprite[] m_VerticalSprites;
    public Sprite[] m_HorizonalSprites;
    public Sprite[] m_WrappedSprites;
    public Sprite m_BombSprites;
    public Sprite m_ButterFlySprites;
    public Sprite m_NutellaSprites;
    public Sprite[] m_IceCubeSprite;
    public Sprite m_JamSprite;
    public Sprite m_RandomSprite;
    public Sprite m_ChesireSprite;
    public Sprite m_ChocolateSprite;
    public Sprite m_ChocolateBallSprite;
    public Sprite m_GreenJellySprite;
    public Sprite m_ChickenFlySprite;
    public Sprite m_ChickenTargetSprite;
    /// <summary>
    /// Prefabs that the Add helpers instantiate as children of this piece, so each child moves with
    /// it.
    /// </summary>
    public GameObject m_ChickenPrefab;
    public GameObject m_JellySplashPrefab;
    public GameObject m_SpiderPrefab;
    public GameObject m_CandyBagPrefab;
    public GameObject m_FairyPrefab;
    public GameObject m_CreamCakePrefab;
    public GameObject m_ButterFlyPrefab;
    public GameObject m_GiftBoxPrefab;

    /// <summary>
    /// Fall speed in units per second at the start of each MoveToOwner. m_Accelerator is added per
    /// second, so after 0.5 s of falling the speed is 8 + 20 × 0.5 = 18.
    /// </summary>
    float m_StartSpeed = 8f;
    float m_Speed = 0;
    float m_Accelerator = 20f;

    /// <summary>
    /// Route points in visiting order; the last entry is where the fall ends.
    /// </summary>
    List<Vector3> m_RouteList = new List<Vector3>();
    List<bool> m_RouteShadow = new List<bool>();

    /// <summary>
    /// Turns of stun left. Stun sets it to 2 and each RemoveStun takes one off, so a stunned gift
    /// box recovers after two calls.
    /// </summary>
    int m_StunStatus = 0;

    bool m_IsMoving = false;
    /// <summary>
    /// Set while a wrapped piece waits for its second blast. It keeps Explode from sending the
    /// piece to a mission target, and it skips the landing animation and sound in MoveToOwner.
    /// </summary>
    public bool m_IsToBeExplode = false;
    public bool m_ExplosionLock = false;
    public bool m_IsInComboList = false;
    bool m_IsFlying = false;

    /// <summary>
    /// Set once StartExplode has passed its round check. Later calls only reach the
    /// nearby-explosion step until the flag is cleared through ExplodedThisRound or Reset, which is
    /// how a wrapped piece gets its second pass.
    /// </summary>
    bool m_IsExplodedThisRound = false;
    /// <summary>
    /// Limits the board's ExplodeNearby call to once per piece until the flag is cleared.
    /// </summary>
    bool m_IsExplodeNearByThisRound = false;
    /// <summary>
    /// True between the two blasts of a wrapped piece. While it is set, Explode leaves the piece on
    /// its cell and does not return it to the pool.
    /// </summary>
    public bool m_IsWaitingExplosionTwice = false;

    /// <summary>
    /// Child component for the current kind; it stays null unless that kind's child has been built.
    /// </summary>
    JellySplash m_JellySplash;

    Spider m_Spider;

    CandyBag m_CandyBag;

    public Fairy m_Fairy = null;

    CreamCake m_CreamCake;

    Chicken m_Chicken;

    GiftBox m_GiftBox;
    
    /// <summary>
    /// Shaders swapped onto the cake's renderer by DisableMask (default) and EnableMask (masked).
    /// </summary>
    public Shader m_SkeletonDefaultShader;
    public Shader m_SkeletonWithMaskShader;

    public bool IsStunning { get { return m_StunStatus > 0; } }

    /// <summary>
    /// Static, so one delay is shared by every piece. Each piece that slides and then flies in
    /// Explode adds 0.1 s before reading it, so after the board sets it (for example to 0)
    /// successive pieces take off 0.1 s apart.
    /// </summary>
    public static float DelayFly { set { m_DelayFly = value; } }

    public GameObject m_FxButterFly;
    int m_SubColor = 0;

    GameObject m_SoundExplosionTwice = null;
    GameObject m_Butterfly = null;

    public bool IsMoving { get { return m_IsMoving; } set { m_IsMoving = value; } }
    public bool IsToBeExplode { get { return m_IsToBeExplode; } set { m_IsToBeExplode = value; } }
    public bool ExplosionLock { get { return m_ExplosionLock; } set { m_ExplosionLock = value; } }
    public bool IsInComboList { get { return m_IsInComboList; } set { m_IsInComboList = value; } }
    public bool IsFlying { get { return m_IsFlying; } set { m_IsFlying = value; } }
    public bool ExplodedThisRound { get { return m_IsExplodedThisRound; } set { m_IsExplodedThisRound = value; } }
    public bool ExplodeNearByThisRound { get { return m_IsExplodeNearByThisRound; } set { m_IsExplodeNearByThisRound = value; } }

    void Start()
    {
        
    }

    /// <summary>
    /// Returns movement, route, explosion and stun state to defaults, and restores unit scale and
    /// the masked material, so a piece taken from the pool starts clean. Kind, color and child
    /// objects are left alone; SetTile handles those.
    /// </summary>
    public void Reset()
    {
        m_IsMoving = false;
        m_RouteList.Clear();
        m_RouteShadow.Clear();
        m_IsToBeExplode = false;
        m_IsExploding = false;
        m_IsInComboList = false;
        m_IsWaitingExplosionTwice = false;
        m_IsExplodedThisRound = false;
        m_IsExplodeNearByThisRound = false;
        m_ExplosionLock = false;
        m_StunStatus = 0;
        transform.localScale = new Vector3(1f, 1f, 1f);
        
        GetComponent<Animator>().enabled = true;
        // Clears a pending Random trigger set by coChangeColor so it does not fire on the reused
        // piece.
        GetComponent<Animator>().ResetTrigger("Random");
        
        // The reset animation is skipped in playtest runs and when no GameManager instance exists.
        if (GameManager.Instance && !GameManager.Instance.BoardInstance.IsPlaytest)
        {
            GetComponent<Animator>().Play("reset", 0, 0);
        }

        EnableMask();
    }

    /// <summary>
    /// Turns the piece into a fairy carrying a virtual friend of the given type; only type is
    /// passed on to the fairy. Teardown of the old kind matches SetTile, except that a chicken also
    /// gets its mask restored. When the old kind was FAIRY, RemoveFairy runs first, so a fresh
    /// fairy is created. Unlike AddFairy, this path does not register the fairy with the mission
    /// manager.
    /// </summary>
    public void SetAsFairy(bool isFacebookFriend, string uid, int type)
    {
		if (m_Type == TileType.JELLY_SPLASH)
		{
			this.RemoveJellySplashTile();
		}

		if (m_Type == TileType.SPIDER)
		{
			this.RemoveSpiderTile();
		}

		if (m_Type == TileType.CANDYBAG)
		{
			this.RemoveCandyBag();
		}

		if (m_Type == TileType.FAIRY)
		{
			this.RemoveFairy();
		}

		if (IsCreamCake())
		{
			this.RemoveCreamCake();
		}

        if (IsButterFly())
        {
            this.RemoveButterfly();
        }

        if (IsChicken())
        {
            this.RemoveChicken();
            EnableMask();
        }

        if (IsGiftBox())
        {
            RemoveGiftBox();
        }
        m_Type = TileType.FAIRY;
        m_Color = 0;
        // No sprite is needed because the fairy child draws the piece.
        transform.Find("TileImage").GetComponent<SpriteRenderer>().sprite = null;
        if (m_Fairy == null)
        {
            GameObject go = Instantiate(m_FairyPrefab, transform.position, Quaternion.identity);
            go.transform.parent = this.transform;
            m_Fairy = go.GetComponent<Fairy>();
            m_Fairy.SetVirtualFriend(type);
        }
    }

    /// <summary>
    /// Changes the piece to a new kind and color. Each kind-specific child (jelly, spider, bag,
    /// fairy, cake, butterfly, chicken, gift box) belonging to the current kind is destroyed first.
    /// m_Type and m_Color are then stored before the switch, because AddCreamCake reads m_Type and
    /// AddCandyBag reads m_Color. The switch picks the sprite and, for most uncolored kinds,
    /// overwrites the color with -1.
    /// </summary>
    public void SetTile(TileType type, int color = 0)
    {
        if (m_Type == TileType.JELLY_SPLASH)
        {
            this.RemoveJellySplashTile();
        }

        if (m_Type == TileType.SPIDER)
        {
            this.RemoveSpiderTile();
        }

        if (m_Type == TileType.CANDYBAG)
        {
            this.RemoveCandyBag();
        }

        if (m_Type == TileType.FAIRY)
        {
            this.RemoveFairy();
        }

        if (IsCreamCake())
        {
            this.RemoveCreamCake();
        }

        if (IsButterFly())
        {
            this.RemoveButterfly();
        }

        if (IsChicken())
        {
            this.RemoveChicken();
        }

        if (IsGiftBox())
        {
            RemoveGiftBox();
        }

        m_Type = type;
        m_Color = color;

        switch (type)
        {
            // The four candy kinds index their sprite array with color, so color must be a valid
            // index into that array.
            case TileType.COLOR: transform.Find("TileImage").GetComponent<SpriteRenderer>().sprite = m_NormalSprites[color]; break;
            case TileType.VERTICAL: transform.Find("TileImage").GetComponent<SpriteRenderer>().sprite = m_VerticalSprites[color]; break;
            case TileType.HORIZONAL: transform.Find("TileImage").GetComponent<SpriteRenderer>().sprite = m_HorizonalSprites[color]; break;
            case TileType.WRAPPED: transform.Find("TileImage").GetComponent<SpriteRenderer>().sprite = m_WrappedSprites[color]; break;
            // Uncolored kinds store -1, which matches no candy color and gives white in
            // GetEffectColor.
            case TileType.BOMB:
                transform.Find("TileImage").GetComponent<SpriteRenderer>().sprite = m_BombSprites;
                this.m_Color = -1;
                break;
            case TileType.BUTTERFLY:
                transform.Find("TileImage").GetComponent<SpriteRenderer>().sprite = null;
                this.m_Color = -1;
                this.AddButterfly();
                break;

            case TileType.NUTELLA:
                transform.Find("TileImage").GetComponent<SpriteRenderer>().sprite = m_NutellaSprites;
                this.m_Color = -1;
                break;
            case TileType.JELLY_SPLASH:
                transform.Find("TileImage").GetComponent<SpriteRenderer>().sprite = null;
                this.m_Color = -1;
                this.AddJellySplashTile();
                break;
            case TileType.SPIDER:
                transform.Find("TileImage").GetComponent<SpriteRenderer>().sprite = null;
                this.m_Color = -1;
                this.AddSpiderTile();
                break;

            // Each ice level has its own sprite. ExplodeIceCube lowers a cube one level by calling
            // SetTile with the next lower kind.
            case TileType.ICE_CUBE1:
                transform.Find("TileImage").GetComponent<SpriteRenderer>().sprite = m_IceCubeSprite[0];
                this.m_Color = -1;
                break;
            case TileType.ICE_CUBE2:
                transform.Find("TileImage").GetComponent<SpriteRenderer>().sprite = m_IceCubeSprite[1];
                this.m_Color = -1;
                break;
            case TileType.ICE_CUBE3:
                transform.Find("TileImage").GetComponent<SpriteRenderer>().sprite = m_IceCubeSprite[2];
                this.m_Color = -1;
                break;
            case TileType.ICE_CUBE4:
                transform.Find("TileImage").GetComponent<SpriteRenderer>().sprite = m_IceCubeSprite[3];
                this.m_Color = -1;
                break;
            case TileType.JAM:
                transform.Find("TileImage").GetComponent<SpriteRenderer>().sprite = m_JamSprite;
                this.m_Color = -1;
                break;
            case TileType.GREEN_JELLY:
                transform.Find("TileImage").GetComponent<SpriteRenderer>().sprite = m_GreenJellySprite;
                this.m_Color = -1;
                break;
            case TileType.RANDOM:
                transform.Find("TileImage").GetComponent<SpriteRenderer>().sprite = m_RandomSprite;
                this.m_Color = -1;
                break;

            // All three cake levels share one child. AddCreamCake builds it only when none exists
            // and takes the stage from m_Type, which is already assigned above.
            case TileType.CREAMCAKE_1:
                transform.Find("TileImage").GetComponent<SpriteRenderer>().sprite = null;
                this.AddCreamCake();
                this.m_Color = -1;
                break;
            case TileType.CREAMCAKE_2:
                transform.Find("TileImage").GetComponent<SpriteRenderer>().sprite = null;
                this.AddCreamCake();
                this.m_Color = -1;
                break;
            case TileType.CREAMCAKE_3:
                transform.Find("TileImage").GetComponent<SpriteRenderer>().sprite = null;
                this.AddCreamCake();
                this.m_Color = -1;
                break;
            case TileType.CANDYBAG:
                {
                    // Only -1 is turned into 0; other negative values reach the bag unchanged. The
                    // color is stored before AddCandyBag because the bag copies it.
                    if (color == -1)
                    {
                        color = 0;
                    }
                    this.m_Color = color;
                    this.AddCandyBag();
                    break;
                }
            case TileType.CHESIRE:
            {
                // For Cheshire pieces the color field is a countdown clamped at 0. For example,
                // SetTile(CHESIRE, 3) shows 3 on the label, and each CheshireCountdown lowers it
                // by one.
                if (color < 0)
                {
                    color = 0;
                }
                this.m_Color = color;
                transform.Find("TileImage").GetComponent<SpriteRenderer>().sprite = m_ChesireSprite;
                this.SetChesireCounter(color);
                break;
            }
            // Chocolate keeps whatever color it was given.
            case TileType.CHOCOLATE:
                transform.Find("TileImage").GetComponent<SpriteRenderer>().sprite = m_ChocolateSprite;
                break;
            case TileType.CHOCOLATE_BALL:
                transform.Find("TileImage").GetComponent<SpriteRenderer>().sprite = m_ChocolateBallSprite;
                // 6 lies outside the 0 to 5 range that coChangeColor uses, so GetEffectColor
                // returns white for it.
                this.m_Color = 6;
                break;
            // The fairy keeps the passed color. AddFairy reactivates an existing fairy child
            // instead of building a new one.
            case TileType.FAIRY:
			{
				transform.Find("TileImage").GetComponent<SpriteRenderer>().sprite = null;
				this.AddFairy();
				break;
			}
            case TileType.CHICKEN:
			{
				transform.Find("TileImage").GetComponent<SpriteRenderer>().sprite = null;
				this.AddChicken();
                this.m_Color = -1;
                break;
			}
            // The unmasked material at sorting order 1 draws the target in front of masked pieces,
            // which use order 0.
            case TileType.CHICKEN_TARGET:
                transform.Find("TileImage").GetComponent<SpriteRenderer>().sprite = m_ChickenTargetSprite;
                DisableMask(1);
                this.m_Color = -1;
                break;
            case TileType.CHICKEN_FLY:
                transform.Find("TileImage").GetComponent<SpriteRenderer>().sprite = m_ChickenFlySprite;
                this.m_Color = -1;
                break;
            // AddGiftBox runs before SetHP so the box exists. The color field then holds its hit
            // points, clamped to at least 0, and the shared label shows them.
            case TileType.GIFT_BOX:
            {
                transform.Find("TileImage").GetComponent<SpriteRenderer>().sprite = null;
                this.AddGiftBox();
                    
                if (color < 0)
                {
                    color = 0;
                }
                
                this.m_Color = color;
                
                this.m_GiftBox.SetHP(this.m_Color);
                
                this.SetChesireCounter(color);
                
                break;
            }
        }

        // Only Cheshire and gift box pieces keep the counter label; every other kind loses it
        // here.
        if (!IsChesire() && !IsGiftBox())
        {
            RemoveCheshireLabel();
        }
    }

    /// <summary>
    /// Starts this piece's reaction to a blast. The nearby step runs first, even for fairies and
    /// for pieces already exploded this round, at most once per round and only for
    /// CanCauseNearbyExplode kinds. After that, fairies and pieces already exploded this round
    /// stop. Otherwise the round flag is set and, unless an explosion is running or ExplosionLock
    /// is set, a coroutine is chosen by kind.
    /// </summary>
    public void StartExplode(bool move, Vector3 target, bool playExplosionEffect, bool causeNearbyExplode)
    {
            if (!m_IsExplodeNearByThisRound)
            {
                // A piece whose cell is selected in the formation causes nearby blasts even when
                // the caller passes false.
                if (causeNearbyExplode || (m_CellOwner != null && m_CellOwner.IsSelectedInFomation))
                {
                    if (CanCauseNearbyExplode() && m_CellOwner != null)
                    {
                        GameManager.Instance.BoardInstance.ExplodeNearby(m_CellOwner.m_Pos);
                        m_IsExplodeNearByThisRound = true;
                    }
                }
            }
        
        if (IsFairy() || m_IsExplodedThisRound) 
        {
            return;
        }

        // Colored pieces earn quest credit once per round, even when m_IsExploding or
        // ExplosionLock then prevents the explosion itself.
        if (IsColor() && ProfileManager.Instance)
        {
            ProfileManager.Instance.questManager.OnCandyCollected(m_Color);
        }

        m_IsExplodedThisRound = true;
        if (!m_IsExploding && !m_ExplosionLock)
        {
            if (IsJellySplash())
            {
                StartCoroutine(ExplodeJellySplash());
            }
            else if (IsSpider())
            {
                StartCoroutine(ExplodeSpider());
            }
            else if (IsCandyBag())
            {
                // Candy bags run the full Explode, which spawns candy from the bag's old cell
                // using its color.
                StartCoroutine(Explode(move, target, playExplosionEffect, causeNearbyExplode));
            }
            else if (IsIceCube())
            {
                // Every ice hit plays the break effect. Only ICE_CUBE1 is removed and counted for
                // the quest; higher levels drop one level.
                GameObject go = SimplePool.Spawn("FxIceBreak", transform.position, Quaternion.identity);
                go.GetComponent<FxIceBreak>().Play(2, 1);
                if (m_Type == TileType.ICE_CUBE1)
                {
                    StartCoroutine(Explode(move, target, playExplosionEffect, causeNearbyExplode));
                    
                    if (ProfileManager.Instance)
                    {
                        ProfileManager.Instance.questManager.OnIceCubeCollected();
                    }
                }
                else {
                    StartCoroutine(ExplodeIceCube());
                }
            }
            else if (IsCreamCake())
            {
                // Cakes take three hits: levels 1 and 2 advance one stage, and level 3 is removed
                // and counted for the quest.
                if (m_Type == TileType.CREAMCAKE_3)
                {
                    StartCoroutine(Explode(move, target, playExplosionEffect, causeNearbyExplode));
                    
                    if (ProfileManager.Instance)
                    {
                        ProfileManager.Instance.questManager.OnCreamCakeCollected();
                    }

                }
                else
                {
                    StartCoroutine(ExplodeCreamCake());
                }
            }
            else if (IsGiftBox())
            {
                // Each hit lowers the gift box's hit points in m_Color and refreshes the label.
                // With 3 points, the first two hits leave 2 and then 1 and stun the box; the third
                // reaches 0 and runs the full Explode with nearby blasts turned off.
                this.m_Color--;
                SetChesireCounter(this.m_Color);
                if (this.m_Color <= 0)
                {
                    StartCoroutine(Explode(move, target, playExplosionEffect, false));
                }
                else
                {
                    Stun();
                    StartCoroutine(ExplodeGiftBox());
                }
            }
            else if (IsChesire())
            {
                // Cheshire pieces go through Explode, which flies them to the passed target
                // without asking the mission manager.
                StartCoroutine(Explode(move, target, playExplosionEffect, causeNearbyExplode));
            }
            else
            {
                StartCoroutine(Explode(move, target, playExplosionEffect, causeNearbyExplode));
            }
        }
    }

    /// <summary>
    /// Plays the jelly's burst (variant 2 on turn 0, variant 1 otherwise), then waits for the board
    /// to finish spawning jelly from this position. The piece stays on its cell, and m_IsExploding
    /// blocks new explosions until the spawn is done.
    /// </summary>
    IEnumerator ExplodeJellySplash()
    {
        m_IsExploding = true;
        if (GameManager.Instance.BoardInstance.GetTurn() == 0)
        {
            m_JellySplash.PlayExplosion(2);
        }
        else
        {
            m_JellySplash.PlayExplosion(1);
        }

        yield return Yielders.EndOfFrame;

        yield return StartCoroutine(GameManager.Instance.BoardInstance.SpawnRandomJelly(this.transform.position));

        yield return Yielders.EndOfFrame;
        m_IsExploding = false;

        yield return Yielders.EndOfFrame;
    }

    /// <summary>
    /// Sets the board's spider-hit flag and plays the hit animation. The spider is not removed
    /// here, so a spider piece stays after each hit.
    /// </summary>
    IEnumerator ExplodeSpider()
    {
        GameManager.Instance.BoardInstance.SpiderHit = true;
        m_IsExploding = true;
        m_Spider.PlayHitAnimation();

        yield return Yielders.EndOfFrame;
        m_IsExploding = false;

        yield return Yielders.EndOfFrame;
    }

    /// <summary>
    /// Asks the board to spawn candy at this bag's cell using m_SubColor, keeping m_IsExploding set
    /// for the frames around the call. m_CellOwner must not be null.
    /// </summary>
    IEnumerator ExplodeCandyBag()
    {
        m_IsExploding = true;

        yield return Yielders.EndOfFrame;

        GameManager.Instance.BoardInstance.BagSpawn(m_CellOwner.m_Pos, this.m_SubColor);

        yield return Yielders.EndOfFrame;

        m_IsExploding = false;

        yield return Yielders.EndOfFrame;
    }

    /// <summary>
    /// Plays the gift box hit animation while hit points remain; the piece stays on its cell.
    /// </summary>
    IEnumerator ExplodeGiftBox()
    {
        m_IsExploding = true;

        yield return Yielders.EndOfFrame;
        
        m_GiftBox.Hit();
        
        yield return Yielders.EndOfFrame;
        
        m_IsExploding = false;

        yield return Yielders.EndOfFrame;
    }

    /// <summary>
    /// Lowers the ice one level through SetTile, which swaps the sprite. ICE_CUBE1 does not come
    /// here because StartExplode sends it to Explode.
    /// </summary>
    IEnumerator ExplodeIceCube()
    {
        m_IsExploding = true;

        switch (m_Type)
        {
            case TileType.ICE_CUBE2:
                {
                    this.SetTile(TileType.ICE_CUBE1);
                    GameObject go = SimplePool.Spawn("FxIceBreak", transform.position, Quaternion.identity);
                    break;
                }
            case TileType.ICE_CUBE3:
                {
                    this.SetTile(TileType.ICE_CUBE2);
                    GameObject go = SimplePool.Spawn("FxIceBreak", transform.position, Quaternion.identity);
                    break;
                }
            case TileType.ICE_CUBE4:
                {
                    this.SetTile(TileType.ICE_CUBE3);
                    GameObject go = SimplePool.Spawn("FxIceBreak", transform.position, Quaternion.identity);
                    break;
                }
        }       

        yield return Yielders.EndOfFrame;

        m_IsExploding = false;

        yield return Yielders.EndOfFrame;
    }

    /// <summary>
    /// Advances the cake one stage by assigning m_Type directly rather than through SetTile, so the
    /// existing cake child is kept and plays its transition. CREAMCAKE_3 is handled by Explode.
    /// </summary>
    IEnumerator ExplodeCreamCake()
    {
        m_IsExploding = true;

        switch (this.m_Type)
        {
            case TileType.CREAMCAKE_1: m_CreamCake.Play12(); this.m_Type = TileType.CREAMCAKE_2; break;
            case TileType.CREAMCAKE_2: m_CreamCake.Play23(); this.m_Type = TileType.CREAMCAKE_3; break;
        }

        yield return Yielders.EndOfFrame;

        m_IsExploding = false;

        yield return Yielders.EndOfFrame;
    }

    /// <summary>
    /// Takes the piece out of play. Before the first yield it adds a move score, reports to the
    /// board, explodes the cell for CauseCellExplode kinds, and unlinks the piece, keeping the old
    /// cell in saveOwer for the position-based effects. It then scores the piece, optionally slides
    /// it to target, and either flies it to a mission target or plays its break animation. Finally
    /// it returns the piece to the pool, unless a wrapped piece is still waiting for its second
    /// blast.
    /// </summary>
    IEnumerator Explode(
        bool move, 
        Vector3 target, 
        bool playExplosionEffect,
        bool explodeNearby
        ) 
    {
        m_IsExploding = true;

        GameManager.Instance.BoardInstance.AddMoveScore(1);
        GameManager.Instance.BoardInstance.ExplodeTile(this);

        Cell saveOwer = null;
        // Wrapped pieces explode twice. The first pass switches to the plain sprite of the same
        // color, keeps the piece on its cell and marks it as waiting. The second pass runs only
        // after the round flag is cleared so StartExplode gets through again; it unlinks the piece
        // and clears the waiting flags so it can be pooled.
        if (IsWrapped())
        {
            SoundManager.Instance.PlayWrappedExplosion();
            if (!m_IsWaitingExplosionTwice)
            {
                transform.Find("TileImage").GetComponent<SpriteRenderer>().sprite = m_NormalSprites[m_Color];
                m_IsToBeExplode = true;
                m_IsWaitingExplosionTwice = true;
                saveOwer = m_CellOwner;

                PlayWaitingExplode();
                if (CauseCellExplode())
                {
                    m_CellOwner.Explode();
                }
            }
            else
            {
                if (CauseCellExplode())
                {
                    m_CellOwner.Explode();
                }
                
                m_CellOwner.m_Tile = null;
                saveOwer = m_CellOwner;
                m_CellOwner = null;
                m_IsWaitingExplosionTwice = false;
                if (m_SoundExplosionTwice)
                {
                    m_SoundExplosionTwice = null;
                }
                m_IsToBeExplode = false;
            }
        }
        else
        {
            // Non-wrapped pieces need an owner here. Both sides of the cell link are cleared
            // before the first yield.
            if (CauseCellExplode())
            {
                m_CellOwner.Explode();
            }

            m_CellOwner.m_Tile = null;
            saveOwer = m_CellOwner;
            m_CellOwner = null;
        }

        yield return Yielders.EndOfFrame;

        // These effects read saveOwer, the cell held before unlinking, because m_CellOwner is now
        // null.
        if (m_Type == TileType.JAM)
        {
            GameManager.Instance.BoardInstance.IsJamExploded = true;
        }

        if (m_Type == TileType.NUTELLA)
        {
            GameManager.Instance.BoardInstance.MakeNutellaSquare(saveOwer.m_Pos);
        }

        if (m_Type == TileType.CANDYBAG)
        {
            GameManager.Instance.BoardInstance.BagSpawn(saveOwer.m_Pos, this.m_Color);
        }

        if (m_Type == TileType.CHOCOLATE_BALL)
        {
            SoundManager.Instance.PlayChocolate();
            if (ProfileManager.Instance)
            {
                ProfileManager.Instance.questManager.OnChocoBallCollected();
            }
            GameManager.Instance.BoardInstance.MakeNutellaSquareSmall(saveOwer.m_Pos);
        }

        if (playExplosionEffect)
        {
            PlayExplosionEffect();
        }

        // A plain color piece scores only when its cell was not selected in the formation.
        // Striped, wrapped and bomb pieces score by kind regardless of selection.
        if (!saveOwer.IsSelectedInFomation && IsColor())
        {
            GameManager.Instance.MissionMgrInstance.AddScore(ScoreConfig.COLOR_TILE);
        }
        if (IsStripped())
        {
            GameManager.Instance.MissionMgrInstance.AddScore(ScoreConfig.STRIPPED_TILE);
        }
        else if (IsWrapped())
        {
            GameManager.Instance.MissionMgrInstance.AddScore(ScoreConfig.WRAPPED_TILE);
        }
        else if (IsBomb())
        {
            GameManager.Instance.MissionMgrInstance.AddScore(ScoreConfig.BOMB_TILE);
        }

        Vector3 targetPos = Vector3.zero;
        int orderID = 0;
        // Slides the piece to target in 0.4 s: t = time × 2.5 reaches 1 at time 0.4, so at 0.2 s
        // the piece is halfway. In playtest each step adds 0.4, so the piece arrives within two
        // frames, since Lerp clamps t above 1.
        if (move)
        {
            Transform image = transform.Find("TileImage");
            image.GetComponent<SpriteRenderer>().material.color = new Color(255, 255, 255, 255);
            Vector3 startPos = transform.position;
            targetPos = target;
            float time = 0;
            while (time <= 0.4f)
            {
                if (GameManager.Instance.BoardInstance.IsPlaytest) {
                    time += 0.4f;
                } else {
                    time += Time.deltaTime;
                }
                transform.position = Vector3.Lerp(startPos, target, time * 2.5f);
                yield return Yielders.EndOfFrame;
            }
            image.GetComponent<SpriteRenderer>().material.color = new Color(1, 1, 1, 1);
        }
        // targetPos starts as the slide target, or zero without a slide. WillBeEarn may replace
        // targetPos, orderID and cheshireMode through its ref arguments when the mission wants
        // this piece.
        bool cheshireMode = false;
        if (IsChesire()) {
            yield return StartCoroutine(FlyToTarget(target, 0.0f, -1, false, true));
        } else if (!m_IsToBeExplode && GameManager.Instance.MissionMgrInstance.WillBeEarn(this.m_Type, m_Color, ref targetPos, ref orderID, ref cheshireMode))
        {
            // Pieces that slid first wait the shared m_DelayFly, which grows by 0.1 s per such
            // piece outside playtest, so a group of earned pieces takes off in sequence.
            if (move)
            {
                if (!GameManager.Instance.BoardInstance.IsPlaytest)
                {
                    m_DelayFly += 0.1f;
                }
                yield return StartCoroutine(FlyToTarget(targetPos, m_DelayFly, orderID, cheshireMode, true));
            }
            else
            {
                // Striped pieces that fly without sliding become plain color pieces first. This
                // also changes the m_Type that FlyToTarget passes to OnTileEarn.
                if (m_Type == TileType.VERTICAL || m_Type == TileType.HORIZONAL)
                {
                    SetTile(TileType.COLOR, m_Color);
                }
                yield return StartCoroutine(FlyToTarget(targetPos, 0.0f, orderID, cheshireMode, true));
            }
        }
        else if (!move && !m_IsWaitingExplosionTwice) 
        {
            PlayExplosion();
            if (!GameManager.Instance.BoardInstance.IsPlaytest)
            {
                yield return Yielders.Get(0.5f);
            }
            else
            {
                yield return Yielders.EndOfFrame;
            }
        }

        m_IsExploding = false;

        // After its first blast a wrapped piece stays active on its cell; it is pooled only after
        // the second pass.
        if (!m_IsWaitingExplosionTwice)
        {
            SimplePool.Despawn(this.gameObject);
        }
    }

    /// <summary>
    /// Narrows the piece as it nears its cell's anchor. Within 0.5 units, x scale = 1 − distance /
    /// 0.5 × 0.2, so 0.5 away gives 0.8 (the width set when the fall starts), 0.25 gives 0.9, and
    /// arrival gives 1. Does nothing without an owner.
    /// </summary>
    void ScaleBackToNormal()
    {
        if (m_CellOwner != null)
        {
            Vector3 toOwner = (m_CellOwner.transform.position + GlobalConfig.CELL_TILE_DISTANCE) - transform.position;
            float remainingDistance = toOwner.magnitude;
            if (remainingDistance <= 0.5f)
            {
                Vector3 newLocalScale = transform.localScale;
                newLocalScale.x = 1 - remainingDistance / 0.5f * 0.2f;
                transform.localScale = newLocalScale;
            }
        }
    }

    /// <summary>
    /// Drops the tile along the queued route, then hands control back to LateUpdate's anchor lerp.
    /// m_RouteList and m_RouteShadow are parallel lists and must always be added and removed
    /// together.
    /// </summary>
    IEnumerator MoveToOwner(float delay = 0.0f, RoutineWaiter.TaskCompleteDelegate onReachTarget = null)
    {
        // IsMoving stops LateUpdate's easing for the whole fall. The Animator stays off until the
        // fall ends.
        IsMoving = true;
        yield return Yielders.Get(delay);
        GetComponent<Animator>().enabled = false;
        LeanTween.scaleX(this.gameObject, 0.8f, 0.2f);

        // Drops trailing points that lie less than 0.1 from the point before, so the fall does not
        // end on a zero-length segment.
        while (m_RouteList.Count >= 2) {
            var last = m_RouteList.Count - 1;
            float len = (m_RouteList[last] - m_RouteList[last-1]).magnitude;
            if (len < 0.1f) {
                m_RouteList.RemoveAt(last);
                m_RouteShadow.RemoveAt(last);
            } else {
                break;
            }
        }

        // Collapses runs of points closer than 0.1 to each other (or, for the first point, to the
        // current position) into one PathNode whose delay counts the stacked steps. Example: a
        // piece at A with route A, A, B gives PathNode(A, delay 2) then PathNode(B, delay 0). The
        // shadow flag comes from the first point of each run.
        var route = new List<PathNode>();

        for (int i = 0; i < m_RouteList.Count; ++i) {
            bool hasShadow = m_RouteShadow[i];
            int delayCount = 0;
            if (i == 0 && (transform.position - m_RouteList[i]).magnitude < 0.1f ||
                i > 0 && (m_RouteList[i] - m_RouteList[i-1]).magnitude < 0.1f) {
                ++delayCount;
                int lastStacked = i;
                for (int j = i; j < m_RouteList.Count - 1; ++j) {
                    if ((m_RouteList[j+1] - m_RouteList[j]).magnitude < 0.1f) {
                        ++delayCount;
                        lastStacked = j+1;
                    } else {
                        break;
                    }
                }
                i = lastStacked;
            }
            route.Add(new PathNode(m_RouteList[i], delayCount, hasShadow));
        }


        // Speed resets once per fall and keeps growing every frame across all segments.
        m_Speed = m_StartSpeed;
        int id = 0;
        
        while (id < route.Count)
        {
            if (route[id].delay == 0) {
                // A shadowed node is crossed through a gap. The piece slides one cell down from
                // its previous point while a pooled copy, starting one cell above the node, moves
                // in step with it. Once the piece has moved that far, it jumps to the node
                // carrying its overshoot, and the copy goes back to the pool.
                if (route[id].hasShadow) {
                    var shadowOffset = new Vector3(0, Board.m_CellSize, 0);
                    var target = transform.position - shadowOffset;
                    var direction = target - transform.position;
                    Vector3 start = transform.position;
                    if (id > 0) {
                        target = route[id-1].position - shadowOffset;
                        direction = (target - route[id-1].position).normalized;
                        start = route[id-1].position;
                    }

                    GameObject shadow = SimplePool.Spawn(
                        "Tile", 
                        route[id].position + shadowOffset + (transform.position - start),
                        Quaternion.identity);
                    shadow.name = "ShadowTile";

                    if (IsFairy())
                    {
                        shadow.GetComponent<Tile>().SetAsFairy(m_Fairy.m_IsFacebookFriend, m_Fairy.m_Uid, m_Fairy.m_Type);
                    }
                    else
                    {
                        shadow.GetComponent<Tile>().SetTile(m_Type, m_Color);
                    }
                    // The copy's Tile and Flyer are disabled so its own LateUpdate and flight
                    // logic leave it alone. They are re-enabled before the copy returns to the
                    // pool so the next user gets them active.
                    shadow.GetComponent<Tile>().enabled = false;
                    shadow.GetComponent<Flyer>().enabled = false;

                    bool reach = false;
                    while (!reach) {
                        transform.position = transform.position + m_Speed * direction * Time.deltaTime;
                        shadow.transform.position = shadow.transform.position + m_Speed * direction * Time.deltaTime;
                        m_Speed += m_Accelerator * Time.deltaTime;
                        if ((transform.position - start).magnitude >= (target - start).magnitude) {
                            reach = true;
                        }
                        if (id == (route.Count - 1) && reach) {
                            transform.position = target;
                        }
                        ScaleBackToNormal();
                        yield return Yielders.EndOfFrame;
                    }
                    transform.position = route[id].position + (transform.position - target);
                    id += 1;

                    shadow.transform.parent = null;
                    shadow.GetComponent<Tile>().enabled = true;
                    shadow.GetComponent<Flyer>().enabled = true;
                    SimplePool.Despawn(shadow);
                } else {
                    // A plain segment moves the piece along the direction from the previous node.
                    // On arrival it either snaps to the last node or carries its overshoot into
                    // the next segment when that node has no wait; for example, travelling 1.05 on
                    // a 1.0 segment puts the piece 0.05 along the next direction.
                    Vector3 target = route[id].position;
                    Vector3 direction = target - transform.position;
                    Vector3 start = transform.position;
                    if (id > 0) {
                        direction = (target - route[id-1].position).normalized;
                        start = route[id-1].position;
                    }
                    bool reach = false;
                    while (!reach) {
                        transform.position = transform.position + m_Speed * direction * Time.deltaTime;
                        m_Speed += m_Accelerator * Time.deltaTime;
                        if ((transform.position - start).magnitude >= (target - start).magnitude) {
                            reach = true;

                            if (id == route.Count - 1) {
                                transform.position = target;
                            } else if (route[id + 1].delay == 0) {
                                float extra = (transform.position - start).magnitude - (target - start).magnitude;
                                var nextDir = (route[id+1].position - target);
                                transform.position = target + extra * nextDir.normalized;
                            }

                        }
                        ScaleBackToNormal();
                        yield return Yielders.EndOfFrame;
                    }
                    ++id;
                }
            } else {
                ScaleBackToNormal();
                // Waits delay × half the time to cross one cell at the current speed. With cell
                // size 1, speed 10 and delay 2, the wait is 0.5 × (1 / 10 × 2) = 0.1 s.
                yield return Yielders.Get(
                    .5f * (Board.m_CellSize / m_Speed * route[id].delay));
                yield return Yielders.EndOfFrame;
                ++id;
            }
        }

        // After the fall the route is emptied. The landing animation and sound play only if the
        // piece is not about to explode.
        m_RouteList.Clear();
        m_RouteShadow.Clear();
        ScaleBackToNormal();
        GetComponent<Animator>().enabled = true;
        if (!IsToBeExplode)
        {
            if (!GameManager.Instance.BoardInstance.IsPlaytest) {
                GetComponent<Animator>().Play("endMove", 0, 0);
            }
            SoundManager.Instance.PlayCandyDropDown();
        }
        IsMoving = false;
        // The callback runs after IsMoving clears, so it sees the piece at rest.
        m_AnchorPosition = this.transform.position;

        if (onReachTarget != null)
        {
            onReachTarget();
        }

        // A piece that fell without a cell has left the board: a fairy starts its release, and a
        // Cheshire piece is pooled at once.
        if (m_CellOwner == null)
        {
            if (IsFairy())
            {
                StartCoroutine(OnFairyRelease());
            }

            if (IsChesire())
            {
                ChesireTakeDown();
            }
        }
    }

    /// <summary>
    /// Starts the fall along the route queued with AddRoute. Each call starts a separate coroutine
    /// over the same route lists.
    /// </summary>
    public void StartMoveToOwner(float delay = 0.0f, RoutineWaiter.TaskCompleteDelegate onReachTarget = null)
    {        
        StartCoroutine(MoveToOwner(delay, onReachTarget));
    }

    public bool IsColor()
    {
        return m_Type == TileType.COLOR;
    }

    public bool IsStripped()
    {
        return m_Type == TileType.HORIZONAL || m_Type == TileType.VERTICAL;
    }

    public bool IsVertical()
    {
        return m_Type == TileType.VERTICAL;
    }

    public bool IsHorizonal()
    {
        return m_Type == TileType.HORIZONAL;
    }

    public bool IsWrapped()
    {
        return m_Type == TileType.WRAPPED;
    }

    public bool IsBomb()
    {
        return m_Type == TileType.BOMB;
    }

    public bool IsButterFly()
    {
        return m_Type == TileType.BUTTERFLY;
    }

    public bool IsChesire()
    {
        return m_Type == TileType.CHESIRE;
    }

    public bool IsFairy()
    {
        return m_Type == TileType.FAIRY;
    }

    public bool IsNutella()
    {
        return m_Type == TileType.NUTELLA;
    }

    /// <summary>
    /// Parses the first six characters as red, green and blue hex bytes. Any characters after them
    /// are ignored, alpha is always 255, and shorter or non-hex input throws.
    /// </summary>
    Color HexToColor(string hex)
    {
        byte r = byte.Parse(hex.Substring(0, 2), System.Globalization.NumberStyles.HexNumber);
        byte g = byte.Parse(hex.Substring(2, 2), System.Globalization.NumberStyles.HexNumber);
        byte b = byte.Parse(hex.Substring(4, 2), System.Globalization.NumberStyles.HexNumber);
        return new Color32(r, g, b, 255);
    }

    /// <summary>
    /// For candy kinds, spawns the pooled single burst at z −0.2, tinted by m_Color, and hands it
    /// to the board's Despawn with 1. Candy bags use their own burst instead. Nothing plays in
    /// playtest.
    /// </summary>
    public void PlayExplosionEffect()
    {
        if (GameManager.Instance.BoardInstance.IsPlaytest) {
            return;
        }

        if (m_Type == TileType.COLOR || m_Type == TileType.VERTICAL || m_Type == TileType.WRAPPED || m_Type == TileType.HORIZONAL)
        {
            GameObject singleExplosion = SimplePool.Spawn("SingleExplosion", Vector3.zero, Quaternion.identity);
            var pos = transform.position;
            pos.z = -0.2f;
            singleExplosion.transform.position = pos;
            singleExplosion.GetComponent<Explosion>().PlaySingleExplosion(m_Color);
            GameManager.Instance.BoardInstance.Despawn(singleExplosion, 1);
        }

        if (m_Type == TileType.CANDYBAG)
        {
            m_CandyBag.PlayExplosion();
        }
    }

    /// <summary>
    /// Flies the piece to a mission target, then pools it. The board's FishFlying count goes up at
    /// the start and down at the end. The piece is drawn unmasked during the flight, and gift boxes
    /// switch to their avatar sprite first. Playtest skips the flight but still does the earning. A
    /// Cheshire piece hides, spawns its burst and enters Cheshire mode; fairies and flying chickens
    /// earn nothing here; every other kind reports OnTileEarn with the order id.
    /// </summary>
    public IEnumerator FlyToTarget(Vector3 target, float delay, int orderid = -1, bool cheshireMode = false, bool rotate = true)
    {
        GameManager.Instance.BoardInstance.FishFlying++;
        IsFlying = true;
        yield return Yielders.Get(delay);
        DisableMask(10);
        if (this.IsGiftBox())
        {
            SetGiftBoxAvatar();
        }
        if (!GameManager.Instance.BoardInstance.IsPlaytest) {
            RemoveCheshireLabel();
            yield return StartCoroutine(GetComponent<Flyer>().FlyToTargetOneSide(target, rotate));
        }
        if (this.IsChesire()) {
            transform.Find("TileImage").GetComponent<SpriteRenderer>().enabled = false;
            var prefab = Resources.Load<GameObject>("Effect/FxCheshireExplosion");
            GameObject go = GameObject.Instantiate(prefab, this.transform.position, Quaternion.identity);
            yield return Yielders.Get(0.2f);
            GameManager.Instance.MissionMgrInstance.EnterCheshrieMode();
            if (ProfileManager.Instance)
            {
                ProfileManager.Instance.questManager.OnCheshireCollected();
            }
        } else if (!IsFairy() && !IsChickenFly()) {
            GameManager.Instance.MissionMgrInstance.OnTileEarn(m_Type, m_Color, orderid, cheshireMode);
        }

        transform.Find("TileImage").GetComponent<SpriteRenderer>().enabled = true;
        SimplePool.Despawn(this.gameObject);
        IsFlying = false;

        GameManager.Instance.BoardInstance.FishFlying--;
    }

    /// <summary>
    /// Starts a flight from outside Explode; cheshireMode is always false on this path.
    /// </summary>
    public void StartFlyToTarget(Vector3 target, float delay, int orderid, bool rotate = true)
    {
        StartCoroutine(FlyToTarget(target, delay, orderid, false, rotate));
    }

    /// <summary>
    /// Flies the piece into the bottle unmasked and restores the mask afterwards. The callback runs
    /// even in playtest, where the flight is skipped.
    /// </summary>
    IEnumerator FlyToBottle(Vector3 target, RoutineWaiter.TaskCompleteDelegate onReachTarget = null)
    {
        DisableMask(10);
        if (!GameManager.Instance.BoardInstance.IsPlaytest) {
            yield return StartCoroutine(GetComponent<Flyer>().FlyToBottle(target, 0.6f));
        }
        EnableMask();

        if (onReachTarget != null)
        {
            onReachTarget();
        }
    }
    
    public void StartFlyToBottle(Vector3 target, RoutineWaiter.TaskCompleteDelegate onReachTarget = null)
    {
        StartCoroutine(FlyToBottle(target, onReachTarget));
    }

    /// <summary>
    /// The miss sound always plays; the Animator trigger is skipped in playtest. The other three
    /// directions follow the same pattern.
    /// </summary>
    public void PlayMissUp()
    {
        SoundManager.Instance.PlayMatchWrong();
        if (!GameManager.Instance.BoardInstance.IsPlaytest) {
            GetComponent<Animator>().SetTrigger("MissUp");
        }
    }

    public void PlayMissDown()
    {
        SoundManager.Instance.PlayMatchWrong();
        if (!GameManager.Instance.BoardInstance.IsPlaytest) {
            GetComponent<Animator>().SetTrigger("MissDown");
        }
    }

    public void PlayMissLeft()
    {
        SoundManager.Instance.PlayMatchWrong();
        if (!GameManager.Instance.BoardInstance.IsPlaytest) {
            GetComponent<Animator>().SetTrigger("MissLeft");
        }
    }

    public void PlayMissRight()
    {
        SoundManager.Instance.PlayMatchWrong();
        if (!GameManager.Instance.BoardInstance.IsPlaytest) {
            GetComponent<Animator>().SetTrigger("MissRight");
        }
    }

    /// <summary>
    /// The appear trigger is skipped in playtest, but the striped or wrapped sound plays either
    /// way.
    /// </summary>
    public void PlayComboApper()
    {
        if (!GameManager.Instance.BoardInstance.IsPlaytest) {
            GetComponent<Animator>().SetTrigger("ComboAppear");
        }
        if (IsStripped())
        {
            SoundManager.Instance.PlayStrip();
        }
        if (IsWrapped())
        {
            SoundManager.Instance.PlayWrapped();
        }
    }

    public void PlayWaitingExplode()
    {
        if (!GameManager.Instance.BoardInstance.IsPlaytest) {
            GetComponent<Animator>().SetTrigger("ExplosionWaiting");
        }
    }

    public void PlayExplosion()
    {
        if (!GameManager.Instance.BoardInstance.IsPlaytest) {
            GetComponent<Animator>().SetTrigger("Explosion");
        }
    }

    /// <summary>
    /// The loop flag is set before the trigger so the Animator reads it when the trigger fires.
    /// PlaySelfie clears the loop, PlaySelfieLoop sets it, and StopSelfieLoop clears it without a
    /// new trigger.
    /// </summary>
    public void PlaySelfie()
    {
        if (!GameManager.Instance.BoardInstance.IsPlaytest) {
            GetComponent<Animator>().SetBool("SelfieLoop", false);
            GetComponent<Animator>().SetTrigger("Selfie");
        }
    }

    public void PlaySelfieLoop()
    {
        if (!GameManager.Instance.BoardInstance.IsPlaytest) {
            GetComponent<Animator>().SetBool("SelfieLoop", true);
            GetComponent<Animator>().SetTrigger("Selfie");
        }
    }

    public void StopSelfieLoop()
    {
        if (!GameManager.Instance.BoardInstance.IsPlaytest) {
            GetComponent<Animator>().SetBool("SelfieLoop", false);
        }
    }

    /// <summary>
    /// Maps colors 0 to 5 to fixed tints; -1, 6 and any other value give white.
    /// </summary>
    public Color GetEffectColor()
    {
        switch (m_Color)
        {
            case 0: return HexToColor("0093FFFF");
            case 1: return HexToColor("FF7A00FF");
            case 2: return HexToColor("FF00FFFF");
            case 3: return HexToColor("1EA200FF");
            case 4: return HexToColor("FF0000FF");
            case 5: return HexToColor("FFE300FF");

        }
        return Color.white;
    }

    /// <summary>
    /// Appends a point to the fall route. MoveToOwner empties the route when the fall ends.
    /// </summary>
    public void AddRoute(Vector3 pos, bool hasShadow)
    {
        m_RouteList.Add(pos);
        m_RouteShadow.Add(hasShadow);
    }

    public int GetRouteNodeCount()
    {
        return m_RouteList.Count;
    }

    /// <summary>
    /// Returns the route's end, or the current position when the route is empty, so a new route can
    /// continue from wherever the piece will be.
    /// </summary>
    public Vector3 GetLastRoute()
    {
        if (m_RouteList.Count > 0)
        {
            return m_RouteList[m_RouteList.Count - 1];
        }
        else
        {
            return this.transform.position;
        }
    }

    /// <summary>
    /// Draws the image with the unmasked default material at the given sorting order so it shows
    /// outside the board mask, e.g. 10 for flights and 1 for chicken targets. The cake gets the
    /// same order and the default shader, while the fairy always gets order 10.
    /// </summary>
    public void DisableMask(int sortingOrder = 10)
    {
        transform.Find("TileImage").GetComponent<SpriteRenderer>().material = Resources.Load<Material>("Materials/SpriteDefault");
        transform.Find("TileImage").GetComponent<SpriteRenderer>().sortingOrder = sortingOrder;

        if (m_CreamCake != null)
        {
            m_CreamCake.GetComponent<Renderer>().sortingOrder = sortingOrder;
            m_CreamCake.GetComponent<Renderer>().material.shader = m_SkeletonDefaultShader;
        }

        if (m_Fairy != null)
        {
            m_Fairy.SetShader(m_SkeletonDefaultShader, 10);
        }
    }

    /// <summary>
    /// EnableMask restores the masked material and order 0 for the image, the masked shader and
    /// order 0 for the cake, but it does not change the fairy shader set by DisableMask.
    /// </summary>
    public void EnableMask()
    {
        transform.Find("TileImage").GetComponent<SpriteRenderer>().material = Resources.Load<Material>("Materials/SpriteWithMask");
        transform.Find("TileImage").GetComponent<SpriteRenderer>().sortingOrder = 0;

        if (m_CreamCake != null)
        {
            m_CreamCake.GetComponent<Renderer>().sortingOrder = 0;
            m_CreamCake.GetComponent<Renderer>().material.shader = m_SkeletonWithMaskShader;
        }
    }

    /// <summary>
    /// Restarts the comboNote state from its beginning; skipped in playtest.
    /// </summary>
    public void PlayComboNote()
    {
        if (!GameManager.Instance.BoardInstance.IsPlaytest) {
            GetComponent<Animator>().Play("comboNote", 0, 0);
        }
    }

    /// <summary>
    /// Spawns the butterfly effect at z −6 and destroys it after 0.5 s; it is not pooled.
    /// </summary>
    public void PlayButterflyFX()
    {
        Vector3 pos = transform.position;
        pos.z = -6f;
        GameObject go = GameObject.Instantiate(m_FxButterFly, pos, Quaternion.identity);
        Destroy(go, 0.5f);
    }

    /// <summary>
    /// Ice, jam, green jelly, jelly splash, spider, chocolate, random and the chicken kinds are not
    /// movable; every other kind listed here is.
    /// </summary>
    public bool IsMoveable()
    {
        return (m_Type == TileType.COLOR || m_Type == TileType.HORIZONAL || m_Type == TileType.VERTICAL || m_Type == TileType.WRAPPED || m_Type == TileType.BOMB || m_Type == TileType.BUTTERFLY ||
            IsCreamCake() || m_Type == TileType.CANDYBAG || m_Type == TileType.NUTELLA || m_Type == TileType.CHESIRE || m_Type == TileType.CHOCOLATE_BALL || m_Type == TileType.FAIRY || m_Type == TileType.GIFT_BOX);
    }

    public bool IsJellySplash()
    {
        return m_Type == TileType.JELLY_SPLASH;
    }

    public bool IsIceCube()
    {
        return m_Type == TileType.ICE_CUBE1 || m_Type == TileType.ICE_CUBE2 || m_Type == TileType.ICE_CUBE3 || m_Type == TileType.ICE_CUBE4;
    }

    public bool IsJam()
    {
        return m_Type == TileType.JAM;
    }

    public bool IsRandom()
    {
        return m_Type == TileType.RANDOM;
    }

    public bool IsCreamCake()
    {
        return m_Type == TileType.CREAMCAKE_1 || m_Type == TileType.CREAMCAKE_2 || m_Type == TileType.CREAMCAKE_3;
    }

    public bool IsSpider()
    {
        return m_Type == TileType.SPIDER;
    }

    public bool IsCandyBag()
    {
        return m_Type == TileType.CANDYBAG;
    }

    public bool IsChocolateBall()
    {
        return m_Type == TileType.CHOCOLATE_BALL;
    }

    /// <summary>
    /// Only the four candy kinds can be replaced by a candy bag; this is the same set as IsCandy.
    /// </summary>
    public bool IsReplaceAbleByCandyBag()
    {
        return (m_Type == TileType.COLOR || m_Type == TileType.VERTICAL || m_Type == TileType.WRAPPED || m_Type == TileType.HORIZONAL);
    }

    /// <summary>
    /// Matchable kinds are the four candy kinds plus chocolate balls.
    /// </summary>
    public bool IsMatchable()
    {
        return (m_Type == TileType.COLOR || m_Type == TileType.VERTICAL || m_Type == TileType.WRAPPED || m_Type == TileType.HORIZONAL || m_Type == TileType.CHOCOLATE_BALL);
    }

    public bool IsAffectedBySpider()
    {
        return (m_Type == TileType.COLOR || m_Type == TileType.VERTICAL || m_Type == TileType.WRAPPED || m_Type == TileType.HORIZONAL || m_Type == TileType.CHOCOLATE_BALL
            || IsCreamCake());
    }

    /// <summary>
    /// Kinds removed when caught in a combo. Butterfly, bag, Cheshire, fairy, chocolate, random,
    /// green jelly and the chicken kinds are left out.
    /// </summary>
    public bool IsExplodeInCombo()
    {
        return ((m_Type == TileType.COLOR) || (m_Type == TileType.VERTICAL) || (m_Type == TileType.WRAPPED) || (m_Type == TileType.HORIZONAL) || (m_Type == TileType.NUTELLA) || IsIceCube()
            || IsCreamCake() || IsJam() || IsChocolateBall() || IsSpider() || IsBomb() || IsJellySplash() || IsGiftBox());
    }

    /// <summary>
    /// Every kind except Cheshire, fairy, spider, chicken and chicken target responds to boosts.
    /// </summary>
    public bool IsAffectedByBoost()
    {
        return m_Type != TileType.CHESIRE && m_Type != TileType.FAIRY && m_Type != TileType.SPIDER && m_Type != TileType.CHICKEN && m_Type != TileType.CHICKEN_TARGET;
    }

    public bool IsShufferAble()
    {
        return (m_Type == TileType.COLOR);
    }

    public bool IsCandy()
    {
        return (m_Type == TileType.COLOR || m_Type == TileType.VERTICAL || m_Type == TileType.WRAPPED || m_Type == TileType.HORIZONAL);
    }

    /// <summary>
    /// Kinds that make StartExplode call the board's ExplodeNearby; the obstacle kinds in
    /// IsExplodeByNearby are the ones that react to it.
    /// </summary>
    public bool CanCauseNearbyExplode()
    {
        return (m_Type == TileType.COLOR || m_Type == TileType.VERTICAL || m_Type == TileType.WRAPPED || m_Type == TileType.HORIZONAL || m_Type == TileType.BOMB || m_Type == TileType.NUTELLA || m_Type == TileType.CHOCOLATE_BALL);
    }

    public bool IsExplodeByNearby()
    {
        return (IsIceCube() || IsCreamCake() || IsJam() || IsSpider() || IsJellySplash() || IsGiftBox());
    }

    /// <summary>
    /// Slides the piece one cell down in about 1/8 s, because time grows by 8 × deltaTime per
    /// frame, then snaps it into place and pools it.
    /// </summary>
    IEnumerator ChesireTakeDownRoutine()
    {
        Vector3 start = transform.position;
        Vector3 target = transform.position - new Vector3(0, Board.m_CellSize, 0);

        float mul = 1.0f;
        if (!Mathf.Approximately(start.x, target.x) && !Mathf.Approximately(start.y, target.y))
        {
            mul = 1.0f / Mathf.Sqrt(2.0f);
        }
        float time = 0;
        var move_target = start - new Vector3(0, Board.m_CellSize, 0);
        while (time <= 1)
        {
            time += Time.deltaTime * 8f * mul;
            transform.position = Vector3.Lerp(start, move_target, time);
            yield return Yielders.EndOfFrame;
        }
        transform.position = target;
        SimplePool.Despawn(this.gameObject);
    }

    /// <summary>
    /// Pools the piece at once, without the slide.
    /// </summary>
    public void ChesireTakeDown()
    {
        SimplePool.Despawn(gameObject);
    }

    /// <summary>
    /// Builds the counter label on first use from a resource, offset above the piece and named so
    /// later Find calls locate it. Cheshire and gift box pieces share it.
    /// </summary>
    public void SetChesireCounter(int num)
    {
        if (transform.Find("CheshireLabel") == null)
        {
            GameObject prefab = Resources.Load<GameObject>("Prefab/CheshireLabel");
            GameObject go = GameObject.Instantiate(prefab, this.transform.position + new Vector3(0.15f, 0.72f, -0.1f), Quaternion.identity);
            go.transform.SetParent(this.transform);
            go.name = "CheshireLabel";
        }
        var lbl = transform.Find("CheshireLabel").GetComponent<ChesireLabel>();
        lbl.SetTurnLeft(num);
        lbl.SetForceReposition(true);
    }

    public void RemoveCheshireLabel()
    {
        if (transform.Find("CheshireLabel") != null)
        {
            GameObject.Destroy(transform.Find("CheshireLabel").gameObject);
        }
    }

    /// <summary>
    /// Plays the selfie and lowers the Cheshire countdown by one, e.g. 3 to 2, refreshing the
    /// label. The Test variant only lowers the number, with no animation or label.
    /// </summary>
    public void CheshireCountdown()
    {
        PlaySelfie();
        this.m_Color--;
        SetChesireCounter(this.m_Color);
    }

    public void CheshireCountdownTest()
    {
        this.m_Color--;
    }

    /// <summary>
    /// Each Add helper builds its child only when none is attached and parents it to this piece.
    /// Each Remove helper destroys the child and nulls the field so a later Add builds a new one.
    /// </summary>
    void AddSpiderTile()
    {
        if (m_Spider == null)
        {
            GameObject spider = GameObject.Instantiate(m_SpiderPrefab, this.transform.position, Quaternion.identity);
            spider.transform.parent = this.transform;
            m_Spider = spider.GetComponent<Spider>();
        }
    }

    void RemoveSpiderTile()
    {
        if (m_Spider != null)
        {
            Destroy(m_Spider.gameObject);
            m_Spider = null;
        }
    }

    /// <summary>
    /// A new fairy is registered with the mission manager except in editor mode. An existing fairy
    /// child is reactivated and registered again whatever the mode.
    /// </summary>
    void AddFairy()
    {
        if (m_Fairy == null)
        {
            GameObject go = GameObject.Instantiate(m_FairyPrefab, this.transform.position, Quaternion.identity);
            go.transform.parent = this.transform;

            m_Fairy = go.GetComponent<Fairy>();

            if (!GameManager.Instance.BoardInstance.m_EditorMode)
            {
                GameManager.Instance.MissionMgrInstance.SetFairyTile(go.GetComponent<Fairy>());
            }
        }
        else
        {
            GameManager.Instance.MissionMgrInstance.SetFairyTile(m_Fairy);
            m_Fairy.gameObject.SetActive(true);
        }
    }

    /// <summary>
    /// The cake's starting stage comes from m_Type, which SetTile stores before calling this. The
    /// cake's scale is reset to 1.
    /// </summary>
    void AddCreamCake()
    {
        if (m_CreamCake == null)
        {
            GameObject go = GameObject.Instantiate(m_CreamCakePrefab, this.transform.position, Quaternion.identity);
            go.transform.parent = this.transform;
            m_CreamCake = go.GetComponent<CreamCake>();

            if(m_Type == TileType.CREAMCAKE_1)
            {
                m_CreamCake.SetCake(1);
            }
            else if (m_Type == TileType.CREAMCAKE_2)
            {
                m_CreamCake.SetCake(2);
            }
            else if (m_Type == TileType.CREAMCAKE_3)
            {
                m_CreamCake.SetCake(3);
            }

            m_CreamCake.transform.localScale = new Vector3(1f, 1, 1);
        }
    }

    /// <summary>
    /// A new bag copies m_Color; an existing bag keeps its color.
    /// </summary>
    void AddCandyBag()
    {
        if (m_CandyBag == null)
        {
            GameObject go = GameObject.Instantiate(m_CandyBagPrefab, this.transform.position, Quaternion.identity);
            go.transform.parent = this.transform;

            m_CandyBag = go.GetComponent<CandyBag>();
            m_CandyBag.SetColor(this.m_Color);
        }
    }

    void RemoveCandyBag()
    {
        if (m_CandyBag != null)
        {
            Destroy(m_CandyBag.gameObject);
            m_CandyBag = null;
        }
    }

	void AddChicken()
	{
		if (m_Chicken == null)
		{
			GameObject go = GameObject.Instantiate(m_ChickenPrefab, this.transform.position, Quaternion.identity);
			go.transform.parent = this.transform;

			m_Chicken = go.GetComponent<Chicken>();
		}
	}

	void RemoveChicken()
	{
		if (m_Chicken != null)
		{
			Destroy(m_Chicken.gameObject);
			m_Chicken = null;
		}
	}

    void AddGiftBox()
    {
        if (m_GiftBox == null)
        {
            GameObject go = GameObject.Instantiate(m_GiftBoxPrefab, this.transform.position, Quaternion.identity);
            go.transform.parent = this.transform;

            m_GiftBox = go.GetComponent<GiftBox>();
        }
    }

    void RemoveGiftBox()
    {
        if (m_GiftBox != null)
        {
            Destroy(m_GiftBox.gameObject);
            m_GiftBox = null;
        }
    }

    void RemoveFairy()
	{
		if (m_Fairy != null)
		{
			Destroy(m_Fairy.gameObject);
			m_Fairy = null;
		}
	}

	void RemoveCreamCake()
	{
		if (m_CreamCake != null)
		{
			Destroy(m_CreamCake.gameObject);
			m_CreamCake = null;
		}
	}

	void RemoveButterfly()
	{
		if (m_Butterfly != null)
		{
            Destroy(m_Butterfly.gameObject);
            m_Butterfly = null;
		}
	}
	
	/// <summary>
	/// Stores the GameObject itself, which RemoveButterfly destroys.
	/// </summary>
	void AddButterfly()
	{
        if (m_Butterfly == null)
        {
            GameObject go = GameObject.Instantiate(m_ButterFlyPrefab, this.transform.position, Quaternion.identity);
            go.transform.parent = this.transform;

            m_Butterfly = go;
        }
	}

    void AddJellySplashTile()
    {
        if (m_JellySplash == null)
        {
            GameObject jelly = GameObject.Instantiate(m_JellySplashPrefab, this.transform.position, Quaternion.identity);
            jelly.transform.parent = this.transform;
            m_JellySplash = jelly.GetComponent<JellySplash>();
        }
    }

    void RemoveJellySplashTile()
    {
        if (m_JellySplash != null)
        {
            Destroy(m_JellySplash.gameObject);
            m_JellySplash = null;
        }
    }

    /// <summary>
    /// Drops the jelly and cake children to sorting order 0.
    /// </summary>
    public void PutItDown()
    {
        if (m_JellySplash)
        {
            m_JellySplash.GetComponent<MeshRenderer>().sortingOrder = 0;
        }

        if (m_CreamCake != null)
        {
            m_CreamCake.GetComponent<Renderer>().sortingOrder = 0;
        }
    }

    /// <summary>
    /// Kinds whose explosion also explodes their cell. Only the last cake stage counts, because
    /// earlier stages are only hit.
    /// </summary>
    public bool CauseCellExplode()
    {
        return (m_Type == TileType.COLOR || m_Type == TileType.HORIZONAL || m_Type == TileType.VERTICAL || m_Type == TileType.WRAPPED || m_Type == TileType.BOMB ||
            m_Type == TileType.CREAMCAKE_3 || m_Type == TileType.CANDYBAG || m_Type == TileType.NUTELLA || m_Type == TileType.CHESIRE || m_Type == TileType.CHOCOLATE_BALL || m_Type == TileType.FAIRY);
    }

    /// <summary>
    /// Needs a spider child; m_Spider is set only for spider pieces.
    /// </summary>
    public void PlaySpiderSpawn()
    {
        m_Spider.PlayShotAnimation();
    }

    /// <summary>
    /// Reports the start of the release, plays the break, and waits frame by frame until the fairy
    /// reports its animation done before reporting the release.
    /// </summary>
    IEnumerator OnFairyRelease()
    {
        GameManager.Instance.MissionMgrInstance.OnFairyBeginRelease(this);

        m_Fairy.Break();

        while (!m_Fairy.IsFinishBreakAnim())
        {
            yield return Yielders.EndOfFrame;
        }

        GameManager.Instance.MissionMgrInstance.OnFairyRelease(this);
    }

    /// <summary>
    /// Fires the Random trigger, waits 0.2 s, then rolls colors 0 to 5 (Range's upper bound is
    /// exclusive) until one differs from the old color, and applies it with SetTile, which makes
    /// the piece a plain color piece. If the old color is outside 0 to 5, the first roll is kept.
    /// </summary>
    public IEnumerator coChangeColor()
    {
        yield return Yielders.EndOfFrame;

        GetComponent<Animator>().SetTrigger("Random");

        yield return Yielders.Get(0.2f);

        int old = m_Color;
        int color = Random.Range(0, 6);
        while (color == old)
        {
            color = Random.Range(0, 6);
        }

        SetTile(TileType.COLOR, color);
        yield return Yielders.Get(0.5f);
    }

    public bool IsExploding()
    {
        return m_IsExploding;
    }

    /// <summary>
    /// Each frame closes a 10 × deltaTime share of the gap to the cell's anchor, about 1/6 at 60
    /// frames per second. Skipped without a cell, while falling or flying, during a shuffle, or
    /// when the board blocks anchoring.
    /// </summary>
    void LateUpdate()
    {
        if (m_CellOwner != null && !m_IsMoving && !m_IsFlying && !GameManager.Instance.BoardInstance.isShuffling
            && !GameManager.Instance.BoardInstance.isBlockTileAnchorForce)
        {
            Vector3 target = this.m_CellOwner.transform.position + GlobalConfig.CELL_TILE_DISTANCE;
            transform.position = Vector3.Lerp(this.transform.position, target, Time.deltaTime * 10f);
        }
    }

    /// <summary>
    /// Links piece and cell both ways; owner must not be null. With updatePosition the piece snaps
    /// to the anchor at once; otherwise LateUpdate eases it there.
    /// </summary>
    public void SetOwner(Cell owner, bool updatePosition, bool forceNewAnchor)
    {
        this.m_CellOwner = owner;
        owner.m_Tile = this;
        if (updatePosition)
        {
            this.transform.position = this.m_CellOwner.transform.position + GlobalConfig.CELL_TILE_DISTANCE;
        }

        if (forceNewAnchor)
        {
            m_AnchorPosition = m_CellOwner.transform.position + GlobalConfig.CELL_TILE_DISTANCE;
        }
    }

	public bool IsChicken()
	{
		return m_Type == TileType.CHICKEN;
	}

    public bool IsGiftBox()
    {
        return m_Type == TileType.GIFT_BOX;
    }
    
    public bool IsChickenFly()
    {
        return m_Type == TileType.CHICKEN_FLY;
    }

    public bool IsChickenTarget()
    {
        return m_Type == TileType.CHICKEN_TARGET;
    }

    public Chicken GetChicken()
    {
        return m_Chicken;
    }

    /// <summary>
    /// Unlike the other animation helpers, this plays even in playtest.
    /// </summary>
    public void PlayHouseFinish()
    {
        GetComponent<Animator>().Play("houseFinish", 0, 0);
    }

    /// <summary>
    /// Needs a gift box child; m_GiftBox is set only for gift box pieces.
    /// </summary>
    public void Stun()
    {
        this.m_StunStatus = 2;
        m_GiftBox.SetStun(true);
    }

    public void RemoveStun()
    {
        this.m_StunStatus--;
        if (this.m_StunStatus <= 0)
        {
            m_GiftBox.SetStun(false);
            this.m_StunStatus = 0;
        }
    }

    public GiftBox GetGiftBox()
    {
        return m_GiftBox;
    }

    /// <summary>
    /// Switches the image to the avatar sprite and destroys the gift box child; FlyToTarget calls
    /// this before a gift box flies.
    /// </summary>
    public void SetGiftBoxAvatar()
    {
        transform.Find("TileImage").GetComponent<SpriteRenderer>().sprite = m_GiftBoxAvatar;
        RemoveGiftBox();
    }

    public Sprite m_GiftBoxAvatar;

    /// <summary>
    /// Resting point written by SetOwner with forceNewAnchor and at the end of MoveToOwner.
    /// </summary>
    Vector3 m_AnchorPosition;

    /// <summary>
    /// Backing field for DelayFly, shared by all pieces.
    /// </summary>
    private static float m_DelayFly = 0;

}
