/*
 * Page-switch button for the debug panel: on Awake it replaces every click listener with one that
 * asks the DebugMode singleton to show this button's page.
 */
using UnityEngine;
using UnityEngine.UI;

public class DebugButton : MonoBehaviour
{
    public DebugMode.Page page = DebugMode.Page.Localization;

    private Button button;
    
    void Awake()
    {
        // Get button
        button = GetComponent<Button>();

        // Add listener
        button.onClick.RemoveAllListeners();

        button.onClick.AddListener(delegate
        {
            OnChangePageClick();
        });
    }

    public void OnChangePageClick()
    {
        DebugMode.instance.ChangePage(page);
    }
}
