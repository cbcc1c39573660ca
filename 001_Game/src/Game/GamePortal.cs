using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Game.Common;
using Game.Logic;
using Game.UI.UICommon;
using log4net;

namespace Game
{
    /// <summary>
    /// The root MonoBehaviour of the start scene: it forwards Unity's messages to Client (which is
    /// not a MonoBehaviour), runs the game's coroutines, initialises the UI with the scene's tool
    /// and UI root, and holds the inspector settings and debug switches the game reads.
    /// </summary>
    public class GamePortal : MonoBehaviour
    {
        private static readonly ILog log = LogManager.GetLogger(typeof(GamePortal));

        public static GamePortal Instance { get; private set; }

        // Camera defaults (CameraManager) and scene scales.
        public float cameraAngle = 30f;
        public float cameraHeight = 10f;
        public float cameraDistance = 15f;
        public float EffectScale = 1f;
        public float DefaultHeight = 0f;
        public float DistanceScale = 1f;
        public float fGriWidth = 0.5f;
        public PhysicMaterial m_DefPhyMaterial;
        public bool VRMode;

        // The scene's UI: the XUITool and the NGUI root it sits under.
        public Transform uiRoot;

        // Debug switches and counters.
        public bool _ShowFPS;
        public bool _ShowGC;
        public bool _ShowCharacterAnim;
        public bool _ShowStateWindow;
        public bool bOutputDamageCalc;
        public bool bSkipXPCast;
        public bool m_bEditHero;
        public bool m_bCameraFovFixed;
        // The field of view blend that FightCamera applies (SetCameraFov).
        public float m_fCameraFov;
        public float m_fCameraFovStartTime;
        public float m_fCameraFovTime;
        public string strGMCmd = "";
        public string ShowInfo = "";
        public int nInitGCNum;
        public int nLastGCNum;
        public float fInitGCTime;
        public int nMinFps = int.MaxValue;
        public int nMaxFps;

        // The collider editor: the colliders of the hit being edited and their scene objects.
        public ColliderData EditColliderData;
        public List<GameObject> lColliderObj = new List<GameObject>();

        void Awake()
        {
            Instance = this;
            DontDestroyOnLoad(gameObject);
            Client.Instance.Awake();
            IXUITool tool = uiRoot != null ? uiRoot.GetComponentInChildren<IXUITool>() : null;
            Singleton<UIManager>.singleton.Init(tool, uiRoot);
        }

        void Start() { Client.Instance.Start(); }
        void Update() { Client.Instance.Update(); }
        void FixedUpdate() { Client.Instance.FixedUpdate(); }
        void LateUpdate() { Client.Instance.LateUpdate(); }
        void OnGUI() { Client.Instance.OnGUI(); }
        void OnApplicationFocus(bool focus) { Client.Instance.OnApplicationFocus(focus); }
        void OnApplicationPause(bool pause) { Client.Instance.OnApplicationPause(pause); }
        void OnApplicationQuit() { Client.Instance.OnApplicationQuit(); }

        // Messages from the native SDK (UnitySendMessage to this object).
        void OnMessage(string msg) { Client.Instance.OnMessage(msg); }
        void OnMessageTransaction(string msg) { PaymentManager.Instance.HandleTransactionMessage(msg); }
        void OnMessageNotify(string msg) { PaymentManager.Instance.HandleNotifyMessage(msg); }
        void OnMessageDebug(string msg) { PaymentManager.Instance.HandleDebugMessage(msg); }

        public void messgae(string text)
        {
            ShowInfo = text;
            log.Info(text);
        }

        public void Screenshot()
        {
            Application.CaptureScreenshot(string.Format("Screenshot_{0:yyyyMMdd_HHmmss}.png", DateTime.Now));
        }

        public void TestSkill(int skillId, bool bAll)
        {
            log.InfoFormat("TestSkill {0} {1}", skillId, bAll);
        }

