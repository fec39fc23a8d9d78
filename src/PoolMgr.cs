using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Class to manage a pool of objects instantiated through all the game.
/// </summary>
public class PoolMgr : ILogicMgr
{
	/// <summary>
	/// To get an instance of the class
	/// </summary>
	/// <returns>PoolMgr</returns>
	public static PoolMgr GetInstance()
	{
		return AppMgr.GetInstance().GetPoolMgr();
	}

	/// <summary>
	/// Pools are keyed by parent transform, so one parent holds a single prefab path: later calls
	/// with another path still get the first prefab.
	/// </summary>
	private Dictionary<Transform, PoolMap> m_poolMap;

	/// <summary>
	/// The overridable Start () function. Create the pool list manager.
	/// </summary>
	public override void Start()
    {
		m_poolMap = new Dictionary<Transform, PoolMap>();
    }

	/// <summary>
	/// Gets an available object from a pool.
	/// </summary>
	/// <param name="path">Prefab path.</param>
	/// <param name="paramsObj">Params object.</param>
	/// <param name="parent">Parent.</param>
	/// <returns>The  object.</returns>
	public GameObject GetPoolObject(string path, ParamsObject paramsObj, Transform parent)
    {
		// The first request for a parent creates 15 objects up front.
		if (!m_poolMap.ContainsKey(parent)){
			m_poolMap[parent] = new PoolMap();
			m_poolMap[parent].Create(path, 15, parent);
		}
		return m_poolMap[parent].GetAvailableObject(paramsObj);
	}

	/// <summary>
	/// Deactivate the specified object.
	/// </summary>
	/// <param name="obj">Object.</param>
	public void DeactivateObject(IPooleableObject obj)
	{
		// Objects whose parent has no pool are ignored.
		if (m_poolMap.ContainsKey(obj.Parent)){
			m_poolMap[obj.Parent].Deactivate(obj);
		}
    }

	/// <summary>
	/// Params object.
	/// </summary>
	public class ParamsObject
	{
		Dictionary<string, object> m_params = new Dictionary<string, object>();

        public ParamsObject()
        {
        }
		
		public void AddParam(string id, object value){
			m_params[id] = value;
		}

		public object GetParam(string id){
			// Throws if the id was never added.
			return m_params[id];
		}
	}

	/// <summary>
	/// Pool map.
	/// </summary>
	public class PoolMap
	{
		string m_path;
		List<GameObject> m_availableObjects;
		List<GameObject> m_usedObjects;
		Transform m_parent;

        public PoolMap()
        {
        }
		
		/// <summary>
		/// Create the specified path, initialObjects and parent.
		/// </summary>
		/// <param name="path">Path.</param>
		/// <param name="initialObjects">Initial objects.</param>
		/// <param name="parent">Parent.</param>
		public void Create(string path, int initialObjects, Transform parent = null)
		{
			m_path = path;
			m_parent = parent;
			m_availableObjects = new List<GameObject>();
			m_usedObjects = new List<GameObject>();

			for (int i = 0; i < initialObjects; i++){
				GameObject go = this.CreateObject();
				// A failed load yields null, and null is added only once, so a bad path leaves at
				// most one null entry.
				if (!m_availableObjects.Contains(go)) {
					m_availableObjects.Add(go);
				}
			}
		}

		/// <summary>
		/// Deactivate the specified obj.
		/// </summary>
		/// <param name="obj">Object.</param>
		public void Deactivate(IPooleableObject obj)
		{
			if (m_usedObjects.Contains(obj.gameObject)){
				m_usedObjects.Remove(obj.gameObject);
			}

	      if (!m_availableObjects.Contains(obj.gameObject)) {
			m_availableObjects.Add(obj.gameObject);
		 }
		}

		/// <summary>
		/// Removes a destroyed object from the pool.
		/// </summary>
		/// <param name="obj">Object.</param>
		public void ObjectDestroyed(IPooleableObject obj)
		{
			if (m_usedObjects.Contains(obj.gameObject))
				m_usedObjects.Remove(obj.gameObject);
			
			if (m_availableObjects.Contains(obj.gameObject))
				m_availableObjects.Remove(obj.gameObject);
		}

		/// <summary>
		/// Gets the available object.
		/// </summary>
		/// <returns>The available object.</returns>
		/// <param name="paramsObj">Parameters object.</param>
		public GameObject GetAvailableObject(ParamsObject paramsObj = null)
		{
			GameObject go = null;

			// Takes the first free object, or grows the pool by one when none is free; the new
			// object is never stored as free.
			if (m_availableObjects.Count > 0){
				go = m_availableObjects[0];
				m_availableObjects.Remove(go);
			}
	        else{
				go = CreateObject();
				if (m_availableObjects.Contains(go))
					m_availableObjects.Remove(go);
			}
			m_usedObjects.Add(go);			
			go.GetComponent<IPooleableObject>().Activate(paramsObj);
			return go;
		}

		/// <summary>
		/// Creates the object.
		/// </summary>
		/// <returns>The object.</returns>
		private GameObject CreateObject()
		{
			GameObject prefab = Resources.Load<GameObject>(m_path);
	        if (prefab != null) {
				GameObject go = GameObject.Instantiate(prefab);
				go.transform.SetParent(m_parent, false);
				IPooleableObject po = go.GetComponent<IPooleableObject>();
	          if (po != null) {
	              po.Create(m_parent);
	              // Destroyed objects unregister themselves, so the pool does not keep references
	              // to them.
	              po.OnObjectDestroyed += ObjectDestroyed;
	          }
	          return go;
	        }
	        return null;
	    }
    }
}
