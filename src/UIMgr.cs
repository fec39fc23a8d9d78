/*
 * Tracks the current screen and a stack of open popups, and keeps a registry of UI controllers
 * keyed by type. Setting CurrentPopup pushes and ClosePopup pops, so the top of the stack is the
 * current popup, and the open and close events report each change. The registry is static, so
 * controllers added through any instance are shared by all.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class UIMgr : ILogicMgr 
{
  public event Action<UIPopupName> OnPopupOpen;
  public event Action<UIPopupName, bool> OnPopupClose;

	private UIScreenName m_currentScreen;
	private Stack<UIPopupName> m_activePopups = new Stack<UIPopupName>();
	private static Dictionary<Type, object> controllers 		= new Dictionary<Type, object>();

    public UIScreenName CurrentScreen
    {
        get { return this.m_currentScreen;  }
        set { this.m_currentScreen = value; }
    }

	public UIPopupName CurrentPopup
	{
		get 
		{ 
			return ( m_activePopups.Count > 0 ) ? 
					m_activePopups.Peek() : 
					UIPopupName.None;
		}
		set
		{
			// OnPopupOpen is skipped when the value equals the top or is None, but the value is
			// still pushed, so repeats and None entries each need their own ClosePopup.
			if ( CurrentPopup != value && value != UIPopupName.None &&
				OnPopupOpen != null )
			{
				OnPopupOpen( value );
			}

			m_activePopups.Push( value );
			UXCamMgr.GetInstance().SetScreenName(value.ToString());
		}
	}

	public static UIMgr GetInstance()
    {
        return AppMgr.GetInstance().GetUIMgr();
    }

	public void AddController<T>(object controller) where T : Component
	{
		// The first controller for a type stays; later adds only log a warning, so
		// RemoveController must come first to replace one.
		if ( !controllers.ContainsKey(typeof(T)) )
		{ 
			controllers.Add(typeof(T), controller);
		}else{
			
			DebugSystem.LogWarning("UIMgr -> Trying to add " + typeof(T) + " when there is one already set up");
		}
	}

    public void RemoveController<T>() where T : Component
    {
        controllers.Remove(typeof(T));
    }

	public T GetController<T>() where T : Component
	{
		object obj = null;
		// An unknown type leaves obj null, which casts to a null T.
		controllers.TryGetValue( typeof(T), out obj );
		return (T)obj;
	}

	public void ClosePopup()
	{
		if ( m_activePopups.Count > 0 )
		{
			UIPopupName popup = m_activePopups.Pop();

			if ( OnPopupClose != null )
			{
				// The second argument tells listeners whether this closed the last popup.
				OnPopupClose( popup, m_activePopups.Count == 0 );
			}
		}
	}

	public bool IsPopupVisible()
	{
		return CurrentPopup != UIPopupName.None;
	}
}
