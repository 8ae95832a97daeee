// The start program standing in for the engine's player: it opens the Launcher scene, runs frames in real time
// (about 30 a second) and takes the user's input from standard input, a command a line, between frames:
//   screen | tap Class[text].Method [args] | set Class[text].field value | drag Class dx dy [s] | type text | back | pause | resume | wait s | quit
// (back is the Android back key; pause and resume: the app leaves and regains the foreground)
// The server address comes from GAME_SERVER_URL (read by the engine's WWW stand-in).
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Reflection;
using System.Threading;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

static class Player
{
	static readonly BlockingCollection<string> lines = new BlockingCollection<string>();
	static readonly Stopwatch clock = Stopwatch.StartNew();
	static double last;
	static string stop;

	static void Main()
	{
		new Thread(() => { string l; while ((l = Console.ReadLine()) != null) lines.Add(l); lines.Add(null); }) { IsBackground = true }.Start();
		Engine.LoadFirstScene("Launcher");
		last = clock.Elapsed.TotalSeconds;
		while (stop == null)
		{
			Frame();
			if (lines.TryTake(out string line))
			{
				if (line == null) { stop = "end of input"; break; }
				Console.WriteLine("> " + line);
				try { Run(line.Trim()); }
				catch (Exception e) { Console.WriteLine("error: " + e.Message); }
			}
		}
		Console.WriteLine("stopped: " + stop);
	}

	// Sleeps to the next frame time, then steps the engine by the real time elapsed since the last frame.
	static void Frame()
	{
		int ms = (int)((last + 1.0 / 30 - clock.Elapsed.TotalSeconds) * 1000);
		if (ms > 0) Thread.Sleep(ms);
		double now = clock.Elapsed.TotalSeconds;
		try { Engine.Step((float)(now - last)); }
		catch (Exception e) { UnityEngine.Debug.LogException(e); }
		last = now;
		if (Engine.QuitRequested && stop == null) stop = "Application.Quit";
	}

	static void Run(string line)
	{
		string[] w = line.Split(' ', 2, StringSplitOptions.RemoveEmptyEntries);
		string rest = w.Length > 1 ? w[1].Trim() : "";
		switch (w.Length == 0 ? "" : w[0])
		{
			case "": return;
			case "screen": Screen(); return;
			case "tap": Tap(rest); return;
			case "set": Set(rest); return;
			case "drag": Drag(rest); return;
			case "type": AndroidKeyboard.Submit(rest); return;
			case "back": Input.SimulateKeyDown(KeyCode.Escape); return;
			case "pause": Engine.SendApplicationFocus(false); Engine.SendApplicationPause(true); return;
			case "resume": Engine.SendApplicationPause(false); Engine.SendApplicationFocus(true); return;
			case "wait":
				double end = clock.Elapsed.TotalSeconds + double.Parse(rest, CultureInfo.InvariantCulture);
				while (clock.Elapsed.TotalSeconds < end && stop == null) Frame();
				return;
			case "quit": stop = "quit"; return;
			default: Console.WriteLine("error: unknown command " + w[0]); return;
		}
	}

	static bool Bool(string s)
	{
		switch (s.ToLowerInvariant())
		{
			case "true": case "on": case "1": return true;
			case "false": case "off": case "0": return false;
		}
		throw new FormatException("not true/false: " + s);
	}

	// The open scene, then each open popup and each other root object with text; under each, the active Texts by path
	// (with Slider values and images other than the blank 1x1 placeholders).
	static void Screen()
	{
		var groups = new List<(string head, List<string> lines, bool always)> { ("scene " + Engine.SceneName, new List<string>(), true) };
		foreach (GameObject root in Engine.Roots())
		{
			if (!root.activeInHierarchy) continue;
			if (Engine.IsDontDestroyOnLoad(root)) { groups.Add(("object " + root.name, new List<string>(), false)); Walk(root, groups, groups.Count - 1, ""); }
			else Walk(root, groups, 0, root.name == Engine.SceneName ? "" : root.name);
		}
		foreach (var g in groups)
		{
			if (!g.always && g.lines.Count == 0) continue;
			Console.WriteLine(g.head);
			foreach (string l in g.lines) Console.WriteLine(l);
		}
	}

