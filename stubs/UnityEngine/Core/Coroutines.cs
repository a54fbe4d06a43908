// Stand-in for the engine's coroutines and yield instructions: null, WaitForSeconds (scaled time), WaitForFixedUpdate,
// WaitForEndOfFrame, WWW, AsyncOperation and nested coroutines; they end with their object.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine {
	public class YieldInstruction { }

	public sealed class WaitForSeconds : YieldInstruction {
		internal float seconds;
		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}
	public sealed class WaitForFixedUpdate : YieldInstruction { }
	public sealed class WaitForEndOfFrame : YieldInstruction { }

	public sealed class Coroutine : YieldInstruction {
		internal MonoBehaviour owner;
		internal string methodName;
		internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
		internal object waitingFor;
		internal float resumeTime;
		internal int yieldFrame;
		internal bool finished;
	}

	enum Phase { Update, Fixed, EndOfFrame }

	static class Coroutines {
		internal static readonly List<Coroutine> all = new List<Coroutine>();

		internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine, string methodName) {
			if (routine == null) return null;
			Coroutine c = new Coroutine { owner = owner, methodName = methodName };
			c.stack.Push(routine);
			if (owner.coroutines == null) owner.coroutines = new List<Coroutine>();
			owner.coroutines.Add(c);
			all.Add(c);
			Advance(c);
			return c;
		}

		internal static void Stop(MonoBehaviour owner, Predicate<Coroutine> which) {
			if (owner.coroutines == null) return;
			foreach (Coroutine c in owner.coroutines.ToArray()) if (which(c)) Finish(c);
		}

		internal static void StopAll(Component owner) {
			if (owner.coroutines == null) return;
			foreach (Coroutine c in owner.coroutines.ToArray()) Finish(c);
		}

		static void Finish(Coroutine c) {
			c.finished = true;
			c.owner.coroutines?.Remove(c);
			all.Remove(c);
		}

		static void Advance(Coroutine c) {
			while (!c.finished) {
				IEnumerator top = c.stack.Peek();
				bool more;
				try {
					more = top.MoveNext();
				} catch (Exception e) {
					Debug.LogException(e);
					Finish(c);
					return;
				}
				if (c.finished) return;
				if (!more) {
					c.stack.Pop();
					if (c.stack.Count == 0) Finish(c);
					continue;
				}
				object y = top.Current;
				if (y is IEnumerator nested) { c.stack.Push(nested); continue; }
				c.waitingFor = y;
				c.yieldFrame = Time.frameCount;
				if (y is WaitForSeconds w) c.resumeTime = Time.time + w.seconds;
				return;
			}
		}

		static bool Ready(Coroutine c, Phase phase) {
			object y = c.waitingFor;
			if (y is WaitForFixedUpdate) return phase == Phase.Fixed;
			if (y is WaitForEndOfFrame) return phase == Phase.EndOfFrame;
			if (phase != Phase.Update) return false;
			if (y is WaitForSeconds) return Time.time >= c.resumeTime;
			if (y is WWW www) return www.isDone;
			if (y is AsyncOperation op) return op.isDone;
			if (y is Coroutine other) return other.finished;
			return Time.frameCount > c.yieldFrame;
		}

		internal static void Resume(Phase phase) {
			foreach (Coroutine c in all.ToArray()) {
				if (c.finished || !Ready(c, phase)) continue;
				if (c.owner.destroyed || !c.owner.gameObject.activeInHierarchy) { Finish(c); continue; }
				Advance(c);
			}
		}
	}
}
