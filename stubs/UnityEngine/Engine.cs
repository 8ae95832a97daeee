// Part of the stand-in for the Unity engine: the frame loop, message dispatch, object lifetime and scene switching.
// Public API for the Player and tests: LoadFirstScene, Step, Post, Roots, ActiveObjects, QuitRequested, ...
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public static class Engine
	{
		internal enum Phase { Update, Fixed, EndOfFrame }
		/// <summary>
		/// An entry has no repeat interval, so it fires once and is then removed. Unity's
		/// InvokeRepeating has nothing to match it here.
		/// </summary>
		internal class Invocation { public MonoBehaviour owner; public string method; public float at; }

		internal static readonly List<GameObject> objects = new List<GameObject>();
		internal static readonly List<MonoBehaviour> scripts = new List<MonoBehaviour>();
		internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
		internal static readonly List<Invocation> invokes = new List<Invocation>();
		internal static readonly List<Object> destroyQueue = new List<Object>();
		static readonly ConcurrentQueue<Action> posted = new ConcurrentQueue<Action>();
		static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();
		internal static int buildingAsset;
		static string pendingScene;
		static AsyncOperation pendingOp;
		static float fixedAccum;

		public static bool QuitRequested { get; internal set; }
		public static string SceneName { get; private set; }
		public static int PendingRequests { get { return WWW.inFlight; } }

		// Loads scene `name` now (destroying the roots not kept by DontDestroyOnLoad); Start runs on the next Step.
		public static void LoadFirstScene(string name)
		{
			foreach (GameObject go in Roots()) if (!go.dontDestroy) DestroyNow(go);
			SceneName = name;
			Placeholders.BuildScene(name);
		}

		// Runs one frame: posted actions, Start, FixedUpdate, Update, coroutines, Invoke, LateUpdate,
		// end-of-frame coroutines, destroys, then a pending scene switch.
		public static void Step(float deltaSeconds)
		{
			Time.Advance(deltaSeconds);
			while (posted.TryDequeue(out Action a)) Try(a);
			Input.NewFrame();
			RunStarts();
			fixedAccum += Time.deltaTime;
			// Catch-up is capped at 10 FixedUpdate steps per Step; Unity limits it through
			// Time.maximumDeltaTime instead. With fixedDeltaTime 0.02 and a 0.5 s frame, ten steps
			// use 0.2 s and the remaining 0.3 s is cut back on the next line.
			for (int n = 0; fixedAccum >= Time.fixedDeltaTime && n < 10; n++)
			{
				fixedAccum -= Time.fixedDeltaTime;
				Time.inFixed = true;
				try { Broadcast("FixedUpdate"); Resume(Phase.Fixed); }
				finally { Time.inFixed = false; }
			}
			// Whole fixed steps beyond the cap are thrown away, not carried into later frames. In
			// the example above, 0.3 % 0.02 leaves only the fraction of a step.
			if (fixedAccum >= Time.fixedDeltaTime) fixedAccum %= Time.fixedDeltaTime;
			Broadcast("Update");
			Resume(Phase.Update);
			foreach (Invocation inv in invokes.ToArray())
				if (inv.at <= Time.time) { invokes.Remove(inv); if (!inv.owner.destroyed) Call(inv.owner, inv.method); }
			Broadcast("LateUpdate");
			Resume(Phase.EndOfFrame);
			while (destroyQueue.Count > 0)
			{
				Object o = destroyQueue[0];
				destroyQueue.RemoveAt(0);
				DestroyNow(o);
			}
			if (pendingScene != null)
			{
				string n = pendingScene; pendingScene = null;
				LoadFirstScene(n);
				if (pendingOp != null) { pendingOp.done = true; pendingOp = null; }
			}
		}

		// Thread-safe: the action runs on the main thread at the start of the next frame.
		public static void Post(Action action) { posted.Enqueue(action); }

		public static List<GameObject> Roots()
		{
			var r = new List<GameObject>();
			foreach (GameObject go in objects) if (!go.destroyed && (object)go._transform._parent == null) r.Add(go);
			return r;
		}
		public static bool IsDontDestroyOnLoad(GameObject go) { return go.dontDestroy; }
		public static List<GameObject> ActiveObjects() { return objects.FindAll(g => g.activeInHierarchy); }
		public static List<T> ActiveComponents<T>() where T : class
		{
			var r = new List<T>();
			foreach (Object o in FindAll(typeof(T))) r.Add(o as T);
			return r;
		}
		public static List<Component> Components(GameObject go) { return go.components.FindAll(c => !c.destroyed); }

		public static void SendApplicationPause(bool paused) { foreach (MonoBehaviour mb in scripts.ToArray()) if (!mb.destroyed && mb._go.activeInHierarchy) Call(mb, "OnApplicationPause", paused); }
		public static void SendApplicationFocus(bool focus) { foreach (MonoBehaviour mb in scripts.ToArray()) if (!mb.destroyed && mb._go.activeInHierarchy) Call(mb, "OnApplicationFocus", focus); }

		// Forgets every object and all engine state (for tests that start over in one process).
		public static void Reset()
		{
			// Like quitting the app: live scripts get OnDestroy, then everything is forgotten.
			foreach (MonoBehaviour mb in scripts.ToArray()) if (!mb.destroyed) Try(() => Call(mb, "OnDestroy"));
			foreach (GameObject go in objects) { go.destroyed = true; foreach (Component c in go.components) c.destroyed = true; }
			objects.Clear(); scripts.Clear(); coroutines.Clear(); invokes.Clear(); destroyQueue.Clear();
			while (posted.TryDequeue(out _)) { }
			pendingScene = null; pendingOp = null; fixedAccum = 0; SceneName = null; QuitRequested = false;
			Time.Reset(); Input.Clear();
			Resources.cache.Clear(); Placeholders.data = null; PlayerPrefs.prefs = null;
		}

		internal static void LoadLevel(string name, AsyncOperation op)
		{
			pendingScene = name;
			if (pendingOp != null && pendingOp != op) pendingOp.done = true;
			pendingOp = op;
		}

		static void Try(Action a) { try { a(); } catch (Exception e) { Debug.LogException(e); } }

		// Finds a message/method by name on the runtime type, walking up base classes; the most derived wins.
		internal static MethodInfo Method(Type type, string name)
		{
			if (methods.TryGetValue((type, name), out MethodInfo m)) return m;
			for (Type t = type; t != null && m == null && t != typeof(MonoBehaviour); t = t.BaseType)
				foreach (MethodInfo c in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					if (c.Name == name && c.GetParameters().Length <= 1 && !c.IsGenericMethodDefinition) { m = c; if (c.GetParameters().Length == 0) break; }
			methods[(type, name)] = m;
			return m;
		}

		// Calls a method by name; exceptions are logged, not thrown. Returns false when there is no such method.
		internal static bool Call(MonoBehaviour mb, string name, object arg = null)
		{
			MethodInfo m = Method(mb.GetType(), name);
			if (m == null) return false;
			try
			{
				ParameterInfo[] ps = m.GetParameters();
				object r = m.Invoke(m.IsStatic ? null : mb, ps.Length == 0 ? null : new[] { arg });
				if (r is IEnumerator e && !mb.destroyed && mb._go.activeInHierarchy) mb.StartCoroutine(e);
			}
			catch (TargetInvocationException e) { Debug.LogException(e.InnerException); }
			catch (Exception e) { Debug.LogException(e); }
			return true;
		}

		static void Broadcast(string message)
		{
			foreach (MonoBehaviour mb in scripts.ToArray())
				if (mb.started && mb._enabled && !mb.destroyed && mb._go.activeInHierarchy && Method(mb.GetType(), message) != null) Call(mb, message);
		}

		static void RunStarts()
		{
			for (int pass = 0, again = 1; again > 0 && pass < 10; pass++)
			{
				again = 0;
				foreach (MonoBehaviour mb in scripts.ToArray())
					if (!mb.started && mb.awoken && mb._enabled && !mb.destroyed && mb._go.activeInHierarchy)
					{
						mb.started = true; again = 1;
						Call(mb, "Start");
					}
			}
		}

		static void Resume(Phase phase)
		{
			foreach (Coroutine c in coroutines.ToArray())
				if (!c.done && c.Ready(phase)) c.Advance();
		}

		internal static void Awaken(MonoBehaviour mb)
		{
			if (!mb.awoken) { mb.awoken = true; Call(mb, "Awake"); }
			if (mb._enabled && !mb.onEnabled && !mb.destroyed && mb._go.activeInHierarchy) { mb.onEnabled = true; Call(mb, "OnEnable"); }
		}

		static void Disable(MonoBehaviour mb)
		{
			if (!mb.onEnabled) return;
			mb.onEnabled = false;
			Call(mb, "OnDisable");
		}

		internal static void EnabledChanged(MonoBehaviour mb)
		{
			if (mb.destroyed || !mb.awoken || !mb._go.activeInHierarchy) return;
			if (mb._enabled) Awaken(mb); else Disable(mb);
		}

		// Called when go's activeInHierarchy flipped: Awake/OnEnable or OnDisable (stopping coroutines) down the tree.
		internal static void ActiveChanged(GameObject go, bool active)
		{
			if (go.isAsset) return;
			foreach (Component c in go.components.ToArray())
			{
				if (!(c is MonoBehaviour mb) || mb.destroyed) continue;
				if (active) { if (go.activeInHierarchy) Awaken(mb); }
				else { Disable(mb); StopCoroutines(mb); }
			}
			foreach (Transform ch in go._transform.children.ToArray())
				if (ch._go.activeSelf_ && !ch._go.destroyed && (!active || go.activeInHierarchy)) ActiveChanged(ch._go, active);
		}

		static void StopCoroutines(MonoBehaviour mb)
		{
			foreach (Coroutine c in coroutines.ToArray()) if (c.owner == (object)mb) c.Stop();
			invokes.RemoveAll(i => i.owner == (object)mb && mb.destroyed);
		}

		internal static void DestroyNow(Object o)
		{
			if (o.destroyed) return;
			if (o is GameObject go)
			{
				var all = new List<GameObject>();
				Collect(go, all);
				if (go.activeInHierarchy)
					foreach (GameObject g in all) foreach (Component c in g.components.ToArray()) if (c is MonoBehaviour mb) Disable(mb);
				foreach (GameObject g in all)
					foreach (Component c in g.components.ToArray())
						if (c is MonoBehaviour mb && mb.awoken && !mb.destroyed) Call(mb, "OnDestroy");
				if (go.destroyed) return;
				Transform p = go._transform._parent;
				if ((object)p != null) p.children.Remove(go._transform);
				foreach (GameObject g in all)
				{
					g.destroyed = true;
					foreach (Component c in g.components) { c.destroyed = true; if (c is MonoBehaviour mb) StopCoroutines(mb); }
				}
				objects.RemoveAll(g => g.destroyed);
				scripts.RemoveAll(s => s.destroyed);
			}
			else if (o is Transform) { o.destroyQueued = false; Debug.LogError("Destroying the transform component is not allowed."); }
			else if (o is Component c)
			{
				if (c is MonoBehaviour mb)
				{
					Disable(mb);
					if (mb.awoken) Call(mb, "OnDestroy");
					StopCoroutines(mb);
					scripts.Remove(mb);
				}
				c.destroyed = true;
				if ((object)c._go != null) c._go.components.Remove(c);
			}
			else o.destroyed = true;
		}

		static void Collect(GameObject go, List<GameObject> all)
		{
			all.Add(go);
			foreach (Transform ch in go._transform.children.ToArray()) Collect(ch._go, all);
		}

		internal static IEnumerable<Object> FindAll(Type type)
		{
			foreach (GameObject go in objects.ToArray())
			{
				if (!go.activeInHierarchy) continue;
				if (type.IsInstanceOfType(go)) yield return go;
				foreach (Component c in go.components.ToArray()) if (!c.destroyed && type.IsInstanceOfType(c)) yield return c;
			}
		}
	}
}
