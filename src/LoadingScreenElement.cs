/*
 * Holds the icon, label and background references for one loading-screen word entry.
 */
using SVGImporter;
using UnityEngine;
using UnityEngine.UI;

public class LoadingScreenElement : MonoBehaviour
{
	public Image icon;

	public Text text;

	public SVGImage background;
}
