namespace UnityEditor.iOS.XcodeRalrezo
{
	/// <summary>A GUID as written in a project file, followed by an optional /* comment */.</summary>
	internal static class CommentedGUID
	{
		/// <summary>The GUID at the start of a line such as "ABC /* name */ = {" or "ABC /* name */,".</summary>
		public static string ReadString(string line)
		{
			string s = line.Trim();
			int end = 0;
			while (end < s.Length && !char.IsWhiteSpace(s[end]) && s[end] != ',' && s[end] != ';' && s[end] != '/' && s[end] != '=')
				end++;
			return s.Substring(0, end);
		}
	}
}
