/*
 * Lays out one topic as a vertical block with one CategoryLayout per category that has activities.
 * Category items are pooled under the categories container, and the activities container is handed
 * down to each category. RequestChildremItem resolves a category through the topic found by m_id,
 * so Setup must have set m_id.
 */
using UnityEngine;
using System.Collections.Generic;

using EvleZa;

public class TopicLayout : ILayoutBase
{
    private const string RESOURCE_TOPIC_LAYOUT_PATH = "Interface/Home/Layout/Topic";
    private const string RESOURCE_CATEGORY_PATH = "Interface/Home/Categories/Category";
    private const string RESOURCE_ACTIVITY_PATH = "Interface/Home/Activities/Activity";

    private Transform m_activitiesContainer;

    public TopicLayout(TopicMgr topicData, Transform categoriesContainer, Transform activitiesContainer)
    {
        m_childrenParent = categoriesContainer;
        m_activitiesContainer = activitiesContainer;
        Setup(topicData);
    }

    protected override GameObject RequestChildremItem(string childrenId)
    {
        // The category is found through this topic's ID rather than searched globally.
        CategoryMgr category = AppController.GetInstance().GetTopic(m_id).GetCategory(childrenId);

        PoolMgr.ParamsObject paramsObj = new PoolMgr.ParamsObject();
        paramsObj.AddParam("Category", category);

        GameObject prefab = PoolMgr.GetInstance().GetPoolObject(RESOURCE_CATEGORY_PATH, paramsObj, m_childrenParent);
        prefab.name = string.Format("Category {0} - {1}", category.Name, category.ID);

        return prefab;
    }

    private void Setup(TopicMgr topicData)
    {
        m_id = topicData.ID;
        m_layout = LayoutBlock.GetFromResources<VerticalLayoutBlock>(RESOURCE_TOPIC_LAYOUT_PATH);
        m_children = new List<ILayoutBase>();

        for (int i = 0; i < topicData.Categories.Count; i++)
        {
            // Categories without activities are skipped, so they take no space and have no child.
            if (topicData.Categories[i].Activities.Count == 0)
                continue;

            CategoryLayout category = new CategoryLayout(topicData.Categories[i].ID, topicData.Categories[i].Activities, m_activitiesContainer, RESOURCE_ACTIVITY_PATH);
            m_layout.Add(category.Layout);
            m_children.Add(category);
        }
    }
}
