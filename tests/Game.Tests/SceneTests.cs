using System.Collections.Generic;
using System.Linq;
using Game.Platform;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    // The camera rig, the path finder and the input manager are process-wide singletons.
    [Collection("Static data")]
    public class SceneTests
    {
        static readonly Camera s_camera;

        // The scene's main camera; InputManager.Init builds the gesture set once per process, as
        // Client does at start.
        static SceneTests()
        {
            var go = new GameObject("SceneTests Camera");
            go.tag = "MainCamera";
            s_camera = go.AddComponent<Camera>();
            InputManager.Instance.Init();
        }

        static void Frame(params Touch[] touches)
        {
            Input.SetTouches(touches);
            EngineLoop.RunFrame();
            InputManager.Instance.Update();
        }

        static Touch Finger(int id, float x, float y, TouchPhase phase)
        {
            return new Touch { fingerId = id, position = new Vector2(x, y), phase = phase };
        }

        [Fact]
        public void MapDescriptionSetsTheCameraRig()
        {
            CameraManager rig = CameraManager.Instance;
            rig.MainCamera = s_camera;
            rig.SavedDistance = 0f;
            rig.ApplySettings("Mode=1;AngleX=35;AngleY=90;Height=2;DistanceMin=3;DistanceMax=12;Distance=8;Fov=50;Far=120;Background=FF8000;PosX=1;PosZ=-2;CanRoam=1");

            Assert.Equal((1, 35f, 90f, 2f), (rig.Mode, rig.TargetAngleX, rig.AngleY, rig.Height));
            Assert.Equal((3f, 12f, 8f), (rig.MinDistance, rig.MaxDistance, rig.Distance));
            Assert.Equal((50f, 120f, 0xFF8000u, true), (rig.FieldOfView, rig.FarClipPlane, rig.BackgroundColor, rig.CanRoam));
            Assert.Equal(new Vector3(1f, 0f, -2f), rig.CameraPosition);
            // The rebuilt rig puts the main camera behind the controller with the map's lens.
            Assert.Equal(new Vector3(0f, 2f, -8f), s_camera.transform.localPosition);
            Assert.Equal((50f, 120f), (s_camera.fieldOfView, s_camera.farClipPlane));
            Assert.Equal(new Color(1f, 128 / 255f, 0f, 1f), s_camera.backgroundColor);

            // The camera's own pitch is not the rig's angle, and a bad item skips only itself.
            rig.ApplySettings("AngleX=35;CameraAngleX=10");
            Assert.Equal(35f, rig.TargetAngleX);
            rig.ApplySettings("Fov=abc;DistanceMin=3;DistanceMax=12;Distance=8");
            Assert.Equal((3f, 12f, 8f), (rig.MinDistance, rig.MaxDistance, rig.Distance));

            // The player's own zoom is kept when it fits the new map's range, and dropped when not.
            rig.SavedDistance = 5f;
            rig.ApplySettings("distancemin=3;distancemax=12;distance=8");
            Assert.Equal(5f, rig.Distance);
            rig.ApplySettings("distancemin=6;distancemax=12;distance=8");
            Assert.Equal(8f, rig.Distance);
        }

        [Fact]
        public void AMapWithoutAMapInfoRowFinishesLoadingAsTheDefaultMapAndTheNextChangeToo()
        {
            UITests.EnsureStartScene();
            SceneManager scenes = SceneManager.Instance;
            var loading = Game.UI.DlgBase<Game.UI.MapLoadingDialog, LoadingPanel>.singleton;
            // Neither map has a row: each loads the default scene and closes its loading dialog.
            foreach (ushort map in new ushort[] { 4242, 4243 })
            {
                scenes.ChangeMap(map);
                for (int i = 0; i < 300 && (scenes.ChangeMapCnt > 0 || scenes.m_bDelayProcessLoadUI || loading.IsVisible() || Application.targetFrameRate != 30); i++)
                {
                    System.Threading.Thread.Sleep(10); // the loading dialog closes on the real clock
                    EngineLoop.RunFrame();
                    scenes.Update();
                    Game.Common.Singleton<UIManager>.singleton.Update();
                }
                Assert.Equal((map, "city_01", 0, false, false, 30), ((ushort)scenes.CurrentMapId, scenes.CurrentSceneName, (int)scenes.ChangeMapCnt, scenes.m_bDelayProcessLoadUI, loading.IsVisible(), Application.targetFrameRate));
            }
        }

        [Fact]
        public void WalkRequestOnTheCityMaskGoesAroundItsWall()
        {
            Interface.Create();
            GridPathfinder finder = GridPathfinder.Instance;
            // The shipped mask of the start's city: 64 cells a side, a wall across x = 16 from
            // z = 8 to z = 24.
            finder.LoadMask("city_01");
            Assert.Equal(64, finder.GetWidth());
            Assert.False(finder.IsWalkable(16.25f, 16f));

            List<Vector3> path = null;
            finder.FindPath(new Vector3(12f, 0f, 16f), new Vector3(20f, 0f, 16f), p => path = p);

            Assert.Equal(new Vector3(20.25f, 0f, 16.25f), path.Last());
            Assert.All(path, p => Assert.True(finder.IsAreaWalkable(p.x, p.z)));
            Assert.Contains(path, p => p.z < 8f || p.z > 24f);

            // A start off the mask gives an empty path rather than none.
            path = null;
            finder.FindPath(new Vector3(-3f, 0f, 16f), new Vector3(20f, 0f, 16f), p => path = p);
            Assert.Empty(path);
        }

        [Fact]
        public void TapReachesTheScreenClickUnlessTheFingerWandered()
        {
            FightManager fight = FightManager.Instance;
            try
            {
                // A click lifts the miss pause; the tap is how a click reaches it on a touch screen.
                fight.bMISSPause = true;
                Frame(Finger(0, 100f, 100f, TouchPhase.Began));
                Frame(Finger(0, 140f, 100f, TouchPhase.Ended));
                Frame();
                Assert.True(fight.bMISSPause);

                Frame(Finger(0, 100f, 100f, TouchPhase.Began));
                Frame(Finger(0, 110f, 100f, TouchPhase.Ended));
                Assert.False(fight.bMISSPause);
            }
            finally
            {
                fight.bMISSPause = false;
                Frame();
            }
        }

        [Fact]
        public void TheFirstFingerIsTheMouseSoItsReleaseHidesTheJoystick()
        {
            // A swipe has shown the joystick; the main script hands button 0 to
            // ProcessJoyStickClick each frame, and the engine reports the first finger as the mouse.
            Game.UI.JoyStickProxy joystick = Game.UI.SingletonDialogBase<Game.UI.JoyStickProxy, Game.UI.IUIPressable>.singleton;
            joystick.SetEnabled(true);
            Frame(Finger(0, 100f, 100f, TouchPhase.Began));
            InputManager.Instance.ProcessJoyStickClick(false);
            Frame(Finger(0, 140f, 100f, TouchPhase.Moved));
            InputManager.Instance.ProcessJoyStickClick(false);
            Assert.Equal((true, true, false, new Vector3(140f, 100f, 0f)), (joystick.Enable, Input.GetMouseButton(0), Input.GetMouseButtonDown(0), Input.mousePosition));
            Frame(Finger(0, 140f, 100f, TouchPhase.Ended));
            InputManager.Instance.ProcessJoyStickClick(false);
            Assert.False(joystick.Enable);
        }

        [Fact]
        public void PinchZoomsTheCameraOncePastTheJitterLimit()
        {
            if (DataConfigManager.GetInstance().GetDataByIndex("Input_OnPinchCameraSpeed") == null)
            {
                var rows = new ByteBuffer();
                rows.Write(1u);
                rows.Write("Input_OnPinchCameraSpeed");
                rows.Write("1");
                DataConfigManager.GetInstance().Deserialize(new ByteBuffer(rows.ReadBytes()));
            }
            CameraManager rig = CameraManager.Instance;
            rig.MainCamera = s_camera;
            rig.SavedDistance = 0f;
            rig.ApplySettings("canroam=1;distancemin=2;distancemax=20;distance=10");
            try
            {
                Frame(Finger(0, 100f, 300f, TouchPhase.Began), Finger(1, 200f, 300f, TouchPhase.Began));
                Frame(Finger(0, 90f, 300f, TouchPhase.Moved), Finger(1, 210f, 300f, TouchPhase.Moved));
                // Spreading by 4 pixels is taken as jitter.
                Frame(Finger(0, 88f, 300f, TouchPhase.Moved), Finger(1, 212f, 300f, TouchPhase.Moved));
                Assert.Equal(10f, rig.Distance);
                // Spreading by 40 pulls the camera in by 40 × 0.01 × speed.
                Frame(Finger(0, 68f, 300f, TouchPhase.Moved), Finger(1, 232f, 300f, TouchPhase.Moved));
                Assert.Equal(9.6f, rig.Distance, 4);
                Assert.Equal(rig.Distance, rig.SavedDistance);
            }
            finally
            {
                Frame(Finger(0, 68f, 300f, TouchPhase.Ended), Finger(1, 232f, 300f, TouchPhase.Ended));
                Frame();
            }
        }
    }
}
