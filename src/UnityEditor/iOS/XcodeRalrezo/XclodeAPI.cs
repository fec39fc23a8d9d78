/*
 * Object types for an Xcode project model, built on PBXObjectBase, which holds the guid and the
 * read and write contract. The GUIDListBase subclasses here each name their main guid list and
 * return a table of known property types. Each table is a static SortedDictionary built once in
 * its class's static constructor. Create factories give a new object a guid from PBXGUID.Generate,
 * its isa and other fixed properties, and an empty main list. The buildConfig, children and file
 * properties all return the base's mainList.
 */
#region Xcode Api
using System.IO;
using System.Collections.Generic;

namespace UnityEditor.iOS.XcodeRalrezo
{
	internal abstract class PBXObjectBase
	{
		public string guid;
	
		public abstract void WriteToSection (TextWriter sw, GUIDToCommentMap comments);
		
		protected abstract void ReadFromSectionImpl (string curLine, TextReader srs);
		
		public void ReadFromSection (string curLine, TextReader sr)
		{
		    // The guid is read from the current line first, so it is already set when the subclass
		    // parses the rest of the section.
		    guid = CommentedGUID.ReadString (curLine);
		    ReadFromSectionImpl (curLine, sr);
		}
	} // PBXObjectBase

	internal class XCConfigurationList : GUIDListBase
	{
		public static XCConfigurationList Create () {
			XCConfigurationList res = new XCConfigurationList ();
			
			res.guid = PBXGUID.Generate ();
			res.m_Properties ["isa"] = "XCConfigurationList";
			res.m_ListProperties ["buildConfigurations"] = new List<string> ();
			// Create stores this value, though the known-property table lists only isa and
			// buildConfigurations.
			res.m_Properties ["defaultConfigurationIsVisible"] = "0";
			
			return res;
		}
		
		public List<string> buildConfig {
			get { return mainList; }
		}
			
		private static SortedDictionary<string,PropertyType> knownProps;
		static XCConfigurationList () {
			knownProps = new SortedDictionary<string,PropertyType> () {
				{ "isa", PropertyType.Regular },
				{ "buildConfigurations", PropertyType.CommentedGuidList },
			};
		}
		
		protected override string mainListName {
			get { return "buildConfigurations"; }
        }

        protected override SortedDictionary<string, PropertyType> knownProperties
		{
			get { return knownProps; }
        }
    } // XCConfigurationList

	internal class PBXGroup : GUIDListBase
	{		
		public static PBXGroup Create (string name) {
			PBXGroup res = new PBXGroup ();
		
			res.guid = PBXGUID.Generate ();
			res.m_Properties ["isa"] = "PBXGroup";
			// Create stores the given name under path, not name.
			res.m_Properties ["path"] = name;
			res.m_Properties ["sourceTree"] = "<group>";
			res.m_ListProperties ["children"] = new List<string> ();
			
			return res;
		}
		
		public List<string> children {
			get { return mainList; }
		}
			
		public string name {
			// Prefers path over name and returns null when neither is set.
			get {
				if (m_Properties.ContainsKey ("path"))
					return m_Properties ["path"];
				if (m_Properties.ContainsKey ("name"))
					return m_Properties ["name"];
				return null;
			}
			// Always writes name, and writes path only if it already exists: after Create("Foo"),
			// setting name to "Bar" sets both path and name to "Bar".
			set {
				if (m_Properties.ContainsKey ("path"))
					m_Properties ["path"] = value;
				m_Properties ["name"] = value;
			}
		}
			
		private static SortedDictionary<string,PropertyType> knownProps;
		static PBXGroup () {
			knownProps = new SortedDictionary<string, PropertyType> () {
				{ "isa", PropertyType.Regular },
				{ "name", PropertyType.Regular },
				{ "children", PropertyType.CommentedGuidList },
				{ "path", PropertyType.Regular },
				{ "sourceTree", PropertyType.Regular }
            };			
		}
		
        protected override string mainListName
        {
            get { return "children"; }
        }

        protected override SortedDictionary<string, PropertyType> knownProperties
        {
            get { return knownProps; }
        }
    } // PBXGroup

	/// <summary>
	/// Inherits PBXGroup's factory, list and property table without change.
	/// </summary>
	internal class PBXVariantGroup : PBXGroup
	{
		public PBXVariantGroup ()
		{
		}
	}
	
	/// <summary>
	/// Has no Create of its own; its main list is files.
	/// </summary>
	internal class FileGUIDListBase : GUIDListBase
	{
		private static SortedDictionary<string,PropertyType> knownProps;
		static FileGUIDListBase () {
			knownProps = new SortedDictionary<string, PropertyType> () {
				{ "isa", PropertyType.Regular },
				{ "buildActionMask", PropertyType.Regular },
				{ "files", PropertyType.CommentedGuidList },
				{ "runOnlyForDeploymentPostprocessing", PropertyType.Regular },
            };
		}

        protected override string mainListName
        {
            get { return "files"; }
        }

        protected override SortedDictionary<string, PropertyType> knownProperties
        {
            get { return knownProps; }
        }

        public List<string> file {
			get { return mainList; }
		}
    } // FileGUIDListBase
}
#endregion
