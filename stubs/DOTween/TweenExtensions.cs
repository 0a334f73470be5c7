// Stand-in for DOTween's DG.Tweening shortcut and settings extensions (DORotate, SetEase, SetLoops, SetSpeedBased, Play).
using UnityEngine;

namespace DG.Tweening
{
	public static class ShortcutExtensions
	{
		public static Tweener DORotate(this Transform target, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast)
		{
			return DOTween.Add(new Tweener(target, () => target.eulerAngles, v => target.rotation = Quaternion.Euler(v), s =>
			{
				Vector3 d = endValue - s;
				return mode == RotateMode.Fast ? new Vector3(Mathf.DeltaAngle(s.x, endValue.x), Mathf.DeltaAngle(s.y, endValue.y), Mathf.DeltaAngle(s.z, endValue.z)) : d;
			}, duration));
		}
	}

	public static class TweenSettingsExtensions
	{
		public static T SetEase<T>(this T t, Ease ease) where T : Tween
		{
			t.ease = ease;
			return t;
		}

		public static T SetLoops<T>(this T t, int loops, LoopType loopType) where T : Tween
		{
			// DOTween ignores SetLoops once a tween has started, but here Step reads loops and
			// loopType on every call, so a late call still takes effect.
			t.loops = loops;
			t.loopType = loopType;
			return t;
		}

		public static T SetSpeedBased<T>(this T t, bool isSpeedBased = true) where T : Tween
		{
			t.speedBased = isSpeedBased;
			return t;
		}
	}

	public static class TweenExtensions
	{
		public static T Play<T>(this T t) where T : Tween
		{
			t.isPlaying = true;
			return t;
		}
	}
}
