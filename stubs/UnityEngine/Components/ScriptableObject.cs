// Stand-in for ScriptableObject: a plain asset object; CreateInstance runs its Awake and OnEnable.
using System;
using System.Reflection;

namespace UnityEngine
{
	public class ScriptableObject : Object
	{
		public ScriptableObject() { }

		public static T CreateInstance<T>() where T : ScriptableObject { return (T)CreateInstance(typeof(T)); }
		public static ScriptableObject CreateInstance(string className)
		{
			foreach (Assembly a in AppDomain.CurrentDomain.GetAssemblies())
			{
				Type t = a.GetType(className, false);
				if (t != null && typeof(ScriptableObject).IsAssignableFrom(t)) return CreateInstance(t);
			}
			return null;
		}
		public static ScriptableObject CreateInstance(Type type)
		{
			if (type == null || !typeof(ScriptableObject).IsAssignableFrom(type) || type.IsAbstract) return null;
			ScriptableObject o = (ScriptableObject)Activator.CreateInstance(type, true);
			o.name = "";
			Call(o, "Awake");
			Call(o, "OnEnable");
			return o;
		}

		internal static void Call(object o, string method)
		{
			for (Type t = o.GetType(); t != null && t != typeof(ScriptableObject); t = t.BaseType)
			{
				MethodInfo m = t.GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
				if (m == null) continue;
				// An exception from Awake or OnEnable reaches the caller of CreateInstance here,
				// with its original stack, whereas Unity logs such exceptions instead.
				try { m.Invoke(o, null); }
				catch (TargetInvocationException e) { System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(e.InnerException).Throw(); }
				return;
			}
		}

		public void SetDirty() { }
	}
}
