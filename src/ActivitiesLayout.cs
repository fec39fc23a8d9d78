/*
 * Builds the scrollable layout of all topics as one vertical block with a TopicLayout per topic,
 * and each TopicLayout nests category and activity layouts. Topic items are pooled GameObjects
 * parented under the topics container. GetTopicSelected turns a selector rectangle into the topic
 * whose visible item it overlaps. GetTopicLayout finds a topic's layout by ID.
 */
using UnityEngine;
using System.Collections.Generic;

using EvleZa;

public class ActivitiesLayout : ILayoutBase
{
    private const string RESOURCE_ACTIVITIES_LAYOUT_PATH = "Interface/Home/Layout/Activities";
    private const string RESOURCE_TOPIC_PATH = "Interface/Home/TopicContent/TopicContent";

    private Transform m_categoriesContainer;
    private Transform m_activitiesContainer;

    /// <summary>
    /// The containers are stored before Setup runs because Setup passes the category and activity
    /// containers into every TopicLayout it creates.
    /// </summary>
    public ActivitiesLayout(List<TopicMgr> topicsData, Transform topicsContainer, Transform categoriesContainer, Transform activitiesContainer)
    {
        m_childrenParent = topicsContainer;
        m_categoriesContainer = categoriesContainer;
        m_activitiesContainer = activitiesContainer;
        Setup(topicsData);
    }

    /// <summary>
    /// Only children that currently have an item in m_visibleChildren are tested. If several
    /// overlap the selector, the last one enumerated wins, and the result is null when none
    /// overlap. The cast assumes every visible item is a TopicContentController.
    /// </summary>
    public TopicMgr GetTopicSelected(Rect selector)
    {
        TopicMgr topic = null;

        foreach (var child in m_visibleChildren)
        {
            if (child.Key.Layout.Rect.Overlaps(selector))
                topic = (child.Value as TopicContentController).topic;
        }

        return topic;
    }
    
    /// <summary>
    /// Scans every child and compares IDs, so a repeated ID yields the last match. The result is
    /// null when no child matches, and topic must not be null.
    /// </summary>
    public TopicLayout GetTopicLayout(TopicMgr topic)
    {
        TopicLayout resultTopic = null;

        for (int i = 0; i < m_children.Count; ++i)
        {
            TopicLayout topicLayout = m_children[i] as TopicLayout;
            if (topic.ID == topicLayout.Id)
                resultTopic = topicLayout;
        }

        return resultTopic;
    }

    protected override GameObject RequestChildremItem(string childrenId)
    {
        // The TopicMgr travels to the pooled object under the "Topic" key, which
        // TopicContentController.Activate reads back.
        TopicMgr topic = AppController.GetInstance().GetTopic(childrenId);

        PoolMgr.ParamsObject paramsObj = new PoolMgr.ParamsObject();
        paramsObj.AddParam("Topic", topic);

        GameObject prefab = PoolMgr.GetInstance().GetPoolObject(RESOURCE_TOPIC_PATH, paramsObj, m_childrenParent);
        prefab.name = string.Format("Topic {0} - {1}", topic.Name, topic.ID);

        return prefab;
    }

    private void Setup(List<TopicMgr> topicsData)
    {
        m_children = new List<ILayoutBase>();
        // Topic blocks are appended in topicsData order, so the on-screen order follows the list.
        m_layout = LayoutBlock.GetFromResources<VerticalLayoutBlock>(RESOURCE_ACTIVITIES_LAYOUT_PATH);

        for (int i = 0; i < topicsData.Count; i++)
        {
            TopicMgr topic = topicsData[i];
            TopicLayout topicLayout = new TopicLayout(topic, m_categoriesContainer, m_activitiesContainer);
            m_children.Add(topicLayout);
            (m_layout as VerticalLayoutBlock).Add(topicLayout.Layout);
        }
    }
}
