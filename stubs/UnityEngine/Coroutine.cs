// Stand-in for Unity's engine (not Unity's code): coroutines, yield instructions and invokes.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class YieldInstruction { }
	public sealed class WaitForSeconds : YieldInstruction
	{
		internal float seconds;
		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}
	public sealed class WaitForFixedUpdate : YieldInstruction { }
	public sealed class WaitForEndOfFrame : YieldInstruction { }

	public sealed class Coroutine : YieldInstruction
	{
		internal MonoBehaviour owner;
		internal IEnumerator routine;
		internal string methodName;
		internal bool done;
		internal int resumeFrame;
		internal float resumeTime = -1;
		internal int phase; // 0 frame, 1 fixed step, 2 end of frame
		internal Coroutine waitFor;
	}

	internal static class Coroutines
	{
		internal static List<Coroutine> running = new List<Coroutine>();
		internal class Invocation { public MonoBehaviour owner; public string methodName; public float time, rate; }
		internal static List<Invocation> invokes = new List<Invocation>();

		internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine, string name)
		{
			Coroutine c = new Coroutine { owner = owner, routine = routine, methodName = name };
			// An inactive or destroyed owner gets a coroutine marked done, without a step run and
			// without a message, where Unity logs an error for an inactive game object.
			if (owner.destroyed || !owner.gameObject.activeInHierarchy) { c.done = true; return c; }
			Step(c);
			if (!c.done) running.Add(c);
			return c;
		}

		static void Step(Coroutine c)
		{
			bool more;
			try { more = c.routine.MoveNext(); }
			catch (Exception e)
			{
				Debug.LogError(e.GetType().Name + ": " + e.Message + " in coroutine of " + c.owner.GetType().Name + "\n" + e.StackTrace);
				more = false;
			}
			if (!more || c.done) { c.done = true; running.Remove(c); return; }
			object y = c.routine.Current;
			c.phase = 0; c.resumeTime = -1; c.waitFor = null;
			c.resumeFrame = Time.frameCount + 1;
			if (y is WaitForSeconds w) c.resumeTime = Time.time + w.seconds;
			else if (y is WaitForFixedUpdate) c.phase = 1;
			else if (y is WaitForEndOfFrame) c.phase = 2;
			else if (y is Coroutine other && !other.done) c.waitFor = other;
		}

		/// <summary>Resumes what waits on this phase: 0 after Update, 1 after a fixed step, 2 at the end of the frame.</summary>
		internal static void Resume(int phase)
		{
			foreach (Coroutine c in running.ToArray())
			{
				if (c.done || !running.Contains(c) || c.phase != phase) continue;
				if (c.owner.destroyed || !c.owner.gameObject.activeInHierarchy) { c.done = true; running.Remove(c); continue; }
				if (c.waitFor != null) { if (!c.waitFor.done) continue; }
				else if (c.resumeTime >= 0) { if (Time.time < c.resumeTime) continue; }
				else if (phase == 0 && Time.frameCount < c.resumeFrame) continue;
				Step(c);
			}
		}

		internal static void Stop(MonoBehaviour owner, Predicate<Coroutine> which)
		{
			foreach (Coroutine c in running.ToArray())
				if (c.owner == (object)owner && which(c)) { c.done = true; running.Remove(c); }
		}

		internal static void AddInvoke(MonoBehaviour owner, string name, float time, float rate)
		{
			invokes.Add(new Invocation { owner = owner, methodName = name, time = Time.time + time, rate = rate });
		}

		internal static void RunInvokes()
		{
			foreach (Invocation i in invokes.ToArray())
			{
				if (!invokes.Contains(i) || Time.time < i.time) continue;
				if (i.owner.destroyed) { invokes.Remove(i); continue; }
				if (i.rate > 0) i.time += i.rate; else invokes.Remove(i);
				if (i.owner.gameObject.activeInHierarchy)
				{
					object r = Messages.Call(i.owner, Messages.Find(i.owner.GetType(), i.methodName), null, false);
					if (r is IEnumerator e) Start(i.owner, e, i.methodName);
				}
			}
		}
	}
}
