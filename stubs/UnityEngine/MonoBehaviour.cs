// Part of the stand-in for the Unity engine: MonoBehaviour, coroutines, Invoke and yield instructions.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	/// <summary>
	/// Coroutines and delayed calls are kept on the Engine: Begin puts the enumerator on a
	/// Coroutine's stack, adds it to Engine.coroutines and runs it at once up to its first yield.
	/// Advance pushes nested enumerators and records what was yielded, and Ready decides in which
	/// phase it may go on. Invoke queues the named method with Time.time plus the delay in
	/// Engine.invokes.
	/// </summary>
	public class MonoBehaviour : Behaviour
	{
		public static void print(object message) { Debug.Log(message); }

		public Coroutine StartCoroutine(IEnumerator routine) { return Begin(routine, null); }
		public Coroutine StartCoroutine(string methodName) { return StartCoroutine(methodName, null); }
		public Coroutine StartCoroutine(string methodName, object value)
		{
			var m = Engine.Method(GetType(), methodName);
			if (m == null) { Debug.LogError("Coroutine '" + methodName + "' couldn't be started!"); return null; }
			var routine = m.Invoke(this, m.GetParameters().Length == 1 ? new[] { value } : null) as IEnumerator;
			return routine == null ? null : Begin(routine, methodName);
		}

		Coroutine Begin(IEnumerator routine, string methodName)
		{
			if (routine == null) throw new NullReferenceException("routine is null");
			if (destroyed || !_go.activeInHierarchy)
			{
				Debug.LogError("Coroutine couldn't be started because the the game object '" + name + "' is inactive!");
				return null;
			}
			var co = new Coroutine { owner = this, methodName = methodName };
			co.stack.Push(routine);
			Engine.coroutines.Add(co);
			co.Advance();
			return co;
		}

		public void StopCoroutine(Coroutine routine) { if (routine != null && (object)routine.owner == this) routine.Stop(); }
		// Only stops coroutines that were started by name, as in Unity.
		public void StopCoroutine(string methodName)
		{
			foreach (Coroutine c in Engine.coroutines.ToArray()) if ((object)c.owner == this && c.methodName == methodName) c.Stop();
		}
		public void StopAllCoroutines()
		{
			foreach (Coroutine c in Engine.coroutines.ToArray()) if ((object)c.owner == this) c.Stop();
		}

		public void Invoke(string methodName, float time) { Engine.invokes.Add(new Engine.Invocation { owner = this, method = methodName, at = Time.time + time }); }
	}

	public class YieldInstruction { }
	public sealed class WaitForEndOfFrame : YieldInstruction { }
	public sealed class WaitForFixedUpdate : YieldInstruction { }
	public sealed class WaitForSeconds : YieldInstruction
	{
		internal float seconds;
		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}

	public sealed class Coroutine : YieldInstruction
	{
		internal MonoBehaviour owner;
		internal string methodName;
		internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
		internal object waiting;   // what the coroutine waits for; null = the next frame
		internal float resumeAt;
		internal int yieldFrame;
		internal bool done;

		internal void Stop() { done = true; Engine.coroutines.Remove(this); }

		// True when the thing yielded lets the coroutine go on in the given phase.
		internal bool Ready(Engine.Phase phase)
		{
			object w = waiting;
			if (w is WaitForEndOfFrame) return phase == Engine.Phase.EndOfFrame;
			if (w is WaitForFixedUpdate) return phase == Engine.Phase.Fixed;
			if (phase != Engine.Phase.Update) return false;
			if (w is Coroutine c) return c.done;
			if (Time.frameCount <= yieldFrame) return false;   // never resumes in the frame it yielded
			if (w is WaitForSeconds) return Time.time >= resumeAt;
			if (w is WWW www) return www.isDone;
			if (w is AsyncOperation op) return op.isDone;
			return true;
		}

		// Runs the coroutine until its next yield; nested IEnumerators run inline, as in Unity.
		internal void Advance()
		{
			while (!done)
			{
				IEnumerator e = stack.Peek();
				bool more;
				try { more = e.MoveNext(); }
				catch (Exception ex) { Debug.LogException(ex); Stop(); return; }
				if (done) return;
				if (!more)
				{
					stack.Pop();
					if (stack.Count == 0) { Stop(); return; }
					continue;
				}
				object y = e.Current;
				if (y is IEnumerator nested) { stack.Push(nested); continue; }
				waiting = y;
				yieldFrame = Time.frameCount;
				if (y is WaitForSeconds ws) resumeAt = Time.time + ws.seconds;
				return;
			}
		}
	}
}
