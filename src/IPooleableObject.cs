/*
 * Base component for objects handed out by PoolMgr. Create stores the parent and immediately
 * deactivates, which reports to PoolMgr and moves the object to the first sibling slot. Activate
 * moves it to the last slot, so active objects sort after inactive ones under a shared parent.
 * Destruction is announced through OnObjectDestroyed.
 */
using UnityEngine;
using System;

public class IPooleableObject : MonoBehaviour 
{
	public event Action<IPooleableObject> OnObjectDestroyed;

    private Transform m_parent;

    private void OnDestroy()
	{
		if ( OnObjectDestroyed != null )
		{
			OnObjectDestroyed( this );
		}
	}

    public Transform Parent
    {
        get { return this.m_parent; }
    }

    public virtual void Create( Transform parent )
    {
        this.m_parent = parent;
        this.Deactivate();
    }

    public virtual void Activate( PoolMgr.ParamsObject paramsObj )
    {
        transform.SetAsLastSibling();
    }

    public virtual void Deactivate()
    {
        PoolMgr.GetInstance().DeactivateObject(this);
        transform.SetAsFirstSibling();
    }
}
