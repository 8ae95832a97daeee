// Part of the stand-in for the Unity engine: blank scenes and prefabs built in place of the absent scene/prefab files.
//
// Scene N (and a prefab whose Resources path ends in N) is a GameObject named N carrying the component class N.
// Serialized fields are filled as Unity's deserializer leaves them: strings "", arrays/lists empty, [Serializable]
// classes created, engine objects blank (a GameObject/Component field gets a child object named after the field);
// fields of project component types stay null. What only the absent files could say comes from
// Assets/Resources/SceneData.json: { "<scene, prefab, class or resource path>": <entry>, ... }. An entry may hold
//   "class": "C"            component class to carry (default: the name itself; the entry of C applies too, under this one)
//   "components": ["A",..]  more components on the same object        "objects": ["N",..]  more root objects (scenes)
//   "active": false         initial activeSelf                          "count": 52          LoadAll: sprites in the sheet
//   "size": [w, h]          the RectTransform's sizeDelta             "children": {"N": {..},..}  child objects N, inline entries
//   "onValueChanged"/"onEndEdit"/...: "M" or "C.M"  persistent listener on that event of an engine control
//                           on the object, calling M on the owner script (or on the first component C)
//   "<field>": v (or inside "fields": {..})  a serialized field or a settable property of the object's components.
// A value v is: a number/bool/string for a plain field; a number for an array/List = its length (blank elements);
// for a GameObject/Component field a string "N" = a child built like placeholder N, "prefab:Path" = what
// Resources.Load(Path) gives, "@C" = the first component C (or object named C) under the object whose entry names it,
// else in the same scene/prefab (so each copy of a placeholder finds its own); an object = an inline entry for the
// child (for a [Serializable] class: its field values); an array = the elements.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Text.Json;

namespace UnityEngine
{
	static class Placeholders
	{
		internal static JsonElement? data;
		static readonly Dictionary<string, Type> types = new Dictionary<string, Type>();

		class Ctx
		{
			public readonly List<GameObject> roots = new List<GameObject>();
			public readonly List<(string name, Type type, Action<object> set, GameObject at)> refs = new List<(string, Type, Action<object>, GameObject)>();
		}

		static JsonElement Data
		{
			get
			{
				if (data == null)
				{
					string f = Path.Combine(Application.dataPath, "Resources", "SceneData.json");
					var o = new JsonDocumentOptions { CommentHandling = JsonCommentHandling.Skip, AllowTrailingCommas = true };
					data = JsonDocument.Parse(File.Exists(f) ? File.ReadAllText(f) : "{}", o).RootElement.Clone();
				}
				return data.Value;
			}
		}
		static JsonElement? Entry(string name)
		{
			return name != null && Data.TryGetProperty(name, out JsonElement e) && e.ValueKind == JsonValueKind.Object ? e : (JsonElement?)null;
		}
		static JsonElement? Get(List<JsonElement> layers, string key)
		{
			for (int i = layers.Count - 1; i >= 0; i--) if (layers[i].TryGetProperty(key, out JsonElement v)) return v;
			return null;
		}
		static IEnumerable<JsonElement> All(List<JsonElement> layers, string key)
		{
			foreach (JsonElement l in layers)
				if (l.TryGetProperty(key, out JsonElement v))
					if (v.ValueKind == JsonValueKind.Array) foreach (JsonElement x in v.EnumerateArray()) yield return x;
					else yield return v;
		}

		internal static int Count(string path)
		{
			JsonElement? e = Entry(path);
			return e != null && e.Value.TryGetProperty("count", out JsonElement c) ? c.GetInt32() : -1;
		}

		internal static void BuildScene(string name)
		{
			var ctx = new Ctx();
			var roots = new List<(GameObject go, bool active)>();
			roots.Add((Build(name, name, Entry(name), null, null, ctx, out bool a), a));
			JsonElement? e = Entry(name);
			if (e != null && e.Value.TryGetProperty("objects", out JsonElement objs))
				foreach (JsonElement o in objs.EnumerateArray()) roots.Add((Build(o.GetString(), o.GetString(), Entry(o.GetString()), null, null, ctx, out bool b), b));
			foreach (var r in roots) ctx.roots.Add(r.go);
			Resolve(ctx);
			foreach (var r in roots) if (r.active) r.go.SetActive(true);
		}

