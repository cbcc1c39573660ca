/*
 * Message box that queues requests and shows the newest one. Every Show overload funnels into the
 * thirteen-argument Show, which builds a MessageEntry, appends it to entries and makes the dialog
 * visible. Each Update drops null entries and resolves expired ones through the handler for their
 * DefaultResult. It then draws the last entry's title, text, countdown and buttons, and makes that
 * entry current. The click handlers act only on currentEntry: they fire its packet, callback and
 * script hook as the button dictates, then remove it, so the next Update shows the entry below.
 */
using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using Game.UI.UICommon;
using Game.Startup;

namespace Game.UI
{
    public class MessageBox : DlgBase<MessageBox, MessageBoxDialog>
    {
        /// <summary>
        /// The entry the buttons act on. Update sets it to the displayed entry, or briefly to an
        /// expiring one, and the handlers clear it, so a click before the next Update does nothing.
        /// </summary>
        private MessageBox.MessageEntry currentEntry;

        public override string fileName { get{ return "Dlg_MessageBox.UI"; } }
        public override bool bImmediatelyUnload { get { return true; } }

        public override void Init()
        {
            // Reset does nothing until the panel is Prepared.
            Reset();
        }

        /// <summary>
        /// Runs the callback and the script with Cancel2. Unlike OK, it sends no packet.
        /// </summary>
        public bool OnCancelClicked( IXUIButton button )
        {
            // A click with no current entry, such as a second click before Update picks the next
            // entry, is ignored but still returns true.
            if ( currentEntry == null )
                return true;
            if ( currentEntry.Callback != null )
            {
                currentEntry.Callback(MessageBox.ButtonResult.Cancel2, currentEntry.CallbackArg);
            }
            if( currentEntry.ScriptTypeName != null )
            {
                ScriptInstanceState.Instance.CallFunction(currentEntry.ScriptTypeName, currentEntry.ScriptFunctionName, typeof(MessageBox.ButtonResult), MessageBox.ButtonResult.Cancel2);
            }
            
            // Remove matches by reference. Each Show creates a new entry, so only this one is
            // dropped.
            entries.Remove(currentEntry);
            currentEntry = null;
            return true;
        }

        public bool OnCloseClicked(IXUIButton button)
        {
            if (currentEntry == null)
                return true;
            // Close dismisses the entry without a packet, callback or script call, so the
            // requester receives no result at all.
            entries.Remove(currentEntry);
            currentEntry = null;
            return true;
        }

        public bool OnNoClicked( IXUIButton button )
        {
            if ( currentEntry == null )
                return true;
            // Same order as OK: the callback runs first, then the script function, both with No.
            if ( currentEntry.Callback != null )
            {
                currentEntry.Callback(MessageBox.ButtonResult.No, currentEntry.CallbackArg);
            }
	        if( currentEntry.ScriptTypeName != null )
	        {
                ScriptInstanceState.Instance.CallFunction(currentEntry.ScriptTypeName, currentEntry.ScriptFunctionName, typeof(MessageBox.ButtonResult), MessageBox.ButtonResult.No);
	        }
            entries.Remove(currentEntry);
            currentEntry = null;
            return true;
        }

        public bool OnOkClicked(IXUIButton button)
        {
            if (currentEntry == null)
                return true;
            // The packet is sent before the callback and script run, and only from OK; No, Cancel
            // and Close never send it.
            if (currentEntry.NetworkMessage != null)
            {
                Client.Instance.Network.Send(currentEntry.NetworkMessage);
            }
            if (currentEntry.Callback != null)
            {
                currentEntry.Callback(MessageBox.ButtonResult.OK, currentEntry.CallbackArg);
            }
	        if( currentEntry.ScriptTypeName != null )
	        {
                ScriptInstanceState.Instance.CallFunction(currentEntry.ScriptTypeName, currentEntry.ScriptFunctionName, typeof(MessageBox.ButtonResult), MessageBox.ButtonResult.OK);
	        }
            entries.Remove(currentEntry);
            currentEntry = null;
            return true;
        }		
		
