// Stand-in for UnityEngine.Debug: messages go to the console and to Application.logMessageReceived.
using System;

namespace UnityEngine
{
	public static class Debug
	{
		/// <summary>
		/// This is always true here, whereas Unity reports false in non-development player builds.
		/// </summary>
		public static bool isDebugBuild { get { return true; } }
		public static ILogger unityLogger { get { return Logger.Instance; } }

		internal static void Write(LogType type, string message, string stack)
		{
			if (Engine.LogToConsole)
			{
				string prefix = type == LogType.Log ? "" : "[" + type + "] ";
				Console.WriteLine(prefix + message);
			}
			Application.RaiseLog(message, stack ?? "", type);
		}

		public static void Log(object message) { Write(LogType.Log, ToText(message), null); }
		/// <summary>
		/// The context object is ignored here and in every other overload that takes one, whereas
		/// Unity uses it to select that object when the Editor console entry is clicked.
		/// </summary>
		public static void Log(object message, Object context) { Log(message); }
		public static void LogFormat(string format, params object[] args) { Log(string.Format(format, args)); }
		public static void LogFormat(Object context, string format, params object[] args) { Log(string.Format(format, args)); }
		public static void LogWarning(object message) { Write(LogType.Warning, ToText(message), null); }
		public static void LogWarning(object message, Object context) { LogWarning(message); }
		public static void LogWarningFormat(string format, params object[] args) { LogWarning(string.Format(format, args)); }
		public static void LogWarningFormat(Object context, string format, params object[] args) { LogWarning(string.Format(format, args)); }
		public static void LogError(object message) { Write(LogType.Error, ToText(message), Environment.StackTrace); }
		public static void LogError(object message, Object context) { LogError(message); }
		public static void LogErrorFormat(string format, params object[] args) { LogError(string.Format(format, args)); }
		public static void LogErrorFormat(Object context, string format, params object[] args) { LogError(string.Format(format, args)); }
		public static void LogException(Exception exception) { Write(LogType.Exception, exception == null ? "null" : exception.GetType().Name + ": " + exception.Message, exception == null ? "" : exception.StackTrace); if (Engine.LogToConsole && exception != null) Console.WriteLine(exception.StackTrace); }
		public static void LogException(Exception exception, Object context) { LogException(exception); }
		public static void LogAssertion(object message) { Write(LogType.Assert, ToText(message), Environment.StackTrace); }
		public static void Assert(bool condition) { if (!condition) Write(LogType.Assert, "Assertion failed", Environment.StackTrace); }
		public static void Assert(bool condition, object message) { if (!condition) Write(LogType.Assert, ToText(message), Environment.StackTrace); }
		public static void Assert(bool condition, string message) { if (!condition) Write(LogType.Assert, message, Environment.StackTrace); }
		public static void AssertFormat(bool condition, string format, params object[] args) { if (!condition) Write(LogType.Assert, string.Format(format, args), Environment.StackTrace); }
		/// <summary>
		/// DrawLine, DrawRay and Break do nothing here, whereas Unity draws the lines in the Scene
		/// view and pauses the Editor.
		/// </summary>
		public static void DrawLine(Vector3 start, Vector3 end) { }
		public static void DrawLine(Vector3 start, Vector3 end, Color color) { }
		public static void DrawLine(Vector3 start, Vector3 end, Color color, float duration) { }
		public static void DrawRay(Vector3 start, Vector3 dir) { }
		public static void DrawRay(Vector3 start, Vector3 dir, Color color) { }
		public static void DrawRay(Vector3 start, Vector3 dir, Color color, float duration) { }
		public static void Break() { }

		static string ToText(object message) { return message == null ? "Null" : message.ToString(); }
	}

	public interface ILogger
	{
		bool logEnabled { get; set; }
		void Log(object message);
		void Log(LogType logType, object message);
	}

	internal sealed class Logger : ILogger
	{
		internal static readonly Logger Instance = new Logger();
		public bool logEnabled { get; set; } = true;
		public void Log(object message) { if (logEnabled) Debug.Log(message); }
		public void Log(LogType logType, object message) { if (logEnabled) Debug.Write(logType, message == null ? "Null" : message.ToString(), null); }
	}
}
