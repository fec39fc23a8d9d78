/*
 * Property attribute for fields; the optional constructor argument is kept in enumName.
 */
using UnityEngine;

public class EnumFlagAttribute : PropertyAttribute {
	public EnumFlagAttribute() { }
	
	public EnumFlagAttribute(string name) {
		enumName = name;
	}
	
	public string enumName;
}
