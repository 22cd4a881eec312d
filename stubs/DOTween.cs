// Replacement for DOTween (DG.Tweening): tweens that really move values, run by the engine stand-in's frame loop.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;

namespace DG.Tweening
{
	public enum Ease { OutQuad, OutBack }
	public enum PathType { CatmullRom }
	public enum PathMode { Sidescroller2D }
	public enum RotateMode { FastBeyond360 }

	public class Tween
	{
		internal float delay, duration, elapsed;
		internal Ease ease;
		internal bool relative, done;
		internal Action complete;
		internal UnityEngine.Object target;
		internal Func<Tween, Action<float>> setup;
		Action<float> set;

		// t is the time since this tween was started, its delay included.
		internal void Goto (float t)
		{
			t -= delay;
			if (t < 0 || done)
				return;
			Run (t);
			if (t >= duration) {
				done = true;
				complete?.Invoke ();
			}
		}

		internal virtual void Run (float t)
		{
			set ??= setup?.Invoke (this);
			float p = duration > 0 ? Math.Min (1, t / duration) - 1 : 0;
			set?.Invoke (ease == Ease.OutBack ? 1 + 2.70158f * p * p * p + 1.70158f * p * p : 1 - p * p);
		}

		internal virtual bool dead { get { return target is UnityEngine.Object o && !o; } }

		public CustomYieldInstruction WaitForCompletion () { return new Completion { tween = this }; }
	}

	class Completion : CustomYieldInstruction
	{
		internal Tween tween;
		public override bool keepWaiting { get { return !tween.done; } }
	}

	public class Tweener : Tween { }

	public class Sequence : Tween
	{
		List<(float at, Tween tween)> parts = new List<(float, Tween)> ();
		float last;

		public Sequence Append (Tween t)
		{
			last = duration;
			return Join (t);
		}

		public Sequence Join (Tween t)
		{
			DOTween.tweens.Remove (t);
			parts.Add ((last, t));
			duration = Math.Max (duration, last + t.delay + t.duration);
			return this;
		}

		public Sequence AppendCallback (Action callback) { return Append (new Tween { complete = callback }); }

		public Sequence PrependInterval (float interval)
		{
			parts = parts.Select (p => (p.at + interval, p.tween)).ToList ();
			duration += interval;
			last += interval;
			return this;
		}

		internal override bool dead { get { return parts.Any (p => p.tween.dead); } }

		internal override void Run (float t)
		{
			foreach (var p in parts)
				p.tween.Goto (t - p.at);
		}
	}

	public static class DOTween
	{
		internal static List<Tween> tweens = new List<Tween> ();

		internal static T Add<T> (T t) where T : Tween
		{
			tweens.Add (t);
			return t;
		}

		public static Sequence Sequence () { return Add (new Sequence ()); }

		public static Tweener To (Func<float> getter, Action<float> setter, float endValue, float duration, UnityEngine.Object target = null)
		{
			return Add (new Tweener { target = target, duration = duration, setup = t => {
				float s = getter (), e = t.relative ? s + endValue : endValue;
				return p => setter (s + (e - s) * p);
			} });
		}

		public static Tweener To (Func<int> getter, Action<int> setter, int endValue, float duration) { return To (() => getter (), x => setter ((int)Math.Round (x)), endValue, duration); }

		internal static Tweener To (UnityEngine.Object target, Func<Vector3> getter, Action<Vector3> setter, Vector3 endValue, float duration)
		{
			return Add (new Tweener { target = target, duration = duration, setup = t => {
				Vector3 s = getter (), e = t.relative ? s + endValue : endValue;
				return p => setter (s + (e - s) * p);
			} });
		}

		// A tween whose target is destroyed is killed, as DOTween's safe mode does.
		internal static void Update (float deltaTime)
		{
			foreach (var t in tweens.ToList ())
				if (t.dead)
					t.done = true;
				else
					t.Goto (t.elapsed += deltaTime);
			tweens.RemoveAll (t => t.done);
		}
	}

