// Stand-in for XInputDotNetPure: each pad answers the state that the host or a test sets; a pad not set reads as
// not connected. Released comes first in ButtonState, so a state set with its pressed buttons alone reads the rest
// as released.
namespace XInputDotNetPure
{
	public enum PlayerIndex { One, Two, Three, Four }

	public enum ButtonState { Released, Pressed }

	public struct GamePadButtons
	{
		public ButtonState Start, Back, LeftStick, RightStick, LeftShoulder, RightShoulder, Guide, A, B, X, Y;
	}

	public struct GamePadDPad
	{
		public ButtonState Up, Down, Left, Right;
	}

	public struct GamePadThumbSticks
	{
		public struct StickValue
		{
			public float X, Y;
		}

		public StickValue Left, Right;
	}

	public struct GamePadTriggers
	{
		public float Left, Right;
	}

	public struct GamePadState
	{
		public bool IsConnected;
		public GamePadButtons Buttons;
		public GamePadDPad DPad;
		public GamePadThumbSticks ThumbSticks;
		public GamePadTriggers Triggers;
	}

	public static class GamePad
	{
		private static readonly GamePadState[] s_States = new GamePadState[4];

		public static void SetState(PlayerIndex playerIndex, GamePadState state) { s_States[(int)playerIndex] = state; }

		public static GamePadState GetState(PlayerIndex playerIndex) { return s_States[(int)playerIndex]; }
	}
}
