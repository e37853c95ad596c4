// Stand-in for UnityEngine.UI: Image and Button. A Button answers a left click while it, and every
// CanvasGroup above it, is interactable.
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class Image : Behaviour
    {
        public Sprite sprite;
        public Color color = Color.white;
        public bool preserveAspect;
        public bool raycastTarget = true;
        public RectTransform rectTransform => transform as RectTransform;
    }

    public class Button : Behaviour, IPointerClickHandler
    {
        public UnityEvent onClick = new UnityEvent();
        public bool interactable = true;

        public bool IsInteractable()
        {
            if (!interactable) return false;
            for (var t = transform; t != null; t = t.parent)
            {
                var g = t.GetComponent<CanvasGroup>();
                if (g != null && !g.interactable) return false;
            }
            return true;
        }

        public void OnPointerClick(PointerEventData eventData)
        {
            if (eventData.button != PointerEventData.InputButton.Left || !IsInteractable()) return;
            onClick.Invoke();
        }
    }
}

namespace UnityEngine.UI
{
    // Lays its active children out in a centred row, each its own width apart plus spacing, as Unity's
    // layout pass does before the frame is drawn.
    public class HorizontalLayoutGroup : MonoBehaviour
    {
        public float spacing;

        void LateUpdate()
        {
            var row = new System.Collections.Generic.List<RectTransform>();
            foreach (Transform t in transform)
                if (t.gameObject.activeSelf && t is RectTransform rt) row.Add(rt);
            float width = -spacing;
            foreach (var rt in row) width += rt.sizeDelta.x + spacing;
            float x = -width / 2f;
            foreach (var rt in row)
            {
                rt.anchoredPosition = new Vector2(x + rt.sizeDelta.x / 2f, rt.anchoredPosition.y);
                x += rt.sizeDelta.x + spacing;
            }
        }
    }
}
