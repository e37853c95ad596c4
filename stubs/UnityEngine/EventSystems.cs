// Stand-in for UnityEngine.EventSystems: PointerEventData, the handler interfaces, a minimal
// EventTrigger (pointer enter and exit), and PointerDispatcher, the part of Unity's EventSystem that
// the example and the tests use. An event goes to the first object up the parents that handles it
// (to each of that object's handlers); nothing inactive or under a CanvasGroup that blocks no
// raycasts gets anything.
using System;
using System.Collections.Generic;
using UnityEngine.Events;

namespace UnityEngine.EventSystems
{
    public interface IEventSystemHandler { }
    public interface IPointerEnterHandler : IEventSystemHandler { void OnPointerEnter(PointerEventData eventData); }
    public interface IPointerExitHandler : IEventSystemHandler { void OnPointerExit(PointerEventData eventData); }
    public interface IPointerClickHandler : IEventSystemHandler { void OnPointerClick(PointerEventData eventData); }
    public interface IBeginDragHandler : IEventSystemHandler { void OnBeginDrag(PointerEventData eventData); }
    public interface IDragHandler : IEventSystemHandler { void OnDrag(PointerEventData eventData); }
    public interface IEndDragHandler : IEventSystemHandler { void OnEndDrag(PointerEventData eventData); }
    public interface IScrollHandler : IEventSystemHandler { void OnScroll(PointerEventData eventData); }

    public class PointerEventData
    {
        public enum InputButton { Left, Right, Middle }

        public Vector2 position;
        public InputButton button;
        public Vector2 scrollDelta;
    }

    public enum EventTriggerType { PointerEnter, PointerExit }

    public class EventTrigger : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
    {
        [Serializable]
        public class Entry
        {
            public EventTriggerType eventID;
            public UnityEvent callback = new UnityEvent();
        }

        public List<Entry> triggers = new List<Entry>();

        void Fire(EventTriggerType type)
        {
            foreach (var e in triggers)
                if (e.eventID == type) e.callback.Invoke();
        }

        public void OnPointerEnter(PointerEventData eventData) => Fire(EventTriggerType.PointerEnter);
        public void OnPointerExit(PointerEventData eventData) => Fire(EventTriggerType.PointerExit);
    }

    public static class PointerDispatcher
    {
        /// <summary>Whether a pointer can reach the object: alive, active, and under no CanvasGroup that blocks no raycasts.</summary>
        public static bool CanReach(GameObject go)
        {
            if (!go || !go.activeInHierarchy) return false;
            for (var t = go.transform; t != null; t = t.parent)
            {
                var g = t.GetComponent<CanvasGroup>();
                if (g != null && g.enabled && !g.blocksRaycasts) return false;
            }
            return true;
        }

        public static Vector2 ScreenPoint(GameObject go) => RectTransformUtility.WorldToScreenPoint(null, go.transform.position);

        // The handlers of type T on the first object, from go up, that has an enabled one.
        static List<T> Handlers<T>(GameObject go) where T : class
        {
            var list = new List<T>();
            for (var t = go.transform; t != null && list.Count == 0; t = t.parent)
                foreach (var c in t.gameObject.components)
                    if (c is T h && !(c is Behaviour b && !b.enabled)) list.Add(h);
            return list;
        }

        static bool Send<T>(GameObject go, PointerEventData data, Action<T, PointerEventData> call) where T : class
        {
            if (!CanReach(go)) return false;
            var handlers = Handlers<T>(go);
            foreach (var h in handlers) call(h, data);
            return handlers.Count > 0;
        }

        static PointerEventData At(GameObject go, PointerEventData.InputButton button = PointerEventData.InputButton.Left) =>
            new PointerEventData { position = ScreenPoint(go), button = button };

        public static bool Enter(GameObject go) => Send<IPointerEnterHandler>(go, At(go), (h, d) => h.OnPointerEnter(d));
        public static bool Exit(GameObject go) => Send<IPointerExitHandler>(go, At(go), (h, d) => h.OnPointerExit(d));

        public static bool Click(GameObject go, PointerEventData.InputButton button = PointerEventData.InputButton.Left) =>
            Send<IPointerClickHandler>(go, At(go, button), (h, d) => h.OnPointerClick(d));

        /// <summary>Press on the object, begin a drag there, drag to the screen point and release there.</summary>
        public static bool Drag(GameObject go, Vector2 to)
        {
            if (!CanReach(go)) return false;
            var data = At(go);
            var dragged = Handlers<IDragHandler>(go);
            if (dragged.Count == 0) return false;
            var target = ((Component)dragged[0]).gameObject;
            foreach (var c in target.components.ToArray())
                if (c is IBeginDragHandler b) b.OnBeginDrag(data);
            data.position = to;
            foreach (var c in target.components.ToArray())
                if (c is IDragHandler d) d.OnDrag(data);
            foreach (var c in target.components.ToArray())
                if (c is IEndDragHandler e) e.OnEndDrag(data);
            return true;
        }

        public static bool Scroll(GameObject go, float dy)
        {
            var data = At(go);
            data.scrollDelta = new Vector2(0f, dy);
            return Send<IScrollHandler>(go, data, (h, d) => h.OnScroll(d));
        }
    }
}
