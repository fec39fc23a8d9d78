using System.Collections.Generic;
using System.IO;

namespace UnityEditor.iOS.XcodeRalrezo
{
	/// <summary>
	/// A project object made of plain properties ("key = value;") and GUID lists
	/// ("key = ( GUID /* c */, ... );"), one of which is its main list.
	/// </summary>
	internal abstract class GUIDListBase : PBXObjectBase
	{
		public Dictionary<string, string> m_Properties = new Dictionary<string, string>();
		public Dictionary<string, List<string>> m_ListProperties = new Dictionary<string, List<string>>();

		protected abstract string mainListName { get; }
		protected abstract SortedDictionary<string, PropertyType> knownProperties { get; }

		public List<string> mainList
		{
			get
			{
				List<string> list;
				if (!m_ListProperties.TryGetValue(mainListName, out list))
				{
					list = new List<string>();
					m_ListProperties[mainListName] = list;
				}
				return list;
			}
		}

		/// <summary>
		/// Writes the object with "isa" first, then every property in name order.
		/// </summary>
		public override void WriteToSection(TextWriter sw, GUIDToCommentMap comments)
		{
			sw.WriteLine("\t\t" + comments.Write(guid) + " = {");
			if (m_Properties.ContainsKey("isa"))
				sw.WriteLine("\t\t\tisa = " + Quote(m_Properties["isa"]) + ";");
			SortedSet<string> names = new SortedSet<string>(m_Properties.Keys);
			names.UnionWith(m_ListProperties.Keys);
			foreach (string name in names)
			{
				if (name == "isa")
					continue;
				List<string> list;
				if (m_ListProperties.TryGetValue(name, out list))
				{
					sw.WriteLine("\t\t\t" + name + " = (");
					foreach (string item in list)
						sw.WriteLine("\t\t\t\t" + comments.Write(item) + ",");
					sw.WriteLine("\t\t\t);");
				}
				else
				{
					sw.WriteLine("\t\t\t" + name + " = " + Quote(m_Properties[name]) + ";");
				}
			}
			sw.WriteLine("\t\t};");
		}

		/// <summary>
		/// Reads the lines after "GUID /* c */ = {" up to the closing "};". A list property is read
		/// as a GUID list when knownProperties says so or when it spans lines.
		/// </summary>
		protected override void ReadFromSectionImpl(string curLine, TextReader sr)
		{
			string line;
			while ((line = sr.ReadLine()) != null)
			{
				line = line.Trim();
				if (line.StartsWith("};"))
					break;
				int eq = line.IndexOf('=');
				if (eq < 0)
					continue;
				string name = line.Substring(0, eq).Trim();
				string value = line.Substring(eq + 1).Trim();
				PropertyType type;
				bool isList = value.StartsWith("(") || (knownProperties.TryGetValue(name, out type) && type == PropertyType.CommentedGuidList);
				if (isList)
				{
					List<string> list = new List<string>();
					if (!value.StartsWith("()") && !value.EndsWith(");"))
					{
						string item;
						while ((item = sr.ReadLine()) != null)
						{
							item = item.Trim();
							if (item.StartsWith(");"))
								break;
							string id = CommentedGUID.ReadString(item);
							if (id.Length > 0)
								list.Add(id);
						}
					}
					m_ListProperties[name] = list;
				}
				else
				{
					m_Properties[name] = Unquote(value.TrimEnd(';').Trim());
				}
			}
		}

		private static string Quote(string value)
		{
			if (value == null)
				return "\"\"";
			foreach (char c in value)
			{
				if (!char.IsLetterOrDigit(c) && c != '_' && c != '.' && c != '/')
					return "\"" + value.Replace("\\", "\\\\").Replace("\"", "\\\"") + "\"";
			}
			return value.Length == 0 ? "\"\"" : value;
		}

		private static string Unquote(string value)
		{
			if (value.Length >= 2 && value[0] == '"' && value[value.Length - 1] == '"')
				return value.Substring(1, value.Length - 2).Replace("\\\"", "\"").Replace("\\\\", "\\");
			return value;
		}
	}
}
