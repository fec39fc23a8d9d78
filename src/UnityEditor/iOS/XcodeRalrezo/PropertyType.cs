namespace UnityEditor.iOS.XcodeRalrezo
{
	/// <summary>How a property of a project object is written: a plain value or a list of commented GUIDs.</summary>
	internal enum PropertyType
	{
		Regular,
		CommentedGuidList
	}
}