		// A prefab asset: not in the scene and never awake; Instantiate makes live copies.
		internal static GameObject BuildPrefab(string name)
		{
			Engine.buildingAsset++;
			try
			{
				var ctx = new Ctx();
				GameObject go = Build(name, name, Entry(name), null, null, ctx, out bool active);
				ctx.roots.Add(go);
				Resolve(ctx);
				go.activeSelf_ = active;
				return go;
			}
			finally { Engine.buildingAsset--; }
		}

		internal static ScriptableObject BuildScriptable(Type t, string name)
		{
			ScriptableObject so = ScriptableObject.CreateInstance(t);
			so._name = name;
			foreach (string key in Fill(so, null, null, Specs(Layers(name, Entry(name), t.Name)), new Ctx(), 0).Keys) Debug.LogWarning("SceneData: " + name + " has no field " + key);
			return so;
		}

		static List<JsonElement> Layers(string entryName, JsonElement? e, string cls)
		{
			var layers = new List<JsonElement>();
			if (cls != entryName && Entry(cls) != null) layers.Add(Entry(cls).Value);
			if (e != null) layers.Add(e.Value);
			return layers;
		}

		static readonly HashSet<string> reserved = new HashSet<string> { "class", "components", "objects", "active", "count", "fields", "size", "children" };

		// Field values: the entry's own non-reserved keys, then its "fields" (which win).
		static Dictionary<string, JsonElement> Specs(List<JsonElement> layers)
		{
			var specs = new Dictionary<string, JsonElement>();
			foreach (JsonElement l in layers)
			{
				foreach (JsonProperty p in l.EnumerateObject()) if (!reserved.Contains(p.Name)) specs[p.Name] = p.Value;
				if (l.TryGetProperty("fields", out JsonElement f) && f.ValueKind == JsonValueKind.Object)
					foreach (JsonProperty p in f.EnumerateObject()) specs[p.Name] = p.Value;
			}
			return specs;
		}

		// Builds (inactive until the caller activates it) an object named objName from entry e; cls defaults to entryName.
		static GameObject Build(string objName, string entryName, JsonElement? e, Transform parent, Component owner, Ctx ctx, out bool active, string defaultClass = null)
		{
			string cls = e != null && e.Value.TryGetProperty("class", out JsonElement c) ? c.GetString() : entryName ?? defaultClass;
			var layers = Layers(entryName, e, cls);
			var go = new GameObject(objName, true) { activeSelf_ = false };
			if (parent != null) { go._transform._parent = parent; parent.children.Add(go._transform); }
			else ((RectTransform)go._transform).sd = new Vector2(Screen.width, Screen.height);
			JsonElement? size = Get(layers, "size");
			if (size != null) ((RectTransform)go._transform).sd = new Vector2(size.Value[0].GetSingle(), size.Value[1].GetSingle());
			JsonElement? kids = Get(layers, "children");
			if (kids != null) foreach (JsonProperty k in kids.Value.EnumerateObject()) Build(k.Name, null, k.Value, go._transform, null, ctx, out _);
			var comps = new List<Component>();
			Component main = Add(go, cls, comps);
			foreach (JsonElement x in All(layers, "components")) Add(go, x.GetString(), comps);
			Component target = owner ?? main;
			var specs = Specs(layers);
			foreach (string key in new List<string>(specs.Keys))
				if (key.StartsWith("on") && Listen(go, key, specs[key], target, ctx)) specs.Remove(key);
			foreach (Component k in comps)
			{
				Component o = k is MonoBehaviour && !IsEngine(k.GetType()) ? k : owner;
				if (k != main) Fill(k, go, o, Specs(Layers(null, null, k.GetType().Name)), ctx, 0);
				specs = Fill(k, go, o, specs, ctx, 0);
			}
			foreach (string key in specs.Keys) Debug.LogWarning("SceneData: " + objName + " has no field " + key);
			JsonElement? act = Get(layers, "active");
			active = act == null || act.Value.GetBoolean();
			if (parent != null) go.activeSelf_ = active;
			return go;
		}

