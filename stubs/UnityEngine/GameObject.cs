// Part of the stand-in for the Unity engine: GameObject, Component, Behaviour.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	/// <summary>
	/// Unity also defines RequireReceiver (0). It is missing here, so no send can ask for a
	/// receiver.
	/// </summary>
	public enum SendMessageOptions { DontRequireReceiver = 1 }

	public sealed class GameObject : Object
	{
		internal Transform _transform;
		internal readonly List<Component> components = new List<Component>();
		internal bool activeSelf_ = true, dontDestroy, isAsset;

		public GameObject(string name) : this(name, false) { }
		internal GameObject(string name, bool rect)
		{
			_name = name ?? "";
			isAsset = Engine.buildingAsset > 0;
			_transform = rect ? new RectTransform() : new Transform();
			_transform._go = this;
			components.Add(_transform);
			if (!isAsset) Engine.objects.Add(this);
		}

		internal GameObject Alive()
		{
			if (destroyed) throw new MissingReferenceException("The object of type 'GameObject' has been destroyed but you are still trying to access it.");
			return this;
		}

		public GameObject gameObject { get { return Alive(); } }
		public Transform transform { get { return Alive()._transform; } }
		public bool activeSelf { get { return activeSelf_; } }
		public bool activeInHierarchy
		{
			get { return !destroyed && !isAsset && activeSelf_ && ((object)_transform._parent == null || _transform._parent._go.activeInHierarchy); }
		}

		public void SetActive(bool value)
		{
			Alive();
			if (activeSelf_ == value) return;
			bool was = activeInHierarchy;
			activeSelf_ = value;
			if (activeInHierarchy != was) Engine.ActiveChanged(this, !was);
		}

		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
		public Component AddComponent(Type type) { Alive(); return AddComponentRaw(type, true); }

		internal Component AddComponentRaw(Type t, bool awake)
		{
			if (t == typeof(Transform)) return _transform;
			if (t == typeof(RectTransform))
			{
				if (!(_transform is RectTransform)) _transform.ReplaceWith(new RectTransform());
				return _transform;
			}
			foreach (RequireComponent rc in t.GetCustomAttributes(typeof(RequireComponent), true))
				foreach (Type need in new[] { rc.m_Type0, rc.m_Type1 })
					if (need != null && (object)GetComponent(need) == null) AddComponentRaw(need, awake);
			var c = (Component)Activator.CreateInstance(t, true);
			c._go = this;
			components.Add(c);
			if (c is MonoBehaviour mb && !isAsset)
			{
				Engine.scripts.Add(mb);
				if (awake && activeInHierarchy) Engine.Awaken(mb);
			}
			return c;
		}

		public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }
		public Component GetComponent(Type type)
		{
			foreach (Component c in Alive().components) if (!c.destroyed && type.IsInstanceOfType(c)) return c;
			return null;
		}
		public T[] GetComponents<T>()
		{
			var r = new List<T>();
			foreach (Component c in Alive().components) if (!c.destroyed && c is T t) r.Add(t);
			return r.ToArray();
		}

		/// <summary>
		/// The options argument is ignored, and there is no overload that passes a value. The
		/// method is called on every live script of this object whether or not one defines it, and
		/// nothing is logged when none does.
		/// </summary>
		public void SendMessage(string methodName, SendMessageOptions options)
		{
			foreach (Component c in Alive().components.ToArray())
				if (c is MonoBehaviour mb && !mb.destroyed) Engine.Call(mb, methodName);
		}
	}

	public class Component : Object
	{
		internal GameObject _go;

		internal Component Alive()
		{
			if (destroyed || (object)_go == null) throw new MissingReferenceException("The object of type '" + GetType().Name + "' has been destroyed but you are still trying to access it.");
			return this;
		}
		internal override string GetName() { return (object)_go != null ? _go._name : _name; }
		internal override void SetName(string n) { if ((object)_go != null) _go._name = n; else _name = n; }

		public GameObject gameObject { get { return Alive()._go; } }
		public Transform transform { get { return Alive()._go._transform; } }
		public T GetComponent<T>() { return gameObject.GetComponent<T>(); }
		public T[] GetComponents<T>() { return gameObject.GetComponents<T>(); }
		public Collider2D collider2D { get { return GetComponent<Collider2D>(); } }
		public Rigidbody2D rigidbody2D { get { return GetComponent<Rigidbody2D>(); } }
	}

	public class Behaviour : Component
	{
		internal bool _enabled = true, awoken, started, onEnabled;
		public bool enabled
		{
			get { return _enabled; }
			set { if (_enabled == value) return; _enabled = value; if (this is MonoBehaviour mb) Engine.EnabledChanged(mb); }
		}
	}
}