	public static class TweenSettingsExtensions
	{
		public static T SetDelay<T> (this T t, float delay) where T : Tween { t.delay = delay; return t; }
		public static T SetEase<T> (this T t, Ease ease) where T : Tween { t.ease = ease; return t; }
		public static T SetRelative<T> (this T t) where T : Tween { t.relative = true; return t; }
		public static T OnComplete<T> (this T t, Action action) where T : Tween { t.complete = action; return t; }
	}

	public static class ShortcutExtensions
	{
		public static Tweener DOScale (this Transform t, float endValue, float duration) { return t.DOScale (new Vector3 (endValue, endValue, endValue), duration); }
		public static Tweener DOScale (this Transform t, Vector3 endValue, float duration) { return DOTween.To (t, () => t.localScale, v => t.localScale = v, endValue, duration); }
		public static Tweener DOMove (this Transform t, Vector3 endValue, float duration) { return DOTween.To (t, () => t.position, v => t.position = v, endValue, duration); }
		public static Tweener DOLocalRotate (this Transform t, Vector3 endValue, float duration, RotateMode mode) { return DOTween.To (t, () => t.localEulerAngles, v => t.localEulerAngles = v, endValue, duration); }
		public static Tweener DOAnchorPosX (this RectTransform t, float endValue, float duration) { return DOTween.To (() => t.anchoredPosition.x, x => t.anchoredPosition = new Vector2 (x, t.anchoredPosition.y), endValue, duration, t); }
		public static Tweener DOAnchorPosY (this RectTransform t, float endValue, float duration) { return DOTween.To (() => t.anchoredPosition.y, y => t.anchoredPosition = new Vector2 (t.anchoredPosition.x, y), endValue, duration, t); }
		public static Tweener DOFade (this CanvasGroup g, float endValue, float duration) { return DOTween.To (() => g.alpha, a => g.alpha = a, endValue, duration, g); }

		public static Tweener DOJump (this Transform t, Vector3 endValue, float jumpPower, int numJumps, float duration)
		{
			return DOTween.Add (new Tweener { target = t, duration = duration, setup = tw => {
				var s = t.position;
				return p => t.position = s + (endValue - s) * p + new Vector3 (0, jumpPower * Math.Abs (MathF.Sin (numJumps * MathF.PI * p)));
			} });
		}

		// Constant speed along the straight pieces from the current position through the points.
		public static Tweener DOPath (this Transform t, Vector3[] path, float duration, PathType pathType = PathType.CatmullRom, PathMode pathMode = PathMode.Sidescroller2D, int resolution = 5, Color gizmoColor = default)
		{
			// pathType, pathMode, resolution and gizmoColor are ignored in this stub, so the tween
			// never follows the CatmullRom curve that DOTween makes through the points.
			return DOTween.Add (new Tweener { target = t, duration = duration, setup = tw => {
				var points = new [] { t.position }.Concat (path).ToArray ();
				var lengths = points.Skip (1).Select ((p, i) => (p - points [i]).magnitude).ToArray ();
				return p => {
					float d = p * lengths.Sum ();
					int i = 0;
					while (i < lengths.Length - 1 && d > lengths [i])
						d -= lengths [i++];
					t.position = points [i] + (points [i + 1] - points [i]) * (lengths [i] > 0 ? d / lengths [i] : 1);
				};
			} });
		}
	}

	public class DOTweenPath : MonoBehaviour
	{
		public Vector3[] waypoints;
		public float duration = 1;
		public UnityEvent onStart = new UnityEvent (), onComplete = new UnityEvent ();
		bool played;

		void Start () { DOPlay (); }

		public void DOPlay ()
		{
			if (played)
				return;
			played = true;
			DOTween.Sequence ().AppendCallback (onStart.Invoke).Append (transform.DOPath (waypoints, duration)).OnComplete (onComplete.Invoke);
		}
	}
}
