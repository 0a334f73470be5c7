// Stand-in for XInputDotNetPure: no XInput device here, so every pad reports not connected, with buttons released and sticks/triggers at rest.
namespace XInputDotNetPure
{
	public enum PlayerIndex { One, Two, Three, Four }

	public enum ButtonState { Pressed, Released }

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
		public static GamePadState GetState(PlayerIndex playerIndex)
		{
			ButtonState r = ButtonState.Released;
			GamePadState s = new GamePadState();
			s.Buttons = new GamePadButtons { Start = r, Back = r, LeftStick = r, RightStick = r, LeftShoulder = r, RightShoulder = r, Guide = r, A = r, B = r, X = r, Y = r };
			s.DPad = new GamePadDPad { Up = r, Down = r, Left = r, Right = r };
			return s;
		}
	}
}
