// Stand-in for DOTween's DG.Tweening.Tween/Tweener: a value eased from its start (read on the first step) to its end, with loops; killed when its target is destroyed.
using System;
using UnityEngine;

namespace DG.Tweening
{
	public abstract class Tween
	{
		internal float duration;
		internal Ease ease = Ease.OutQuad;
		internal int loops = 1;
		internal LoopType loopType;
		internal bool speedBased;
		internal bool isPlaying = true;

		internal abstract bool Step(float dt);
	}

	public class Tweener : Tween
	{
		private readonly UnityEngine.Object _target;
		private readonly Func<Vector3> _getter;
		private readonly Action<Vector3> _setter;
		private readonly Func<Vector3, Vector3> _change;
		private bool _started;
		private Vector3 _start;
		private Vector3 _delta;
		private float _elapsed;
		private int _completedLoops;

		internal Tweener(UnityEngine.Object target, Func<Vector3> getter, Action<Vector3> setter, Func<Vector3, Vector3> change, float duration)
		{
			_target = target;
			_getter = getter;
			_setter = setter;
			_change = change;
			this.duration = duration;
		}

		internal override bool Step(float dt)
		{
			if (!ReferenceEquals(_target, null) && _target == null)
			{
				return false;
			}
			if (!isPlaying)
			{
				return true;
			}
			if (!_started)
			{
				_started = true;
				_start = _getter();
				_delta = _change(_start);
				if (speedBased)
				{
					duration = duration > 0f ? _delta.magnitude / duration : 0f;
				}
			}
			_elapsed += dt;
			while (_elapsed >= duration)
			{
				_completedLoops++;
				if (duration <= 0f || (loops >= 0 && _completedLoops >= loops))
				{
					_setter(_start + _delta);
					return false;
				}
				_elapsed -= duration;
				// Yoyo loops restart from the start here, unlike DOTween, which plays them
				// backward.
				if (loopType == LoopType.Incremental)
				{
					_start += _delta;
				}
			}
			float t = _elapsed / duration;
			// Any ease except Linear runs as OutQuad here, unlike DOTween, which uses each ease's
			// own curve.
			_setter(_start + _delta * (ease == Ease.Linear ? t : t * (2f - t)));
			return true;
		}
	}
}
