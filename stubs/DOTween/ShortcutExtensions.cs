// Stands in for DOTween's shortcut extension methods (DG.Tweening.ShortcutExtensions and the UI
// module): the DO* calls src makes on Transform, RectTransform, Text and Image. Each sets the end value
// at once and returns a Tweener that completes after its duration (see DOTween.cs).
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
	public static class ShortcutExtensions
	{
		/// <summary>
		/// snapping is ignored here; DOTween rounds the values to whole numbers when it is true.
		/// </summary>
		public static Tweener DOMove(this Transform target, Vector3 endValue, float duration, bool snapping = false)
		{
			Vector3 start = target.position;
			return new Tweener(duration, target, () => target.position = endValue, () => target.position = start + endValue);
		}

		public static Tweener DOMoveX(this Transform target, float endValue, float duration, bool snapping = false)
		{
			Vector3 start = target.position;
			return new Tweener(duration, target,
				() => { Vector3 p = target.position; p.x = endValue; target.position = p; },
				() => { Vector3 p = target.position; p.x = start.x + endValue; target.position = p; });
		}

		public static Tweener DOLocalMove(this Transform target, Vector3 endValue, float duration, bool snapping = false)
		{
			Vector3 start = target.localPosition;
			return new Tweener(duration, target, () => target.localPosition = endValue, () => target.localPosition = start + endValue);
		}

		/// <summary>A jump ends where a move ends: at endValue.</summary>
		public static Sequence DOJump(this Transform target, Vector3 endValue, float jumpPower, int numJumps, float duration, bool snapping = false)
		{
			// jumpPower and numJumps are ignored, so there is no arc; in DOTween the target rises
			// by jumpPower numJumps times on its way.
			return DOTween.Sequence().Append(target.DOMove(endValue, duration, snapping));
		}

		public static Sequence DOLocalJump(this Transform target, Vector3 endValue, float jumpPower, int numJumps, float duration, bool snapping = false)
		{
			return DOTween.Sequence().Append(target.DOLocalMove(endValue, duration, snapping));
		}

		public static Tweener DOScale(this Transform target, Vector3 endValue, float duration)
		{
			Vector3 start = target.localScale;
			return new Tweener(duration, target, () => target.localScale = endValue, () => target.localScale = start + endValue);
		}

		public static Tweener DORotate(this Transform target, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast)
		{
			// mode is ignored, so WorldAxisAdd and LocalAxisAdd set the angles rather than adding
			// to the rotation as in DOTween.
			Vector3 start = target.eulerAngles;
			return new Tweener(duration, target, () => target.eulerAngles = endValue, () => target.eulerAngles = start + endValue);
		}

		public static Tweener DOSizeDelta(this RectTransform target, Vector2 endValue, float duration, bool snapping = false)
		{
			Vector2 start = target.sizeDelta;
			return new Tweener(duration, target, () => target.sizeDelta = endValue, () => target.sizeDelta = start + endValue);
		}

		public static Tweener DOColor(this Graphic target, Color endValue, float duration)
		{
			Color start = target.color;
			return new Tweener(duration, target, () => target.color = endValue, () => target.color = start + endValue);
		}

		public static Tweener DOFade(this Graphic target, float endValue, float duration)
		{
			float start = target.color.a;
			return new Tweener(duration, target,
				() => { Color c = target.color; c.a = endValue; target.color = c; },
				() => { Color c = target.color; c.a = start + endValue; target.color = c; });
		}
	}
}
