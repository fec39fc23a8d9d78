using System.Collections.Generic;

namespace UnityEditor.iOS.XcodeRalrezo
{
	/// <summary>The comment written after each GUID in the project file (usually the object's name).</summary>
	internal class GUIDToCommentMap
	{
		private readonly Dictionary<string, string> m_comments = new Dictionary<string, string>();

		/// <summary>The comment of a GUID, or null when it has none.</summary>
		public string this[string guid]
		{
			get
			{
				string comment;
				return m_comments.TryGetValue(guid, out comment) ? comment : null;
			}
			set { m_comments[guid] = value; }
		}

		/// <summary>"GUID /* comment */", or the bare GUID when it has no comment.</summary>
		public string Write(string guid)
		{
			string comment = this[guid];
			return string.IsNullOrEmpty(comment) ? guid : guid + " /* " + comment + " */";
		}
	}
}
