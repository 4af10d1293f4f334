// LoadingScene as the Player builds it: its camera and the loading screen, whose Animator sends
// OnAppearAnimEnded and OnDisAppearAnimEnded when its two states end.
using UnityEngine;
using UnityEngine.UI;
using static Player.SceneKit;

namespace Player.Scenes
{
    public static class LoadingSceneBuilder
    {
        public static void Build()
        {
            // Not tagged MainCamera: the scenes on either side keep their own main camera.
            Add<Camera>("LoadingCamera").gameObject.AddComponent<LoadingCamera>();

            GameObject screen = Obj("Loading", Add<Canvas>("Canvas").transform);
            Animator animator = screen.AddComponent<Animator>();
            animator.AddState("LoadingAppear", 0.5f, false, "LoadingIdle");
            animator.AddState("LoadingIdle", 1f, true);
            animator.AddState("LoadingDisAppear", 0.5f);
            animator.AddStateEndEvent("LoadingAppear", "OnAppearAnimEnded");
            animator.AddStateEndEvent("LoadingDisAppear", "OnDisAppearAnimEnded");
            UILoadingScene loading = screen.AddComponent<UILoadingScene>();
            loading.m_LoadingBar = Add<UILoadingBar>("LoadingBar", screen);
            loading.m_LoadingBar.m_ProgressImage = Add<RectTransform>("Progress", loading.m_LoadingBar.transform);
            loading.m_LoadingBar.m_StartPos = -500;
            loading.m_TutImage = Add<Image>("Tutorial", screen);
            // One tutorial picture a tip.
            loading.m_TutSpritePath = new string[GlobalConfig.sTipString.Length];
            for (int i = 0; i < loading.m_TutSpritePath.Length; i++)
                loading.m_TutSpritePath[i] = "tut" + (i + 1);
            loading.m_TipText = MapPanels.Style("Tip", screen.transform);
            Label("Text", screen.transform, "Loading...");
            Finish();
        }
    }
}
