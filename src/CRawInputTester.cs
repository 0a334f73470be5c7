/*
 * IMGUI panel that skips the mapping layer and shows Unity's raw state for one joystick: 20 button
 * keys and 28 axes from CJoystick's per-joystick tables. They are laid out in columns that wrap to
 * fit the screen height. Numbered buttons pick the joystick, and one button hands over to
 * CInputTester.
 */
using RhoTools;
using RhoTools.RhoInput;
using UnityEngine;

public class CRawInputTester : MonoBehaviour
{
    private const float LINE_HEIGHT = 20;
    private const float LINE_WIDTH = 150;

    [SerializeField]
    private int     _joystickNum;

    private Vector2 _scrollPos = Vector2.zero;

    private CInputTester _inputTester;

    private void Awake()
    {
        _inputTester = GetComponent<CInputTester>();
    }

    private void OnGUI()
    {
        string[] joysticksNames = Input.GetJoystickNames();
        
        // The index is clamped every frame. With no joysticks connected the upper clamp gives -1,
        // which makes the code below return early.
        if (_joystickNum < 0)
        {
            _joystickNum = 0;
        }
        if (_joystickNum >= joysticksNames.Length)
        {
            _joystickNum = joysticksNames.Length - 1;
        }

        int length = joysticksNames.Length;
        Rect pos = new Rect(30f, 5f, Screen.width, 30);

        Rect buttonPos = new Rect(pos.x + 5f, pos.y, 20, 20);
        for( int i = 0; i < length; i++ )
        {
            if(GUI.Button(buttonPos, (i+1).ToString() ) )
            {
                _joystickNum = i;
            }

            buttonPos.x += buttonPos.width + 5f;
        }

        if(_inputTester != null)
        {
            buttonPos.width = 80;
            if (GUI.Button(buttonPos, "RhoInput"))
            {
                _inputTester.enabled = true;
                enabled = false;
            }
            buttonPos.x += buttonPos.width + 5f;
        }

        if (_joystickNum < 0)
        {
            return;
        }

        pos.y += pos.height;

        GUI.Label( pos, (_joystickNum+1) + ": " + joysticksNames[_joystickNum] );
        pos.y += LINE_HEIGHT;

        pos.width = Screen.width - 125;
        pos.height = Screen.height - 45 - LINE_HEIGHT; 
        float height = pos.height;
        // The content width estimates how many 150-wide columns each group needs. With height 400,
        // 20 buttons need ceil(400/400) = 1 column and 28 axes need ceil(560/400) = 2.
        float len1 = Mathf.Ceil(20 * LINE_HEIGHT / height) * LINE_WIDTH;
        float len2 = Mathf.Ceil(28 * LINE_HEIGHT / height) * LINE_WIDTH;

        // Begin the ScrollView
        using(var scrollView = new GUI.ScrollViewScope(pos, _scrollPos, new Rect( 0, 0, len1 + len2, pos.height - 25 ) ))
        {
            _scrollPos = scrollView.scrollPosition;

            pos.x = 0;
            pos.y = 0;
            
            for (int i = 0; i < 20; i++)
            {
                // The tables are indexed first by Unity joystick number, then by button or axis
                // number.
                GUI.Label(pos, "Button " + i.ToString() + ": " + Input.GetKey(CJoystick.JOYSTICK_BUTTONS[_joystickNum][i]).ToString());
                pos.y += LINE_HEIGHT;

                // A new column starts 150 to the right once y reaches the height minus one row and
                // a 25 margin.
                if (pos.y >= height - LINE_HEIGHT - 25)
                {
                    pos.y = 0;
                    pos.x += LINE_WIDTH;
                }
            }

            // Axes start in a fresh column after the last button column.
            pos.y = 0;
            pos.x += LINE_WIDTH;

            for (int i = 0; i < 28; i++)
            {
                GUI.Label(pos, "Axis " + i.ToString() + ": " + Input.GetAxis(CJoystick.JOYSTICK_AXES[_joystickNum][i].ToString()));
                pos.y += LINE_HEIGHT;

                if (pos.y >= height - LINE_HEIGHT - 25)
                {
                    pos.y = 0;
                    pos.x += LINE_WIDTH;
                }
            }
        }
    }
}
