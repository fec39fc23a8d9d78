using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Inspector references of the pooled subject view (prefab "Interface/Home/TopicContent/TopicContent").
/// </summary>
public class TopicContentComponents : MonoBehaviour
{
    public Image background;
    public LazyloadingComponent lazyTile;
    public Image backgroundTile;
    public CanvasGroup canvasGroup;
}
