/*
 * Asset created from the DoozyUI/Data menu that stores lists of element names, element sounds,
 * button names and button sounds.
 */
using System.Collections.Generic;

using DoozyUI;

using UnityEngine;

[CreateAssetMenu(fileName = "DoozyUI_Data", menuName = "DoozyUI/Data", order = 1)]
public class DoozyUI_Data : ScriptableObject
{
    public List<UIElement.ElementName> elementNames;

    public List<UIAnimator.SoundDetails> elementSounds;

    public List<UIButton.ButtonName> buttonNames;

    public List<UIButton.ButtonSound> buttonSounds;
}
