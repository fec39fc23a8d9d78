/*
 * Pairs a minimum and maximum float into one serializable range value.
 */
using UnityEngine;

[System.Serializable]
public struct Limit{
    public float min;
    public float max;

    /// <summary>
    /// Stores both bounds exactly as passed, without reordering them.
    /// </summary>
    public Limit(float minValue, float maxValue){
        min = minValue;
        max = maxValue;
    }
}
