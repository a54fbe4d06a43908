// Stand-in for the engine's message dispatch: the most derived method of a name, of any access, with or without its parameter.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine {
	static class Messages {
		static readonly Dictionary<(Type, string), MethodInfo> cache = new Dictionary<(Type, string), MethodInfo>();

		internal static MethodInfo Find(Type type, string name) {
			MethodInfo found;
			if (cache.TryGetValue((type, name), out found)) return found;
			for (Type t = type; t != null && found == null; t = t.BaseType) {
				foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)) {
					if (m.Name != name || m.GetParameters().Length > 1 || m.IsGenericMethodDefinition) continue;
					if (found == null || m.GetParameters().Length == 0) found = m;
				}
			}
			cache[(type, name)] = found;
			return found;
		}

		internal static bool Has(object target, string name) { return Find(target.GetType(), name) != null; }

		// Calls the method and returns what it returned; null when there is none or it threw.
		internal static object Call(object target, string name, object value) {
			MethodInfo m = Find(target.GetType(), name);
			if (m == null) return null;
			ParameterInfo[] ps = m.GetParameters();
			object[] args = ps.Length == 0 ? null : new object[] { value ?? (ps[0].ParameterType.IsValueType ? Activator.CreateInstance(ps[0].ParameterType) : null) };
			try {
				return m.Invoke(target, args);
			} catch (TargetInvocationException e) {
				Debug.LogException(e.InnerException);
			} catch (ArgumentException e) {
				Debug.LogError("Failed to call function " + name + " of class " + target.GetType().Name + ": " + e.Message);
			}
			return null;
		}

		// Sends a message; a method that returns an enumerator runs as a coroutine.
		internal static bool Send(object target, string name, object value, bool startCoroutines) {
			if (Find(target.GetType(), name) == null) return false;
			object result = Call(target, name, value);
			if (startCoroutines && result is IEnumerator routine && target is MonoBehaviour mb) Coroutines.Start(mb, routine, null);
			return true;
		}
	}
}
