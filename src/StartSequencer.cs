/*
 * Brings a list of objects up in a fixed order, one frame apart, and then raises _onLoad.
 */
using UnityEngine;
using UnityEngine.Events;
using System.Collections;

public class StartSequencer : MonoBehaviour
{
	[SerializeField] private GameObject[] _objects;
	[SerializeField] private string _startFunction = "ApiStart";
	[SerializeField] private UnityEvent _onLoad;
	
	/// <summary>
	/// All objects are deactivated first, so none of them start on their own. A frame later they
	/// are activated one per frame in list order, with a null entry logged. A frame after that,
	/// _startFunction is sent to each one per frame, again in order. Objects that lack the method
	/// are skipped silently.
	/// </summary>
	private void Awake()
	{
		Debug.Log("Juego inicializado");

		// Desactivar los objetos.
		for(int i = 0; i < _objects.Length; i++)
		{
			if(_objects[i] != null)
			{
				_objects[i].SetActive(false);
			}
		}

		StartCoroutine(AwakeSequence());
	}

	private IEnumerator AwakeSequence()
	{
		yield return null;

		// Activar los objetos.
		for(int i = 0; i < _objects.Length; i++)
		{
			GameObject tObject = _objects[i];
			if(tObject == null)
			{
				Debug.LogError("The object " + i + " is null");
			}
			else
			{
				tObject.SetActive(true);
			}

			yield return null;
		}

		StartCoroutine(StartSequence());
	}

	private IEnumerator StartSequence()
	{
		yield return null;

		// Llamar al Start.
		for(int i = 0; i < _objects.Length; i++)
		{
			GameObject tObject = _objects[i];

			if(tObject != null)
			{
				tObject.SendMessage(_startFunction, SendMessageOptions.DontRequireReceiver);
			}
			
			yield return null;
		}

		_onLoad.Invoke();
	}
}
