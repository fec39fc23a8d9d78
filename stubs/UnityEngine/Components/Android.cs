// Stand-in for Unity's Java bridge (AndroidJavaObject, AndroidJavaClass, AndroidJavaProxy, AndroidJavaException): there is no device, so every call does nothing and answers a plain default.
using System;

namespace UnityEngine
{
	public class AndroidJavaObject : IDisposable
	{
		readonly string m_ClassName;

		public AndroidJavaObject(string className, params object[] args) { m_ClassName = className; }
		internal AndroidJavaObject(string className, bool blank) { m_ClassName = className; }

		// Stand-in only: the Java class this object stands for.
		public string className { get { return m_ClassName; } }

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

		public void Call(string methodName, params object[] args) { }
		public T Call<T>(string methodName, params object[] args) { return Answer<T>(m_ClassName + "." + methodName); }
		public void CallStatic(string methodName, params object[] args) { }
		public T CallStatic<T>(string methodName, params object[] args) { return Answer<T>(m_ClassName + "." + methodName); }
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
