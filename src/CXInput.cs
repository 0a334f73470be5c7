/*
 * Polls the four XInput pads, in player order; no pads at all while CInputControl.useXInput is off.
 */
using XInputDotNetPure;

namespace RhoTools.RhoInput
{
    public static class CXInput
    {
        private const int PLAYERS = 4;

        public static GamePadState[] GetStates()
        {
            if (!CInputControl.useXInput)
            {
                return new GamePadState[0];
            }
            GamePadState[] tStates = new GamePadState[PLAYERS];
            for (int i = 0; i < PLAYERS; i++)
            {
                tStates[i] = GamePad.GetState((PlayerIndex)i);
            }
            return tStates;
        }
    }
}
