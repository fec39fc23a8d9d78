using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Stores all the data of a letter for the recognition script
/// </summary>
public class LetterScObject : ScriptableObject
{
    /// <summary>
    /// Serializable: array of Vector2 points path
    /// </summary>
    [System.Serializable]
    public struct PointsArray
    {
        /// <summary>
        /// One list per segment, in tracing order. Each needs at least two points, because the
        /// brush direction uses the next point.
        /// </summary>
        public List<Vector2> Points;
    }

    /// <summary>
    /// Serializable: array of distances points path
    /// </summary>
    [System.Serializable]
    public struct DistancesArray
    {
        /// <summary>
        /// Paired index by index with the same segment's Points. Each value is divided by that
        /// segment's TotalDistances entry to get fill progress.
        /// </summary>
        public List<float> Distances;
    }

    /// <summary>
    /// Swf prefab instance
    /// </summary>
    public Object LetterPrefab;
    /// <summary>
    /// Points path
    /// </summary>
    public List<PointsArray> Points;
    /// <summary>
    /// Distances path (between pre points)
    /// </summary>
    public List<DistancesArray> Distances;
    /// <summary>
    /// Total distance path
    /// </summary>
    public List<float> TotalDistances;

    /// <summary>
    /// Image used in traceable preview
    /// </summary>
    public Sprite LetterImage;
    /// <summary>
    /// Letter audio (letter sound)
    /// </summary>
    public AudioClip LetterSound;
    /// <summary>
    /// Explanation audio (audio, ex: "B belongs to ...")
    /// </summary>
    public AudioClip Explanation;
    /// <summary>
    /// Instructions audio (audio, ex: "Draw the B...")
    /// </summary>
    public AudioClip Instructions;
    /// <summary>
    /// Phonema audio (audio, ex: "buh", optional)
    /// </summary>
    public AudioClip Phonema;
}
