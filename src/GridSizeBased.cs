/*
 * Lays out this object's RectTransform children left to right and wraps to a new row when the next
 * child would pass the grid width, running again every LateUpdate, also in edit mode. Every layout
 * pass calls Awake, which reloads the parent rect and takes its sizeDelta as the grid size. Each
 * child is anchored middle-left and placed from the previous child's anchored x and width.
 * numberOfChildColumn holds the index of the first child of the current row, so a new row is
 * placed relative to it.
 */
using UnityEngine;
using UnityEngine.UI;

[ExecuteInEditMode]
public class GridSizeBased : MonoBehaviour
{
    public Vector2 padding;
    public Vector2 sizeOfGrid;
    public Vector2 offset;
    public float column;
    public bool updateGrid;
    public enum GridPivot
    {
        MiddleLeft
    }
    public GridPivot pivot;
    int numberOfChildColumn;
    RectTransform parentRect;
    RectTransform previousRectTransform;
    RectTransform actualRectTransform;
    RectTransform tempRectTransform;
    Vector3 tempPosition;

    void Awake()
    {
        parentRect = GetComponent<RectTransform>();
        // Overwrites any inspector value with the parent's current size on every pass.
        sizeOfGrid = parentRect.sizeDelta;
    }

    void UpdateGrid()
    {
        Awake();
        numberOfChildColumn = 0;
        for (int i = 0; i < transform.childCount; i++)
        {
            if (i == 0)
            {
                previousRectTransform = transform.GetChild(i).GetComponent<RectTransform>();
                switch (pivot)
                {
                    case GridPivot.MiddleLeft:
                        transform.GetChild(i).GetComponent<RectTransform>().anchorMin = new Vector2(0, 0.5f);
                        transform.GetChild(i).GetComponent<RectTransform>().anchorMax = new Vector2(0, 0.5f);
                        // The first child starts half its width plus padding.x from the left
                        // anchor: width 100 and padding.x 10 give x = 60.
                        tempPosition = new Vector3(previousRectTransform.sizeDelta.x / 2 + padding.x, parentRect.pivot.y + padding.y, transform.GetChild(i).localPosition.z);
                        transform.GetChild(i).GetComponent<RectTransform>().anchoredPosition3D = tempPosition;
                        break;
                }
            }
            else
            {
                switch (pivot)
                {
                    case GridPivot.MiddleLeft:
                        transform.GetChild(i).GetComponent<RectTransform>().anchorMin = new Vector2(0, 0.5f);
                        transform.GetChild(i).GetComponent<RectTransform>().anchorMax = new Vector2(0, 0.5f);
                        break;
                }
                previousRectTransform = transform.GetChild(i - 1).GetComponent<RectTransform>();
                actualRectTransform = transform.GetChild(i).GetComponent<RectTransform>();
                // Wrap test, e.g. previous x 60 and width 100, current width 80, offset.x 5, grid
                // width 200: 60 + 50 + 80 + 5 = 195, not over 200, so the child stays in the row.
                if (previousRectTransform.anchoredPosition3D.x + previousRectTransform.sizeDelta.x / 2 + actualRectTransform.sizeDelta.x + offset.x > sizeOfGrid.x)
                {
                    tempRectTransform = transform.GetChild(numberOfChildColumn).GetComponent<RectTransform>();
                    // A new row restarts at padding.x, and its y is the row-start child's y plus
                    // offset.y.
                    tempPosition = new Vector3(actualRectTransform.sizeDelta.x / 2 + padding.x, tempRectTransform.anchoredPosition3D.y + offset.y, tempRectTransform.anchoredPosition3D.z);
                    numberOfChildColumn = i;
                }
                else
                {
                    // Same row: with the numbers above, x = 60 + 50 + 40 + 5 = 155, and y copies
                    // the previous child.
                    tempPosition = new Vector3(previousRectTransform.anchoredPosition3D.x + previousRectTransform.sizeDelta.x/2 + actualRectTransform.sizeDelta.x/2 + offset.x, previousRectTransform.anchoredPosition3D.y, transform.GetChild(i).localPosition.z);
                }
                transform.GetChild(i).GetComponent<RectTransform>().anchoredPosition3D = tempPosition;
            }
        }
    }
    /// <summary>
    /// Runs every frame, so manual edits to child positions are replaced by the next pass.
    /// </summary>
    void LateUpdate()
    {
        UpdateGrid();
    }
}
