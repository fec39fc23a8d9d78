/*
 * Pooled view of one topic tile. Activate reads the "Topic" parameter, tints the background with
 * SecondaryColor, reloads the lazy tile and shows the canvas group. Deactivate hides the group and
 * cleans the tile. components is filled in Awake, which must run before either is called.
 */
using UnityEngine;

using EvleZa;
using EvleZa.Managers;

public class TopicContentController : IPooleableObject
{
    [HideInInspector]
    public TopicContentComponents components;

    public TopicMgr topic;

    void Awake()
    {
        Setup();
    }

    void Setup()
    {
        components = GetComponent<TopicContentComponents>();
    }

    /// <summary>
    /// Applies a topic without pooling: it sets up the lazy tile only when TileURL is non-null and
    /// does not call Load.
    /// </summary>
    public void Init(TopicMgr topic)
    {
        this.topic = topic;

        if (components.background != null)
        {
            components.background.color = topic.SecondaryColor;
        }

        if (topic.TileURL != null && components.lazyTile != null)
        {
            components.lazyTile.Setup(topic.TileURL, components.backgroundTile);
        }
    }

    public override void Activate(PoolMgr.ParamsObject paramsObj)
    {
        if (null != components.lazyTile)
        {
            // The previous topic's tile is cleaned first so a reused instance does not keep the
            // old image.
            components.lazyTile.Clean();
        }

        TopicMgr pTopic = (TopicMgr)paramsObj.GetParam("Topic");

        topic = pTopic;

        if (components.background != null)
        {
            components.background.color = topic.SecondaryColor;
        }

        if (null != components.lazyTile)
        {
            components.lazyTile.Setup(topic.TileURL, components.backgroundTile);
            components.lazyTile.Load();
        }

        // Restores interactivity and full alpha, which Deactivate had turned off.
        components.canvasGroup.interactable = true;
        components.canvasGroup.alpha = 1f;
    }

    public override void Deactivate()
    {
        // Base deactivation runs before the group is hidden and the tile is cleaned.
        base.Deactivate();

        components.canvasGroup.interactable = false;
        components.canvasGroup.alpha = 0f;

        if (null != components.lazyTile)
        {
            components.lazyTile.Clean();
        }
    }
}
