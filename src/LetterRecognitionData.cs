using UnityEngine;
using System.Collections.Generic;
using FTRuntime;

/// <summary>
/// Stores the data of a letter recognition in scene
/// </summary>
public class LetterRecognitionData : MonoBehaviour
{
    /// <summary>
    /// Swf animation
    /// </summary>
    public SwfClipController Animation;

    /// <summary>
    /// Meshes used to mask the traceable letter
    /// </summary>
    public List<MeshRenderer> Segments		= new List<MeshRenderer>();

}
