// Part of the stand-in for the Unity engine: UnityEngine.Events (UnityAction, UnityEvent with runtime and persistent listeners).
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.ExceptionServices;

namespace UnityEngine.Events
{
	public delegate void UnityAction<T0>(T0 arg0);

	public abstract class UnityEventBase
	{
		// Persistent listeners stand for the calls a scene/prefab file would wire up: target object + method name.
		// They are copied by Instantiate (targets remapped); runtime listeners (AddListener) are not, as in Unity.
		internal List<KeyValuePair<Object, string>> persistent = new List<KeyValuePair<Object, string>>();
		internal List<Delegate> calls = new List<Delegate>();

		public void AddPersistentListener(Object target, string methodName) { persistent.Add(new KeyValuePair<Object, string>(target, methodName)); }

		internal UnityEventBase CloneFor(Dictionary<object, object> map)
		{
			var c = (UnityEventBase)MemberwiseClone();
			c.calls = new List<Delegate>();
			c.persistent = persistent.ConvertAll(p => new KeyValuePair<Object, string>(map.TryGetValue(p.Key, out object t) ? (Object)t : p.Key, p.Value));
			return c;
		}

		// Persistent calls first, then runtime listeners. A method with one parameter gets the event's argument.
		protected void Fire(object[] args)
		{
			foreach (var p in persistent.ToArray())
			{
				if (p.Key == null) continue;
				MethodInfo m = null;
				for (Type t = p.Key.GetType(); t != null && m == null; t = t.BaseType)
					foreach (MethodInfo c in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
						if (c.Name == p.Value && c.GetParameters().Length <= args.Length) { m = c; break; }
				if (m == null) { Debug.LogError("UnityEvent: no method " + p.Value + " on " + p.Key.GetType().Name); continue; }
				try { m.Invoke(p.Key, m.GetParameters().Length == 0 ? null : args); }
				catch (TargetInvocationException e) { ExceptionDispatchInfo.Capture(e.InnerException).Throw(); }
			}
		}
	}

	public class UnityEvent<T0> : UnityEventBase
	{
		public void AddListener(UnityAction<T0> call) { calls.Add(call); }
		public void Invoke(T0 arg0) { Fire(new object[] { arg0 }); foreach (Delegate d in calls.ToArray()) ((UnityAction<T0>)d)(arg0); }
	}
}