		public override void RegisterEventHandlers()
		{
            // The three OK buttons share one handler, and both No buttons share another. The
            // MessageType drawn in Update decides which of them is visible. The Cancel button is
            // visible only in the YesNoCancle layout.
            Panel.OkButton.RegisterClickEventHandler( new ButtonClickEventHandler( OnOkClicked ) );
            Panel.Ok2Button.RegisterClickEventHandler( new ButtonClickEventHandler( OnOkClicked ) );
            Panel.Ok3Button.RegisterClickEventHandler( new ButtonClickEventHandler( OnOkClicked ) );
			
			Panel.CancelButton.RegisterClickEventHandler( new ButtonClickEventHandler( OnCancelClicked ) );
			
            Panel.No2Button.RegisterClickEventHandler( new ButtonClickEventHandler( OnNoClicked ) );
            Panel.No3Button.RegisterClickEventHandler( new ButtonClickEventHandler( OnNoClicked ) );
			
            Panel.CloseButton.RegisterClickEventHandler( new ButtonClickEventHandler( OnCloseClicked ) );
		}
		
		public override void Reset()
		{
			// Panel widgets are used only once the dialog is prepared.
			if( Prepared )
			{
                Panel.ButtonGroup.SetVisible(false);
                Panel.Group2.SetVisible(false);
                Panel.Group3.SetVisible(false);
                Panel.InfoLabel.SetText("");
                Panel.TimeLabel.SetText("");
                Panel.Time1Label.SetVisible(false);
			}
		}

