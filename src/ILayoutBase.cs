/*
 * Pairs each node of a tree of layout blocks with pooled UI objects, kept while the node's
 * rectangle overlaps a visible zone. RefreshVisibleItems compares this pass's overlapping children
 * with the previous pass. It deactivates those that left, requests objects for those that arrived
 * and recurses into both groups. Child edits go to the LayoutBlock and to m_children in the same
 * order, then ReorderChilds moves the live objects to the new layout.
 */
using System.Collections.Generic;
using UnityEngine;

public class ILayoutBase
{
	protected LayoutBlock m_layout;
	public LayoutBlock Layout { get { return m_layout; } }
	protected Transform m_childrenParent;

	protected string m_id;
	public string Id { get { return m_id; } }
	
	protected List<ILayoutBase> m_children = new List<ILayoutBase>();
	/// <summary>
	/// Holds only children that have a live pooled object; every key comes from m_children.
	/// </summary>
	protected Dictionary<ILayoutBase, IPooleableObject> m_visibleChildren = new Dictionary<ILayoutBase, IPooleableObject>();
	/// <summary>
	/// The visible set from the last pass, compared against the next pass to find what changed.
	/// </summary>
	private List<ILayoutBase> m_prevVisibleChildren = new List<ILayoutBase>();

	public void RefreshVisibleItems(List<Rect> visibleZones)
	{
		List<ILayoutBase> currentVisibleTopics = new List<ILayoutBase>();
		//Getting visibles
		for(int i = 0; i < m_children.Count; i++)
		{
			for(int j = 0; j < visibleZones.Count; j++)
			{
				// A child is counted once even if it overlaps several zones.
				if(m_children[i].Layout.Rect.Overlaps(visibleZones[j]))
				{
					currentVisibleTopics.Add(m_children[i]);
					break;
				}
			}
		}	

		//Calculate invisible ones
		List<ILayoutBase> invisibles = GetNewInvisibleTopics(currentVisibleTopics);
		List<ILayoutBase> visibles = GetNewVisibleTopics(currentVisibleTopics);		

		//Hide invisibles
		for(int i = 0; i < invisibles.Count; i++)
		{
			if (m_visibleChildren.ContainsKey(invisibles[i]))
			{
				m_visibleChildren[invisibles[i]].Deactivate();
				m_visibleChildren.Remove(invisibles[i]);
			}
			// Recursing into a child that just left lets it re-check its own children against the
			// same zones.
			invisibles[i].RefreshVisibleItems(visibleZones);
		}
		//Show visibles
		for (int i = 0; i < visibles.Count; i++)
		{
			RequestItem(visibles[i], visibles[i].Id);
		}
		//Refresh visibles
		for (int i = 0; i < currentVisibleTopics.Count; i++)
		{
			currentVisibleTopics[i].RefreshVisibleItems(visibleZones);
		}

		m_prevVisibleChildren = currentVisibleTopics;
	}

	#region INSERT/REMOVE ITEMS
	public virtual void AddChild(ILayoutBase child)
	{
		m_layout.Add(child.Layout);
		m_children.Add(child);
		ReorderChilds();
	}
	public virtual void RemoveChild(ILayoutBase child)
	{
		if (m_visibleChildren.ContainsKey(child))
		{
			m_visibleChildren[child].Deactivate();
			m_visibleChildren.Remove(child);
		}
		m_layout.Remove(child.Layout);
		m_children.Remove(child);
		ReorderChilds();
	}
	public virtual void InsertChild(int index, ILayoutBase child)
	{
		m_layout.Insert(index, child.Layout);
		m_children.Insert(index, child);
		ReorderChilds();
	}

	public void ReorderChilds()
	{
		// Only children with live objects are repositioned, recursively; hidden ones are placed
		// when RequestItem shows them.
		foreach(KeyValuePair<ILayoutBase, IPooleableObject> item in m_visibleChildren)
		{
            AdjustRectTransform(item.Value.gameObject, item.Key.Layout);
            item.Key.ReorderChilds();
		}
	}
	public void ClearVisible()
	{
		foreach(KeyValuePair<ILayoutBase, IPooleableObject> item in m_visibleChildren)
		{
			item.Value.Deactivate();
		}
		m_visibleChildren.Clear();
		// Clearing the previous set too makes the next pass treat every overlapping child as newly
		// visible.
		m_prevVisibleChildren.Clear();
	}
	/// <summary>
	/// The base version never matches this node itself. It returns the first non-null result from
	/// the children's overrides, depth first, or null.
	/// </summary>
	public virtual ILayoutBase GetChildByID(string id)
	{
		for (int i = 0; i < m_children.Count; i++)
		{
			ILayoutBase r = m_children[i].GetChildByID(id);
			if (r != null)
				return r;
		}
		return null;
	}
	public virtual GameObject GetActivityItem(string activityID)
	{
		for (int i = 0; i < m_children.Count; i++)
		{
			GameObject activityGO = m_children[i].GetActivityItem(activityID);
			if (activityGO != null)
				return activityGO;
		}
		return null;
	}


	#endregion
	
	public virtual void RefreshUI()
	{
		foreach (KeyValuePair<ILayoutBase, IPooleableObject> item in m_visibleChildren)
		{
            item.Key.RefreshUI();
        }
	}
	protected virtual GameObject RequestChildremItem(string childrenId)
	{
		return null;
	}

	private List<ILayoutBase> GetNewInvisibleTopics(List<ILayoutBase> currentVisibleTopics)
	{
		List<ILayoutBase> invisibles = new List<ILayoutBase>();
		for(int i = 0; i < m_prevVisibleChildren.Count; i++)
		{
			if(!currentVisibleTopics.Contains(m_prevVisibleChildren[i]))
			{
				invisibles.Add(m_prevVisibleChildren[i]);
			}
		}
		return invisibles;
	}
	private List<ILayoutBase> GetNewVisibleTopics(List<ILayoutBase> currentVisibleTopics)
	{
		List<ILayoutBase> visibles = new List<ILayoutBase>();
		for (int i = 0; i < currentVisibleTopics.Count; i++)
		{
			if (!m_prevVisibleChildren.Contains(currentVisibleTopics[i]))
			{
				visibles.Add(currentVisibleTopics[i]);
			}
		}
		return visibles;
	}

	private GameObject RequestItem(ILayoutBase layout, string childrenId)
	{
		GameObject go = RequestChildremItem(childrenId);
        IPooleableObject obj = go.GetComponent<IPooleableObject>();
		AdjustRectTransform(go, layout.Layout);
		// Dictionary.Add throws on a key already present; newly visible children are those absent
		// from the previous pass.
		m_visibleChildren.Add(layout, obj);
		return go;
	}

	private void AdjustRectTransform(GameObject go, LayoutBlock layout)
	{
		// Anchors and pivot sit at the top-left corner, so layout offsets, which go negative
		// downward, place the object below the parent's top edge; sizeDelta gets the padded Size.
		RectTransform rect = go.GetComponent<RectTransform>();
		rect.anchoredPosition = new Vector2(layout.X, layout.Y);
		rect.anchorMin = new Vector2(0, 1);
		rect.anchorMax = new Vector2(0, 1);
		rect.sizeDelta = layout.Size;
		rect.localScale = Vector3.one;
		rect.pivot = new Vector2(0, 1);
	}
}
