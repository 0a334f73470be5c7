/*
 * Keeps the first instance as the shared parking parent for placeholders and destroys the
 * GameObject of any later duplicate.
 */
using UnityEngine;

public class CPlaceHolderDropZone : MonoBehaviour
{
	public static CPlaceHolderDropZone _instance;

	void Awake()
	{
		if (_instance == null)
		{
			_instance = this;
		}
		else if (_instance != this)
		{
			Destroy(this.gameObject);
		}
	}
}
