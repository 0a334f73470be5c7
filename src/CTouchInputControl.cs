/*
 * One pointer read the same way from a single touch or from the mouse: whether it went down this
 * frame, whether it is held, where it is in screen pixels and how far it moved since the last frame.
 * A touch gives its own delta; for the mouse the position is sampled once a frame when asked for.
 */
using UnityEngine;

public static class CTouchInputControl
{
    private static int _sampleFrame = -1;
    private static Vector2 _lastMousePos;
    private static Vector2 _mouseDelta;

    public static bool GetOneTouchDown()
    {
        SampleMouse();
        if (Input.touchCount > 0)
        {
            return Input.touchCount == 1 && Input.GetTouch(0).phase == TouchPhase.Began;
        }
        return Input.GetMouseButtonDown(0);
    }

    public static bool GetOneTouch()
    {
        SampleMouse();
        if (Input.touchCount > 0)
        {
            TouchPhase tPhase = Input.GetTouch(0).phase;
            return Input.touchCount == 1 && tPhase != TouchPhase.Ended && tPhase != TouchPhase.Canceled;
        }
        return Input.GetMouseButton(0);
    }

    public static Vector2 GetOneTouchPos()
    {
        SampleMouse();
        if (Input.touchCount > 0)
        {
            return Input.GetTouch(0).position;
        }
        return Input.mousePosition;
    }

    public static Vector2 GetTouchDelta()
    {
        SampleMouse();
        if (Input.touchCount > 0)
        {
            return Input.GetTouch(0).deltaPosition;
        }
        return _mouseDelta;
    }

    // The delta counts only between consecutive frames; after a gap it starts again from zero.
    private static void SampleMouse()
    {
        int tFrame = Time.frameCount;
        if (tFrame == _sampleFrame)
        {
            return;
        }
        Vector2 tPos = Input.mousePosition;
        _mouseDelta = _sampleFrame == tFrame - 1 ? tPos - _lastMousePos : Vector2.zero;
        _lastMousePos = tPos;
        _sampleFrame = tFrame;
    }
}
