// Stand-in for Unity's player loop: the host or a test steps frames with Step; each frame runs scene loads,
// Start, Update, coroutines, Invoke, LateUpdate, OnGUI and the queued Destroy calls.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
	public static class EngineLoop
	{
		private class InvokeEntry
		{
			public MonoBehaviour owner;
			public string method;
			public float time;
			public float repeat;
		}

		private static readonly List<Coroutine> s_Coroutines = new List<Coroutine>();
		private static readonly List<InvokeEntry> s_Invokes = new List<InvokeEntry>();
		private static readonly List<KeyValuePair<Object, float>> s_Destroys = new List<KeyValuePair<Object, float>>();
		private static readonly Dictionary<string, MethodInfo> s_Methods = new Dictionary<string, MethodInfo>();
		internal static readonly List<Action> s_FrameStart = new List<Action>();

		public static void Step(int aFrames = 1)
		{
			for (int i = 0; i < aFrames; i++)
			{
				Frame();
			}
		}

		// Steps frames until the condition holds or the wall-clock time runs out; says whether it held.
		public static bool StepUntil(Func<bool> aCondition, float aSeconds = 10f)
		{
			DateTime tEnd = DateTime.Now.AddSeconds(aSeconds);
			while (!aCondition())
			{
				if (DateTime.Now > tEnd) return false;
				Frame();
				System.Threading.Thread.Sleep(1);
			}
			return true;
		}

		// Destroys every object and forgets every scene, coroutine and timer: a fresh start for the next test.
		public static void Reset()
		{
			foreach (GameObject g in GameObject.s_All.ToArray())
			{
				if (g.transform.m_Parent == null) g.DestroyHierarchy();
			}
			GameObject.s_All.Clear();
			ScriptableObject.s_Live.Clear();
			s_Coroutines.Clear();
			s_Invokes.Clear();
			s_Destroys.Clear();
			s_FrameStart.Clear();
			SceneManager.Reset();
			Input.Reset();
			Time.time = 0;
			Time.unscaledTime = 0;
			Time.frameCount = 0;
			Time.timeScale = 1f;
		}

		/// <summary>
		/// A frame runs no FixedUpdate, physics step or end-of-frame wait, all of which Unity's
		/// player loop has.
		/// </summary>
		private static void Frame()
		{
			Time.frameCount++;
			Time.unscaledTime += Time.unscaledDeltaTime;
			Time.time += Time.deltaTime;

			foreach (Action a in s_FrameStart.ToArray()) a();
			SceneManager.ProcessPending();

			List<Behaviour> tLive = LiveBehaviours();
			foreach (Behaviour b in tLive)
			{
				if (!b.m_Started && b.isActiveAndEnabled)
				{
					b.m_Started = true;
					object r = Invoke(b, "Start", null);
					if (r is IEnumerator && b is MonoBehaviour) ((MonoBehaviour)b).StartCoroutine((IEnumerator)r);
				}
			}
			foreach (Behaviour b in tLive)
			{
				if (b.m_Started && b.isActiveAndEnabled) Invoke(b, "Update", null);
			}
			ResumeCoroutines();
			RunInvokes();
			foreach (Behaviour b in tLive)
			{
				if (b.m_Started && b.isActiveAndEnabled) Invoke(b, "LateUpdate", null);
			}
			GUI.drawn.Clear();
			// OnGUI runs once per frame here, unlike Unity, which calls it at least twice a frame,
			// once for layout and once for repaint.
			foreach (Behaviour b in tLive)
			{
				if (b.m_Started && b.isActiveAndEnabled) Invoke(b, "OnGUI", null);
			}
			RunDestroys();
		}

		private static List<Behaviour> LiveBehaviours()
		{
			List<Behaviour> tList = new List<Behaviour>();
			foreach (GameObject g in GameObject.s_All.ToArray())
			{
				if (!g.activeInHierarchy) continue;
				foreach (Component c in g.m_Components)
				{
					Behaviour b = c as Behaviour;
					if (b != null && b.m_Awoken) tList.Add(b);
				}
			}
			return tList;
		}

		// Lifecycle ---------------------------------------------------------------------------------

		internal static void Awaken(Component aComp)
		{
			Behaviour b = aComp as Behaviour;
			if (b == null || b.m_Awoken) return;
			b.m_Awoken = true;
			Invoke(b, "Awake", null);
			if (b.m_Alive && b.m_Enabled && b.gameObject.activeInHierarchy && !b.m_OnEnableCalled)
			{
				b.m_OnEnableCalled = true;
				Invoke(b, "OnEnable", null);
			}
		}

		internal static void SetEnabled(Behaviour b, bool aEnabled)
		{
			if (aEnabled && !b.m_OnEnableCalled)
			{
				b.m_OnEnableCalled = true;
				Invoke(b, "OnEnable", null);
			}
			else if (!aEnabled && b.m_OnEnableCalled)
			{
				b.m_OnEnableCalled = false;
				Invoke(b, "OnDisable", null);
			}
		}

		// aSelf: aGo is the object switched, whose own flag has changed already.
		internal static void HierarchyActiveChanged(GameObject aGo, bool aActive, bool aSelf = false)
		{
			if (!aGo.m_ActiveSelf && !aSelf) return;
			if (aActive)
			{
				foreach (Component c in aGo.m_Components.ToArray())
				{
					Behaviour b = c as Behaviour;
					if (b == null || !b.m_Alive || !aGo.activeInHierarchy) continue;
					if (!b.m_Awoken) Awaken(b);
					else if (b.m_Enabled) SetEnabled(b, true);
				}
			}
			else
			{
				foreach (Component c in aGo.m_Components.ToArray())
				{
					Behaviour b = c as Behaviour;
					if (b != null && b.m_Awoken) SetEnabled(b, false);
					if (c is MonoBehaviour) StopCoroutines((MonoBehaviour)c, r => true);
				}
			}
			foreach (Transform t in aGo.transform.m_Children.ToArray())
			{
				HierarchyActiveChanged(t.gameObject, aActive);
			}
		}

		internal static void Retire(Component aComp, bool aActive)
		{
			Behaviour b = aComp as Behaviour;
			if (b != null && b.m_Awoken)
			{
				if (aActive && b.m_OnEnableCalled)
				{
					b.m_OnEnableCalled = false;
					Invoke(b, "OnDisable", null);
				}
				Invoke(b, "OnDestroy", null);
			}
			if (aComp is MonoBehaviour)
			{
				StopCoroutines((MonoBehaviour)aComp, r => true);
				CancelInvoke((MonoBehaviour)aComp, null);
			}
		}

		internal static void DimensionsChanged(RectTransform aRect)
		{
			if (aRect.gameObject != null && aRect.gameObject.activeInHierarchy) aRect.gameObject.SendMessage("OnRectTransformDimensionsChange", SendMessageOptions.DontRequireReceiver);
		}

		internal static void SendLifecycle(Object aTarget, string aMethod) { Invoke(aTarget, aMethod, null); }

		// Reflection --------------------------------------------------------------------------------

		private static MethodInfo FindMethod(Type aType, string aName, object aArg)
		{
			string tKey = aType.FullName + ":" + aName + ":" + (aArg == null ? "" : aArg.GetType().FullName);
			MethodInfo m;
			if (s_Methods.TryGetValue(tKey, out m)) return m;
			for (Type t = aType; t != null && m == null; t = t.BaseType)
			{
				foreach (MethodInfo tCand in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (tCand.Name != aName || tCand.IsGenericMethodDefinition) continue;
					ParameterInfo[] p = tCand.GetParameters();
					if (p.Length == 0 || (p.Length == 1 && (aArg == null ? !p[0].ParameterType.IsValueType : p[0].ParameterType.IsInstanceOfType(aArg))))
					{
						if (m == null || p.Length == (aArg == null ? 0 : 1)) m = tCand;
					}
				}
			}
			s_Methods[tKey] = m;
			return m;
		}

		internal static bool Call(Object aTarget, string aMethod, object aArg)
		{
			MethodInfo m = FindMethod(aTarget.GetType(), aMethod, aArg);
			if (m == null) return false;
			Run(aTarget, m, aArg);
			return true;
		}

		internal static object Invoke(Object aTarget, string aMethod, object aArg)
		{
			MethodInfo m = FindMethod(aTarget.GetType(), aMethod, aArg);
			return m == null ? null : Run(aTarget, m, aArg);
		}

		private static object Run(Object aTarget, MethodInfo m, object aArg)
		{
			try
			{
				return m.Invoke(aTarget, m.GetParameters().Length == 0 ? null : new[] { aArg });
			}
			catch (TargetInvocationException e)
			{
				Debug.LogException(e.InnerException);
				return null;
			}
		}

		// Coroutines --------------------------------------------------------------------------------

		internal static Coroutine StartCoroutine(MonoBehaviour aOwner, IEnumerator aRoutine)
		{
			Coroutine c = new Coroutine();
			c.m_Owner = aOwner;
			c.m_Root = aRoutine;
			c.m_Stack.Push(aRoutine);
			s_Coroutines.Add(c);
			Advance(c);
			return c;
		}

		internal static void StopCoroutines(MonoBehaviour aOwner, Func<Coroutine, bool> aWhich)
		{
			foreach (Coroutine c in s_Coroutines.ToArray())
			{
				if (c.m_Owner == (object)aOwner && aWhich(c)) Finish(c);
			}
		}

		private static void Finish(Coroutine c)
		{
			c.m_Done = true;
			s_Coroutines.Remove(c);
		}

		private static bool Ready(Coroutine c)
		{
			object w = c.m_Waiting;
			if (c.m_Frame == Time.frameCount) return false;
			if (w is WaitForSeconds) return Time.time >= c.m_WakeTime;
			if (w is CustomYieldInstruction) return !((CustomYieldInstruction)w).keepWaiting;
			if (w is AsyncOperation) return ((AsyncOperation)w).isDone;
			if (w is Coroutine) return ((Coroutine)w).m_Done;
			return true;
		}

		private static void ResumeCoroutines()
		{
			foreach (Coroutine c in s_Coroutines.ToArray())
			{
				if (c.m_Done) continue;
				if (!c.m_Owner.m_Alive || !c.m_Owner.gameObject.activeInHierarchy)
				{
					Finish(c);
					continue;
				}
				if (Ready(c)) Advance(c);
			}
		}

		private static void Advance(Coroutine c)
		{
			while (c.m_Stack.Count > 0)
			{
				IEnumerator e = c.m_Stack.Peek();
				bool tMore;
				try
				{
					tMore = e.MoveNext();
				}
				catch (Exception ex)
				{
					Debug.LogException(ex);
					Finish(c);
					return;
				}
				if (c.m_Done) return;
				if (!tMore)
				{
					c.m_Stack.Pop();
					continue;
				}
				object w = e.Current;
				if (w is IEnumerator && !(w is CustomYieldInstruction))
				{
					c.m_Stack.Push((IEnumerator)w);
					continue;
				}
				c.m_Waiting = w;
				c.m_Frame = Time.frameCount;
				if (w is WaitForSeconds) c.m_WakeTime = Time.time + ((WaitForSeconds)w).m_Seconds;
				return;
			}
			Finish(c);
		}

		// Invoke ------------------------------------------------------------------------------------

		internal static void AddInvoke(MonoBehaviour aOwner, string aMethod, float aTime, float aRepeat)
		{
			s_Invokes.Add(new InvokeEntry { owner = aOwner, method = aMethod, time = Time.time + aTime, repeat = aRepeat });
		}

		internal static void CancelInvoke(MonoBehaviour aOwner, string aMethod)
		{
			s_Invokes.RemoveAll(i => i.owner == (object)aOwner && (aMethod == null || i.method == aMethod));
		}

		private static void RunInvokes()
		{
			foreach (InvokeEntry i in s_Invokes.OrderBy(i => i.time).ToArray())
			{
				if (i.time > Time.time || !s_Invokes.Contains(i)) continue;
				if (!i.owner.m_Alive)
				{
					s_Invokes.Remove(i);
					continue;
				}
				if (i.repeat > 0) i.time += i.repeat;
				else s_Invokes.Remove(i);
				Invoke(i.owner, i.method, null);
			}
		}

		// Destroy -----------------------------------------------------------------------------------

		internal static void QueueDestroy(Object aObj, float aDelay)
		{
			s_Destroys.Add(new KeyValuePair<Object, float>(aObj, Time.time + aDelay));
		}

		private static void RunDestroys()
		{
			foreach (KeyValuePair<Object, float> d in s_Destroys.ToArray())
			{
				if (d.Value > Time.time) continue;
				s_Destroys.Remove(d);
				Object.DestroyNow(d.Key);
			}
		}
	}
}
