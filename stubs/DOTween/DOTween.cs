// Stand-in for DOTween's DG.Tweening.DOTween: creates tweens and steps them each frame from Time.deltaTime on a hidden runner object.
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening
{
	/// <summary>
	/// DOTween itself offers many more ease types, a Yoyo loop type and the WorldAxisAdd and
	/// LocalAxisAdd rotate modes, but this stub has only the values listed in these three enums.
	/// </summary>
	public enum Ease { Linear, OutQuad }

	public enum LoopType { Restart, Incremental }

	public enum RotateMode { Fast, FastBeyond360 }

	public delegate T DOGetter<out T>();

	public delegate void DOSetter<in T>(T pNewValue);

	public static class DOTween
	{
		private static readonly List<Tween> _tweens = new List<Tween>();
		private static DOTweenComponent _runner;

		public static Tweener To(DOGetter<float> getter, DOSetter<float> setter, float endValue, float duration)
		{
			return Add(new Tweener(null, () => new Vector3(getter(), 0f, 0f), v => setter(v.x), s => new Vector3(endValue - s.x, 0f, 0f), duration));
		}

		internal static Tweener Add(Tweener t)
		{
			if (_runner == null)
			{
				GameObject go = new GameObject("[DOTween]");
				Object.DontDestroyOnLoad(go);
				_runner = go.AddComponent<DOTweenComponent>();
			}
			_tweens.Add(t);
			return t;
		}

		internal static void Update(float dt)
		{
			foreach (Tween t in _tweens.ToArray())
			{
				if (!t.Step(dt))
				{
					_tweens.Remove(t);
				}
			}
		}
	}

	public class DOTweenComponent : MonoBehaviour
	{
		private void Update()
		{
			DOTween.Update(Time.deltaTime);
		}
	}
}
