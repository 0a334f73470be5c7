/*
 * An Xbox 360 pad read through XInput rather than Unity's Input. Its state is taken once a frame
 * from CInputControl's poll. The map's button numbers are A, B, X, Y, LB, RB, Back, Start, left
 * stick, right stick, Guide, D-pad up, down, left, right (0..14); its axis numbers are left
 * stick X, Y, right stick X, Y, left trigger, right trigger (0..5).
 */
using UnityEngine;
using XInputDotNetPure;

namespace RhoTools.RhoInput
{
    public class CXBox360 : CJoystick
    {
        private int         _playerIndex;
        private bool[]      _buttons = new bool[0];
        private float[]     _axes = new float[0];

        public void SetPlayerIndex(int aIndex)
        {
            _playerIndex = aIndex;
        }

        public override void Update()
        {
            GamePadState tState = CInputControl.GetXInputState(_playerIndex);
            if (!tState.IsConnected)
            {
                _buttons = new bool[0];
                _axes = new float[0];
                return;
            }
            GamePadButtons b = tState.Buttons;
            GamePadDPad d = tState.DPad;
            ButtonState[] tButtons = { b.A, b.B, b.X, b.Y, b.LeftShoulder, b.RightShoulder, b.Back, b.Start,
                b.LeftStick, b.RightStick, b.Guide, d.Up, d.Down, d.Left, d.Right };
            _buttons = new bool[tButtons.Length];
            for (int i = 0; i < tButtons.Length; i++)
            {
                _buttons[i] = tButtons[i] == ButtonState.Pressed;
            }
            GamePadThumbSticks s = tState.ThumbSticks;
            _axes = new float[] { s.Left.X, s.Left.Y, s.Right.X, s.Right.Y, tState.Triggers.Left, tState.Triggers.Right };
        }

        // XInput buttons have no Unity KeyCode.
        public override KeyCode GetButtonKey(Axis aAxis)
        {
            return KeyCode.None;
        }

        protected override bool ReadButton(int aButton)
        {
            return aButton < _buttons.Length && _buttons[aButton];
        }

        protected override float ReadAxis(int aAxis)
        {
            return aAxis < _axes.Length ? _axes[aAxis] : 0f;
        }
    }
}
