/*
 * Base for a player's control scheme: subclasses declare each control as a Button field, which
 * names the controller input and the keyboard key that work it.
 */
using System;
using UnityEngine;

namespace RhoTools.RhoInput
{
    public class CControllerScheme : MonoBehaviour
    {
        [Serializable]
        public class Button
        {
            public CJoystick.Axis   axis;
            public KeyCode          key;
        }
    }
}
