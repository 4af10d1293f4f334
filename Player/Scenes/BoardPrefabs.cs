// The Board and what it loads: its own prefabs, the pooled effects and the Resources prefabs of the
// level objects. Shared by the scenes that hold a board (PlayScene, the level editor).
using Spine.Unity;
using UnityEngine;
using UnityEngine.UI;
using static Player.SceneKit;

namespace Player.Scenes
{
    public static class BoardPrefabs
    {
        // The Board object (editorMode for the level editor); registers the Resources prefabs first.
        public static Board Build(bool editorMode = false)
        {
            RegisterResources();
            // The Board sits at the scene root; Background, MiniMap, EndGameText, FXSelect and
            // TestingDashboard below are its children, and the last three start inactive.
            GameObject go = Obj("Board", (Transform)null);
            Board board = go.AddComponent<Board>();
            board.m_EditorMode = editorMode;
            // Templates are handed over through fields, while the Prefab objects of
            // RegisterResources are registered under a load path.
            board.m_TilePrefab = TilePrefab();
            board.m_CellPrefab = CellPrefab();
            // The border template carries Left and Right sprite renderers as children.
            board.m_CellBorderPrefab = Template(WithChildren("CellBorder", typeof(CellBorder), "Left", "Right"));
            board.m_FxStarPrefab = Template(Obj("FxStar", (Transform)null));
            board.m_Background = Obj("Background", go);
            board.m_MiniMap = Add<MyImageLoader>("MiniMap", go).gameObject;
            board.m_EndGaneText = Obj("EndGameText", go, false);
            board.m_FXSelect = Anim(Obj("FXSelect", go, false), "Idle").gameObject;
            board.m_TestingDashboard = Add<TestingDashboard>("TestingDashboard", go, false);
            // Set here rather than left to Finish, which would take whichever Text comes first
            // among the objects it fills.
            board.m_TestingDashboard.m_Text = Add<Text>("Text", board.m_TestingDashboard.transform);
            return board;
        }

        // An Animator with its states; the first is the default.
        public static Animator Anim(GameObject go, params string[] states)
        {
            Animator a = go.GetComponent<Animator>() ?? go.AddComponent<Animator>();
            foreach (string s in states)
                a.AddState(s);
            return a;
        }

        // An Animator that goes from its default state to "Ended" on a trigger (effects waiting on it).
        static Animator EndsOn(GameObject go, string trigger)
        {
            Animator a = Anim(go, "Idle", "Play");
            // Play is added again, this time with Ended as the state that follows it.
            a.AddState("Play", -1, false, "Ended");
            a.AddState("Ended", -1, true);
            // The named trigger starts Play, so the effect runs once and rests in Ended.
            a.AddTransition(trigger, "Play");
            return a;
        }

        static GameObject WithChildren(string name, System.Type type, params string[] renderers)
        {
            GameObject go = Obj(name, (Transform)null);
            go.AddComponent(type);
            foreach (string r in renderers)
                Add<SpriteRenderer>(r, go);
            return go;
        }

        static GameObject TilePrefab()
        {
            GameObject go = Obj("Tile", (Transform)null);
            Tile t = go.AddComponent<Tile>();
            // The sub-prefab templates below are separate root objects, not children, so the final
            // Template(go) fills only the tile object and TileImage.
            Animator anim = Anim(go, "idle", "reset", "endMove", "comboNote", "houseFinish");
            // The suggest-move hint plays one of these.
            foreach (string miss in new[] { "MissUp", "MissDown", "MissLeft", "MissRight" })
            {
                // Each miss state returns to idle when done, and a trigger of the same name starts
                // it.
                anim.AddState(miss, -1, false, "idle");
                anim.AddTransition(miss, miss);
            }
            go.AddComponent<Flyer>();
            Add<SpriteRenderer>("TileImage", go);
            t.m_SkeletonDefaultShader = Shader.Find("Spine/Skeleton");
            // Must stay before the cream cake below, whose material is built from this mask
            // shader.
            t.m_SkeletonWithMaskShader = Shader.Find("Spine/SkeletonWithMask");
            t.m_ChickenPrefab = Template(Animated<Chicken>("Chicken"));
            t.m_JellySplashPrefab = Template(Spine<JellySplash>("JellySplash"));
            t.m_SpiderPrefab = Template(Animated<Spider>("Spider"));
            t.m_CandyBagPrefab = Template(Spine<CandyBag>("CandyBag"));
            GameObject fairy = Obj("Fairy", (Transform)null);
            Fairy f = fairy.AddComponent<Fairy>();
            // The fairy's animator lives on a Body child that ends on a Break trigger; the
            // MeshRenderer and SkeletonAnimator go on that same child.
            f.m_Animator = EndsOn(Obj("Body", fairy), "Break");
            f.m_Animator.gameObject.AddComponent<MeshRenderer>();
            f.m_SkeletonAnimator = f.m_Animator.gameObject.AddComponent<SkeletonAnimator>();
            t.m_FairyPrefab = Template(fairy);
            GameObject cake = Obj("CreamCake", (Transform)null);
            // The cake's sprite is on a child Image, while its MeshRenderer and Animator are on
            // the cake object itself.
            cake.AddComponent<CreamCake>().m_CreamCakeSpriteRenderer = Add<SpriteRenderer>("Image", cake);
            cake.AddComponent<MeshRenderer>().material = new Material(t.m_SkeletonWithMaskShader);
            Anim(cake, "idle");
            t.m_CreamCakePrefab = Template(cake);
            t.m_GiftBoxPrefab = Template(Animated<GiftBox>("GiftBox"));
            // Both butterfly templates are bare objects with only a Transform.
            t.m_ButterFlyPrefab = Template(Obj("TileButterFly", (Transform)null));
            t.m_FxButterFly = Template(Obj("FxButterFly", (Transform)null));
            return Template(go);
        }

