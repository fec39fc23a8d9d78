using System;

namespace UnityEditor.iOS.XcodeRalrezo
{
	/// <summary>Object ids of an Xcode project: 24 upper-case hex digits.</summary>
	internal static class PBXGUID
	{
		public static string Generate()
		{
			return Guid.NewGuid().ToString("N").Substring(8).ToUpperInvariant();
		}
	}
}
