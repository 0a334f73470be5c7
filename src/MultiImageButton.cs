/*
 * A Button that tints every Graphic under its target graphic, not only the target itself.
 * DoStateTransition picks the color for the new state, and ColorTween cross-fades each found
 * Graphic to it, so all parts of a compound button change together.
 */
using UnityEngine;
using UnityEngine.UI;

public class MultiImageButton : Button
{
    private Graphic[] m_graphics;
    protected Graphic[] Graphics
    {
        get
        {
            if (m_graphics == null)
            {
                // Collected once on first use and then cached, so graphics added under the target
                // later are not tinted.
                m_graphics = targetGraphic.GetComponentsInChildren<Graphic>();
            }
            return m_graphics;
        }
    }

    protected override void DoStateTransition(SelectionState state, bool instant)
    {        
        Color targetColor =
            state == SelectionState.Disabled ? colors.disabledColor :
            state == SelectionState.Highlighted ? colors.highlightedColor :
            state == SelectionState.Normal ? colors.normalColor :
            state == SelectionState.Pressed ? colors.pressedColor :
            state == SelectionState.Selected ? colors.selectedColor : Color.black;

        if (gameObject.activeInHierarchy)
        {

            switch (transition)
            {
                case Transition.ColorTint:
                    ColorTween(targetColor * colors.colorMultiplier, instant);
                    break;
                default:
                    // Only the color tint transition is handled; an active button set to sprite
                    // swap or animation throws on its first state change.
                    throw new System.NotSupportedException();

            }
        }
    }

    void ColorTween(Color targetColor, bool instant)
    {
        if (targetGraphic == null)
        {
            return;
        }

        foreach (Graphic targetGraphic in Graphics)
        {
            targetGraphic.CrossFadeColor(targetColor, (instant) ? 0 : colors.fadeDuration, true, true);
        }      
    }

}
