// FirstScene as the Player builds it: the persistent objects and the first screen.
using UnityEngine;
using UnityEngine.UI;
using static Player.SceneKit;

namespace Player.Scenes
{
    public static class FirstSceneBuilder
    {
        /// <summary>
        /// The persistent objects are built before the camera and canvas, so FirstScene is added
        /// after GameManager and the managers already exist.
        /// </summary>
        public static void Build()
        {
            BuildPersistent();

            GameObject camera = Obj("Main Camera");
            // The "MainCamera" tag is what lets Unity's Camera.main find this camera.
            camera.tag = "MainCamera";
            // At z = -10 the camera sits in front of objects at z = 0.
            camera.transform.position = new Vector3(0, 0, -10);
            camera.AddComponent<Camera>();

            Transform canvas = Add<Canvas>("Canvas").transform;
            FirstScene first = canvas.gameObject.AddComponent<FirstScene>();
            first.m_LoadingBar = Add<UILoadingBar>("LoadingBar", canvas);
            first.m_LoadingBar.m_StartPos = -500;
            first.m_LoadingBar.m_ProgressImage = Add<RectTransform>("Progress", first.m_LoadingBar.transform);
            Label("Text", first.m_LoadingBar.transform, "Loading...");
            // The Play button is created inactive, unlike the Facebook button next to it.
            first.m_PlayButton = Button("PlayButton", canvas, "Play", first.OnPlay, false).gameObject;
            first.m_FacebookButton = Button("FacebookButton", canvas, "Connect Facebook", first.OnFacebook).gameObject;
            Finish();
        }

        // The objects that live for the whole game (each keeps itself with DontDestroyOnLoad, the
        // managers without their own call sit under GameManager).
        public static void BuildPersistent()
        {
            // GameManager, EventManager and EventTracker share a single GameObject.
            GameObject gm = Obj("GameManager");
            gm.AddComponent<GameManager>();
            gm.AddComponent<EventManager>();
            gm.AddComponent<EventTracker>();
            // SpineTextureManager is a child of GameManager; its two material lists are set to
            // empty arrays rather than left null.
            SpineTextureManager spine = Add<SpineTextureManager>("SpineTextureManager", gm);
            spine.m_ProgMapMatList = new Material[0];
            spine.m_IngameMatList = new Material[0];

            GameObject sound = Obj("SoundManager");
            sound.AddComponent<AudioSource>();
            sound.AddComponent<SoundManager>();

            // Both mediation controllers are created inactive, as children of the AdsManager.
            AdsManager ads = Add<AdsManager>("AdsManager");
            ads.m_AdmobMediationController = Add<AdmobMediationController>("Admob", ads.transform, false);
            ads.m_IronSourceMediationController = Add<IronSourceMediationController>("IronSource", ads.transform, false);

            Add<Purchaser>("Purchaser");
            Add<ProfileManager>("ProfileManager");
        }
    }
}
