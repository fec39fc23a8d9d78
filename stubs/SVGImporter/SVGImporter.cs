// Stand-in for SVG Importer (SVGImporter.SVGAsset, SVGImage, SVGRenderer): components holding their vector graphics asset.
using UnityEngine;
using UnityEngine.UI;

namespace SVGImporter
{
	public class SVGAsset : ScriptableObject
	{
		public float width = 100f, height = 100f;
	}

	public class SVGImage : MaskableGraphic
	{
		public SVGAsset vectorGraphics;
		public bool preserveAspect;
	}

	public class SVGRenderer : MonoBehaviour
	{
		public SVGAsset vectorGraphics;
		public Color color = new Color(1f, 1f, 1f, 1f);
		public int sortingOrder;
	}
}