        /// <summary>
        /// The core overload that every other Show calls. The entry's constructor sets default
        /// captions and a 20-second duration. Caption arguments replace those defaults only when
        /// non-null, but duration is always overwritten. Because Update displays the last entry, a
        /// newer message covers older ones until it is dismissed.
        /// </summary>
        public void Show(string text, string title, MessageBox.MessageType type, string yes, string no, string cancel, Game.Startup.SentPacket packet, MessageBox.CallBackEventHandler callBack, float duration, MessageBox.ButtonResult defaultReturn, object userData, string scriptName, string functionName)
		{
			MessageBox.MessageEntry entry = new MessageBox.MessageEntry();
			entry.Text = text;
			entry.Title = title;
            entry.NetworkMessage = packet;
            entry.Callback = callBack;
            entry.Duration = duration;
			entry.DefaultResult = defaultReturn;
            entry.CallbackArg = userData;
			entry.Type = type;
            entry.ScriptTypeName = scriptName;
            entry.ScriptFunctionName = functionName;
			if( yes != null )
			{
				entry.YesText = yes;
			}
			if( no != null )
			{
				entry.NoText = no;
			}
			if( cancel != null )
			{
				entry.CancelText = cancel;
			}

            entries.Add(entry);
            this.SetVisible(true, "");
		}
        public void Show(string text, string title, Game.Startup.SentPacket packet, MessageBox.CallBackEventHandler callBack, float duration, MessageBox.ButtonResult defaultReturn, object userData, string scriptName, string functionName)
        {
            // Uses the YesNo layout with default captions.
            this.Show(text, title, MessageBox.MessageType.YesNo, null, null, null, packet, callBack, duration, defaultReturn, userData, scriptName, functionName);
        }
		#region messagebox
        public void Show(string text, string title)
		{
            // A YesNo box that answers OK by itself after the 20-second default.
            this.Show(text, title, null, null, MessageBox.MessageEntry.DefaultDuration, MessageBox.ButtonResult.OK, null, null, null);
		}
        public void Show(string text, string title, float duration)
		{
            this.Show(text, title, null, null, duration, MessageBox.ButtonResult.OK, null, null, null);
		}
        public void ShowOK(string text, string title, float duration)
        {
            // The only shorthand here that selects the single-button OK layout.
            this.Show(text, title, MessageBox.MessageType.OK, null, null, null, null, null, duration, MessageBox.ButtonResult.OK, null, null, null);
        }
        public void Show(string text, string title, float duration, string scriptName, string functionName)
        {
            this.Show(text, title, null, null, duration, MessageBox.ButtonResult.OK, null, scriptName, functionName);
        }
        /// <param name="scriptName">脚本名</param>
        /// <param name="functionName">脚本方法名</param>
        public void Show(string text, string title, string yes, string no, float duration, string scriptName, string functionName)
        {
            this.Show(text, title, MessageBox.MessageType.YesNo, yes, no, null, null, null, duration, MessageBox.ButtonResult.OK, null, scriptName, functionName);
        }
        /// <param name="scriptName">脚本名</param>
        /// <param name="functionName">脚本方法名</param>
        public void Show(string text, string title, string yes, string no, float duration, string scriptName, string functionName, MessageBox.ButtonResult defaultReturn)
        {
            this.Show(text, title, MessageBox.MessageType.YesNo, yes, no, null, null, null, duration, defaultReturn, null, scriptName, functionName);
        }
        public void Show(string text, string title, string ok, float duration, string scriptName, string functionName)
        {
            // The ok argument is passed as the cancel text, because the Cancel layout puts
            // CancelText on the single OkButton. Expiry answers Cancel2, but clicking that button
            // runs OnOkClicked and reports OK.
            this.Show(text, title, MessageBox.MessageType.Cancel, null, null, ok, null, null, duration, MessageBox.ButtonResult.Cancel2, null, scriptName, functionName);
        }
        public void Show(string text, string title, Game.Startup.SentPacket packet)
        {
            this.Show(text, title, packet, null, MessageBox.MessageEntry.DefaultDuration, MessageBox.ButtonResult.OK, null, null, null);
        }
        public void Show(string text, string title, CallBackEventHandler delegateCallBack)
        {
            this.Show(text, title, null, delegateCallBack, MessageBox.MessageEntry.DefaultDuration, MessageBox.ButtonResult.OK, null, null, null);
        }
        public void Show(string text, string title, CallBackEventHandler callBack, object userData)
        {
            this.Show(text, title, null, callBack, MessageBox.MessageEntry.DefaultDuration, MessageBox.ButtonResult.OK, userData, null, null);
        }
        public void Show(string text, string title, CallBackEventHandler callBack, MessageBox.ButtonResult defaultReturn, object userData)
        {
            this.Show(text, title, null, callBack, MessageBox.MessageEntry.DefaultDuration, defaultReturn, userData, null, null);
        }
        public void Show(string text, string title, float duration, CallBackEventHandler delegateCallBack)
        {
            // Unlike the neighbouring overloads, expiry here answers No.
            this.Show(text, title, null, delegateCallBack, duration, MessageBox.ButtonResult.No, null, null, null);
        }
        public void Show(string text, string title, Game.Startup.SentPacket packet, float duration, MessageBox.ButtonResult defaultReturn)
        {
            this.Show(text, title, packet, null, duration, defaultReturn, null, null, null);
        }
        public void Show(string text, string title, MessageBox.ButtonResult defaultReturn)
        {
            this.Show(text, title, null, null, MessageBox.MessageEntry.DefaultDuration, defaultReturn, null, null, null);
        }
        public void Show(string text, string title, MessageBox.MessageType type, string yes, string no, string cancel, MessageBox.CallBackEventHandler callBack, object userData)
        {
            this.Show(text, title, type, yes, no, cancel, null, callBack, MessageBox.MessageEntry.DefaultDuration, MessageBox.ButtonResult.OK, userData, null, null);
        }
        public void Show(string text, string title, MessageBox.MessageType type, string yes, string no, string cancel, MessageBox.CallBackEventHandler callBack, MessageBox.ButtonResult defaultReturn, object userData)
        {
            this.Show(text, title, type, yes, no, cancel, null, callBack, MessageBox.MessageEntry.DefaultDuration, defaultReturn, userData, null, null);
        }
		#endregion

