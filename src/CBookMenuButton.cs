/*
 * Runs the stored callback when Action is called and does nothing until one is set.
 */
using UnityEngine;
using UnityEngine.UI;

public class CBookMenuButton : MonoBehaviour
{
	private System.Action _callback;

	public void SetCallback(System.Action aCallback)
	{
		_callback = aCallback;
	}

	public void Action()
	{
		if (_callback != null)
			_callback();
	}
}