        static GameObject Animated<T>(string name) where T : Component
        {
            // The Animator and MeshRenderer are already in place when T is added.
            GameObject go = Obj(name, (Transform)null);
            Anim(go, "idle");
            go.AddComponent<MeshRenderer>();
            go.AddComponent<T>();
            return go;
        }

        static GameObject Spine<T>(string name) where T : Component
        {
            GameObject go = Animated<T>(name);
            go.AddComponent<SkeletonAnimator>();
            return go;
        }

        static GameObject CellPrefab()
        {
            GameObject go = Obj("Cell", (Transform)null);
            Cell c = go.AddComponent<Cell>();
            Add<SpriteRenderer>("CellImage", go);
            Add<SpriteRenderer>("BackgroundImage", go);
            Obj("Border", go);
            // The cell's animator is on its Grass child, with grassAppear as well as idle; Border
            // is a bare child.
            c.m_CellAnimator = Anim(Obj("Grass", go), "idle", "grassAppear");
            return Template(go);
        }

        static GameObject Pooled<T>(string path, params string[] states) where T : Component
        {
            // The object is named after the part of the path past the first slash:
            // Prefab/FxBossHit becomes FxBossHit and is registered under the full path.
            GameObject go = Obj(path.Substring(path.IndexOf('/') + 1), (Transform)null);
            // Transform as T means no extra component, since every GameObject already has one.
            if (typeof(T) != typeof(Transform))
                go.AddComponent<T>();
            if (states.Length > 0)
                Anim(go, states);
            // Prefab returns the object so callers can add more after registration, as with the
            // Cookie's Flyer.
            return Prefab(path, go);
        }

