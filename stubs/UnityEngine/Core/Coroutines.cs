// Stand-in for Unity's coroutine and yield instruction types; EngineLoop resumes them frame by frame.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class YieldInstruction { }

	public sealed class Coroutine : YieldInstruction
	{
		internal MonoBehaviour m_Owner;
		internal IEnumerator m_Root;
		internal readonly Stack<IEnumerator> m_Stack = new Stack<IEnumerator>();
		internal object m_Waiting;
		internal float m_WakeTime;
		internal int m_Frame;
		internal bool m_Done;
	}

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal float m_Seconds;
		public WaitForSeconds(float seconds) { m_Seconds = seconds; }
	}

	public abstract class CustomYieldInstruction : IEnumerator
	{
		public abstract bool keepWaiting { get; }
		public object Current { get { return null; } }
		public bool MoveNext() { return keepWaiting; }
		public virtual void Reset() { }
	}

	public class WaitForSecondsRealtime : CustomYieldInstruction
	{
		private readonly float m_End;
		public WaitForSecondsRealtime(float time) { m_End = Time.unscaledTime + time; }
		public override bool keepWaiting { get { return Time.unscaledTime < m_End; } }
	}

	public sealed class WaitUntil : CustomYieldInstruction
	{
		private readonly Func<bool> m_Predicate;
		public WaitUntil(Func<bool> predicate) { m_Predicate = predicate; }
		public override bool keepWaiting { get { return !m_Predicate(); } }
	}

	/// <summary>
	/// No completed event or allowSceneActivation, unlike Unity's AsyncOperation, which has both.
	/// </summary>
	public class AsyncOperation : YieldInstruction
	{
		internal bool m_Done;

		public bool isDone { get { return IsDoneNow(); } }
		public float progress { get { return ProgressNow(); } }

		protected virtual bool IsDoneNow() { return m_Done; }
		protected virtual float ProgressNow() { return m_Done ? 1f : 0f; }

		internal void Complete()
		{
			m_Done = true;
		}
	}
}
