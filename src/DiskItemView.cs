/*
 * Empty component with no members; it adds no behaviour to its object.
 */
using UnityEngine;
using UnityEngine.UI;

public class DiskItemView : MonoBehaviour
{
}
