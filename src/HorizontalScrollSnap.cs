/*
 * Snaps a horizontal ScrollRect so that one child item lines up with the viewport's pivot point.
 * Drag callbacks move a state machine through DragStart, Dragging and DragEnd. Update then
 * switches to FreeMoving and waits until the ScrollRect's horizontal speed drops below
 * startSnapThresholdSpeed before entering Snapping. On entry, Snapping picks the nearest item, or
 * keeps the index set by SetTargetItem, NextItem or PreviousItem, then moves the content toward it
 * each frame until it is within one unit and returns to Idle. RefreshItemList must fill
 * scrollItems before any snapping or index call, and contentPos and targetContentPos are shared by
 * SetState, GetNearestItem and UpdateSnapping.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

[RequireComponent(typeof(ScrollRect))]
public class HorizontalScrollSnap : MonoBehaviour, IBeginDragHandler, IEndDragHandler, IDragHandler
{
    // For ones with problems for pivot setting
    [SerializeField]
    private RectTransform overrideContent;

    // Position Snapping vars
    public enum ScrollStates { Idle, DragStart, Dragging, DragEnd, FreeMoving, Snapping }
    /// <summary>
    /// Update acts only on DragEnd, FreeMoving and Snapping; the other states just wait for drag
    /// callbacks.
    /// </summary>
    private ScrollStates scrollState;

    /// <summary>
    /// Speed in units per second below which coasting ends; with 500, a velocity of -800 keeps
    /// coasting and -450 starts a snap.
    /// </summary>
    [SerializeField]
    private float startSnapThresholdSpeed = 500;

    private ScrollRect scrollRect;

    private RectTransform content;
    private RectTransform viewport;
    private RectTransform[] scrollItems;

    /// <summary>
    /// Set when code chooses the index; it stops Snapping from replacing snapIndex with the nearest
    /// item and selects targetedSnappingSpeed.
    /// </summary>
    private bool targetIndexOverriden = false;

    private int contentChildCount = 0;

    private int snapIndex = 0;
    /// <summary>
    /// Index last reported through OnValueChange, so the event fires only when the index changes.
    /// </summary>
    private int lastIndex = 0;

    [SerializeField]
    private float snappingSpeed = 750.0f;
    [SerializeField]
    private float targetedSnappingSpeed = 3000.0f;

    private float snapDelta = 0.0f;

    /// <summary>
    /// Working copy moved by MoveTowards; it is resynced from the content each time a snap starts.
    /// </summary>
    private Vector2 contentPos = Vector2.zero;

    private Vector2 targetContentPos = Vector2.zero;

    private Vector2 startScrollVelocity = Vector2.zero;

    public Action<int> OnValueChange;

    private bool initialized = false;

    void Awake()
    {
        Initialize();
    }

    private void Initialize()
    {
        scrollState = ScrollStates.Idle;

        scrollRect = GetComponent<ScrollRect>();
        viewport = scrollRect.viewport;
        content = scrollRect.content;

        // The offset formula used below adds an item's x to the content's x, which relies on these
        // centered anchors and this left-edge pivot.
        content.anchorMin = content.anchorMax = new Vector2(0.5f, 0.5f);
        content.pivot = new Vector2(0.0f, content.pivot.y);
        contentPos = content.anchoredPosition;

        initialized = true;
    }

    public void OnBeginDrag (PointerEventData data)
    {
        targetIndexOverriden = false;
        SetState(ScrollStates.DragStart);
    }

    public void OnDrag (PointerEventData data)
    {
        SetState(ScrollStates.Dragging);
    }

    public void OnEndDrag (PointerEventData data)
    {
        SetState(ScrollStates.DragEnd);
    }

    /// <summary>
    /// Needs to run after children change and before any snap, since scrollItems stays unset until
    /// then; items come from overrideContent when set, while movement still applies to the
    /// ScrollRect content.
    /// </summary>
    public void RefreshItemList ()
    {
        if (!initialized)
        {
            Initialize();
        }
        if (overrideContent)
        {
            contentChildCount = overrideContent.childCount;
        }
        else
        {
            contentChildCount = scrollRect.content.childCount;
        }

        scrollItems = new RectTransform[contentChildCount];

        for (int i = 0; i < contentChildCount; i++)
        {
            if (overrideContent)
            {
                scrollItems[i] = overrideContent.GetChild(i).GetComponent<RectTransform>();
            }
            else
            {
                scrollItems[i] = scrollRect.content.GetChild(i).GetComponent<RectTransform>();
            }
        }
    }

    public RectTransform GetSnappedItem ()
    {
        return scrollItems[snapIndex];
    }

    /// <summary>
    /// PreviousItem stops at index 0 and NextItem at the last index; both start an animated snap
    /// through SetTargetItem.
    /// </summary>
    public void PreviousItem ()
    {
        if (snapIndex > 0)
        {
            snapIndex--;
            SetTargetItem(snapIndex);
        }
    }

    public void NextItem ()
    {
        if (snapIndex != contentChildCount-1)
        {
            snapIndex++;
            SetTargetItem(snapIndex);
        }
    }

    void Update()
    {
        switch (scrollState)
        {
            case ScrollStates.Idle:
                break;
            case ScrollStates.DragStart:
                break;
            case ScrollStates.Dragging:
                break;
            // DragEnd lasts a single frame before coasting begins.
            case ScrollStates.DragEnd:
                {
                    SetState(ScrollStates.FreeMoving);
                    break;
                }
            case ScrollStates.FreeMoving:
                {
                    UpdateFreeMoving();
                    break;
                }
            case ScrollStates.Snapping:
                {
                    UpdateSnapping();
                    break;
                }
        }
    }

    private void SetState(ScrollStates _state)
    {
        switch (_state)
        {
            case ScrollStates.Idle:
                break;
            case ScrollStates.DragStart:
                break;
            case ScrollStates.Dragging:
                break;
            case ScrollStates.DragEnd:
                break;
            case ScrollStates.FreeMoving:
                break;
            case ScrollStates.Snapping:
                // Resync and zero the velocity so ScrollRect inertia does not keep moving the
                // content during the snap.
                contentPos = content.anchoredPosition;
                scrollRect.velocity = Vector2.zero;

                if (!targetIndexOverriden)
                {
                    // GetNearestItem also sets targetContentPos as a side effect.
                    snapIndex = GetNearestItem();
                }

                if (lastIndex != snapIndex)
                {
                    OnValueChange(snapIndex);
                }
                lastIndex = snapIndex;
                break;
        }

        scrollState = _state;
    }

    public int GetCurrentIndex()
    {
        return snapIndex;
    }

    private void UpdateFreeMoving()
    {
        if (Mathf.Abs(scrollRect.velocity.x) < startSnapThresholdSpeed)
        {
            SetState(ScrollStates.Snapping);
        }
    }

    private void UpdateSnapping()
    {
        // Moves at most speed × deltaTime per frame, such as 750 × 0.016 ≈ 12 units at 60 fps, or
        // 3000 × 0.016 = 48 when targeted.
        contentPos = Vector2.MoveTowards(contentPos, targetContentPos, (!targetIndexOverriden ? snappingSpeed : targetedSnappingSpeed) * Time.deltaTime);
        content.anchoredPosition = contentPos;

        snapDelta = Mathf.Abs(scrollItems[snapIndex].anchoredPosition.x + content.anchoredPosition.x - (viewport.sizeDelta.x * viewport.pivot.x));
        // Within one unit, the leftover offset is removed exactly so the item sits on the pivot.
        if (snapDelta < 1)
        {
            contentPos.x = content.anchoredPosition.x - (scrollItems[snapIndex].anchoredPosition.x + content.anchoredPosition.x - (viewport.sizeDelta.x * viewport.pivot.x));
            content.anchoredPosition = contentPos;

            SetState(ScrollStates.Idle);

            targetIndexOverriden = false;
        }
    }

    public void SetTargetItem(int _index)
    {
        targetIndexOverriden = true;
        // A drag or coast may have moved the content since contentPos was last synced.
        contentPos = content.anchoredPosition;

        // Item offset from the viewport pivot; with item x 300, content x -100 and viewport width
        // 800 at pivot 0.5, it is 300 - 100 - 400 = -200, so the target content x is -100 + 200 =
        // 100.
        float nextPos = scrollItems[_index].anchoredPosition.x + content.anchoredPosition.x - (viewport.sizeDelta.x * viewport.pivot.x);
        targetContentPos = new Vector2(contentPos.x - nextPos, contentPos.y);

        snapIndex = _index;

        SetState(ScrollStates.Snapping);
    }

    /// <summary>
    /// Jumps straight to the item with no animation or state change; lastIndex is updated too, so
    /// no OnValueChange fires for this index.
    /// </summary>
    public void SetToTargetPos(int _index)
    {
        targetIndexOverriden = true;

        float nextPos = scrollItems[_index].anchoredPosition.x + content.anchoredPosition.x - (viewport.sizeDelta.x * viewport.pivot.x);
        targetContentPos = new Vector2(contentPos.x - nextPos, contentPos.y);

        snapIndex = _index;
        lastIndex = snapIndex;

        contentPos.x = content.anchoredPosition.x - (scrollItems[snapIndex].anchoredPosition.x + content.anchoredPosition.x - (viewport.sizeDelta.x * viewport.pivot.x));
        content.anchoredPosition = contentPos;
    }

    private int GetNearestItem()
    {
        int result = 0;
        // The starting bound is the content width, so items farther than that are never chosen; if
        // none is nearer, index 0 and a zero offset result, and strict < keeps the first of equal
        // candidates.
        float nearestPos = content.sizeDelta.x;
        float targetDelta = 0;

        for (int i = 0; i < scrollItems.Length; i++)
        {
            var absPos = scrollItems[i].anchoredPosition;

            float nextPos = absPos.x + content.anchoredPosition.x - (viewport.sizeDelta.x * viewport.pivot.x);
            float delta = Mathf.Abs(nextPos);
            if (delta < nearestPos)
            {
                nearestPos = delta;
                targetDelta = nextPos;
                result = i;
            }
        }

        targetContentPos = new Vector2(contentPos.x - targetDelta, contentPos.y);

        return result;
    }
}
