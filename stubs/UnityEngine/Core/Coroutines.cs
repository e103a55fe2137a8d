// Stand-in for the Unity engine: yield instructions, Coroutine, AsyncOperation, and the schedulers
// behind StartCoroutine and Invoke (run by EngineLoop.Frame after Update / at the end of the frame).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public class YieldInstruction { }

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal float m_Seconds;
		public WaitForSeconds(float seconds) { m_Seconds = seconds; }
	}

	public sealed class WaitForEndOfFrame : YieldInstruction { }

	public abstract class CustomYieldInstruction : IEnumerator
	{
		public abstract bool keepWaiting { get; }
		public object Current => null;
		public bool MoveNext() => keepWaiting;
		public virtual void Reset() { }
	}

	public sealed class WaitUntil : CustomYieldInstruction
	{
		readonly Func<bool> m_Predicate;
		public WaitUntil(Func<bool> predicate) { m_Predicate = predicate; }
		public override bool keepWaiting => !m_Predicate();
	}

	public sealed class WaitWhile : CustomYieldInstruction
	{
		readonly Func<bool> m_Predicate;
		public WaitWhile(Func<bool> predicate) { m_Predicate = predicate; }
		public override bool keepWaiting => m_Predicate();
	}

	public class AsyncOperation : YieldInstruction
	{
		internal bool m_IsDone;
		internal float m_Progress;
		public virtual bool isDone => m_IsDone;
		public virtual float progress => m_IsDone ? 1f : m_Progress;
		public bool allowSceneActivation { get; set; } = true;
		public int priority { get; set; }
		/// <summary>
		/// In this stub, a plain event means a handler added after Complete has run is never
		/// called. Unity calls a handler added after completion right away.
		/// </summary>
		public event Action<AsyncOperation> completed;

		// Marks the operation done and runs the completed callbacks (for derived operations too).
		protected internal void Complete()
		{
			if (m_IsDone) return;
			m_IsDone = true;
			m_Progress = 1f;
			try { completed?.Invoke(this); }
			catch (Exception e) { Debug.LogException(e); }
		}
	}

	public sealed class Coroutine : YieldInstruction
	{
		internal MonoBehaviour m_Owner;
		internal IEnumerator m_Root;
		internal string m_MethodName;
		internal readonly Stack<IEnumerator> m_Stack = new Stack<IEnumerator>();
		internal object m_Wait;
		internal int m_WaitFrame;
		internal bool m_WaitInEndPhase;
		internal double m_WaitUntil;
		internal bool m_Done;
		Coroutine() { }
		internal Coroutine(MonoBehaviour owner, IEnumerator root, string name)
		{
			m_Owner = owner; m_Root = root; m_MethodName = name;
			m_Stack.Push(root);
		}
	}

	internal static class CoroutineRunner
	{
		static readonly List<Coroutine> s_Running = new List<Coroutine>();
		static bool s_InEndPhase;

		internal static void Reset() { s_Running.Clear(); s_InEndPhase = false; }

		internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine, string name)
		{
			if (routine == null)
			{
				Debug.LogError("Coroutine couldn't be started because the routine is null!");
				return null;
			}
			if (Object.IsNullish(owner) || !owner.gameObject.activeInHierarchy)
			{
				Debug.LogError("Coroutine couldn't be started because the the game object '" + owner?.name + "' is inactive!");
				return null;
			}
			var c = new Coroutine(owner, routine, name);
			s_Running.Add(c);
			Step(c);
			return c;
		}

		internal static void Stop(MonoBehaviour owner, Predicate<Coroutine> which)
		{
			foreach (Coroutine c in s_Running)
				if (ReferenceEquals(c.m_Owner, owner) && !c.m_Done && which(c)) c.m_Done = true;
		}

		internal static void StopAll(Behaviour owner)
		{
			foreach (Coroutine c in s_Running)
				if (ReferenceEquals(c.m_Owner, owner)) c.m_Done = true;
		}

		// Runs the coroutine until its next wait (or its end).
		static void Step(Coroutine c)
		{
			while (!c.m_Done)
			{
				IEnumerator top = c.m_Stack.Peek();
				bool moved;
				try { moved = top.MoveNext(); }
				catch (Exception e)
				{
					Debug.LogException(e, c.m_Owner);
					c.m_Done = true;
					return;
				}
				if (c.m_Done) return;
				if (!moved)
				{
					c.m_Stack.Pop();
					if (c.m_Stack.Count == 0) { c.m_Done = true; return; }
					continue;
				}
				object y = top.Current;
				if (y is CustomYieldInstruction cy)
				{
					if (!KeepWaiting(c, cy)) continue;
				}
				else if (y is IEnumerator nested)
				{
					c.m_Stack.Push(nested);
					continue;
				}
				c.m_Wait = y;
				c.m_WaitFrame = Time.frameCount;
				c.m_WaitInEndPhase = s_InEndPhase;
				if (y is WaitForSeconds w) c.m_WaitUntil = Time.s_Time + w.m_Seconds;
				return;
			}
		}

		static bool KeepWaiting(Coroutine c, CustomYieldInstruction cy)
		{
			try { return cy.keepWaiting; }
			catch (Exception e)
			{
				Debug.LogException(e, c.m_Owner);
				c.m_Done = true;
				return false;
			}
		}

		static bool Ready(Coroutine c, bool endPhase)
		{
			object y = c.m_Wait;
			if (y is WaitForEndOfFrame)
				return endPhase && (Time.frameCount > c.m_WaitFrame || !c.m_WaitInEndPhase);
			if (endPhase || Time.frameCount <= c.m_WaitFrame) return false;
			switch (y)
			{
				case WaitForSeconds _: return Time.s_Time + 1e-6 >= c.m_WaitUntil;
				case Coroutine other: return other.m_Done;
				case AsyncOperation op: return op.isDone;
				case CustomYieldInstruction cy: return !KeepWaiting(c, cy);
				default: return true;
			}
		}

		// Resumes every coroutine whose wait is over (endPhase: the WaitForEndOfFrame ones).
		internal static void Resume(bool endPhase)
		{
			s_InEndPhase = endPhase;
			foreach (Coroutine c in s_Running.ToArray())
			{
				if (c.m_Done) continue;
				if (Object.IsNullish(c.m_Owner)) { c.m_Done = true; continue; }
				if (Ready(c, endPhase)) Step(c);
			}
			s_Running.RemoveAll(c => c.m_Done);
			s_InEndPhase = false;
		}
	}

	internal static class Invoker
	{
		sealed class Entry
		{
			public MonoBehaviour owner;
			public string name;
			public MethodInfo method;
			public double due;
			public float rate;
			public bool cancelled;
		}

		static readonly List<Entry> s_Entries = new List<Entry>();

		internal static void Reset() => s_Entries.Clear();

		internal static void Add(MonoBehaviour owner, string name, float time, float rate)
		{
			MethodInfo m = EngineLoop.FindMethod(owner.GetType(), name, 0);
			if (m == null)
			{
				Debug.LogError("Trying to Invoke method: " + owner.GetType().Name + "." + name + " couldn't be called.");
				return;
			}
			s_Entries.Add(new Entry { owner = owner, name = name, method = m, due = Time.s_Time + time, rate = rate });
		}

		internal static void Cancel(MonoBehaviour owner, string name)
		{
			foreach (Entry e in s_Entries)
				if (ReferenceEquals(e.owner, owner) && (name == null || e.name == name)) e.cancelled = true;
			s_Entries.RemoveAll(e => e.cancelled);
		}

		internal static bool IsInvoking(MonoBehaviour owner, string name) =>
			s_Entries.Exists(e => !e.cancelled && ReferenceEquals(e.owner, owner) && (name == null || e.name == name));

		internal static void Run()
		{
			var due = s_Entries.FindAll(e => Time.s_Time + 1e-6 >= e.due);
			due.Sort((a, b) => a.due.CompareTo(b.due));
			foreach (Entry e in due)
			{
				if (e.cancelled) continue;
				if (Object.IsNullish(e.owner)) { e.cancelled = true; continue; }
				if (e.rate > 0f) e.due += e.rate;
				else e.cancelled = true;
				EngineLoop.Call(e.owner, e.method, null);
			}
			s_Entries.RemoveAll(e => e.cancelled);
		}
	}
}
