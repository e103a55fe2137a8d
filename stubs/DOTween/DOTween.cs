// Stands in for DOTween (namespace DG.Tweening): DOTween.Sequence, Tween/Tweener/Sequence, TweenCallback,
// Ease, LoopType, RotateMode. Nothing is animated: each DO* shortcut sets its end value at once
// (see ShortcutExtensions.cs). A tween or sequence that is not nested in a sequence completes once its
// full time (delay + duration x loops) has passed on Time.time; its OnComplete callbacks (and those of
// the tweens nested in it) then run from a hidden runner object's Update. A tween with infinite loops
// (SetLoops(-1)) never completes; Kill removes a tween without completing it.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening
{
	public delegate void TweenCallback();

	public enum Ease { Unset, Linear, InSine, OutSine, InOutSine, InQuad, OutQuad, InOutQuad, InCubic, OutCubic, InOutCubic, InQuart, OutQuart, InOutQuart, InQuint, OutQuint, InOutQuint, InExpo, OutExpo, InOutExpo, InCirc, OutCirc, InOutCirc, InElastic, OutElastic, InOutElastic, InBack, OutBack, InOutBack, InBounce, OutBounce, InOutBounce, Flash, InFlash, OutFlash, InOutFlash }

	public enum LoopType { Restart, Yoyo, Incremental }

	public enum RotateMode { Fast, FastBeyond360, WorldAxisAdd, LocalAxisAdd }

	public abstract class Tween
	{
		internal float duration;
		internal float delay;
		internal int loops = 1;
		internal bool nested;
		internal bool killed;
		internal bool completed;
		internal float startTime;
		internal Ease ease = Ease.OutQuad;
		internal TweenCallback onComplete;

		internal Tween()
		{
			startTime = Time.time;
			DOTween.Register(this);
		}

		/// <summary>Full time: with includeLoops, the duration times the loops (infinite for -1).</summary>
		public float Duration(bool includeLoops = true)
		{
			if (!includeLoops) return duration;
			return loops < 0 ? Mathf.Infinity : duration * loops;
		}

		public void Kill(bool complete = false)
		{
			if (killed) return;
			if (complete) DOTween.Complete(this);
			killed = true;
		}

		public bool IsActive() { return !killed && !completed; }

		internal virtual void RunCompletion()
		{
			completed = true;
			if (onComplete != null) onComplete();
		}
	}

	public class Tweener : Tween
	{
		private readonly Action applyAbsolute;
		private readonly Action applyRelative;
		internal readonly UnityEngine.Object target;

		internal Tweener(float duration, UnityEngine.Object target, Action applyAbsolute, Action applyRelative)
		{
			this.duration = duration;
			this.target = target;
			this.applyAbsolute = applyAbsolute;
			this.applyRelative = applyRelative;
			applyAbsolute();
		}

		/// <summary>Relative: the end value is added to the value the target had when the tween was
		/// made.</summary>
		internal void SetRelativeValue(bool isRelative)
		{
			if (applyRelative == null) return;
			if (isRelative) applyRelative(); else applyAbsolute();
		}

		internal override void RunCompletion()
		{
			// As with DOTween's safe mode, a tween whose target was destroyed ends without callbacks.
			if (!ReferenceEquals(target, null) && target == null) { completed = true; return; }
			base.RunCompletion();
		}
	}

	public class Sequence : Tween
	{
		private readonly List<Tween> children = new List<Tween>();
		private float lastStart;

		internal Sequence() { }

		private void Nest(Tween t, float at)
		{
			t.nested = true;
			children.Add(t);
			float end = at + t.delay + t.Duration(true);
			if (end > duration) duration = end;
		}

		public Sequence Append(Tween t) { lastStart = duration; Nest(t, duration); return this; }
		public Sequence Join(Tween t) { Nest(t, lastStart); return this; }
		public Sequence Insert(float atPosition, Tween t) { Nest(t, atPosition); return this; }
		public Sequence AppendInterval(float interval) { duration += interval; return this; }
		public Sequence PrependInterval(float interval) { duration += interval; lastStart += interval; return this; }
		public Sequence AppendCallback(TweenCallback callback)
		{
			lastStart = duration;
			var t = new CallbackTween(callback);
			Nest(t, duration);
			return this;
		}

		internal override void RunCompletion()
		{
			completed = true;
			foreach (Tween t in children.ToArray())
				if (!t.killed && !t.completed) t.RunCompletion();
			if (onComplete != null) onComplete();
		}

		private sealed class CallbackTween : Tween
		{
			internal CallbackTween(TweenCallback callback) { onComplete = callback; }
		}
	}

	public static class TweenSettingsExtensions
	{
		public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween { t.onComplete = action; return t; }
		public static T SetLoops<T>(this T t, int loops) where T : Tween { t.loops = loops == 0 ? 1 : loops; return t; }
		public static T SetLoops<T>(this T t, int loops, LoopType loopType) where T : Tween { return t.SetLoops(loops); }
		public static T SetEase<T>(this T t, Ease ease) where T : Tween { t.ease = ease; return t; }
		public static T SetDelay<T>(this T t, float delay) where T : Tween { t.delay = delay; return t; }
		public static T SetRelative<T>(this T t) where T : Tween { return t.SetRelative(true); }
		public static T SetRelative<T>(this T t, bool isRelative) where T : Tween
		{
			// On a Sequence this has no effect, as in DOTween; the nested tweens keep their own setting.
			var tweener = t as Tweener;
			if (tweener != null) tweener.SetRelativeValue(isRelative);
			return t;
		}
		public static T Play<T>(this T t) where T : Tween { return t; }
	}

	public static class DOTween
	{
		private static readonly List<Tween> running = new List<Tween>();
		private static DOTweenRunner runner;

		public static Sequence Sequence() { return new Sequence(); }

		internal static void Register(Tween t)
		{
			if (runner == null)
			{
				// No runner yet, or it was destroyed with everything else (EngineLoop.Reset): tweens
				// left from before are dropped.
				running.Clear();
				var go = new GameObject("[DOTween]");
				UnityEngine.Object.DontDestroyOnLoad(go);
				runner = go.AddComponent<DOTweenRunner>();
			}
			running.Add(t);
		}

		internal static void Complete(Tween t)
		{
			if (t.completed || t.killed) return;
			try { t.RunCompletion(); }
			catch (Exception e) { Debug.LogException(e); }
		}

		/// <summary>Completes every top-level tween whose time has passed (called each frame).</summary>
		internal static void Tick()
		{
			float now = Time.time;
			foreach (Tween t in running.ToArray())
			{
				if (t.killed || t.completed || t.nested) { running.Remove(t); continue; }
				if (t.loops < 0) continue;
				if (now - t.startTime >= t.delay + t.Duration(true))
				{
					running.Remove(t);
					Complete(t);
				}
			}
		}

		internal static void RunnerGone(DOTweenRunner r)
		{
			if (runner != r) return;
			runner = null;
			running.Clear();
		}
	}

	/// <summary>The hidden object that drives the tweens, like DOTween's own [DOTween] object.</summary>
	public class DOTweenRunner : MonoBehaviour
	{
		void Update() { DOTween.Tick(); }
		void OnDestroy() { DOTween.RunnerGone(this); }
	}
}