        // FightCamera sets the field of view at once (time 0) or blends it from fov back to the
        // fight's own over time seconds.
        public void SetCameraFov(float time, float fov)
        {
            m_fCameraFov = fov;
            m_fCameraFovTime = time;
            m_fCameraFovStartTime = Time.time;
        }

        public bool IsCameraFovFixed() { return m_bCameraFovFixed; }
        public bool IsCameraFovAlphaIn() { return m_bCameraFovFixed && m_fCameraFovTime <= 0f && m_fCameraFovStartTime > 0f; }
        public bool IsCameraFovAlphaOut() { return m_bCameraFovFixed && m_fCameraFovTime > 0f; }

        // The fight's state as the battle camera follows it.
        public bool IsFighting() { return FightManager.Instance.IsFighting(); }
        public bool IsCameraPlaying() { return CameraTestDataMgr.Instance.IsPlay(); }
        public FightState GetState() { return FightManager.Instance.GetState(); }
        public bool IsMonsterJump() { return FightManager.Instance.IsMonsterJump(); }
        public bool IsJumpTime() { return FightManager.Instance.IsFightJump(); }
        public bool IsAllIdle() { return FightManager.Instance.IsAttackFinished(); }
        public bool IsYouRound() { return FightManager.Instance.IsYouRound(); }
        public bool IsPVP() { return FightManager.Instance.IsPVP(); }
        public bool IsAttackState() { return FightManager.Instance.IsAttackState(); }
        public bool IsManualSkillCastOver() { return FightManager.Instance.m_fanualSkillCastTime == -1f; }
        public void TransCamera(Vector3 pos) { CameraManager.Instance.TransCamera(pos); }

        // The position of enemy i while it attacks, else zero.
        public Vector3 GetMonsterTargetPos(uint i)
        {
            List<Fighter> enemies = FightManager.Instance.EnemyFighter;
            if (i >= enemies.Count || enemies[(int)i] == null || enemies[(int)i].IsDead() || !enemies[(int)i].IsInAttack()) return Vector3.zero;
            return enemies[(int)i].Pos;
        }

        public Vector3 GetPVPEnemyTargetPos(uint i) { return GetMonsterTargetPos(i); }

        // The hero casting the manual skill; bResult is false while it has not started its attack.
        public Vector3 GetManualFighterPos(out bool bResult)
        {
            Fighter hero = FightManager.Instance.m_ManualSkillHero;
            bResult = hero == null || hero.IsInAttack();
            return hero != null ? hero.Pos : Vector3.zero;
        }

        public Vector3 GetSelectCharacterPos()
        {
            Fighter target = FightManager.Instance.GetSelectedTarget();
            return target != null ? target.Pos : Vector3.zero;
        }

        // The collider that a scene object of the editor stands for.
        public ColliderBase a884(GameObject obj)
        {
            int index = lColliderObj.IndexOf(obj);
            if (EditColliderData == null || index < 0 || index >= EditColliderData.lCollider.Count) return null;
            return EditColliderData.lCollider[index];
        }

        // Moves each editor object onto its collider.
        public void a2539()
        {
            if (EditColliderData == null) return;
            for (int i = 0; i < lColliderObj.Count && i < EditColliderData.lCollider.Count; i++)
            {
                ColliderBase cb = EditColliderData.lCollider[i];
                lColliderObj[i].transform.position = cb.center;
                if (cb is ColliderBox) lColliderObj[i].transform.localScale = ((ColliderBox)cb).size;
                else if (cb is ColliderSphere) lColliderObj[i].transform.localScale = Vector3.one * ((ColliderSphere)cb).radius * 2f;
            }
        }

        public void RemoveCollider(ColliderBase cb)
        {
            if (EditColliderData == null) return;
            int index = EditColliderData.lCollider.IndexOf(cb);
            if (index < 0) return;
            EditColliderData.lCollider.RemoveAt(index);
            if (index < lColliderObj.Count)
            {
                Destroy(lColliderObj[index]);
                lColliderObj.RemoveAt(index);
            }
        }
    }
}
