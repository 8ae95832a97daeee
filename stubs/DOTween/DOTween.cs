// Stand-in for DOTween (DG.Tweening): the tweens, sequences, settings and shortcut methods src calls.
// A hidden driver object (created on first use, kept across scenes) advances every live tween by
// Time.deltaTime each frame; a tween whose target was destroyed is killed.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening
{
	public delegate void TweenCallback();
	public delegate T DOGetter<out T>();
	public delegate void DOSetter<in T>(T pNewValue);

	/// <summary>
	/// Only five eases, with DOTween's numbers; Evaluate treats any other value as OutQuad.
	/// </summary>
	public enum Ease { Linear = 1, OutQuad = 6, InCubic = 8, OutBack = 27, OutBounce = 30 }

	public abstract class Tween
	{
		internal object target;
		internal float duration;
		internal int loops = 1;
		internal Ease ease = Ease.OutQuad;
		internal const float overshoot = 1.70158f;
		internal float elapsed;
		internal bool killed;

		// Moves the tween to the given time since its start; true once it has reached its end.
		internal abstract bool Goto(float time);

		internal virtual bool TargetDestroyed
		{
			get { UnityEngine.Object o = target as UnityEngine.Object; return target != null && o == null; }
		}

		internal bool IsDone(float time) { return loops >= 0 && time >= duration * loops; }
	}

	public class Tweener : Tween
	{
		Action startup;
		Action<float> apply;
		internal bool started;

		internal Tweener(object target, float duration, Action startup, Action<float> apply)
		{
			this.target = target;
			this.duration = duration;
			this.startup = startup;
			this.apply = apply;
		}

		internal override bool Goto(float time)
		{
			if (!started) {
				started = true;
				startup();
			}
			bool done = IsDone(time);
			apply(Evaluate(done || duration <= 0 ? 1f : time % duration / duration));
			return done;
		}

		float Evaluate(float f)
		{
			switch (ease) {
			case Ease.Linear: return f;
			case Ease.InCubic: return f * f * f;
			case Ease.OutBack: f -= 1; return f * f * ((overshoot + 1) * f + overshoot) + 1;
			case Ease.OutBounce:
				if (f < 1 / 2.75f) return 7.5625f * f * f;
				if (f < 2 / 2.75f) { f -= 1.5f / 2.75f; return 7.5625f * f * f + 0.75f; }
				if (f < 2.5f / 2.75f) { f -= 2.25f / 2.75f; return 7.5625f * f * f + 0.9375f; }
				f -= 2.625f / 2.75f; return 7.5625f * f * f + 0.984375f;
			default: return f * (2 - f);
			}
		}
	}

	public class Sequence : Tween
	{
		class Item { public float at; public Tween tween; public TweenCallback callback; public bool done; }
		List<Item> items = new List<Item>();
		int loopsRun;

		internal void Add(float at, Tween tween, TweenCallback callback, float length)
		{
			items.Add(new Item { at = at, tween = tween, callback = callback });
			duration = Math.Max(duration, at + length);
		}

		internal override bool TargetDestroyed
		{
			get { return items.Exists(i => i.tween != null && i.tween.TargetDestroyed); }
		}

		internal override bool Goto(float time)
		{
			bool done = IsDone(time);
			int loop = done ? loops - 1 : duration <= 0 ? 0 : (int)(time / duration);
			for (; loopsRun < loop; loopsRun++) {
				Run(duration);
				// Restart: nested tweens go back to their start values, latest first.
				for (int i = items.Count - 1; i >= 0; i--) {
					items[i].done = false;
					Tweener t = items[i].tween as Tweener;
					if (t != null && t.started)
						t.Goto(0);
				}
			}
			Run(done ? duration : time - loop * duration);
			return done;
		}

		void Run(float pos)
		{
			foreach (Item i in items) {
				if (killed)
					return;
				if (i.done || pos < i.at)
					continue;
				if (i.tween != null) {
					i.done = i.tween.Goto(pos - i.at);
				} else {
					i.done = true;
					try { i.callback(); } catch (Exception e) { Debug.LogError(e); }
				}
			}
		}
	}

	public class TweenParams
	{
		internal Ease? ease;
		internal int? loops;

		public TweenParams SetEase(Ease ease)
		{
			this.ease = ease;
			return this;
		}

		public TweenParams SetLoops(int loops)
		{
			this.loops = loops;
			return this;
		}
	}

	public class DOTween
	{
		internal static List<Tween> tweens = new List<Tween>();
		static DOTweenComponent driver;

		public static void Init()
		{
			if (driver == null) {
				GameObject go = new GameObject("[DOTween]");
				UnityEngine.Object.DontDestroyOnLoad(go);
				driver = go.AddComponent<DOTweenComponent>();
			}
		}

		internal static T Add<T>(T t) where T : Tween
		{
			Init();
			tweens.Add(t);
			return t;
		}

		internal static void Kill(Tween t)
		{
			t.killed = true;
			tweens.Remove(t);
		}

		public static Sequence Sequence()
		{
			return Add(new Sequence());
		}

		public static Tweener To(DOGetter<Vector2> getter, DOSetter<Vector2> setter, Vector2 endValue, float duration)
		{
			return To(null, getter, setter, endValue, duration);
		}

		internal static Tweener To(object target, DOGetter<Vector2> getter, DOSetter<Vector2> setter, Vector2 end, float duration)
		{
			Vector2 s = default(Vector2);
			return Add(new Tweener(target, duration, () => s = getter(), f => setter(Vector2.LerpUnclamped(s, end, f))));
		}

		internal static Tweener To(object target, DOGetter<Vector3> getter, DOSetter<Vector3> setter, Vector3 end, float duration)
		{
			Vector3 s = default(Vector3);
			return Add(new Tweener(target, duration, () => s = getter(), f => setter(Vector3.LerpUnclamped(s, end, f))));
		}

		internal static Tweener To(object target, DOGetter<float> getter, DOSetter<float> setter, float end, float duration)
		{
			float s = 0;
			return Add(new Tweener(target, duration, () => s = getter(), f => setter(s + (end - s) * f)));
		}

		public static bool IsTweening(object targetOrId)
		{
			return tweens.Exists(t => Equals(t.target, targetOrId));
		}

		public static void KillAll()
		{
			foreach (Tween t in tweens.ToArray())
				Kill(t);
		}
	}

	// The hidden driver: advances the live tweens once per frame. As in DOTween's safe mode, a tween
	// that fails (say, its setter meets a destroyed object) is logged and killed.
	class DOTweenComponent : MonoBehaviour
	{
		void Update()
		{
			foreach (Tween t in DOTween.tweens.ToArray()) {
				if (t.killed)
					continue;
				try {
					t.elapsed += Time.deltaTime;
					if (t.TargetDestroyed || t.Goto(t.elapsed))
						DOTween.Kill(t);
				} catch (Exception e) {
					Debug.LogError(e);
					DOTween.Kill(t);
				}
			}
		}
	}

	public static class ShortcutExtensions
	{
		public static Tweener DOLocalMove(this Transform target, Vector3 endValue, float duration)
		{
			return DOTween.To(target, () => target.localPosition, x => target.localPosition = x, endValue, duration);
		}

		public static Tweener DOMove(this Transform target, Vector3 endValue, float duration)
		{
			return DOTween.To(target, () => target.position, x => target.position = x, endValue, duration);
		}

		public static Tweener DOScale(this Transform target, Vector3 endValue, float duration)
		{
			return DOTween.To(target, () => target.localScale, x => target.localScale = x, endValue, duration);
		}

		// Each angle turns the short way round (at most 180 degrees).
		public static Tweener DOLocalRotate(this Transform target, Vector3 endValue, float duration)
		{
			Vector3 s = default(Vector3), d = default(Vector3);
			return DOTween.Add(new Tweener(target, duration, () => {
				s = target.localEulerAngles;
				d = new Vector3(Turn(endValue.x - s.x), Turn(endValue.y - s.y), Turn(endValue.z - s.z));
			}, f => target.localEulerAngles = s + d * f));
		}

		static float Turn(float a)
		{
			a %= 360;
			return a > 180 ? a - 360 : a < -180 ? a + 360 : a;
		}
	}

	public static class ShortcutExtensions46
	{
		// src passes snapping only as false.
		public static Tweener DOAnchorPos(this RectTransform target, Vector2 endValue, float duration, bool snapping = false)
		{
			// snapping is ignored here, whereas DOTween rounds the position to whole numbers when
			// it is true.
			return DOTween.To(target, () => target.anchoredPosition, x => target.anchoredPosition = x, endValue, duration);
		}

		public static Tweener DOSizeDelta(this RectTransform target, Vector2 endValue, float duration)
		{
			return DOTween.To(target, () => target.sizeDelta, x => target.sizeDelta = x, endValue, duration);
		}

		public static Tweener DOFade(this CanvasGroup target, float endValue, float duration)
		{
			return DOTween.To(target, () => target.alpha, x => target.alpha = x, endValue, duration);
		}
	}

	public static class TweenExtensions
	{
		// Tweens play on their own from creation; Play leaves a playing tween as it is.
		public static T Play<T>(this T t) where T : Tween
		{
			return t;
		}
	}

	public static class TweenSettingsExtensions
	{
		// A nested tween is run by the sequence; inside a sequence endless loops play once.
		public static Sequence Append(this Sequence s, Tween t)
		{
			DOTween.tweens.Remove(t);
			if (t.loops < 0)
				t.loops = 1;
			s.Add(s.duration, t, null, t.duration * t.loops);
			return s;
		}

		public static Sequence AppendCallback(this Sequence s, TweenCallback callback)
		{
			s.Add(s.duration, null, callback, 0);
			return s;
		}

		public static Sequence AppendInterval(this Sequence s, float interval)
		{
			s.duration += interval;
			return s;
		}

		public static T SetAs<T>(this T t, TweenParams tweenParams) where T : Tween
		{
			if (tweenParams.ease != null)
				t.ease = tweenParams.ease.Value;
			if (tweenParams.loops != null)
				t.SetLoops(tweenParams.loops.Value);
			return t;
		}

		public static T SetEase<T>(this T t, Ease ease) where T : Tween
		{
			t.ease = ease;
			return t;
		}

		// Zero loops count as one; any negative number loops for ever.
		public static T SetLoops<T>(this T t, int loops) where T : Tween
		{
			t.loops = loops == 0 ? 1 : loops;
			return t;
		}
	}
}
