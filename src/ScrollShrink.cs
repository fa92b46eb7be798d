using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Sits on the store carousel (next to HorizontalScrollSnap). The item at the centre of the
/// viewport is shown at full size and the others shrink with their distance from it, down to
/// minScale at shrinkDistance and beyond.
/// </summary>
[RequireComponent(typeof(ScrollRect))]
public class ScrollShrink : MonoBehaviour
{
    [Header("Scaling")]
    [SerializeField] private float maxScale = 1f;
    [SerializeField] private float minScale = 0.6f;
    /// <summary>
    /// Distance from the centre, in the content's units, at which an item reaches minScale.
    /// </summary>
    [SerializeField] private float shrinkDistance = 400f;

    private ScrollRect scrollRect;
    private RectTransform[] items = new RectTransform[0];
    private bool initialized = false;

    /// <summary>
    /// Picks up the carousel's current items; called after the store has spawned them.
    /// </summary>
    public void Initialize()
    {
        scrollRect = GetComponent<ScrollRect>();
        RectTransform content = scrollRect.content;

        items = new RectTransform[content.childCount];
        for (int i = 0; i < items.Length; i++)
        {
            items[i] = content.GetChild(i).GetComponent<RectTransform>();
        }

        initialized = true;
        UpdateScales();
    }

    void LateUpdate()
    {
        if (initialized)
        {
            UpdateScales();
        }
    }

    private void UpdateScales()
    {
        RectTransform content = scrollRect.content;
        RectTransform viewport = scrollRect.viewport;
        // The viewport's pivot in the content's frame, as HorizontalScrollSnap measures it.
        float centre = viewport.sizeDelta.x * viewport.pivot.x - content.anchoredPosition.x;

        for (int i = 0; i < items.Length; i++)
        {
            // Items removed since Initialize (the store clears them on a tab switch) are skipped.
            if (items[i] == null)
            {
                continue;
            }

            float distance = Mathf.Abs(items[i].anchoredPosition.x - centre);
            float scale = Mathf.Lerp(maxScale, minScale, distance / shrinkDistance);
            items[i].localScale = new Vector3(scale, scale, scale);
        }
    }
}
