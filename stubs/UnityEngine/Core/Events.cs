// Stand-in for Unity's UnityEngine.Events: events whose listeners are called in the order they were added.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
	public delegate void UnityAction();
	public delegate void UnityAction<T0>(T0 arg0);
	public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);
	public delegate void UnityAction<T0, T1, T2>(T0 arg0, T1 arg1, T2 arg2);

	[Serializable]
	public abstract class UnityEventBase
	{
		internal readonly List<Delegate> m_Listeners = new List<Delegate>();

		internal UnityEventBase Copy()
		{
			UnityEventBase e = (UnityEventBase)Activator.CreateInstance(GetType());
			e.m_Listeners.AddRange(m_Listeners);
			return e;
		}

		protected void Add(Delegate d) { m_Listeners.Add(d); }
		protected void Remove(Delegate d)
		{
			int i = m_Listeners.LastIndexOf(d);
			if (i >= 0) m_Listeners.RemoveAt(i);
		}
		public void RemoveAllListeners() { m_Listeners.Clear(); }
	}

	[Serializable]
	public class UnityEvent : UnityEventBase
	{
		public void AddListener(UnityAction call) { Add(call); }
		public void RemoveListener(UnityAction call) { Remove(call); }
		public void Invoke()
		{
			foreach (Delegate d in m_Listeners.ToArray()) ((UnityAction)d)();
		}
	}

	[Serializable]
	public class UnityEvent<T0> : UnityEventBase
	{
		/// <summary>
		/// UnityEvent&lt;T0&gt; here offers no RemoveListener, while Unity's one-argument event has
		/// one.
		/// </summary>
		public void AddListener(UnityAction<T0> call) { Add(call); }
		public void Invoke(T0 arg0)
		{
			foreach (Delegate d in m_Listeners.ToArray()) ((UnityAction<T0>)d)(arg0);
		}
	}
}