	static void Walk(GameObject go, List<(string head, List<string> lines, bool always)> groups, int g, string path)
	{
		foreach (Component c in Engine.Components(go))
			if (c is Popup) { groups.Add(("popup " + c.GetType().Name, new List<string>(), true)); g = groups.Count - 1; path = ""; break; }
		foreach (Component c in Engine.Components(go))
			if (c is Text t && t.enabled && !string.IsNullOrEmpty(t.text))
				groups[g].lines.Add("  " + (path == "" ? go.name : path) + ": " + t.text.Replace("\r", "").Replace("\n", "\\n"));
			else if (c is Slider s)
				groups[g].lines.Add("  " + (path == "" ? go.name : path) + " = " + s.value.ToString(CultureInfo.InvariantCulture));
			else if (c is CardObject k && !string.IsNullOrEmpty(k.CardCode))
				groups[g].lines.Add("  " + (path == "" ? go.name : path) + " = card " + k.CardCode + (k.IsPicked && k.GroupIndex >= 0 ? " picked" : ""));
			else if (c is RawImage r && r.texture != null && r.texture.width * r.texture.height > 1)
				groups[g].lines.Add("  " + (path == "" ? go.name : path) + " = image " + r.texture.width + "x" + r.texture.height);
		for (int i = 0; i < go.transform.childCount; i++)
		{
			GameObject ch = go.transform.GetChild(i).gameObject;
			if (ch.activeInHierarchy) Walk(ch, groups, g, path == "" ? ch.name : path + "/" + ch.name);
		}
	}

	// The active component of the class named cls: the latest in a popup, else the latest anywhere. "Class[n]" is the
	// n-th active one, from 0 (e.g. one of several tables); "Class[text]" the one showing that text.
	static Component Find(string cls, string label)
	{
		Type type = typeof(Popup).Assembly.GetType(cls) ?? typeof(Text).Assembly.GetType("UnityEngine.UI." + cls) ?? typeof(Text).Assembly.GetType("UnityEngine." + cls);
		if (type == null || !typeof(Component).IsAssignableFrom(type)) throw new Exception("no class " + cls);
		Component found = null, inPopup = null;
		List<Component> all = Engine.ActiveComponents<Component>().FindAll(type.IsInstanceOfType);
		if (int.TryParse(label, out int n))
		{
			if (n >= all.Count) throw new Exception("no active " + cls + "[" + n + "]");
			return all[n];
		}
		foreach (Component c in all)
		{
			if (label != null && !Shows(c.transform, label) && !(c is CardObject k && k.CardCode == label)) continue;
			found = c;
			for (Transform t = c.transform; t != null; t = t.parent) if (t.GetComponent<Popup>() != null) { inPopup = c; break; }
		}
		if (found == null) throw new Exception("no active " + cls);
		return inPopup ?? found;
	}

	static bool Shows(Transform at, string label)
	{
		foreach (Text t in Engine.ActiveComponents<Text>())
			for (Transform p = t.transform; t.text == label && p != null; p = p.parent)
				if (p == at) return true;
		return false;
	}

	// The words of a command; the first, the target, keeps the spaces of a "[text]" in it.
	static string[] Words(string rest)
	{
		rest = rest.Trim();
		int end = rest.IndexOf('[') >= 0 && rest.IndexOf('[') < (rest + " ").IndexOf(' ') ? rest.IndexOf(']') : -1;
		int cut = rest.IndexOf(' ', Math.Max(end, 0));
		if (cut < 0) return rest.Length == 0 ? new string[0] : new[] { rest };
		var w = new List<string> { rest.Substring(0, cut) };
		w.AddRange(rest.Substring(cut + 1).Split(' ', StringSplitOptions.RemoveEmptyEntries));
		return w.ToArray();
	}

	static (Component, string) Target(string s)
	{
		int br = s.IndexOf('['), end = br < 0 ? -1 : s.IndexOf(']', br), dot = s.IndexOf('.', end + 1);
		if (dot < 0 || br >= 0 && (end < 0 || end + 1 != dot)) throw new Exception("expected Class.member, Class[n].member or Class[text].member");
		return (Find(s.Substring(0, br < 0 ? dot : br), br < 0 ? null : s.Substring(br + 1, end - br - 1)), s.Substring(dot + 1));
	}

