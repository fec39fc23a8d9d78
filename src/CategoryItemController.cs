using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Pooled header of one category in the educators' lists (prefab "Interface/Home/Categories/Category").
/// The pool hands it out with the "Category" parameter.
/// </summary>
public class CategoryItemController : IPooleableObject
{
    public Image background;
    public Image icon;
    public Text title;
    public LazyloadingComponent lazyIcon;
    public CanvasGroup canvasGroup;

    [HideInInspector]
    public CategoryMgr category;

    public override void Activate(PoolMgr.ParamsObject paramsObj)
    {
        base.Activate(paramsObj);

        if (lazyIcon != null)
            lazyIcon.Clean();

        category = (CategoryMgr)paramsObj.GetParam("Category");

        if (background != null)
            background.color = category.ColorBackground;
        if (title != null)
        {
            title.text = Localization.GetText(category.KeyTranslate);
            title.color = category.ColorText;
        }
        if (lazyIcon != null)
        {
            lazyIcon.Setup(category.IconURL, icon);
            lazyIcon.Load();
        }

        canvasGroup.interactable = true;
        canvasGroup.blocksRaycasts = true;
        canvasGroup.alpha = 1f;
    }

    /// <summary>
    /// Hidden by alpha, as the other pooled views, so the pooled object stays enabled.
    /// </summary>
    public override void Deactivate()
    {
        base.Deactivate();

        canvasGroup.interactable = false;
        canvasGroup.blocksRaycasts = false;
        canvasGroup.alpha = 0f;

        if (lazyIcon != null)
            lazyIcon.Clean();
    }
}
