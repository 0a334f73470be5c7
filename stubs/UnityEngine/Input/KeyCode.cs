// Stand-in for Unity's UnityEngine.KeyCode, with Unity's values (scenes store them as numbers): the keys that
// the app names, and the first mouse and joystick buttons that the others are counted from.
namespace UnityEngine
{
	public enum KeyCode
	{
		None = 0, Tab = 9, Return = 13, KeypadEnter = 271, RightShift = 303, LeftShift = 304, Mouse0 = 323,
		Joystick1Button0 = 350, Joystick1Button1 = 351, Joystick2Button1 = 371
	}
}
