/*
 * Forwards UI lifecycle events to other parts of the game. Before-close and show events call
 * functions in the ScriptMain script through ScriptInstanceState. An open event asks NewHandMgr
 * and then ActHelperMgr to hide what is tied to the opened control. The class is a Singleton of
 * itself and shares one static logger.
 */
using log4net;

using UnityEngine;
using Game.UI.UICommon;
using Game.Common;

namespace Game
{
    /// <summary>
    /// UIManager管理器接口
    /// </summary>
    public class UIEventManager : Singleton<UIEventManager>
    {
        public void CloseUIAndTriggerNext(bool bTriggerNext)
        {
        }

        public void CloseUI()
        {
        }

        /// <summary>
        /// Values start at 1, so a default HelpTipType, which is 0, matches none of the named
        /// members.
        /// </summary>
        public enum HelpTipType
        {
            Texture = 1,
            UIControl = 2,
            NPC = 3,
            Des = 4,
            NewerDes = 5,
        }

        /// <summary>
        /// 检验某个条件是否已完成
        /// </summary>
        /// <param name="stepFinishFlag">主线任务步骤理论上完成条件</param>
        /// <param name="iXUIObject"></param>
        /// <returns>TRUE完成; FALSE未完成</returns>
        public bool TryFindUIObject(int stepFinishFlag, ref IXUIObject iXUIObject)
        {
            return false;
        }

        // NPC 交互点击监听
        public void OnNpcSelected(uint npcId)
        {

        }

        // 监听场景物体交互监听
        public void OnObjectSelected(string strObjID)
        {

        }

        /// <summary>
        /// UI Close 之前的回调(在退场动画之前的回调)
        /// </summary>
        /// <param name="uiObject"></param>
        public void OnUIObjectClosePre(IXUIObject uiObject)
        {
            // The script function receives the object together with IXUIObject as its declared
            // type, so the call is resolved against the interface rather than the runtime class.
            ScriptInstanceState.Instance.CallFunction("ScriptMain", "UIManager_OnUIObjectClosePre", typeof(IXUIObject), uiObject);
        }

        /// <summary>
        /// UI 打开之后的回调
        /// </summary>
        /// <param name="uiObject"></param>
        public void OnUIObjectOpen(IXUIObject uiObject)
        {
            // Both managers receive the same opened object, with NewHandMgr called first.
            Logic.NewHandMgr.GetInstance().HideOnControlClicked(uiObject);
            Logic.ActHelperMgr.GetInstance().HideOnControlClicked(uiObject);
        }

        public void OnUIObjectShow(IXUIObject uiObject)
        {
            // The show event uses the same call pattern as the before-close callback, but names
            // UIManager_OnUIObjectShow.
            ScriptInstanceState.Instance.CallFunction("ScriptMain", "UIManager_OnUIObjectShow", typeof(IXUIObject), uiObject);
        }

        public void OnHelpRequested(int nHelpID)
        {
        }

        public void Update()
        {
        }

        private void ShowHelpTip(int nHelpID)
        {
        }

        private Vector3 m_lastPosition = Vector3.zero;
        private int m_effectId = EffectManager.NoneId;
        private Vector3 m_targetPosition = Vector3.zero;

        protected static readonly ILog logger = LogManager.GetLogger(typeof(UIEventManager));
    }
}
