/*
 * Tells the screens that the screen size or orientation changed, so that they lay themselves out
 * again. CCanvasScalerCorrector raises it once it has worked out the canvas scale.
 */
using System;

public static class MobileEvents
{
    private static Action _onScreenSizeChange;

    public static void AddOnScreenSizeChange(Action aAction)
    {
        _onScreenSizeChange += aAction;
    }

    public static void RemoveOnScreenSizeChange(Action aAction)
    {
        _onScreenSizeChange -= aAction;
    }

    public static void InvokeScreenSizeChange()
    {
        if (_onScreenSizeChange != null)
        {
            _onScreenSizeChange();
        }
    }
}
