/*
 * Shared input state: whether XInput pads are used, and their states polled once a frame for the
 * CXBox360 joysticks. Turning XInput on or off has CInputManager rebuild its joysticks.
 */
using XInputDotNetPure;

namespace RhoTools.RhoInput
{
    public static class CInputControl
    {
        public static bool useXInput;

        private static bool             _usingXInput;
        private static GamePadState[]   _states = new GamePadState[0];

        public static void Init()
        {
            _states = new GamePadState[0];
            _usingXInput = false;
        }

        public static void Update()
        {
            _states = CXInput.GetStates();
            if (useXInput != _usingXInput)
            {
                _usingXInput = useXInput;
                if (CInputManager.Inst != null)
                {
                    CInputManager.Inst.CheckJoysticks();
                }
            }
        }

        // A pad not polled reads as not connected.
        public static GamePadState GetXInputState(int aPlayer)
        {
            return aPlayer >= 0 && aPlayer < _states.Length ? _states[aPlayer] : new GamePadState();
        }
    }
}