		public override void Update()
		{
			// Without a prepared panel nothing can be drawn, so the dialog stays hidden even while
			// entries wait.
			if( !Prepared )
			{
				this.SetVisible( false, "" );
				return;
			}

			if( entries.Count == 0 )
			{
				this.SetVisible( false, "" );
				return;
			}
            // Count is re-read on every pass, because handlers remove entries and callbacks may
            // add new ones.
            for (int i = 0; i < entries.Count; i++)
			{
                MessageBox.MessageEntry entry = entries[i];
				// After a null is removed, i steps back so the element that shifts into slot i is
				// still checked.
				if( entry == null )
				{
                    entries.RemoveAt(i);
                    i--;
					continue;
				}
				// An expired entry is made current so the normal click handler can resolve it.
				// That handler removes the entry, hence the i-- to revisit the same index. Yes
				// equals OK (0), so a Yes default takes the OK path and also sends the packet.
				if( entry.IsExpired )
				{
					currentEntry = entry;
					switch (entry.DefaultResult)
					{
                        case MessageBox.ButtonResult.OK:
                            OnOkClicked(null);
							break;
                        case MessageBox.ButtonResult.No:
                            OnNoClicked(null);
							break;
                        case MessageBox.ButtonResult.Cancel2:
                            OnCancelClicked(null);
							break;
					}
					currentEntry = null;
                    i--;
				}
			}
            if (!(entries.Count > 0))
			{
                this.SetVisible(false, "");
			}
            else
            {
                // The newest entry is shown. Entries act as a stack: earlier ones reappear in
                // reverse order as later ones are dismissed.
                MessageBox.MessageEntry last = entries[entries.Count - 1];
				if( last != null )
				{
                    Panel.TitleLabel.SetText(last.Title);
                    Panel.InfoLabel.SetText(last.Text);
					if( last.Duration > 0f )
					{
                        // Remaining seconds are truncated toward zero. With Duration 20 and
                        // ElapsedTime 4.3, 15.7 remains and 15 is shown. A Duration of 0 or less
                        // never expires and hides the countdown.
                        Panel.TimeLabel.SetText(((int)(last.Duration - last.ElapsedTime)).ToString());
                        Panel.Time1Label.SetVisible(true);
                    }
					else
					{
                        Panel.TimeLabel.SetText("");
                        Panel.Time1Label.SetVisible(false);
					}
					// Each layout leaves exactly one of ButtonGroup, Group2 and Group3 visible.
					switch (last.Type)
					{
                        case MessageBox.MessageType.OK:
                            Panel.Group2.SetVisible(false);
                            Panel.Group3.SetVisible(false);
                            Panel.ButtonGroup.SetVisible(true);
                            Panel.OkButton.SetCaption(last.YesText);
                            Panel.OkButton.SetVisible(true);
							break;
                        case MessageBox.MessageType.YesNo:
                            Panel.ButtonGroup.SetVisible(false);
                            Panel.Group3.SetVisible(false);
                            Panel.Group2.SetVisible(true);
                            Panel.Ok2Button.SetCaption(last.YesText);
                            Panel.Ok2Button.SetVisible(true);
                            Panel.No2Button.SetCaption(last.NoText);
                            Panel.No2Button.SetVisible(true);
							break;
                        case MessageBox.MessageType.YesNoCancle:
                            Panel.ButtonGroup.SetVisible(false);
                            Panel.Group2.SetVisible(false);
                            Panel.Group3.SetVisible(true);
                            Panel.Ok3Button.SetCaption(last.YesText);
                            Panel.Ok3Button.SetVisible(true);
                            Panel.No3Button.SetCaption(last.NoText);
                            Panel.No3Button.SetVisible(true);
                            Panel.CancelButton.SetCaption(last.CancelText);
                            Panel.CancelButton.SetVisible(true);
							break;
                        // The Cancel layout reuses the single-button group. Captions are written
                        // to the Group3 buttons, but those buttons stay hidden, and OkButton
                        // carries CancelText.
                        case MessageBox.MessageType.Cancel:
                            Panel.ButtonGroup.SetVisible(true);
                            Panel.Group2.SetVisible(false);
                            Panel.Group3.SetVisible(false);
                            Panel.Ok3Button.SetCaption(last.YesText);
                            Panel.Ok3Button.SetVisible(false);
                            Panel.No3Button.SetCaption(last.NoText);
                            Panel.No3Button.SetVisible(false);
                            Panel.CancelButton.SetCaption(last.CancelText);
                            Panel.CancelButton.SetVisible(false);
                            Panel.OkButton.SetVisible(true);
                            Panel.OkButton.SetCaption(last.CancelText);
							break;
					}
					// Clicks from now on act on the displayed entry.
					currentEntry = last;
                    this.SetVisible(true, "");
				}
				else
                    this.SetVisible(false, "");
			}
		}

