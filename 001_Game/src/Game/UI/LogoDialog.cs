/*
 * Shows a splash logo texture chosen by SDK platform code and hides the dialog about ten seconds
 * after it was shown.
 */
using UnityEngine;

namespace Game.UI
{
    public class LogoDialog : DlgBase<LogoDialog, LogoPanel>
    {
        private float showTime;
        public override bool KeepAlive
        {
            get { return true; }
        }

        public override string fileName
        {
            get { return "DlgLogo/DlgLogo"; }
        }

        public override bool UseAsyncLoad
        {
            get { return false; }
        }

        public override bool IsScriptUpdating
        {
            get { return false; }
        }

        public override void Init()
        {
        }

        public override void OnShow()
        {
            showTime = Time.realtimeSinceStartup;
            string text = "texture/t_splash_logo.bundle";
            // Codes 104 and 106 select their own splash bundles; any other code keeps the default
            // bundle.
            switch (Game.Platform.Interface.Instance.GetSDKPlatform())
            {
                case 104:
                    {
                        text = "texture/t_splash_downjoy.bundle";
                    }
                    break;
                case 106:
                    {
                        text = "texture/t_splash_uc.bundle";
                    }
                    break;
            }
            this.Panel.LogoTexture.SetTexture(text);
        }

        public override void RegisterEventHandlers()
        {
        }

        public override void Reset()
        {
        }

        public override void Update()
        {
            // showTime stays 0 until the first OnShow, so the dialog cannot auto-hide before it
            // has been shown. Real time is used, so the ten-second delay ignores Time.timeScale.
            if (IsVisible() && showTime > 0 && (Time.realtimeSinceStartup > (showTime + 10.0f)))
            {
                SetVisible(false);
            }
        }
    }
}
