// Part of the stand-in for the Unity engine: UnityEngine.Object (lifetime, fake null, Instantiate) and attributes.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public class Object
	{
		static int nextId;
		readonly int id = ++nextId;
		internal string _name = "";
		internal bool destroyed, destroyQueued;

		public string name { get { return GetName(); } set { SetName(value); } }
		internal virtual string GetName() { return _name; }
		internal virtual void SetName(string n) { _name = n; }

		// A destroyed object compares equal to null, as in Unity.
		static bool IsNull(Object o) { return (object)o == null || o.destroyed; }
		public static bool operator ==(Object x, Object y)
		{
			bool xn = IsNull(x), yn = IsNull(y);
			if (xn || yn) return xn && yn;
			return ReferenceEquals(x, y);
		}
		public static bool operator !=(Object x, Object y) { return !(x == y); }
		public override bool Equals(object o) { return (o == null || o is Object) && this == (Object)o; }
		public override int GetHashCode() { return id; }
		public override string ToString() { return GetName() + " (" + GetType().FullName + ")"; }

		public static void Destroy(Object obj)
		{
			if (!IsNull(obj) && !obj.destroyQueued) { obj.destroyQueued = true; Engine.destroyQueue.Add(obj); }
		}
		public static void DestroyImmediate(Object obj) { if (!IsNull(obj)) Engine.DestroyNow(obj); }
		public static void DontDestroyOnLoad(Object target)
		{
			// For an object below a parent this stub climbs to the root and marks that, whereas
			// Unity marks nothing and warns that DontDestroyOnLoad only works for root GameObjects
			// and their components.
			GameObject go = target as GameObject ?? (target as Component)?._go;
			if ((object)go == null) return;
			while ((object)go._transform._parent != null) go = go._transform._parent._go;
			go.dontDestroy = true;
		}

		public static Object FindObjectOfType(Type type)
		{
			foreach (Object o in Engine.FindAll(type)) return o;
			return null;
		}

		public static Object Instantiate(Object original)
		{
			if (IsNull(original)) throw new ArgumentException("The Object you want to instantiate is null.");
			return Cloner.Clone(original);
		}
		public static T Instantiate<T>(T original) where T : Object { return (T)Instantiate((Object)original); }
	}

	public class ScriptableObject : Object
	{
		/// <summary>
		/// Only the constructor runs here, whereas Unity's CreateInstance also calls Awake and
		/// OnEnable on the new instance.
		/// </summary>
		public static ScriptableObject CreateInstance(Type t) { var o = (ScriptableObject)Activator.CreateInstance(t, true); o._name = ""; return o; }
	}

	public class MissingReferenceException : Exception
	{
		public MissingReferenceException(string message) : base(message) { }
	}

	[AttributeUsage(AttributeTargets.Field)] public sealed class SerializeField : Attribute { }
	[AttributeUsage(AttributeTargets.Field)] public sealed class HideInInspector : Attribute { }
	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true, Inherited = true)]
	public sealed class RequireComponent : Attribute
	{
		public Type m_Type0, m_Type1;
		public RequireComponent(Type requiredComponent) { m_Type0 = requiredComponent; }
		public RequireComponent(Type requiredComponent, Type requiredComponent2) { m_Type0 = requiredComponent; m_Type1 = requiredComponent2; }
	}

	// Instantiate: copies a GameObject hierarchy with its components. Serialized field values are copied;
	// references to objects inside the copied hierarchy point to the copies (as Unity does).
	static class Cloner
	{
		internal static Object Clone(Object original)
		{
			if (original is Component c) { var map0 = new Dictionary<object, object>(); CloneTree(c._go, map0); return (Object)map0[c]; }
			if (!(original is GameObject go))
			{
				var copy = (Object)Activator.CreateInstance(original.GetType(), true);
				CopyFields(original, copy, new Dictionary<object, object>(), true);
				copy._name = original._name + "(Clone)";
				return copy;
			}
			var map = new Dictionary<object, object>();
			GameObject root = CloneTree(go, map);
			return root;
		}

		static GameObject CloneTree(GameObject go, Dictionary<object, object> map)
		{
			GameObject root = Build(go, null, map);
			root._name = go._name + "(Clone)";
			foreach (var pair in map)
				if (pair.Key is Component src && !(src is Transform)) CopyFields(src, pair.Value, map, false);
			if (go.activeSelf) root.SetActive(true);
			return root;
		}

		static GameObject Build(GameObject src, Transform parent, Dictionary<object, object> map)
		{
			var dst = new GameObject(src._name, src._transform is RectTransform);
			dst.activeSelf_ = parent == null ? false : src.activeSelf_; // the root is activated after the copy
			map[src] = dst;
			Transform st = src._transform, dt = dst._transform;
			map[st] = dt;
			dt.CopyLocal(st);
			if (parent != null) { dt._parent = parent; parent.children.Add(dt); }
			foreach (Component sc in src.components)
			{
				if (sc is Transform || sc.destroyed) continue;
				Component dc = dst.AddComponentRaw(sc.GetType(), false);
				if (sc is Behaviour sb) ((Behaviour)dc)._enabled = sb._enabled;
				map[sc] = dc;
			}
			foreach (Transform ch in st.children.ToArray()) if (!ch._go.destroyed) Build(ch._go, dt, map);
			return dst;
		}

		static bool IsEngineType(Type t) { return t.Assembly == typeof(Object).Assembly; }

		internal static bool IsSerialized(FieldInfo f)
		{
			if (f.IsStatic || f.IsInitOnly || f.IsLiteral || NonSer(f)) return false;
			if (typeof(Delegate).IsAssignableFrom(f.FieldType)) return false;
			return f.IsPublic || f.IsDefined(typeof(SerializeField), false);
		}

		static bool NonSer(FieldInfo f) { return f.IsDefined(typeof(NonSerializedAttribute), false); }

		internal static IEnumerable<FieldInfo> Fields(Type t, bool all)
		{
			for (; t != null && t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component) && t != typeof(Object) && t != typeof(object); t = t.BaseType)
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					if (all ? !NonSer(f) && !f.IsLiteral : IsSerialized(f)) yield return f;
		}

		// Engine classes copy all their state; project classes copy what Unity serializes.
		static void CopyFields(object src, object dst, Dictionary<object, object> map, bool all)
		{
			Type t = src.GetType();
			foreach (FieldInfo f in Fields(t, all || IsEngineType(t)))
			{
				object v = f.GetValue(src);
				if (!IsEngineType(f.DeclaringType) && !Serializable(f.FieldType)) continue;
				f.SetValue(dst, Value(v, map, 0));
			}
		}

		internal static bool Serializable(Type t)
		{
			if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t)) return true;
			if (t.IsArray) return t.GetArrayRank() == 1 && Serializable(t.GetElementType());
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return Serializable(t.GetGenericArguments()[0]);
			if (typeof(Events.UnityEventBase).IsAssignableFrom(t)) return true;
			// Every struct passes here, whereas Unity serializes a custom struct only when it is
			// marked [Serializable].
			if (t.IsValueType) return true;
			return t.IsDefined(typeof(SerializableAttribute), false) && !t.IsAbstract && !t.IsGenericType && !t.FullName.StartsWith("System.") && !typeof(Delegate).IsAssignableFrom(t);
		}

		static object Value(object v, Dictionary<object, object> map, int depth)
		{
			if (v == null || v is string || v.GetType().IsPrimitive || v.GetType().IsEnum) return v;
			if (v is Object o) return map.TryGetValue(o, out object m) ? m : o;
			if (v is Events.UnityEventBase ev) return ev.CloneFor(map);
			if (depth > 7) return null;
			if (v is Array a)
			{
				Array r = Array.CreateInstance(a.GetType().GetElementType(), a.Length);
				for (int i = 0; i < a.Length; i++) r.SetValue(Value(a.GetValue(i), map, depth + 1), i);
				return r;
			}
			if (v is IList l && v.GetType().IsGenericType)
			{
				var r = (IList)Activator.CreateInstance(v.GetType());
				foreach (object e in l) r.Add(Value(e, map, depth + 1));
				return r;
			}
			if (v is IDictionary d)
			{
				var r = (IDictionary)Activator.CreateInstance(v.GetType());
				foreach (DictionaryEntry e in d) r[e.Key] = Value(e.Value, map, depth + 1);
				return r;
			}
			Type t = v.GetType();
			if (t.IsValueType || !t.IsDefined(typeof(SerializableAttribute), false) && !IsEngineType(t)) return v;
			object copy = System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(t);
			foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
				if (!NonSer(f)) f.SetValue(copy, Value(f.GetValue(v), map, depth + 1));
			return copy;
		}
	}
}
