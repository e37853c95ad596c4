/*
 * Spawns sticker images from a prefab into stickerLayer when a screen point lands inside maskArea,
 * and places each one at that point. Each clone gets a PlacedSticker that uses maskArea as its
 * drag limit, and can play a grow tween with an optional punch. ClearAllPlacedStickers removes
 * only the stickerLayer children that carry PlacedSticker, so other objects under the layer
 * survive.
 */
using Fungus;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using DG.Tweening;

public class CraftStickerManager : MonoBehaviour
{
    [Header("Ref")]
    public Canvas canvas;
    /// <summary>
    /// Serves two roles: the drop test region here, and the limit every placed sticker is clamped
    /// to while dragged.
    /// </summary>
    public RectTransform maskArea;
    public RectTransform stickerLayer;

    [Header("Placed Sticker Prefab")]
    public Image placedStickerPrefab; // 放在 StickerLayer 里
    [Header("Sticker Place Tween")]
    public bool playPlaceTween = true;
    /// <summary>
    /// The grow starts at no less than 0.1 of full size; with the defaults the sticker grows from
    /// 0.6 to 1 over 0.22 s.
    /// </summary>
    [Range(0.1f, 1f)]
    public float placeStartScale = 0.6f;
    public float placeScaleDuration = 0.22f;
    public Ease placeScaleEase = Ease.OutBack;
    public float placePunch = 0.08f;     // 可选
    public float placePunchDuration = 0.12f;

    public void ClearAllPlacedStickers()
    {
        if (!stickerLayer) return;

        // 倒序删，避免在遍历时改动子物体
        for (int i = stickerLayer.childCount - 1; i >= 0; i--)
        {
            Transform child = stickerLayer.GetChild(i);

            // 用 PlacedSticker 组件判断，只删贴纸，不误删其他层
            if (child.GetComponent<PlacedSticker>() != null)
            {
                // Destroy takes effect at the end of the frame, so the children are still present
                // right after this call returns.
                Destroy(child.gameObject);
            }
        }
    }

    /// <summary>
    /// 按钮调用：放置贴纸（传入 button 的 Sprite + 屏幕坐标）
    /// </summary>
    public void PlaceSticker(Sprite sprite, Vector2 screenPos)
    {
        if (!sprite || !placedStickerPrefab || !stickerLayer || !maskArea)
        {
            Debug.Log("没配置好");
            return;
        }

        // The null camera means screenPos is treated as Screen Space Overlay coordinates; a drop
        // outside maskArea places nothing.
        if (!RectTransformUtility.RectangleContainsScreenPoint(maskArea, screenPos, null))
            return;

        Vector2 localPos;
        if (!RectTransformUtility.ScreenPointToLocalPointInRectangle(
                stickerLayer,
                screenPos,
                null,
                out localPos))
            return;

        var clone = Instantiate(placedStickerPrefab, stickerLayer);
        // Activating the clone lets the prefab itself be kept inactive in the scene.
        clone.gameObject.SetActive(true);

        clone.sprite = sprite;
        clone.preserveAspect = true;
        clone.raycastTarget = true;

        // The point is relative to stickerLayer's pivot and is written straight into the clone's
        // anchoredPosition.
        clone.rectTransform.anchoredPosition = localPos;
        // 绑定限制范围并允许拖拽
        var ps = clone.GetComponent<PlacedSticker>();
        // Adding the component when the prefab lacks it makes every clone draggable and findable
        // by ClearAllPlacedStickers.
        if (!ps) ps = clone.gameObject.AddComponent<PlacedSticker>();
        ps.limitRect = maskArea;
        // ====== DOTween：放置放大 + punch ======
        if (playPlaceTween)
        {
            var rt = clone.rectTransform;

            // 停掉可能正在进行的动画（连续按按钮也不乱）
            rt.DOKill();

            // 先设置初始大小
            rt.localScale = Vector3.one * placeStartScale;

            // 放大到 1
            rt.DOScale(1f, placeScaleDuration).SetEase(placeScaleEase);

            // 可选：再来一个很机灵的 punch
            if (placePunch > 0.0001f)
            {
                // The punch runs alongside the grow and shakes x and y by up to placePunch, with 6
                // vibrations and 0.8 elasticity.
                rt.DOPunchScale(new Vector3(placePunch, placePunch, 0), placePunchDuration, 6, 0.8f);
            }
        }
        // ====== DOTween End ======
    }
}
