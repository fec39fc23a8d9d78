/*
 * Test MonoBehaviour that keeps one placeholder GameObject per ActivityLayout in a dictionary.
 * Each frame it creates placeholders for activities in visibleActivities and destroys those whose
 * activity is not in that list. It also mirrors the inspector position and size onto an optional
 * visibleZone. CreatePlaceholder positions each item from LayoutBlock coordinates with a top-left
 * anchor, and Print logs a block's geometry with indentation.
 */
using UnityEngine;
using System.Collections.Generic;


public class ActivitiesLayoutTest : MonoBehaviour
{
    public RectTransform visibleZone;
    public Vector2 visiblePosition;
    public Vector2 visibleSize;

    public GameObject categoryTitlePrefab;
    public GameObject activityPrefab;

    public VerticalLayoutBlock fullLayout;

    private ActivitiesLayout layout;
    private List<ActivityLayout> visibleActivities = new List<ActivityLayout>();
    private List<ActivityLayout> invisibleActivities = new List<ActivityLayout>();
    /// <summary>
    /// Each key owns at most one placeholder. Entries are removed before Destroy so the map never
    /// points at a destroyed object.
    /// </summary>
    private Dictionary<ActivityLayout, GameObject> objects = new Dictionary<ActivityLayout, GameObject>();

    private void Start()
    {
    }

    private void Update()
    {
        visibleActivities.Clear();
        invisibleActivities.Clear();

        Rect visibleRect = new Rect(visiblePosition, visibleSize);

        // visibleZone is optional. When it is assigned, it shows the inspector rectangle in the
        // scene.
        if (visibleZone != null)
        {
            visibleZone.anchoredPosition = visiblePosition;
            visibleZone.sizeDelta = visibleSize;
        }

        // Reverse y axis
        visibleRect.y = -visibleRect.y;

        // Destroy non visibles
        for (int i = 0; i < invisibleActivities.Count; i++)
        {
            // ContainsKey is checked because an activity can be listed as invisible without ever
            // having received a placeholder.
            if (objects.ContainsKey(invisibleActivities[i]))
            {
                GameObject obj = objects[invisibleActivities[i]];
                objects.Remove(invisibleActivities[i]);
                Destroy(obj);
            }
        }

        // Create visibles
        for (int i = 0; i < visibleActivities.Count; i++)
        {
            // A placeholder is created only when one is missing, so an activity that stays visible
            // across frames keeps its object instead of being rebuilt.
            if (!objects.ContainsKey(visibleActivities[i]))
            {
                GameObject activityObj = CreatePlaceholder(visibleActivities[i].Id, visibleActivities[i].Layout, Color.blue, activityPrefab);
                objects.Add(visibleActivities[i], activityObj);
            }
        }

        // Destroy invisibles
        List<ActivityLayout> invisibles = new List<ActivityLayout>();
        // Keys are gathered into a separate list first because removing from a Dictionary while
        // enumerating it throws InvalidOperationException.
        foreach (var o in objects)
        {
            if (!visibleActivities.Contains(o.Key))
                invisibles.Add(o.Key);
        }

        for (int i = 0; i < invisibles.Count; i++)
        {
            GameObject obj = objects[invisibles[i]];
            objects.Remove(invisibles[i]);
            Destroy(obj);
        }
    }

    /// <summary>
    /// tabs sets how many tab characters prefix the line, and zero or a negative count gives no
    /// indentation. The prefix is argument {6}, so it prints first despite being passed last.
    /// </summary>
    private void Print(string type, string name, int tabs, LayoutBlock layout)
    {
        string s = string.Empty;
        for (int i = 0; i < tabs; i++)
        {
            s += "\t";
        }
        Debug.LogFormat("{6} [Layout] {0} {1} x={2}, y={3}, w={4}, h={5}", type, name, layout.X, layout.Y, layout.Width, layout.Height, s);
    }

    private GameObject CreatePlaceholder(string name, LayoutBlock layout, Color color, GameObject prefab)
    {
        GameObject go = null;

        if (prefab != null)
        {
            go = Instantiate(prefab);
            go.name = name;
        }
        else
        {
            // Without a prefab a bare object is built with a RectTransform and a tinted Image, so
            // the GetComponent<RectTransform> below still finds one.
            go = new GameObject(name);
            go.AddComponent<RectTransform>();
            UnityEngine.UI.Image image = go.AddComponent<UnityEngine.UI.Image>();

            image.color = color;
        }

        // SetParent keeps world position by default, so the local values below are set only after
        // parenting.
        go.transform.SetParent(this.transform);

        RectTransform rectTransform = go.GetComponent<RectTransform>();
        rectTransform.anchoredPosition3D = new Vector3(layout.X, layout.Y, 0);
        // Anchors and pivot at (0,1) measure the position from the parent's top-left to the item's
        // top-left. For example, X=10 and Y=-50 place it 10 units right and 50 units down.
        rectTransform.anchorMin = new Vector2(0, 1);
        rectTransform.anchorMax = new Vector2(0, 1);
        // With both anchors equal, sizeDelta equals the rect's size, so InnerSize becomes the
        // item's width and height.
        rectTransform.sizeDelta = layout.InnerSize;
        // Reparenting with world position kept can alter localScale, so it is reset to one.
        rectTransform.localScale = Vector3.one;
        rectTransform.pivot = new Vector2(0, 1);

        return go;
    }
}
