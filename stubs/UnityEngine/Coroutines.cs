// Stand-in for the Unity engine's coroutines and yield instructions (Coroutine, WaitForSeconds, AsyncOperation), stepped by the engine's frame loop.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class YieldInstruction { }

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal readonly float seconds;
		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}

	public class AsyncOperation : YieldInstruction
	{
		/// <summary>
		/// Done from creation unless set otherwise, and progress is only 0 or 1, whereas Unity's
		/// operations can finish frames later and report fractional progress.
		/// </summary>
		public bool isDone { get; internal set; } = true;
		public float progress => isDone ? 1f : 0f;
	}

	// One running coroutine; a yielded IEnumerator runs nested inside it, so stopping this stops that too.
	public sealed class Coroutine : YieldInstruction
	{
		internal readonly MonoBehaviour owner;
		internal readonly string methodName;
		readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
		object waitOn;
		double waitUntil;
		internal int lastFrame = -1;
		internal bool done;

		internal Coroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
		{
			this.owner = owner;
			this.methodName = methodName;
			stack.Push(routine);
		}

		internal bool Ready => lastFrame != Engine.frame && waitOn switch
		{
			WaitForSeconds => Engine.time + 1e-6 >= waitUntil,
			Coroutine c => c.done,
			WWW w => w.isDone,
			AsyncOperation a => a.isDone,
			_ => true,
		};

		internal void Step()
		{
			lastFrame = Engine.frame;
			while (stack.Count > 0)
			{
				IEnumerator top = stack.Peek();
				bool moved;
				try { moved = top.MoveNext(); }
				catch (Exception e) { Debug.LogException(e); break; }
				if (done) return;
				if (!moved) { stack.Pop(); continue; }
				waitOn = top.Current;
				if (waitOn is IEnumerator nested) { stack.Push(nested); continue; }
				if (waitOn is WaitForSeconds s) waitUntil = Engine.time + s.seconds;
				return;
			}
			Stop();
		}

		internal void Stop()
		{
			done = true;
			stack.Clear();
			waitOn = null;
		}
	}
}
