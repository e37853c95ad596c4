/*
 * A drop target that holds at most one piece; dropping onto an occupied slot first sends the old
 * piece back to its start. Pointer enter and exit raise the image alpha from 0.2 to 0.4 and back.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class PuzzleSlot : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
{
    [HideInInspector] public int index;
    [HideInInspector] public PuzzlePiece placedPiece;

    Image image;
    Color normalColor = new Color(1f,1f,1f,0.2f);
    Color highlightColor = new Color(1f,1f,1f,0.4f);

    void Awake()
    {
        image = GetComponent<Image>();
        if (image == null) image = gameObject.AddComponent<Image>();
        image.color = normalColor;
    }

    public void PlacePiece(PuzzlePiece piece)
    {
        // if already occupied, swap back to origin
        if (placedPiece != null)
        {
            // Resetting clears the evicted piece's own slot link and returns it to its scattered
            // position.
            placedPiece.ResetToStart();
            placedPiece = null;
        }

        // This is assigned before SetPlaced, whose manager callback checks the slots.
        placedPiece = piece;
        piece.SetPlaced(this);
    }

    public void OnPointerEnter(PointerEventData eventData)
    {
        if (image != null) image.color = highlightColor;
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        if (image != null) image.color = normalColor;
    }
}