		// Reuses a component of that class already there (e.g. added by RequireComponent) unless listed before.
		static Component Add(GameObject go, string cls, List<Component> comps)
		{
			Type t = FindType(cls);
			if (t == null || !typeof(Component).IsAssignableFrom(t) || t.IsAbstract) return null;
			Component c = go.components.Find(k => k.GetType() == t && !comps.Contains(k)) ?? go.AddComponentRaw(t, false);
			Decorate(go, c);
			comps.Add(c);
			return c;
		}

		// Parts a blank engine control has in Unity's default controls.
		static void Decorate(GameObject go, Component c)
		{
			if (c is UI.Selectable && !(c is UI.Toggle) && !(c is UI.Slider) && (object)go.GetComponent(typeof(UI.Image)) == null) go.AddComponentRaw(typeof(UI.Image), false);
			if (c is UI.ScrollRect sr && sr.content == null) sr.content = (RectTransform)Child(go, "Content", typeof(RectTransform));
		}

		static bool Listen(GameObject go, string name, JsonElement value, Component target, Ctx ctx)
		{
			if (value.ValueKind != JsonValueKind.String && value.ValueKind != JsonValueKind.Array) return false;
			foreach (Component c in go.components)
			{
				PropertyInfo pi = c.GetType().GetProperty(name);
				if (pi == null || !(pi.GetValue(c) is Events.UnityEventBase ev)) continue;
				foreach (JsonElement m in value.ValueKind == JsonValueKind.Array ? (IEnumerable<JsonElement>)value.EnumerateArray() : new[] { value })
				{
					string s = m.GetString();
					int dot = s.LastIndexOf('.');
					if (dot < 0) ev.AddPersistentListener(target, s);
					else ctx.refs.Add((s.Substring(0, dot), typeof(Component), o => ev.AddPersistentListener((Object)o, s.Substring(dot + 1)), null));
				}
				return true;
			}
			return false;
		}

		static bool IsEngine(Type t) { return t.Assembly == typeof(Object).Assembly; }

		// Sets the fields/properties named in specs and blanks the other serialized fields; returns the specs it could not use.
		static Dictionary<string, JsonElement> Fill(object target, GameObject ownerGo, Component owner, Dictionary<string, JsonElement> specs, Ctx ctx, int depth)
		{
			Type t = target.GetType();
			var used = new HashSet<string>();
			if (!IsEngine(t))
				foreach (FieldInfo f in Cloner.Fields(t, false))
				{
					if (!Cloner.Serializable(f.FieldType)) continue;
					FieldInfo fi = f;
					if (specs.TryGetValue(f.Name, out JsonElement s)) { used.Add(f.Name); Set(f.FieldType, f.Name, s, ownerGo, owner, ctx, v => fi.SetValue(target, v), depth); }
					else if (!(f.GetValue(target) is Object))
					{
						object cur = f.GetValue(target);
						if (cur == null) f.SetValue(target, Blank(f.FieldType, f.Name, ownerGo, owner, ctx, depth));
						else if (PlainClass(f.FieldType) && depth < 7) Fill(cur, ownerGo, owner, new Dictionary<string, JsonElement>(), ctx, depth + 1);
					}
				}
			var rest = new Dictionary<string, JsonElement>();
			foreach (var s in specs)
			{
				if (used.Contains(s.Key)) continue;
				PropertyInfo p = t.GetProperty(s.Key, BindingFlags.Instance | BindingFlags.Public);
				FieldInfo f = t.GetField(s.Key, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
				if (p != null && p.CanWrite) Set(p.PropertyType, s.Key, s.Value, ownerGo, owner, ctx, v => p.SetValue(target, v), depth);
				else if (f != null) Set(f.FieldType, s.Key, s.Value, ownerGo, owner, ctx, v => f.SetValue(target, v), depth);
				else rest[s.Key] = s.Value;
			}
			return rest;
		}

		static bool PlainClass(Type t)
		{
			return t.IsClass && !t.IsAbstract && !typeof(Object).IsAssignableFrom(t) && t != typeof(string) && !t.IsArray
				&& !t.IsGenericType && t.IsDefined(typeof(SerializableAttribute), false) && !typeof(Delegate).IsAssignableFrom(t);
		}

		static Type Element(Type t) { return t.IsArray ? t.GetElementType() : t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>) ? t.GetGenericArguments()[0] : null; }

