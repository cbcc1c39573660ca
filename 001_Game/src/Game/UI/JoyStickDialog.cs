/*
 * Shows an on-screen joystick centred where the pointer is when the dialog appears, and turns
 * pointer movement into movement offsets. OnShow, Init and OnReset record the pointer's screen
 * position as joyCenter and place the panel there through the UI camera. Update keeps the
 * background and knob visible, moves the knob with the pointer clamped to a 140-pixel radius, and
 * passes the offset to InputManager. SetEnabled gates the movement step.
 */
using UnityEngine;

namespace Game.UI
{
    public class JoyStickDialog : DlgBase<JoyStickDialog, JoyStickPanel>, IUIPressable, IUIComponent
    {
        private bool isEnabled = false;
        private bool isPressed = false;
        
        // 摇杆中心点
        private Vector3 joyCenter = Vector3.zero;
        public bool bReset = false;
        public bool Enable
        {
            get { return isEnabled; }
        }

        public override string fileName
        {
            get { return "DlgJoyStick1.UI"; }
        }

        public bool Pressed
        {
            get { return isPressed;}
        }

        public override bool Persist
        {
            get { return true; }
        }

        public override void Init()
        {
            Panel.SpriteBg.SetVisible(false);
            Panel.SpriteJoy.SetVisible(false);
                        
            // Both sprites start hidden; the next Update shows them at joyCenter.
            joyCenter = Input.mousePosition;          

            Panel.gameObject.transform.position = UIManager.singleton.UICamera.ScreenToWorldPoint(joyCenter);
        }

        public void OnReset()
        {
            Panel.SpriteBg.SetVisible(false);
            Panel.SpriteJoy.SetVisible(false);
            
            joyCenter = Input.mousePosition;

            Panel.gameObject.transform.position = UIManager.singleton.UICamera.ScreenToWorldPoint(joyCenter);
        }

        public override void OnShow()
        {
            if (!Prepared) return;

            joyCenter = Input.mousePosition;
                       
            Panel.gameObject.transform.position = UIManager.singleton.UICamera.ScreenToWorldPoint(joyCenter);
            

            Panel.SpriteBg.gameObject.transform.position = UIManager.singleton.UICamera.ScreenToWorldPoint(joyCenter);
                       
            Panel.SpriteJoy.gameObject.transform.position = UIManager.singleton.UICamera.ScreenToWorldPoint(joyCenter);

            SetEnabled(true);
        }

        public override void SetVisible(bool visible, string tag)
        {
            base.SetVisible(visible, tag);
            // Showing the dialog through this override re-centres the joystick on the pointer and
            // enables it.
            if (visible)
            {
                OnShow();
            }
        }

        public override bool bImmediatelyUnload
        {
            get { return true; }
        }

        public override void RegisterEventHandlers()
        {
        }

        public void SetEnabled(bool enable)
        {
            isEnabled = enable;
            if (!enable)
            {
                // Disabling also clears PlayerMover's queued events.
                PlayerMover.Instance.ClearEventQueue();
            }
        }

        public void SetPressed(bool pressed)
        {
            isPressed = pressed;
        }

        public override void Update()
        {
            if (!Prepared) return;

            // bReset forces both sprites back to joyCenter for one frame, and is cleared right
            // after.
            if(!Panel.SpriteBg.IsVisible() || bReset)
            {
                Panel.SpriteBg.SetVisible(true);

                Panel.SpriteBg.gameObject.transform.position = UIManager.singleton.UICamera.ScreenToWorldPoint(joyCenter);
            }
            if (!Panel.SpriteJoy.IsVisible() || bReset)
            {
                Panel.SpriteJoy.SetVisible(true);

                Panel.SpriteJoy.gameObject.transform.position = UIManager.singleton.UICamera.ScreenToWorldPoint(joyCenter);
            }
            if (bReset)
            {
                bReset = false;
            }
           
            if (!isEnabled)
                return;

            // The Vector3 difference converts to a Vector2, dropping z.
            Vector2 offset = Input.mousePosition - joyCenter;
           
            // 19600 is 140 squared. An offset of (300, 400) has length 500 and is scaled to (84,
            // 112), on the rim.
            if (offset.sqrMagnitude > 19600.0f)
            {
                // 一个按钮的大小
                offset = offset.normalized * 140.0f;
            }
            
            // 计算按钮中心点  
            Vector3 move = joyCenter + new Vector3(offset.x, offset.y, 0);
            
            // 计算按钮在摄影机的位置          
            Vector3 worldPosition = UIManager.singleton.UICamera.ScreenToWorldPoint(move);
                 
            Panel.SpriteJoy.gameObject.transform.position = worldPosition;

            InputManager.Instance.OnJoyStickMove(offset);
        }

        
    }
}
