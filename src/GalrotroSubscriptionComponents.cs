/*
 * Holds the per-option price, per-month total, trial badge and button texts that the Galrotro
 * controller fills by option index.
 */
using UnityEngine;
using UnityEngine.UI;

public class GalrotroSubscriptionComponents : MonoBehaviour
{
	public GalrotroSubscriptionController _controller;

	public Text[] prices;
	public Text[] time_totals;
	public Text[] trials;
	public Text[] buttonTexts;
}