		// The value Unity's deserializer leaves in a field the file does not mention.
		static object Blank(Type ft, string name, GameObject ownerGo, Component owner, Ctx ctx, int depth)
		{
			if (ft == typeof(string)) return "";
			if (ft.IsArray) return Array.CreateInstance(ft.GetElementType(), 0);
			if (Element(ft) != null) return Activator.CreateInstance(ft);
			if (ft == typeof(GameObject)) return (object)ownerGo == null ? null : Child(ownerGo, name, null);
			if (typeof(Component).IsAssignableFrom(ft))
			{
				if (!IsEngine(ft) || ft.IsAbstract || ft == typeof(Component) || ft == typeof(Behaviour) || ft == typeof(MonoBehaviour) || (object)ownerGo == null) return null;
				return Child(ownerGo, name, ft);
			}
			if (typeof(Object).IsAssignableFrom(ft)) return IsEngine(ft) && ft != typeof(Object) ? Asset(ft, name) : null;
			if (PlainClass(ft) && depth < 7)
			{
				object o = ft.GetConstructor(Type.EmptyTypes) != null ? Activator.CreateInstance(ft) : System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(ft);
				Fill(o, ownerGo, owner, new Dictionary<string, JsonElement>(), ctx, depth + 1);
				return o;
			}
			return null;
		}

		static Object Asset(Type ft, string name)
		{
			Object o = typeof(Texture).IsAssignableFrom(ft) ? new Texture2D(1, 1) : typeof(ScriptableObject).IsAssignableFrom(ft) ? ScriptableObject.CreateInstance(ft) : (Object)Activator.CreateInstance(ft, true);
			o._name = name;
			return o;
		}

		static object Child(GameObject ownerGo, string name, Type ft)
		{
			var go = new GameObject(name, true);
			go._transform._parent = ownerGo._transform;
			ownerGo._transform.children.Add(go._transform);
			return As(go, ft);
		}

		static object As(GameObject go, Type ft)
		{
			if (ft == null || ft == typeof(GameObject)) return go;
			Component c = go.GetComponent(ft);
			if (c == null && typeof(Component).IsAssignableFrom(ft) && !ft.IsAbstract) { c = go.AddComponentRaw(ft, false); Decorate(go, c); }
			return c;
		}

