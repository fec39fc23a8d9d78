/*
 * Empty marker attribute with no data; any behaviour comes from code that looks for it.
 */
using UnityEngine;

public class ReadOnlyAttribute : PropertyAttribute
{
}
