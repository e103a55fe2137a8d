// Stand-in for the Unity engine: MonoBehaviour (script base: coroutines, Invoke by name, print).
using System.Collections;
using System.Reflection;

namespace UnityEngine
{
	public class MonoBehaviour : Behaviour
	{
		// ---- coroutines ----

		public Coroutine StartCoroutine(IEnumerator routine) => CoroutineRunner.Start(this, routine, null);

		public Coroutine StartCoroutine(string methodName) => StartCoroutine(methodName, null);

		public Coroutine StartCoroutine(string methodName, object value)
		{
			MethodInfo m = EngineLoop.FindMethod(GetType(), methodName, value == null ? 0 : 1)
				?? EngineLoop.FindMethod(GetType(), methodName, 0);
			if (m == null || !typeof(IEnumerator).IsAssignableFrom(m.ReturnType))
			{
				Debug.LogError("Coroutine '" + methodName + "' couldn't be started!");
				return null;
			}
			var routine = (IEnumerator)m.Invoke(this, m.GetParameters().Length == 1 ? new[] { value } : null);
			return CoroutineRunner.Start(this, routine, methodName);
		}

		public void StopCoroutine(IEnumerator routine) => CoroutineRunner.Stop(this, c => ReferenceEquals(c.m_Root, routine));
		public void StopCoroutine(Coroutine routine) => CoroutineRunner.Stop(this, c => ReferenceEquals(c, routine));
		public void StopCoroutine(string methodName) => CoroutineRunner.Stop(this, c => c.m_MethodName == methodName);
		public void StopAllCoroutines() => CoroutineRunner.Stop(this, c => true);

		// ---- Invoke ----

		public void Invoke(string methodName, float time) => Invoker.Add(this, methodName, time, -1f);
		public void InvokeRepeating(string methodName, float time, float repeatRate) => Invoker.Add(this, methodName, time, repeatRate);
		public void CancelInvoke() => Invoker.Cancel(this, null);
		public void CancelInvoke(string methodName) => Invoker.Cancel(this, methodName);
		public bool IsInvoking() => Invoker.IsInvoking(this, null);
		public bool IsInvoking(string methodName) => Invoker.IsInvoking(this, methodName);

		public static void print(object message) => Debug.Log(message);
	}
}