		static void Set(Type ft, string name, JsonElement s, GameObject ownerGo, Component owner, Ctx ctx, Action<object> assign, int depth)
		{
			Type elem = Element(ft);
			bool objType = ft == typeof(GameObject) || typeof(Component).IsAssignableFrom(ft);
			switch (s.ValueKind)
			{
				case JsonValueKind.Number:
					if (elem != null) { assign(List(ft, elem, s.GetInt32(), name, ownerGo, owner, ctx, depth)); return; }
					assign(ft.IsEnum ? Enum.ToObject(ft, s.GetInt64()) : Convert.ChangeType(s.GetDouble(), ft));
					return;
				case JsonValueKind.True:
				case JsonValueKind.False:
					assign(s.GetBoolean());
					return;
				case JsonValueKind.String:
					string str = s.GetString();
					if (ft == typeof(string)) assign(str);
					else if (ft.IsEnum) assign(Enum.Parse(ft, str, true));
					else if (str.StartsWith("@")) ctx.refs.Add((str.Substring(1), ft, assign, ownerGo));
					else if (str.StartsWith("prefab:")) assign(As((GameObject)Resources.Load(str.Substring(7), typeof(GameObject)), ft));
					else if (objType && (object)ownerGo != null) assign(As(Build(name, str, Entry(str), ownerGo._transform, owner, ctx, out _), ft));
					else if (typeof(Object).IsAssignableFrom(ft)) assign(Asset(ft, str));
					else Debug.LogWarning("SceneData: cannot set " + name + " to " + str);
					return;
				case JsonValueKind.Object:
					if (objType && (object)ownerGo != null)
						assign(As(Build(name, null, s, ownerGo._transform, owner, ctx, out _, ft == typeof(GameObject) ? null : ft.Name), ft));
					else if (PlainClass(ft))
					{
						object o = Blank(ft, name, ownerGo, owner, ctx, depth);
						var specs = new Dictionary<string, JsonElement>();
						foreach (JsonProperty p in s.EnumerateObject()) specs[p.Name] = p.Value;
						foreach (string key in Fill(o, ownerGo, owner, specs, ctx, depth + 1).Keys) Debug.LogWarning("SceneData: " + ft.Name + " has no field " + key);
						assign(o);
					}
					return;
				case JsonValueKind.Array:
					if (elem == null) return;
					IList list = List(ft, elem, s.GetArrayLength(), name, ownerGo, owner, ctx, depth, false);
					int i = 0;
					foreach (JsonElement x in s.EnumerateArray()) { int k = i++; Set(elem, name + k, x, ownerGo, owner, ctx, v => list[k] = v, depth + 1); }
					assign(list);
					return;
			}
		}

		static IList List(Type ft, Type elem, int n, string name, GameObject ownerGo, Component owner, Ctx ctx, int depth, bool blanks = true)
		{
			IList l = ft.IsArray ? Array.CreateInstance(elem, n) : (IList)Activator.CreateInstance(ft);
			for (int i = 0; i < n; i++)
			{
				object v = blanks ? Blank(elem, name + i, ownerGo, owner, ctx, depth + 1) : null;
				if (v == null && elem.IsValueType) v = Activator.CreateInstance(elem);
				if (ft.IsArray) l[i] = v; else l.Add(v);
			}
			return l;
		}

		static void Resolve(Ctx ctx)
		{
			foreach (var r in ctx.refs)
			{
				object found = (object)r.at == null ? null : Find(r.at, r.name, r.type);
				if (found == null) foreach (GameObject root in ctx.roots) if ((found = Find(root, r.name, r.type)) != null) break;
				if (found == null) Debug.LogWarning("SceneData: @" + r.name + " not found");
				else r.set(found);
			}
		}

		static object Find(GameObject go, string name, Type ft)
		{
			foreach (Component c in go.components)
				if (c.GetType().Name == name) return ft == typeof(GameObject) ? c._go : ft.IsInstanceOfType(c) ? c : As(go, ft);
			if (go._name == name) return As(go, ft);
			foreach (Transform ch in go._transform.children) { object o = Find(ch._go, name, ft); if (o != null) return o; }
			return null;
		}

		// By simple name: the global namespace first, then the engine's namespaces, then any.
		internal static Type FindType(string name)
		{
			if (name == null) return null;
			if (types.TryGetValue(name, out Type t)) return t;
			var asm = Assembly.GetEntryAssembly();
			if (asm != null) foreach (AssemblyName r in asm.GetReferencedAssemblies()) try { Assembly.Load(r); } catch (Exception) { }
			Type any = null, engine = null;
			foreach (Assembly a in AppDomain.CurrentDomain.GetAssemblies())
			{
				Type[] ts;
				try { ts = a.GetTypes(); } catch (ReflectionTypeLoadException e) { ts = Array.FindAll(e.Types, x => x != null); }
				foreach (Type x in ts)
				{
					if (x.Name != name || !x.IsClass || x.IsNested) continue;
					if (x.Namespace == null) { t = x; break; }
					if (x.Namespace.StartsWith("UnityEngine")) engine = engine ?? x; else any = any ?? x;
				}
				if (t != null) break;
			}
			return types[name] = t ?? engine ?? any;
		}
	}
}
