/*
 * Makes a placed UI image draggable, wheel-resizable and removable by right click. OnDrag moves it
 * to the pointer in its parent's space and, when limitRect is set, clamps the position so the
 * scaled rect stays inside limitRect. OnScroll writes baseScale, which the clamp and the grab and
 * release tweens all read, so a wheel-chosen size is kept across drags. rt is cached in Awake and
 * is used by every handler except OnPointerClick.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using DG.Tweening;

public class PlacedSticker : MonoBehaviour,
    IDragHandler, IPointerClickHandler, IScrollHandler, IBeginDragHandler, IEndDragHandler
{
    RectTransform rt;

    [Header("Duang Settings")]
    public float grabScale = 1.12f;      // 抓起来变大
    public float grabDuration = 0.1f;    // 变大动画时间
    public float releaseDuration = 0.12f; // 松开恢复时间
    public float grabPunch = 0.06f;      // 抓起刚变大时来一下下抖（0关闭）

    public RectTransform limitRect;

    /// <summary>
    /// The only record of the wheel-chosen size; the tweens and the clamp work from it rather than
    /// from the current localScale.
    /// </summary>
    float baseScale = 1f; // 滚轮设定的大小，拖拽前后保持

    void Awake()
    {
        rt = GetComponent<RectTransform>();
    }

    public void OnDrag(PointerEventData eventData)
    {
        if (!rt || rt.parent == null) return;

        Vector2 local;
        // The null camera treats eventData.position as overlay-canvas coordinates.
        RectTransformUtility.ScreenPointToLocalPointInRectangle(
            rt.parent as RectTransform, eventData.position, null, out local);

        if (limitRect)
        {
            Vector3[] limitCorners = new Vector3[4];
            limitRect.GetWorldCorners(limitCorners);
            RectTransform stickerParent = rt.parent as RectTransform;
            // World corners 0 and 2 are bottom-left and top-right; converting them into the
            // parent's space makes them comparable with local.
            Vector2 limitBottomLeft = stickerParent.InverseTransformPoint(limitCorners[0]);
            Vector2 limitTopRight = stickerParent.InverseTransformPoint(limitCorners[2]);

            // 贴纸自身尺寸（保证贴纸不出框）
            Vector2 stickerHalfSize = rt.rect.size * (baseScale * 0.5f);

            // 限制中心位置 = 范围内 - 贴纸半尺寸
            float clampedX = Mathf.Clamp(
                local.x,
                limitBottomLeft.x + stickerHalfSize.x,
                limitTopRight.x - stickerHalfSize.x
            );
            // The clamp treats the position as the sticker's centre. For example, a 200-wide rect
            // at baseScale 1.5 has a half width of 150, so with limits from -400 to 400 the x
            // coordinate stays within -250..250.
            float clampedY = Mathf.Clamp(
                local.y,
                limitBottomLeft.y + stickerHalfSize.y,
                limitTopRight.y - stickerHalfSize.y
            );

            // 应用限制后的位置
            local = new Vector2(clampedX, clampedY);
        }


        rt.anchoredPosition = local;
    }

    /// <summary>
    /// A right click destroys the whole sticker object; other buttons do nothing here.
    /// </summary>
    public void OnPointerClick(PointerEventData eventData)
    {
        if (eventData.button == PointerEventData.InputButton.Right)
            Destroy(gameObject);
    }

    public void OnScroll(PointerEventData eventData)
    {
        // Each scroll unit changes the size by 0.05. For example, scrollDelta.y of 2 from 1 gives
        // 1.1, and the result is held within 0.2..3.
        float scale = eventData.scrollDelta.y * 0.05f;
        float newScale = Mathf.Clamp(baseScale + scale, 0.2f, 3f);
        baseScale = newScale;
        rt.localScale = new Vector3(newScale, newScale, 1f);
    }

    // DOTween：拖拽开始（变大 + 可选punch）
    public void OnBeginDrag(PointerEventData eventData)
    {
        if (!rt) return;

        // Killing tweens stops a scale set by the wheel being animated over. The grab scales to
        // grabScale times the wheel-chosen size, and OnEndDrag returns to that size.
        rt.DOKill(); // 防止连续拖拽动画叠加
        rt.DOScale(baseScale * grabScale, grabDuration).SetEase(Ease.OutBack);

        if (grabPunch > 0.0001f)
        {
            rt.DOPunchScale(new Vector3(grabPunch, grabPunch, 0), grabDuration, 6, 0.8f);
        }
    }

    // DOTween：拖拽结束（恢复原大小）
    public void OnEndDrag(PointerEventData eventData)
    {
        if (!rt) return;

        rt.DOKill();
        // The release eases back to exactly baseScale, undoing the grab growth.
        rt.DOScale(baseScale, releaseDuration).SetEase(Ease.OutQuad);
    }
}