        // What Board.InitPooling, Board.Pieces (AddWay ...), Cell and Tile load by path.
        static void RegisterResources()
        {
            // The Score popup keeps its Text on a child, whereas Way, Spawner and the Cheshire
            // label below put the Text on the ScoreText's own object.
            ScoreText score = Obj("Score", (Transform)null).AddComponent<ScoreText>();
            score.m_Text = Add<Text>("Text", score.transform);
            Prefab("Prefab/Score", score.gameObject);

            GameObject star = Obj("BonusStar", (Transform)null);
            star.AddComponent<BonusStar>();
            Prefab("Prefab/BonusStar", star);
            Pooled<Transform>("Prefab/FxBossHit");
            Pooled<Cookie>("Prefab/Cookie").AddComponent<Flyer>();
            CheeringText cheer = Pooled<CheeringText>("Prefab/CheeringText").GetComponent<CheeringText>();
            cheer.m_TextImage = Add<SpriteRenderer>("TextImage", cheer.transform);

            GameObject boost = Obj("BoostFX", (Transform)null);
            BoostFX fx = boost.AddComponent<BoostFX>();
            // BoostFX ends on its Play trigger; its MeshRenderer is on the same object.
            fx.m_Animator = EndsOn(boost, "Play");
            fx.m_Renderer = boost.AddComponent<MeshRenderer>();
            // The bone names and nesting must match the paths BoostBallClip.Move finds,
            // SkeletonUtility-Root/root/ball and ball2; a renamed bone makes Find return null and
            // Move throw.
            Transform root = Obj("SkeletonUtility-Root", boost).transform;
            Transform rootBone = Obj("root", root).transform;
            fx.m_BallTransform = Obj("ball", rootBone).transform;
            Obj("ball2", rootBone);
            boost.AddComponent<BoostBallClip>();
            Prefab("Prefab/BoostFX", boost);
            Prefab("Effect/FxBoost", Obj("FxBoost", (Transform)null));

            GameObject ice = Obj("FxIceBreak", (Transform)null);
            FxIceBreak ib = ice.AddComponent<FxIceBreak>();
            // The ice break ends on the Explode trigger.
            ib.m_Animator = EndsOn(ice, "Explode");
            ib.m_MeshRenderer = ice.AddComponent<MeshRenderer>();
            Prefab("Prefab/FxIceBreak", ice);
            Pooled<Transform>("Prefab/FxGroundIce");
            Pooled<Transform>("Prefab/FxCookie");
            // A pooled Spider with an idle state, separate from the tile's own Spider template.
            Pooled<Spider>("Prefab/Spider", "idle");

            Fish fish = Pooled<Fish>("Prefab/Fish").GetComponent<Fish>();
            fish.m_Image = Add<SpriteRenderer>("Image", fish.transform);
            Convayor conv = Pooled<Convayor>("Prefab/Convayor").GetComponent<Convayor>();
            conv.m_Image = Add<SpriteRenderer>("Image", conv.transform);
            Pooled<SaveZone>("Prefab/SaveZone");
            Way way = Obj("Way", (Transform)null).AddComponent<Way>();
            way.m_ScoreText = Add<ScoreText>("Score", way.transform);
            way.m_ScoreText.m_Text = way.m_ScoreText.gameObject.AddComponent<Text>();
            Add<SpriteRenderer>("Image", way.transform);
            way.m_Animator = Anim(way.gameObject, "idle", "gate_in", "gate_out");
            Prefab("Prefab/Way", way.gameObject);
            Spawner sp = Obj("Spawner", (Transform)null).AddComponent<Spawner>();
            sp.m_ScoreText = Add<ScoreText>("Score", sp.transform);
            sp.m_ScoreText.m_Text = sp.m_ScoreText.gameObject.AddComponent<Text>();
            Prefab("Prefab/Spawner", sp.gameObject);
            StartBoost sb = Obj("StartBoost", (Transform)null).AddComponent<StartBoost>();
            sb.m_Image = Add<SpriteRenderer>("Image", sb.transform);
            // The array is given four renderers here; left null, Fill would make it an empty
            // array, because components are not art.
            sb.m_DirectionImage = new SpriteRenderer[4];
            for (int i = 0; i < 4; i++)
                sb.m_DirectionImage[i] = Add<SpriteRenderer>("Direction" + i, sb.transform);
            Prefab("Prefab/StartBoost", sb.gameObject);
            GameObject upper = Pooled<UpperTile>("Prefab/UpperTile");
            Add<SpriteRenderer>("TileImage", upper);
            ChesireLabel label = Pooled<ChesireLabel>("Prefab/CheshireLabel").GetComponent<ChesireLabel>();
            // The label's ScoreText is a child, with its Text on that same child.
            label.m_ScoreText = Add<ScoreText>("Score", label.transform);
            label.m_ScoreText.m_Text = label.m_ScoreText.gameObject.AddComponent<Text>();

            GameObject ex = Obj("Explosion", (Transform)null);
            Explosion explosion = ex.AddComponent<Explosion>();
            ex.AddComponent<SkeletonAnimator>();
            Anim(ex, "idle", "explosionLong");
            explosion.m_Renderer = ex.AddComponent<MeshRenderer>();
            // Six skin names, set here because Fill would leave a string array empty.
            explosion.m_SkinName = new[] { "B", "O", "P", "G", "R", "Y" };
            Prefab("Effect/Explosion", ex);
            // The remaining effects are pooled bare or with the one component they need, and with
            // no animator states.
            Pooled<Transform>("Effect/RingEffect");
            Pooled<MyTrail>("Effect/Trail2");
            Pooled<Transform>("Effect/FxNutella");
            Pooled<Transform>("Effect/ThunderCloud");
            Pooled<ButterFly>("Effect/ButterFly");
            Pooled<Transform>("Effect/FxCheshireExplosion");
        }
    }

    // The BoostFX clip's bone motion: "ball" rolls along the row (left to right) and "ball2" down
    // the column while "Play" runs, from six cells before the effect to six cells past it.
    class BoostBallClip : MonoBehaviour
    {
        /// <summary>
        /// Each enable, including reuse from the pool, puts both balls back at the start, six cells
        /// before the effect.
        /// </summary>
        void OnEnable() => Move(0f);

        void Update()
        {
            // Read each frame from layer 0; outside Play the balls stay where they were last put.
            AnimatorStateInfo s = GetComponent<Animator>().GetCurrentAnimatorStateInfo(0);
            if (s.IsName("Play"))
                Move(Mathf.Clamp01(s.normalizedTime));
        }

        void Move(float t)
        {
            // d runs from -6 to 6 cells: at t 0.25 it is -3 cells, and at 0.5 the balls are on the
            // effect's own cell.
            float d = Mathf.Lerp(-6f, 6f, t) * Board.m_CellSize;
            transform.Find("SkeletonUtility-Root/root/ball").localPosition = new Vector3(d, 0, 0);
            // ball2 uses -d because y grows upward, so it starts six cells above and ends six
            // cells below.
            transform.Find("SkeletonUtility-Root/root/ball2").localPosition = new Vector3(0, -d, 0);
        }
    }
}
