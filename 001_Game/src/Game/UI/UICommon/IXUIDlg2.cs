/*
 * Contract for a dialog script: read-only settings such as file name, layer and persistence,
 * settable flags for refresh and visibility, and calls for init, per-frame update, depth,
 * visibility, load and unload. _Init takes the concrete XUIPanel, while BindReverse takes the
 * IXUIPanel interface, whose uiDlgInterface points back to an IXUIDlg2.
 */
using Game.UI.UICommon;
using UnityEngine;

namespace Game.UI.UICommon
{
	public interface IXUIDlg2
	{
		#region Field
		string fileName{ get; }
		int LayerNew { get; }
		bool Persist { get; }
		float ScriptVisibleTime{ get; set; }
		bool Prepared{ get; }
		IXUIPanel uiBehaviourInterface{ get;  }
		DataUI _DataUI{ get;}
		bool SystemStateEnabled { get; set; }
		int SystemType { get; }
		string ParentDlg { get; set; }
		string ScriptTypeName{ get; }
		bool NeedRefresh { get; set; }
		bool ImmediateVisible { get ; set; }
		#endregion Field
		
		#region Method
		void _Init(XUIPanel iXUIPanel);
		void _Update();
		void _RenderQueueUpdate();
		bool BindReverse(IXUIPanel panel);
		void Refresh();
		bool IsMouseIn();
		bool IsVisible();
		void LateUpdate();
		void Load();
		void Reset();
		void SetDepthZ(int nDepthZ);
		void SetDepth(int nDepth);
		void OnShow();
		void SetVisible(bool visible, string source);
		void SetDelayVisible(bool visible, string source);
		void SetFrontVisible(bool visible, string source);
		void EanbleScriptUpdate(bool enable);
		void EanbleScriptLateUpdate(bool enable);
		void OnPlayAnim(bool play);
		bool UnLoad ();
		/// <summary>
		/// Callers that omit bImmediately pass false.
		/// </summary>
		void RealUnload (bool bImmediately = false);
		int GetRenderQueue ();
		#endregion Method
	}
}
