/*
 * One controller seen through a CJoystickMap. Each Axis value (a button, a stick direction, a
 * trigger...) may be mapped to a button number and/or an axis number of the device; an axis read
 * is scaled by the map's multiplier. A control mapped only to a button reads 1 or 0 as an axis,
 * and one mapped only to an axis counts as pressed past half way. Unity joystick i (0-based, in
 * Input.GetJoystickNames order) is read through JOYSTICK_BUTTONS[i] and JOYSTICK_AXES[i], whose
 * indices are the map's button and axis numbers.
 */
using UnityEngine;

namespace RhoTools.RhoInput
{
    public class CJoystick
    {
        public enum Axis
        {
            A, B, X, Y,
            LeftBumper, RightBumper, Back, Start, Guide,
            LeftStickButton, RightStickButton,
            DPadUp, DPadDown, DPadLeft, DPadRight,
            LeftTrigger, RightTrigger,
            LeftStickX, LeftStickY, RightStickX, RightStickY
        }

        private const int   JOYSTICKS       = 8;
        private const int   BUTTONS         = 20;
        private const int   AXES            = 28;
        private const float PRESS_THRESHOLD = 0.5f;

        // [joystick][button]: KeyCode.Joystick1Button0 onwards.
        public static readonly KeyCode[][] JOYSTICK_BUTTONS = MakeButtons();
        // [joystick][axis]: the Input axis names "Joystick1Axis0" onwards.
        public static readonly string[][] JOYSTICK_AXES = MakeAxes();

        public string name;

        protected CJoystickMap  _map;
        protected int           _index;

        public string mapName
        {
            get { return _map.mapName; }
        }

        private static KeyCode[][] MakeButtons()
        {
            KeyCode[][] tKeys = new KeyCode[JOYSTICKS][];
            for (int j = 0; j < JOYSTICKS; j++)
            {
                tKeys[j] = new KeyCode[BUTTONS];
                for (int b = 0; b < BUTTONS; b++)
                {
                    tKeys[j][b] = KeyCode.Joystick1Button0 + j * BUTTONS + b;
                }
            }
            return tKeys;
        }

        private static string[][] MakeAxes()
        {
            string[][] tNames = new string[JOYSTICKS][];
            for (int j = 0; j < JOYSTICKS; j++)
            {
                tNames[j] = new string[AXES];
                for (int a = 0; a < AXES; a++)
                {
                    tNames[j][a] = "Joystick" + (j + 1) + "Axis" + a;
                }
            }
            return tNames;
        }

        // aIndex is Unity's joystick index for a plain joystick, the player index for XInput.
        public void SetMap(CJoystickMap aMap, int aIndex)
        {
            _map = aMap;
            _index = aIndex;
        }

        public CJoystickMap GetMap()
        {
            return _map;
        }

        // Unity's Input is read when asked; devices polled once a frame do it here.
        public virtual void Update()
        {
        }

        public Axis[] GetButtonsList()
        {
            return _map.GetButtonList();
        }

        public Axis[] GetAxisList()
        {
            return _map.GetAxisList();
        }

        public Sprite GetSprite(Axis aAxis)
        {
            return _map.GetSprite(aAxis);
        }

        public string GetAxisHumanName(Axis aAxis)
        {
            string tName = _map.GetName(aAxis);
            return string.IsNullOrEmpty(tName) ? aAxis.ToString() : tName;
        }

        public bool GetButton(Axis aAxis)
        {
            int tButton = _map.GetButton(aAxis);
            if (tButton >= 0)
            {
                return ReadButton(tButton);
            }
            return GetAxis(aAxis) > PRESS_THRESHOLD;
        }

        public float GetAxis(Axis aAxis)
        {
            int tAxis = _map.GetAxis(aAxis);
            if (tAxis >= 0)
            {
                return ReadAxis(tAxis) * _map.GetAxisMultiplier(aAxis);
            }
            int tButton = _map.GetButton(aAxis);
            return tButton >= 0 && ReadButton(tButton) ? 1f : 0f;
        }

        // KeyCode.None when the control has no button or the joystick is past Unity's eighth.
        public virtual KeyCode GetButtonKey(Axis aAxis)
        {
            return ButtonKey(_map.GetButton(aAxis));
        }

        private KeyCode ButtonKey(int aButton)
        {
            if (aButton < 0 || aButton >= BUTTONS || _index < 0 || _index >= JOYSTICKS)
            {
                return KeyCode.None;
            }
            return JOYSTICK_BUTTONS[_index][aButton];
        }

        protected virtual bool ReadButton(int aButton)
        {
            KeyCode tKey = ButtonKey(aButton);
            return tKey != KeyCode.None && Input.GetKey(tKey);
        }

        protected virtual float ReadAxis(int aAxis)
        {
            if (aAxis >= AXES || _index < 0 || _index >= JOYSTICKS)
            {
                return 0f;
            }
            return Input.GetAxis(JOYSTICK_AXES[_index][aAxis]);
        }
    }
}
