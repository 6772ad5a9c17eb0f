using UnityEngine;

/// <summary>
/// Themes carousel: scales up the item nearest the centre of the view, the others stay at 1.
/// </summary>
public class ScrollSnapZoom : MonoBehaviour
{
    [SerializeField] private float _zoomScale = 1.2f;

    /// <summary>
    /// The carousel items, all children of the scrolled content; set by StoreController.
    /// </summary>
    public RectTransform[] Items { get; set; }

    #region MonoBehaviour
    private void Update()
    {
        if (Items == null || Items.Length == 0)
            return;

        // An item sits at the centre when its x plus the content's scroll offset is 0.
        RectTransform content = Items[0].parent as RectTransform;
        float offset = content != null ? content.anchoredPosition.x : 0f;

        int nearest = 0;
        for (int i = 1; i < Items.Length; i++)
        {
            if (Mathf.Abs(Items[i].anchoredPosition.x + offset) < Mathf.Abs(Items[nearest].anchoredPosition.x + offset))
                nearest = i;
        }

        for (int i = 0; i < Items.Length; i++)
        {
            Items[i].localScale = Vector3.one * (i == nearest ? _zoomScale : 1f);
        }
    }
    #endregion
}
