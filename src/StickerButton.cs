using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// A sticker in the craft tray: dragging from it and letting go places its sprite on the mask at the
/// release point (CraftStickerManager.PlaceSticker drops it when the point is outside the mask).
/// </summary>
public class StickerButton : MonoBehaviour, IDragHandler, IEndDragHandler
{
    public CraftStickerManager stickerManager;
    public Image image; // 贴纸图（不填则用自身的 Image）

    public void OnDrag(PointerEventData eventData)
    {
    }

    public void OnEndDrag(PointerEventData eventData)
    {
        if (!image) image = GetComponent<Image>();
        if (stickerManager && image) stickerManager.PlaceSticker(image.sprite, eventData.position);
    }
}
