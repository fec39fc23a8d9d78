/*
 * Per-sticker data extending Objective. StickerBehaviour saves the panel slot into the hidden
 * fields at drag start, and rangeToPlace is measured in viewport units.
 */
using Belsadex.Bravetor.Activities.Games;
using System;
using UnityEngine;
using UnityEngine.UI;

[Serializable]
public class StickerElement : Objective
{
    public Sprite sprite;
    public Image placedImage;
    public Image shapeImage;

    [HideInInspector]
    public int containerOrder;
    [HideInInspector]
    public Vector2 containerPosition;
    [HideInInspector]
    public Vector2 containerSize;

    public float rangeToPlace = 0.1f;
}
