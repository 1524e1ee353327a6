// Stand-in for Unity's engine (not Unity's code): message dispatch by method name.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	internal static class Messages
	{
		static readonly Dictionary<(Type, string), MethodInfo> cache = new Dictionary<(Type, string), MethodInfo>();
		const BindingFlags Flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

		internal static MethodInfo Find(Type type, string name)
		{
			if (cache.TryGetValue((type, name), out MethodInfo found)) return found;
			for (Type t = type; t != null && t != typeof(Component); t = t.BaseType)
			{
				foreach (MethodInfo m in t.GetMethods(Flags))
					if (m.Name == name && m.GetParameters().Length <= 1 && (found == null || m.GetParameters().Length < found.GetParameters().Length)) found = m;
				if (found != null) break;
			}
			cache[(type, name)] = found;
			return found;
		}

		internal static object Call(Component target, MethodInfo m, object value, bool hasValue)
		{
			if (m == null) return null;
			ParameterInfo[] ps = m.GetParameters();
			object[] args = new object[ps.Length];
			if (ps.Length == 1)
				args[0] = hasValue ? value : (ps[0].ParameterType.IsValueType ? Activator.CreateInstance(ps[0].ParameterType) : null);
			try { return m.Invoke(target, args); }
			catch (TargetInvocationException e)
			{
				Debug.LogError(e.InnerException.GetType().Name + ": " + e.InnerException.Message + " in " + target.GetType().Name + "." + m.Name + "\n" + e.InnerException.StackTrace);
				return null;
			}
		}

		/// <summary>Calls the method on every script of the object; IEnumerator results start as coroutines.</summary>
		internal static bool Deliver(GameObject go, string name, object value, bool hasValue)
		{
			bool any = false;
			foreach (Component c in go.components.ToArray())
			{
				if (c.destroyed || !(c is MonoBehaviour)) continue;
				MethodInfo m = Find(c.GetType(), name);
				if (m == null) continue;
				any = true;
				object r = Call(c, m, value, hasValue);
				if (r is IEnumerator e) Coroutines.Start((MonoBehaviour)c, e, name);
			}
			return any;
		}

		internal static void Send(GameObject go, string name, object value, bool hasValue, SendMessageOptions options)
		{
			bool any = go.activeInHierarchy && Deliver(go, name, value, hasValue);
			if (!any && options == SendMessageOptions.RequireReceiver)
				Debug.LogError("SendMessage " + name + " has no receiver!");
		}
	}
}
