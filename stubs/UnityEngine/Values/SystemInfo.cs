// Stand-in for UnityEngine.SystemInfo: a fixed stand-in device; its unique id is stable per persistent data path.
using System;
using System.Security.Cryptography;
using System.Text;

namespace UnityEngine
{
	public static class SystemInfo
	{
		public const string unsupportedIdentifier = "n/a";

		public static string deviceUniqueIdentifier
		{
			get
			{
				byte[] hash = MD5.HashData(Encoding.UTF8.GetBytes("stand-in device:" + (Engine.PersistentDataPath ?? "")));
				return Convert.ToHexString(hash).ToLowerInvariant();
			}
		}

		public static string deviceModel { get { return "StandIn Tablet"; } }
		public static string deviceName { get { return "Stand-in device"; } }
		public static DeviceType deviceType { get { return DeviceType.Handheld; } }

		public static string operatingSystem
		{
			get { return Engine.Platform == RuntimePlatform.IPhonePlayer ? "iOS 12.1" : "Android OS 9 / API-28 (stand-in)"; }
		}

		/// <summary>
		/// A fixed value here, where Unity reports the device's memory in megabytes; the sensor
		/// flags below are fixed true too.
		/// </summary>
		public static int systemMemorySize { get { return 2048; } }
		public static int graphicsMemorySize { get { return 512; } }
		public static int processorCount { get { return Environment.ProcessorCount; } }
		public static string processorType { get { return "ARM64 (stand-in)"; } }
		public static bool supportsGyroscope { get { return true; } }
		public static bool supportsAccelerometer { get { return true; } }
	}
}
