/*
 * Shared scene references for subscription screens: the canvas and the sprite the paywall uses for
 * its first feature image.
 */
using UnityEngine;

public class SubscriptionComponents : MonoBehaviour
{
	public Canvas canvas;

	[Header("Images")]
	public Sprite qualityContent;
}
