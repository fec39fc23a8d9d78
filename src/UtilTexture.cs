/*
 * Static helpers that set renderer alpha, build or clear solid-colour textures, copy textures, and
 * pick a rounded-corner texture whose size is scaled from a 1024x768 reference screen.
 */
using UnityEngine;

public class UtilTexture
{
	public UtilTexture()
	{
	}

	public static void changeRenderAlpha(GameObject o, float alpha)
	{
		// If the object itself has a MeshRenderer, only that one changes. Otherwise each
		// descendant MeshRenderer is handled through recursion.
		MeshRenderer component = o.GetComponent<MeshRenderer>();
		if (component != null)
		{
			// Reading Renderer.material gives this renderer its own material instance, so shared
			// materials are left unchanged.
			Color color = component.material.color;
			color.a = alpha;
			component.material.color = color;
			return;
		}
		MeshRenderer[] componentsInChildren = o.GetComponentsInChildren<MeshRenderer>();
		foreach (MeshRenderer rend in componentsInChildren)
		{
			UtilTexture.changeRenderAlpha(rend.gameObject, alpha);
		}
	}

	public static void changeSpriteRenderAlpha(GameObject o, float alpha)
	{
		SpriteRenderer component = o.GetComponent<SpriteRenderer>();
		if (component != null)
		{
			Color color = component.material.color;
			color.a = alpha;
			component.material.color = color;
		}
		SpriteRenderer[] componentsInChildren = o.GetComponentsInChildren<SpriteRenderer>();
		foreach (SpriteRenderer rend in componentsInChildren)
		{
			// Only the object itself is skipped. Each child's recursive call repeats its own
			// descendants, so nested sprites are set several times, always to the same alpha.
			if (!(rend.gameObject == o))
			{
				UtilTexture.changeSpriteRenderAlpha(rend.gameObject, alpha);
			}
		}
	}

	public static Texture2D makeTexture(Color color, int x, int y)
	{
		Texture2D texture2D = new Texture2D(x, y);
		for (int i = 0; i < x; i++)
		{
			for (int j = 0; j < y; j++)
			{
				texture2D.SetPixel(i, j, color);
			}
		}
		// Apply uploads the pixels. clearTexture and copyTexture do not call it, so their callers
		// must do so before the GPU sees the change.
		texture2D.Apply();
		texture2D.wrapMode = TextureWrapMode.Clamp;
		return texture2D;
	}

	public static Texture2D clearTexture(Texture2D texture)
	{
		for (int i = 0; i < texture.width; i++)
		{
			for (int j = 0; j < texture.height; j++)
			{
				texture.SetPixel(i, j, Color.clear);
			}
		}
		return texture;
	}

	public static Texture2D copyTexture(Texture2D texture)
	{
		Texture2D texture2D = new Texture2D(texture.width, texture.height, texture.format, false);
		texture2D.SetPixels(texture.GetPixels());
		return texture2D;
	}

	public static Texture2D getTextureCorners(int pixelCornerInIpad, bool top, bool basedOnWidth = true)
	{
		// Scales by screen width over 1024, or height over 768. For example, 16 px on a 2048-wide
		// screen gives 32.
		float scaledSize = (float)pixelCornerInIpad * (((!basedOnWidth) ? ((float)Screen.height) : ((float)Screen.width)) / ((!basedOnWidth) ? 768f : 1024f));
		// Rounds to a multiple of 8 and then clamps to 4–64, so 32 stays 32, 2 rounds to 0 and
		// becomes 4, and 100 becomes 64.
		int cornerSize = Mathf.RoundToInt(scaledSize / 8f) * 8;
		if (cornerSize < 4)
		{
			cornerSize = 4;
		}
		else if (cornerSize > 64)
		{
			cornerSize = 64;
		}
		// The result is a path such as "RoundedCorners/Top/32".
		return Resources.Load<Texture2D>(string.Concat(new object[]
		{
			"RoundedCorners/",
			(!top) ? "Down" : "Top",
			"/",
			cornerSize
		}));
	}
}
