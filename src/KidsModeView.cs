using UnityEngine;
using DG.Tweening;

/// <summary>
/// Visual helpers of the kids' home. The mouth elements are the mascot's mouth UI around the
/// preview: they fade out while the selection changes and back in once an activity is selected.
/// </summary>
public class KidsModeView : MonoBehaviour
{
    [HideInInspector]
    public KidsModeController controller;

    public CanvasGroup[] mouthElements = new CanvasGroup[0];

    /// <summary>
    /// Alpha 0 hides the elements and 1 shows them. Hidden elements stop catching taps at once.
    /// </summary>
    public void DoMouthElementsFade(float alpha, float duration)
    {
        for (int i = 0; i < mouthElements.Length; i++)
        {
            CanvasGroup element = mouthElements[i];
            if (element == null)
                continue;

            element.DOKill();
            element.blocksRaycasts = alpha > 0f;
            element.interactable = alpha > 0f;
            element.DOFade(alpha, duration);
        }
    }
}
