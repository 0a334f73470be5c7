/*
 * Extends CControllerScheme with a single public Button field named jump.
 */
using RhoTools.RhoInput;
using UnityEngine;

public class CSchemeDemo : CControllerScheme
{
    public Button jump;
}
