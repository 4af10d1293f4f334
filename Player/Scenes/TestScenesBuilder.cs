// The test tools' scenes: TestScene (1000 FxCookie, reload), TestEase (a tile eased along a spline
// to a target), TestColor (a skeleton whose slots are tinted, an explosion replayed with Space).
using Spine;
using Spine.Unity;
using UnityEngine;
using UnityEngine.EventSystems;
using static Player.SceneKit;

namespace Player.Scenes
{
    public static class TestScenesBuilder
    {
        // The main camera of the editor and test scenes (wide enough for a 9x9 board on a 720x1280 screen).
        internal static void MainCamera()
        {
            GameObject camera = Obj("Main Camera");
            camera.tag = "MainCamera";
            camera.transform.position = new Vector3(0, 0, -10);
            camera.AddComponent<Camera>().orthographicSize = 10f;
        }

        public static void BuildTestScene()
        {
            MainCamera();
            Prefab("Prefab/FxCookie", Obj("FxCookie", (Transform)null));
            TestScene test = Add<TestScene>("TestScene", Add<Canvas>("Canvas").transform);
            Button("Load", test.transform, "Load", test.Load);
            Button("Instantiate", test.transform, "Instantiate", test.Instantiate);
            Button("Reload", test.transform, "Reload", test.ReloadScene);
            Finish();
        }

        public static void BuildTestEase()
        {
            MainCamera();
            Add<EventSystem>("EventSystem");
            TestEase ease = Add<TestEase>("TestEase", Add<Canvas>("Canvas").transform);
            ease.m_Tile = Obj("Tile");
            ease.m_Target = Obj("Target");
            ease.m_Target.transform.position = new Vector3(0, 6, 0);
            ease.m_EaseNameText = Label("EaseName", ease.transform);
            ease.m_PivotObjects = new GameObject[3];
            for (int i = 0; i < 3; i++)
                ease.m_PivotObjects[i] = Obj("Pivot" + i);
            Button("Back", ease.transform, "<", ease.OnBack);
            Button("Next", ease.transform, ">", ease.OnNext);
            Finish();
        }

        public static void BuildTestColor()
        {
            MainCamera();
            GameObject go = Obj("Explosion");
            SkeletonAnimation sk = go.AddComponent<SkeletonAnimation>();
            for (int i = 0; i < 3; i++)
                sk.skeleton.slots.Add(new Slot());
            BoardPrefabs.Anim(go, "idle", "explosion1");
            go.AddComponent<TestColor>();
            Finish();
        }
    }
}