	// Words after the method name are its arguments; extra words join the last one when it is a string.
	static void Tap(string rest)
	{
		string[] w = Words(rest);
		(Component c, string name) = Target(w.Length > 0 ? w[0] : "");
		int n = w.Length - 1;
		MethodInfo m = null;
		foreach (MethodInfo x in c.GetType().GetMethods(BindingFlags.Public | BindingFlags.Instance | BindingFlags.Static))
		{
			if (x.Name != name) continue;
			int k = x.GetParameters().Length;
			if (k == n || k > 0 && k < n && x.GetParameters()[k - 1].ParameterType == typeof(string)) { m = x; break; }
		}
		if (m == null) throw new Exception(c.GetType().Name + " has no public method " + name + " taking " + n + " argument(s)");
		ParameterInfo[] ps = m.GetParameters();
		var args = new object[ps.Length];
		for (int i = 0; i < ps.Length; i++)
			args[i] = Convert(i == ps.Length - 1 ? string.Join(" ", w, i + 1, n - i) : w[i + 1], ps[i].ParameterType);
		try { m.Invoke(m.IsStatic ? null : c, args); }
		catch (TargetInvocationException e) { UnityEngine.Debug.LogException(e.InnerException); return; }
		Console.WriteLine("tapped");
	}

	static object Convert(string s, Type t)
	{
		if (t == typeof(string)) return s;
		if (t.IsEnum) return Enum.Parse(t, s, true);
		if (t == typeof(bool)) return Bool(s);
		// An object argument (as a button's call passes) is named by its GameObject's name.
		if (typeof(Component).IsAssignableFrom(t))
		{
			foreach (Component c in Engine.ActiveComponents<Component>()) if (t.IsInstanceOfType(c) && c.name == s) return c;
			throw new Exception("no active " + t.Name + " named " + s);
		}
		return System.Convert.ChangeType(s, t, CultureInfo.InvariantCulture);
	}

	// A finger on that component's object from the screen's centre, moved by dx,dy over s seconds (default 0.2) and
	// lifted: its drag handlers get the begin, drag and end events, as the event system sends them.
	static void Drag(string rest)
	{
		string[] w = rest.Split(' ', StringSplitOptions.RemoveEmptyEntries);
		if (w.Length < 3) throw new Exception("expected Class dx dy [seconds]");
		GameObject go = Find(w[0], null).gameObject;
		var press = new Vector2(UnityEngine.Screen.width / 2, UnityEngine.Screen.height / 2);
		var e = new PointerEventData { pressPosition = press, position = press };
		Input.mousePosition = press;
		foreach (Component c in Engine.Components(go)) if (c is IBeginDragHandler h) h.OnBeginDrag(e);
		double end = clock.Elapsed.TotalSeconds + (w.Length > 3 ? double.Parse(w[3], CultureInfo.InvariantCulture) : 0.2);
		while (clock.Elapsed.TotalSeconds < end && stop == null) Frame();
		e.position = press + new Vector2(float.Parse(w[1], CultureInfo.InvariantCulture), float.Parse(w[2], CultureInfo.InvariantCulture));
		e.delta = e.position - press;
		Input.mousePosition = e.position;
		foreach (Component c in Engine.Components(go)) if (c is IDragHandler h) h.OnDrag(e);
		foreach (Component c in Engine.Components(go)) if (c is IEndDragHandler h) h.OnEndDrag(e);
		Console.WriteLine("dragged");
	}

	// Sets an InputField, Toggle or Slider held by the field/property, calling the listeners as the user would.
	static void Set(string rest)
	{
		string[] w = Words(rest);
		(Component c, string name) = Target(w.Length > 0 ? w[0] : "");
		string value = w.Length > 1 ? rest.Trim().Substring(w[0].Length).TrimStart(' ') : "";
		object v = null;
		bool found = false;
		for (Type t = c.GetType(); t != null && !found; t = t.BaseType)
		{
			const BindingFlags f = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.DeclaredOnly;
			FieldInfo fi = t.GetField(name, f);
			PropertyInfo pi = fi == null ? t.GetProperty(name, f) : null;
			if (found = fi != null || pi != null) v = fi != null ? fi.GetValue(c) : pi.GetValue(c);
		}
		if (!found) throw new Exception(c.GetType().Name + " has no field " + name);
		if (v is GameObject go) v = (object)go.GetComponent<InputField>() ?? (object)go.GetComponent<Toggle>() ?? go.GetComponent<Slider>();
		if (v is InputField input) { input.text = value; input.onEndEdit.Invoke(input.text); }
		else if (v is Toggle toggle) toggle.isOn = Bool(value);
		else if (v is Slider slider) slider.value = float.Parse(value, CultureInfo.InvariantCulture);
		else throw new Exception(c.GetType().Name + "." + name + " is not an InputField, Toggle or Slider");
		Console.WriteLine("set");
	}
}
