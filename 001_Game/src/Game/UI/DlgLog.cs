/*
 * Keeps a rolling list of log messages and shows them as HTML in an overlay panel, whose info
 * group the close button toggles. AddInfo is the only writer; it rebuilds the whole HTML string on
 * every call.
 */
using System;

namespace Game.UI
{
    public class DlgLog : DlgBase<DlgLog, DlgLogBehaviour>
    {
        public System.Collections.Generic.List<string> Infos = new System.Collections.Generic.List<string>();
        public override string fileName
        {
            get { return "DlgLog/DlgLog"; }
        }

        public override bool UseAsyncLoad
        {
            get { return false; }
        }

        public override bool IsScriptUpdating
        {
            get { return false; }
        }

        /// <summary>
        /// Drops the message when the client's UI log switch is off or the message is null.
        /// Otherwise it stores the message and renders every entry, each followed by a line break.
        /// </summary>
        public void AddInfo(string Msg)
        {
            if (!Client.Instance.bEnableUILog)
            {
                return;
            }

            if (Msg == null)
                return;

            string nInfo = String.Empty;
            nInfo = @"<p align=left><font size=16>";

            // Once the list passes 50 entries, the oldest entry is removed before the next one is
            // added, so the overlay shows the latest lines.
            if (Infos.Count > 50)
            {
                // The check runs before Add, so the list tops out at 51 entries.
                Infos.RemoveAt(0);
            }

            Infos.Add(Msg);

            for (int i = 0; i < Infos.Count; i++)
            {
                nInfo += Infos[i];
                nInfo += @"<br>";
            }
            nInfo += @"</font>";      

			// With no panel, the entry is still kept and appears on the next render.
			if(Panel != null)
			{
				Panel.htmlDesc.SetHtmlText(nInfo,false);
			}
        }

        public override void Init()
        {
          
        }


        public override void Reset()
        {
        }

        protected override void OnRefresh()
        {
        }

        public bool ToggleLogVisible(UICommon.IXUIButton button)
        {
            // Flips only the info group; the panel itself stays shown.
            Panel.infoGroup.SetVisible(!Panel.infoGroup.IsVisible());
            return true;
        }

        public override void RegisterEventHandlers()
        {
            Panel.closeButton.RegisterClickEventHandler(ToggleLogVisible);
        }
    }
}
