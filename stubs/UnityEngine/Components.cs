// Part of the stand-in for the Unity engine: built-in components (Animator, AudioSource, Camera, CanvasGroup, 2D physics types).
using System.Collections.Generic;

namespace UnityEngine
{
	// Holds the parameters the code sets; there are no animation controllers to play. What a scene's absent controller
	// holds comes from SceneData: "parameters" its defaults as "name=value"; "events" as "name=v1|v2:Method": setting
	// the parameter to one of the values plays a clip whose animation event calls Method on the object's scripts at
	// its end, ClipLength seconds later.
	public class Animator : Behaviour
	{
		readonly Dictionary<string, int> ints = new Dictionary<string, int>();
		readonly Dictionary<string, bool> bools = new Dictionary<string, bool>();
		public string[] parameters { set { foreach (string p in value) { string[] kv = p.Split('='); if (bool.TryParse(kv[1], out bool b)) bools[kv[0]] = b; else ints[kv[0]] = int.Parse(kv[1]); } } }
		public string[] events { get; set; } = new string[0];
		const float ClipLength = 0.5f;
		public bool GetBool(string name) { return bools.TryGetValue(name, out bool v) && v; }
		public void SetBool(string name, bool value) { if (GetBool(name) != value) Play(name, value.ToString()); bools[name] = value; }
		public int GetInteger(string name) { return ints.TryGetValue(name, out int v) ? v : 0; }
		public void SetInteger(string name, int value) { if (GetInteger(name) != value) Play(name, value.ToString()); ints[name] = value; }
		void Play(string name, string value)
		{
			foreach (string e in events)
			{
				string[] p = e.Split('=', ':');
				if (p[0] == name && System.Array.Exists(p[1].Split('|'), v => v.Equals(value, System.StringComparison.OrdinalIgnoreCase)))
					foreach (MonoBehaviour mb in GetComponents<MonoBehaviour>())
						mb.Invoke(p[2], ClipLength);
			}
		}
	}

	public class AudioSource : Behaviour
	{
		bool playing;
		float startedAt;
		public AudioClip clip { get; set; }
		public bool loop { get; set; }
		public bool mute { get; set; }
		public bool playOnAwake { get; set; } = true;
		public float volume { get; set; } = 1;
		// A clip plays for its length (placeholder clips are empty) unless it loops.
		public bool isPlaying { get { return playing && clip != null && (loop || Time.time - startedAt < clip.length); } }
		public void Play() { playing = true; startedAt = Time.time; }
		public void Stop() { playing = false; }
		// There is no speaker: a one-shot sound is told on the console with its loudness (volumeScale times volume).
		public void PlayOneShot(AudioClip clip, float volumeScale)
		{
			if (!mute) System.Console.WriteLine("sound " + clip.name + " at volume " + (volume * volumeScale).ToString("0.##", System.Globalization.CultureInfo.InvariantCulture));
		}
	}

	public class Camera : Behaviour
	{
		// The first enabled camera in the open scene; one is made if the scene has none.
		public static Camera main
		{
			get
			{
				foreach (Object o in Engine.FindAll(typeof(Camera))) if (((Camera)o).enabled) return (Camera)o;
				return new GameObject("Main Camera").AddComponent<Camera>();
			}
		}
		public float aspect { get; set; } = (float)Screen.width / Screen.height;
	}

	public class CanvasGroup : Behaviour
	{
		public float alpha { get; set; } = 1;
		public bool interactable { get; set; } = true;
	}

	public class CanvasRenderer : Component
	{
		public void SetAlpha(float alpha) { }
	}

	public class Collider2D : Behaviour
	{
		public virtual Bounds bounds { get { return new Bounds(transform.position, Vector3.zero); } }
	}

	public class BoxCollider2D : Collider2D
	{
		public Vector2 size { get; set; } = Vector2.one;
		public Vector2 offset { get; set; }
		public override Bounds bounds
		{
			get
			{
				Vector3 s = transform.lossyScale;
				return new Bounds(transform.TransformPoint(offset), new Vector3(size.x * s.x, size.y * s.y, 0));
			}
		}
	}

	// Only keeps the spin the code gives it; there is no physics simulation.
	public class Rigidbody2D : Component
	{
		public float angularVelocity { get; set; }
		public void AddTorque(float torque) { angularVelocity += torque; }
	}

	public class Collision
	{
		public GameObject gameObject { get; internal set; }
	}
}
