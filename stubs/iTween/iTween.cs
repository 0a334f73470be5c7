// Stand-in for iTween: MoveTo/RotateAdd add a component to the target that eases over frames, then sends "oncomplete" to "oncompletetarget" (default the target) with "oncompleteparams".
using System;
using System.Collections;
using UnityEngine;

public class iTween : MonoBehaviour
{
	public enum EaseType { easeInQuad, easeInOutQuad, easeOutExpo }

	private Hashtable _args;
	private bool _rotateAdd;
	private float _time;
	private float _elapsed;
	private EaseType _easeType;
	private Vector3 _from;
	private Vector3 _to;
	private float _eased;

	public static Hashtable Hash(params object[] args)
	{
		Hashtable h = new Hashtable();
		for (int i = 0; i + 1 < args.Length; i += 2)
		{
			h[args[i]] = args[i + 1];
		}
		return h;
	}

	public static void MoveTo(GameObject target, Hashtable args)
	{
		Launch(target, args, false);
	}

	public static void RotateAdd(GameObject target, Hashtable args)
	{
		Launch(target, args, true);
	}

	private static void Launch(GameObject target, Hashtable args, bool rotateAdd)
	{
		iTween t = target.AddComponent<iTween>();
		t._args = args;
		t._rotateAdd = rotateAdd;
		// Only time and easetype are read here; iTween keys such as delay, speed or looptype are
		// ignored in this stub.
		t._time = args.Contains("time") ? Convert.ToSingle(args["time"]) : 1f;
		t._easeType = args.Contains("easetype") ? (EaseType)args["easetype"] : EaseType.easeOutExpo;
	}

	private void Start()
	{
		if (_rotateAdd)
		{
			_to = new Vector3(Get("x"), Get("y"), Get("z"));
		}
		else
		{
			_from = transform.position;
			// The target position must be a Vector3 here; iTween also accepts a Transform or
			// separate x, y, z keys.
			_to = (Vector3)_args["position"];
		}
	}

	private float Get(string key)
	{
		return _args.Contains(key) ? Convert.ToSingle(_args[key]) : 0f;
	}

	private void Update()
	{
		_elapsed += Time.deltaTime;
		float t = _time > 0f ? Mathf.Clamp01(_elapsed / _time) : 1f;
		float e = Ease(t);
		if (_rotateAdd)
		{
			transform.Rotate(_to * (e - _eased));
		}
		else
		{
			transform.position = _from + (_to - _from) * e;
		}
		_eased = e;
		if (t < 1f)
		{
			return;
		}
		Destroy(this);
		if (_args.Contains("oncomplete"))
		{
			GameObject receiver = _args.Contains("oncompletetarget") ? (GameObject)_args["oncompletetarget"] : gameObject;
			if (_args.Contains("oncompleteparams"))
			{
				receiver.SendMessage((string)_args["oncomplete"], _args["oncompleteparams"], SendMessageOptions.DontRequireReceiver);
			}
			else
			{
				receiver.SendMessage((string)_args["oncomplete"], SendMessageOptions.DontRequireReceiver);
			}
		}
	}

	private float Ease(float t)
	{
		switch (_easeType)
		{
			case EaseType.easeInQuad:
				return t * t;
			case EaseType.easeInOutQuad:
				return t < 0.5f ? 2f * t * t : 1f - 2f * (1f - t) * (1f - t);
			default:
				return t >= 1f ? 1f : 1f - Mathf.Pow(2f, -10f * t);
		}
	}
}
