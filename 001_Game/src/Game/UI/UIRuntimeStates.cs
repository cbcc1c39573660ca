/*
 * Interfaces for UI components: a base with visibility and refresh, a pressable kind adding
 * enabled and pressed state, a page controller with open, enter, pause, init and release calls,
 * and an internal registry keyed by string name. The interfaces fix no order in which these
 * methods are called.
 */
using System;
using UnityEngine;

namespace Game.UI
{
	#region Interface
	public interface IUIComponent
	{
		#region Method
		void SetVisible(bool visible, string source);
		bool IsVisible();
		void Refresh();
		#endregion Method
	}

	public interface IUIPressable : IUIComponent
	{
		#region Property
		/// <summary>
		/// Enable and Pressed have no setters; SetEnabled and SetPressed are the only way this
		/// interface offers to change them.
		/// </summary>
		bool Enable { get; }

		bool Pressed { get; }
		#endregion Property

		#region Method
		void SetEnabled(bool enabled);
		void SetPressed(bool pressed);
		#endregion Method
	}

	public interface IUIPageController : IUIComponent
	{
		#region Method
		void Show();

		void Hide();

		void OnOpen();

		void OnClose();

		void OnEnter();

		void OnLeave();

		void OnPause();

		void OnResume();

		void Initialize();

		void Release();

		void Restart();

		void SetDuration(TimeSpan timeSpan);
		/// <param name='nMode'>
		/// N mode. 1 表示增加，2 表示减少
		/// </param>
		void SetMode(int nMode);

		void SetIndex(int index);

		void ResetState();

		void Finish();
		#endregion Method
	}

	// 队列接口内部调用
	internal interface IUIElementRegistry
	{
		#region Method

		void Add(string name, ActorUnit actor, int index);

		void Add(string name);

		void Add(string name, string value);

		bool IsExist(string name);

		void Update();

		void ResetActive();
		#endregion Method
	}
	#endregion Interface
}
