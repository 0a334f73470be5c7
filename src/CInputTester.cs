/*
 * IMGUI debug panel for the managed joysticks. A row of numbered buttons picks one, another button
 * switches to the raw Unity panel and a third toggles XInput. For the chosen joystick it lists
 * buttons and axes with live values and icons. A second scroll view shows, for every axis enum
 * value, whether the joystick's map gives it an axis and whether it has a button key. It swaps
 * with CRawInputTester on the same GameObject by enabling that one and disabling itself.
 */
using RhoTools;
using RhoTools.RhoInput;
using UnityEngine;

public class CInputTester : MonoBehaviour
{
    private const float LINE_HEIGHT = 20;

    /// <summary>
    /// Not clamped, so an index out of range just shows "No joystick".
    /// </summary>
    [SerializeField]
    private int         _joystickNum;
    private Vector2     _scrollPos1 = Vector2.zero;
    private Vector2     _scrollPos2 = Vector2.zero;

    private CRawInputTester _rawInputTester;

    private void Awake()
    {
        _rawInputTester = GetComponent<CRawInputTester>();
    }

    private void OnGUI()
    {

        Rect pos = new Rect(30f, 5f, Screen.width, 30);

        // Buttons are 20 wide with a 5 gap, so the third one starts at 35 + 2·25 = 85.
        Rect buttonPos = new Rect(pos.x + 5f, pos.y, 20, LINE_HEIGHT);
        int len = CInputManager.joysticks.Length;
        for (int i = 0; i < len; i++)
        {
            if (GUI.Button(buttonPos, (i + 1).ToString()))
            {
                _joystickNum = i;
            }

            buttonPos.x += buttonPos.width + 5f;
        }

        if(_rawInputTester != null)
        {
            buttonPos.width = 80;
            if (GUI.Button(buttonPos, "Unity Input"))
            {
                _rawInputTester.enabled = true;
                // A disabled component gets no OnGUI calls, so from then on only the raw panel
                // draws.
                enabled = false;
            }
            buttonPos.x += buttonPos.width + 5f;
        }

        buttonPos.width = 95;
        if (GUI.Button(buttonPos, (CInputControl.useXInput ? "Disable" : "Enable") + " XInput"))
        {
            CInputControl.useXInput = !CInputControl.useXInput;
            
        }
        buttonPos.x += buttonPos.width + 5f;
        pos.y += pos.height;

        float headerPosY = pos.y;

        CJoystick joystick = CInputManager.Inst.GetJoystick(_joystickNum);
        if (joystick != null)
        {
            GUI.Label(pos, (_joystickNum + 1) + ": " + joystick.name + ": " + joystick.mapName);
            pos.y += LINE_HEIGHT;

            pos.width = 450;
            
            CJoystick.Axis[] buttons = joystick.GetButtonsList();
            CJoystick.Axis[] axes = joystick.GetAxisList();

            // The content height fits the longer column: 12 buttons and 6 axes give 12 × 20 = 240.
            int axisOrButtonCount = Mathf.Max(buttons.Length, axes.Length);
            float len1 = axisOrButtonCount * LINE_HEIGHT;
            pos.height = Screen.height - pos.y; 
            _scrollPos1 = GUI.BeginScrollView(pos, _scrollPos1, new Rect(0, 0, pos.width - 25, len1));

            // Inside the scroll view, coordinates restart at the view's origin. Labels are shifted
            // 25 to the right to leave room for the 20-wide icons at x 0.
            pos.x = 25f;
            pos.y = 0f;
            Rect spritePos = new Rect(0, 0, 20, 20);
            CJoystick.Axis axis;
            for (int i = 0; i < buttons.Length; i++)
            {
                axis = buttons[i];
                DrawSprite(joystick.GetSprite(axis), spritePos );

                GUI.Label(pos, joystick.GetAxisHumanName(axis) + ": " + joystick.GetButton(axis).ToString());
                pos.y += LINE_HEIGHT;

                spritePos.y += LINE_HEIGHT;
            }

            pos.y = 0f;
            pos.x = 250;
            for (int i = 0; i < axes.Length; i++)
            {
                // This y is raised before drawing, so the first axis row sits at 20, one line
                // below the first button row.
                pos.y += 20;
                axis = axes[i];
                GUI.Label(pos, joystick.GetAxisHumanName(axis) + ": " + joystick.GetAxis(axis).ToString());
            }

            GUI.EndScrollView();

            // The second panel lists every axis enum value, not only those the joystick reports,
            // and starts at the same height as the header.
            CJoystick.Axis[] axisList = CEnumUtils.GetValues<CJoystick.Axis>();
            pos.y = headerPosY;
            pos.x = 510;
            pos.width = 300;
            GUI.Label(pos, "NAME: IS AXIS - IS BUTTON");
            pos.y += LINE_HEIGHT;
            
            len1 = LINE_HEIGHT * axisList.Length;
            _scrollPos2 = GUI.BeginScrollView(pos, _scrollPos2, new Rect(0, 0, pos.width - 25, len1));
            pos.x = 0;
            pos.y = 0;
            pos.height = LINE_HEIGHT;
            bool isAxis = false;
            bool isButton = false;
            for (int i = 0; i < axisList.Length; i++)
            {
                
                axis = axisList[i];
                // A mapped axis value below 0 reads as no axis.
                isAxis = joystick.GetMap().GetAxis(axis) >= 0;
                isButton = joystick.GetButtonKey(axis) != KeyCode.None;
                GUI.Label(pos, joystick.GetAxisHumanName(axis) + ": " + isAxis.ToString() + " - " + isButton.ToString());
                pos.y += LINE_HEIGHT;
            }

            GUI.EndScrollView();
        }
        else
        {
            GUI.Label(pos, "No joystick");
        }
    }

    /// <summary>
    /// Turns the sprite's pixel rectangle in its texture into 0–1 texture coordinates, so only that
    /// region is drawn. A 64×64 rect at (128,0) in a 256×256 texture becomes (0.5, 0, 0.25, 0.25).
    /// A null sprite draws nothing.
    /// </summary>
    private void DrawSprite (Sprite aSprite, Rect aPos)
    {
        if(aSprite != null)
        {
            Texture tex = aSprite.texture;
            Rect r = aSprite.textureRect;
            Rect r2 = new Rect();
            r2.x = r.x / tex.width;
            r2.y = r.y / tex.height;
            r2.width = r.width / tex.width;
            r2.height = r.height / tex.height;
            GUI.DrawTextureWithTexCoords(aPos, tex, r2);
        }
    }
}