		/// <summary>
		/// Pending requests in insertion order; the last element is the one on screen.
		/// </summary>
		private List<MessageBox.MessageEntry> entries = new List<MessageBox.MessageEntry>();
        /// <summary>
        /// Despite its name, the first parameter carries the result that resolved the entry, from
        /// either a click or the expiry default.
        /// </summary>
        public delegate void CallBackEventHandler(MessageBox.ButtonResult defaultReturn, object userData);
		
	    /// <summary>
	    /// OK and Yes share 0, so a switch case for OK also catches Yes, and callbacks cannot tell
	    /// the two apart.
	    /// </summary>
	    public enum ButtonResult : int
	    {
            OK = 0,
            Yes = 0,
            No = 1,
            Cancel2 = 2
	    }
	    public enum MessageType : int
	    {
		    OK,
            YesNo,
            YesNoCancle,
            Cancel
	    }
	    /// <summary>
	    /// One queued request: texts, layout, timeout and default answer, plus three ways to report
	    /// the result (packet, callback, script function).
	    /// </summary>
	    private class MessageEntry
	    {
            public const float DefaultDuration = 20f;
            private float startTime;
            
            private string title;
            public string Title
            {
                get
                {
                    return title;
                }
                set
                {
                    title = value;
                }
            }
            private string text;
            public string Text
            {
                get
                {
                    return text;
                }
                set
                {
                    text = value;
                }
            }
            private string yesText;
            public string YesText
            {
                get
                {
                    return yesText;
                }
                set
                {
                    yesText = value;
                }
            }
            private string noText;
            public string NoText
            {
                get
                {
                    return noText;
                }
                set
                {
                    noText = value;
                }
            }
            private string cancelText;
            public string CancelText
            {
                get
                {
                    return cancelText;
                }
                set
                {
                    cancelText = value;
                }
            }
            private MessageBox.MessageType type;
            public MessageBox.MessageType Type
            {
                get
                {
                    return type;
                }
                set
                {
                    type = value;
                }
            }
            private float duration;
            public float Duration
            {
                get
                {
                    return duration;
                }
                set
                {
                    duration = value;
                }
            }
            private MessageBox.ButtonResult defaultResult;
            public MessageBox.ButtonResult DefaultResult
            {
                get
                {
                    return defaultResult;
                }
                set
                {
                    defaultResult = value;
                }
            }
            private MessageBox.CallBackEventHandler callback;
            public MessageBox.CallBackEventHandler Callback
            {
                get
                {
                    return callback;
                }
                set
                {
                    callback = value;
                }
            }
            private Game.Startup.SentPacket networkMessage;
            public Game.Startup.SentPacket NetworkMessage
            {
                get
                {
                    return networkMessage;
                }
                set
                {
                    networkMessage = value;
                }
            }
            private object callbackArg;
            public object CallbackArg
            {
                get
                {
                    return callbackArg;
                }
                set
                {
                    callbackArg = value;
                }
            }
            private string scriptTypeName;
            public string ScriptTypeName
            {
                get
                {
                    return scriptTypeName;
                }
                set
                {
                    scriptTypeName = value;
                }
            }
            private string scriptFunctionName;
            public string ScriptFunctionName
            {
                get
                {
                    return scriptFunctionName;
                }
                set
                {
                    scriptFunctionName = value;
                }
            }
            public bool IsExpired
            {
                get
                {
                    // The comparison is strict. An entry with Duration 20 started at time 100
                    // expires on the first Update after time 120. A duration of 0 or less never
                    // expires.
                    return Duration > 0f && Time.time - startTime > Duration;
                }
            }
            public float ElapsedTime
            {
                get
                {
                    return Time.time - startTime;
                }
            }
	        public MessageEntry()
	        {
                // The start time is taken when Show builds the entry, not when the entry first
                // appears. A message hidden under a newer one keeps counting down and can expire
                // unseen.
                startTime = Time.time;
                Duration = DefaultDuration;
                // Default captions come from Client.Instance.GetString by key. Show keeps them
                // unless it is given non-null captions.
                YesText = Client.Instance.GetString("MessageBox_DefaultYes");
                NoText = Client.Instance.GetString("MessageBox_DefaultNo");
                CancelText = Client.Instance.GetString("MessageBox_DefaultCancle");
	        }
	    }
		
    }
}
