/*
 * A draggable jigsaw piece. When a drag starts it leaves its slot, moves to the canvas root and
 * stops blocking raycasts; it then follows the pointer at a fixed offset. On drop it hands itself
 * to the slot under the pointer, or returns to its recorded start. SetPlaced is what PuzzleSlot
 * calls to parent the piece and notify the manager, and Initialize must run before any drag
 * because it supplies the canvas, rect and canvas group.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class PuzzlePiece : MonoBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler
{
    [HideInInspector] public int correctIndex;
    [HideInInspector] public JigsawManager manager;

    RectTransform rectTransform;
    Canvas canvas;
    CanvasGroup canvasGroup;
    Transform startParent;
    /// <summary>
    /// Stored in startParent's local space and replaced by SetStartPosition after the shuffle.
    /// </summary>
    Vector2 startAnchoredPos;
    public PuzzleSlot currentSlot;
    bool isPlaced = false;

    Vector2 pointerOffset;

    public void Initialize(Canvas c)
    {
        canvas = c;
        rectTransform = GetComponent<RectTransform>();
        canvasGroup = GetComponent<CanvasGroup>();
        if (canvasGroup == null) canvasGroup = gameObject.AddComponent<CanvasGroup>();
        startParent = transform.parent;
        startAnchoredPos = rectTransform.anchoredPosition;
    }

    public void ResetToStart()
    {
        isPlaced = false;
        currentSlot = null;
        // Parenting without keeping world position makes the stored anchored position apply in the
        // original parent's space.
        transform.SetParent(startParent, false);
        rectTransform.anchoredPosition = startAnchoredPos;
        canvasGroup.blocksRaycasts = true;
        canvasGroup.alpha = 1f;
    }

    // 允许外部设置初始位置（manager 在 Shuffle 时会调用）
    public void SetStartPosition(Vector2 pos)
    {
        startAnchoredPos = pos;
        startParent = transform.parent; // 通常是 piecesParent
    }

    // 如果被拖动并且已经放在槽内，则允许拖回重放
    public void ReleaseFromSlot()
    {
        // Called from OnBeginDrag, so only a drag frees a placed piece's slot; a plain click leaves
        // it placed.
        if (isPlaced && currentSlot != null)
        {
            // 从槽位释放
            currentSlot.placedPiece = null;
            currentSlot = null;
            isPlaced = false;
        }
    }

    public void OnBeginDrag(PointerEventData eventData)
    {
        ReleaseFromSlot();
        // The last sibling draws on top of the other pieces.
        rectTransform.SetAsLastSibling();
        // With raycasts off, pointer events reach the slots under the dragged piece, so their
        // highlight works.
        canvasGroup.blocksRaycasts = false;
        canvasGroup.alpha = 0.9f;

        // 记录鼠标与物件中心的偏移，避免拖动时中心跳动
        RectTransform canvasRect = canvas.transform as RectTransform;
        Vector2 pointerLocal;
        RectTransformUtility.ScreenPointToLocalPointInRectangle(canvasRect, eventData.position, canvas.worldCamera, out pointerLocal);
        // piece 当前在屏幕上的位置（本地坐标）
        Vector2 pieceScreenPos = RectTransformUtility.WorldToScreenPoint(canvas.worldCamera, rectTransform.position);
        Vector2 pieceLocal;
        RectTransformUtility.ScreenPointToLocalPointInRectangle(canvasRect, pieceScreenPos, canvas.worldCamera, out pieceLocal);
        // A pointer at (100,50) over a piece centred at (120,40) gives offset (20,-10), which
        // OnDrag keeps for the whole drag.
        pointerOffset = pieceLocal - pointerLocal; // 保存偏移量（piece本地坐标 - pointer本地坐标）

        // Keeping world position stops the piece from jumping when it moves to the canvas root.
        transform.SetParent(canvas.transform, true);
    }

    public void OnDrag(PointerEventData eventData)
    {
        // convert screen position to local position within canvas
        Vector2 localPos;
        if (RectTransformUtility.ScreenPointToLocalPointInRectangle(canvas.transform as RectTransform, eventData.position, canvas.worldCamera, out localPos))
        {
            // 应用偏移，使拖动时物件不会跳到鼠标中心
            rectTransform.anchoredPosition = localPos + pointerOffset;
        }
    }

    public void OnEndDrag(PointerEventData eventData)
    {
        canvasGroup.blocksRaycasts = true;
        canvasGroup.alpha = 1f;

        // find nearest slot under mouse
        PuzzleSlot found = null;
        // The first slot whose screen rectangle contains the drop point wins, tested geometrically
        // rather than by raycast.
        foreach (var slot in manager.slots)
        {
            if (slot == null) continue;
            var r = slot.GetComponent<RectTransform>();
            if (RectTransformUtility.RectangleContainsScreenPoint(r, eventData.position, canvas.worldCamera))
            {
                found = slot;
                break;
            }
        }

        if (found != null)
        {
            // Dropping back onto its own slot causes no eviction, since ReleaseFromSlot already
            // emptied that slot.
            found.PlacePiece(this);
        }
        else
        {
            ResetToStart();
        }
    }

    public void SetPlaced(PuzzleSlot slot)
    {
        isPlaced = true;
        currentSlot = slot;
        transform.SetParent(slot.transform, false);
        // Snaps the piece to the slot's anchor point.
        rectTransform.anchoredPosition = Vector2.zero;
        canvasGroup.blocksRaycasts = true;

        // By now the slot has already set placedPiece, so the manager's scan counts this piece.
        manager.OnPiecePlaced(this, slot);
    }
}
