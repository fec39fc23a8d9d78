// Stand-in for Unity's Java bridge (AndroidJavaObject, AndroidJavaClass, AndroidJavaProxy, AndroidJavaException): there is no device, so a call reaches the stand-in of its Java class if one is registered, else does nothing and answers a plain default.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class AndroidJavaObject : IDisposable
	{
		readonly string m_ClassName;

		public AndroidJavaObject(string className, params object[] args) { m_ClassName = className; }
		internal AndroidJavaObject(string className, bool blank) { m_ClassName = className; }

		// Stand-in only: the Java class this object stands for.
		public string className { get { return m_ClassName; } }

		// Stand-in only: Java class name -> the SDK stand-in that answers its calls (method name, arguments -> answer).
		public static readonly Dictionary<string, Func<string, object[], object>> StandIn_Classes = new Dictionary<string, Func<string, object[], object>>();

		// The registered stand-in's answer to a call, or the plain default.
		T Invoke<T>(string methodName, object[] args)
		{
			Func<string, object[], object> handler;
			if (!StandIn_Classes.TryGetValue(m_ClassName, out handler)) return Answer<T>(m_ClassName + "." + methodName);
			object r = handler(methodName, args);
			return r is T ? (T)r : Answer<T>(m_ClassName + "." + methodName);
		}

		// The answer to any call: "" for a string, an empty array, a blank object for a Java object, else default(T).
		internal static T Answer<T>(string className)
		{
			Type t = typeof(T);
			if (t == typeof(string)) return (T)(object)string.Empty;
			if (t.IsArray) return (T)(object)Array.CreateInstance(t.GetElementType(), 0);
			if (t == typeof(AndroidJavaClass)) return (T)(object)new AndroidJavaClass(className);
			if (t == typeof(AndroidJavaObject)) return (T)(object)new AndroidJavaObject(className, true);
			return default(T);
		}

		public void Call(string methodName, params object[] args) { Invoke<object>(methodName, args); }
		public T Call<T>(string methodName, params object[] args) { return Invoke<T>(methodName, args); }
		public void CallStatic(string methodName, params object[] args) { Invoke<object>(methodName, args); }
		public T CallStatic<T>(string methodName, params object[] args) { return Invoke<T>(methodName, args); }
		public T Get<T>(string fieldName) { return Answer<T>(m_ClassName + "." + fieldName); }
		public void Set<T>(string fieldName, T val) { }
		public T GetStatic<T>(string fieldName) { return Answer<T>(m_ClassName + "." + fieldName); }
		public void SetStatic<T>(string fieldName, T val) { }
		public IntPtr GetRawObject() { return IntPtr.Zero; }
		public IntPtr GetRawClass() { return IntPtr.Zero; }
		public void Dispose() { }
	}

	public class AndroidJavaClass : AndroidJavaObject
	{
		public AndroidJavaClass(string className) : base(className, true) { }
	}

	public class AndroidJavaProxy
	{
		public readonly AndroidJavaClass javaInterface;
		public AndroidJavaProxy(string javaInterface) { this.javaInterface = new AndroidJavaClass(javaInterface); }
		public AndroidJavaProxy(AndroidJavaClass javaInterface) { this.javaInterface = javaInterface; }
		public virtual AndroidJavaObject Invoke(string methodName, object[] args) { return null; }
		public virtual AndroidJavaObject Invoke(string methodName, AndroidJavaObject[] javaArgs) { return null; }
	}

	public sealed class AndroidJavaException : Exception
	{
		readonly string m_JavaStackTrace;
		public AndroidJavaException(string message, string javaStackTrace) : base(message) { m_JavaStackTrace = javaStackTrace; }
		public override string StackTrace { get { return m_JavaStackTrace + base.StackTrace; } }
	}
}
