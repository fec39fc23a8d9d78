using System;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;

/// <summary>
/// Extension methods the app calls on engine, tween and collection types.
/// </summary>
public static class ExtensionMethods
{
	/// <summary>
	/// Shuffles the list in place (Fisher-Yates).
	/// </summary>
	public static void Shuffle<T>(this IList<T> list)
	{
		for (int i = list.Count - 1; i > 0; i--)
		{
			int j = UnityEngine.Random.Range(0, i + 1);
			T value = list[i];
			list[i] = list[j];
			list[j] = value;
		}
	}

	/// <summary>
	/// A random element; the default value for an empty list.
	/// </summary>
	public static T GetRandom<T>(this IList<T> list)
	{
		if (list == null || list.Count == 0)
			return default(T);
		return list[UnityEngine.Random.Range(0, list.Count)];
	}

	/// <summary>
	/// Destroys every child of the transform (at the end of the frame).
	/// </summary>
	public static void DestroyChilds(this Transform transform)
	{
		for (int i = transform.childCount - 1; i >= 0; i--)
		{
			UnityEngine.Object.Destroy(transform.GetChild(i).gameObject);
		}
	}

	/// <summary>
	/// True when every bit of flag is set in flags.
	/// </summary>
	public static bool IsSet<T>(this T flags, T flag) where T : struct, Enum
	{
		long value = Convert.ToInt64(flag);
		return (Convert.ToInt64(flags) & value) == value;
	}

	/// <summary>
	/// Scales up to scale in half the duration and back in the other half.
	/// </summary>
	public static Sequence DOBounce(this Transform transform, Vector2 scale, float duration, Ease ease)
	{
		Vector3 original = transform.localScale;
		Vector3 target = new Vector3(original.x * scale.x, original.y * scale.y, original.z);
		Sequence sequence = DOTween.Sequence();
		sequence.Append(transform.DOScale(target, duration / 2f).SetEase(ease));
		sequence.Append(transform.DOScale(original, duration / 2f).SetEase(ease));
		return sequence;
	}

	/// <summary>
	/// A short shake of the anchored position (a "no" vibration).
	/// </summary>
	public static Sequence DOShakeAnchorPos(this RectTransform rectTransform)
	{
		Sequence sequence = DOTween.Sequence();
		sequence.Append(rectTransform.DOShakeAnchorPos(0.5f, 20f, 20, 90f, false, true));
		return sequence;
	}
}
