/*
 * Shows map-loading progress from SceneManager's shared displayProgress, and picks one of five
 * background textures when initialised.
 */
using System;
using Game.UI.UICommon;

namespace Game.UI
{
    public class MapLoadingDialog : DlgBase<MapLoadingDialog, LoadingPanel>
    {
        public override string fileName
        {
            get { return "DlgMapLoading.UI"; }
        }

        public override bool Persist
        {
            get { return true;}
        }


        public override void Update()
        {
            Panel.m_ProgressBar.SetVisible(true);
            Panel.m_Label_Tip.SetVisible(true);

            // Adds 1 per Update and caps the value at 100. Starting from 0, the bar fills after
            // 100 frames unless the value is changed elsewhere.
            SceneManager.Instance.displayProgress++;
            if (SceneManager.Instance.displayProgress > 100)
            {
                SceneManager.Instance.displayProgress = 100;
            }
            
            Panel.m_ProgressBar.value = SceneManager.Instance.displayProgress / 100.0f;
            Panel.m_Label_Tip.SetText(SceneManager.Instance.displayProgress + "%");
        }

        public override void OnShow()
        {
        }

        public override void Init()
        {
            Panel.m_ProgressBar.value = 0;
            Panel.m_Label_Tip.SetText("0%");
            // Both textures are optional on the panel and are set only when present.
            if (Panel.m_Texture_Logo != null)
            {
                Panel.m_Texture_Logo.SetTexture("texture/t_maploadinglogo.bundle");
            }

            int SumCnt = 5;
            int Index = 0;
            // frameCount modulo 5 picks the background; frame 1234 gives index 4, which loads
            // t_maploading4.bundle.
            Index = (int)UnityEngine.Time.frameCount % SumCnt;

            string BackgroundTextureName = string.Format("texture/t_maploading{0}.bundle", Index);
            if (Panel.m_Texture_Back != null)
                Panel.m_Texture_Back.SetTexture(BackgroundTextureName);
        }

        public override void RegisterEventHandlers()
        {
        }


        public override void Reset()
        {
        }
    }

}
