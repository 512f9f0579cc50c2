// Stand-in for UnityEngine.EventSystems: the pointer handler interfaces, PointerEventData, UIBehaviour, and an
// EventSystem that raycasts the canvases' Graphics (raycastTarget, CanvasGroup.blocksRaycasts, raycast filters,
// canvas sorting order, then hierarchy order) and sends pointer events in the order Unity's touch input module
// sends them. The host drives it with PointerDown, PointerMove and PointerUp.
using System.Collections.Generic;
using System.Linq;
using UnityEngine.UI;

namespace UnityEngine.EventSystems
{
    public interface IEventSystemHandler { }
    public interface IPointerEnterHandler : IEventSystemHandler { void OnPointerEnter(PointerEventData eventData); }
    public interface IPointerExitHandler : IEventSystemHandler { void OnPointerExit(PointerEventData eventData); }
    public interface IPointerDownHandler : IEventSystemHandler { void OnPointerDown(PointerEventData eventData); }
    public interface IPointerUpHandler : IEventSystemHandler { void OnPointerUp(PointerEventData eventData); }
    public interface IPointerClickHandler : IEventSystemHandler { void OnPointerClick(PointerEventData eventData); }
    public interface IBeginDragHandler : IEventSystemHandler { void OnBeginDrag(PointerEventData eventData); }
    public interface IDragHandler : IEventSystemHandler { void OnDrag(PointerEventData eventData); }
    public interface IEndDragHandler : IEventSystemHandler { void OnEndDrag(PointerEventData eventData); }
    public interface IDropHandler : IEventSystemHandler { void OnDrop(PointerEventData eventData); }

    public class BaseEventData { }

    public class PointerEventData : BaseEventData
    {
        public enum InputButton { Left, Right, Middle }

        public Vector2 position { get; set; }
        public Vector2 delta { get; set; }
        public Vector2 pressPosition { get; set; }
        public GameObject pointerEnter { get; set; }
        public GameObject pointerPress { get; set; }
        public GameObject rawPointerPress { get; set; }
        public GameObject pointerDrag { get; set; }
        public bool dragging { get; set; }
        public bool eligibleForClick { get; set; }
        public int clickCount { get; set; }
        public InputButton button { get; set; }
        public PointerEventData(EventSystem eventSystem) { }
    }

    public class UIBehaviour : MonoBehaviour
    {
        public virtual bool IsActive() { return isActiveAndEnabled; }
    }

    public class EventSystem : UIBehaviour
    {
        const float DragThreshold = 10f;
        /// <summary>
        /// Only one pointer is kept: a second PointerDown replaces it without sending up, end-drag
        /// or exit for the first, where Unity's touch module keeps one PointerEventData per touch.
        /// </summary>
        static PointerEventData pointer;

        /// <summary>Graphics under a screen point, topmost first.</summary>
        public static List<Graphic> RaycastAll(Vector2 screenPoint)
        {
            List<KeyValuePair<Graphic, int>> hits = new List<KeyValuePair<Graphic, int>>();
            int order = 0;
            foreach (GameObject go in Engine.AllGameObjects())
            {
                order++;
                if (!go.activeInHierarchy) continue;
                Graphic g = go.GetComponent<Graphic>();
                if (g == null || !g.enabled || !g.raycastTarget || g.canvas == null) continue;
                if (!RectTransformUtility.RectangleContainsScreenPoint(g.rectTransform, screenPoint, null)) continue;
                if (!ReceivesRaycasts(go, screenPoint)) continue;
                hits.Add(new KeyValuePair<Graphic, int>(g, order));
            }
            return hits.OrderByDescending(h => SortingOrder(h.Key)).ThenByDescending(h => h.Value).Select(h => h.Key).ToList();
        }

        /// <summary>The sorting order of the canvas that draws the graphic (a nested canvas draws with its parent).</summary>
        public static int SortingOrder(Graphic g)
        {
            // Walking up keeps overwriting drawing, so the outermost enabled canvas decides; Unity
            // uses a nested canvas's own sortingOrder when its overrideSorting is set, which is
            // not read here.
            Canvas drawing = null;
            for (Transform t = g.transform; t != null; t = t.parent)
            {
                Canvas c = t.GetComponent<Canvas>();
                if (c != null && c.enabled) drawing = c;
            }
            return drawing != null ? drawing.sortingOrder : 0;
        }

        static bool ReceivesRaycasts(GameObject go, Vector2 screenPoint)
        {
            for (Transform t = go.transform; t != null; t = t.parent)
            {
                foreach (ICanvasRaycastFilter filter in t.GetComponents<ICanvasRaycastFilter>())
                {
                    Behaviour b = filter as Behaviour;
                    if ((b == null || b.enabled) && !filter.IsRaycastLocationValid(screenPoint, null)) return false;
                }
                // CanvasGroup.ignoreParentGroups is not read, so a group higher up can still
                // block, where Unity stops checking parent groups above a group that has it set.
                CanvasGroup group = t.GetComponent<CanvasGroup>();
                if (group != null && group.enabled && !group.blocksRaycasts) return false;
            }
            return true;
        }

        /// <summary>The first object from go up its parents that has an enabled handler of type T.</summary>
        public static GameObject GetEventHandler<T>(GameObject go) where T : IEventSystemHandler
        {
            for (Transform t = go != null ? go.transform : null; t != null; t = t.parent)
                if (Handlers<T>(t.gameObject).Any()) return t.gameObject;
            return null;
        }

        static IEnumerable<T> Handlers<T>(GameObject go)
        {
            return go.GetComponents<T>().Where(h => !(h is Behaviour) || ((Behaviour)(object)h).isActiveAndEnabled);
        }

        static bool Execute<T>(GameObject go, System.Action<T> send) where T : IEventSystemHandler
        {
            if (go == null || !go.activeInHierarchy) return false;
            List<T> handlers = Handlers<T>(go).ToList();
            foreach (T h in handlers) Events.UnityEventBase_Run(() => send(h));
            return handlers.Count > 0;
        }

        static GameObject ExecuteHierarchy<T>(GameObject go, System.Action<T> send) where T : IEventSystemHandler
        {
            GameObject handler = GetEventHandler<T>(go);
            Execute(handler, send);
            return handler;
        }

        static void EnterExit(GameObject target)
        {
            if (pointer.pointerEnter == target) return;
            if (pointer.pointerEnter != null)
                for (Transform t = pointer.pointerEnter.transform; t != null && (target == null || !target.transform.IsChildOf(t)); t = t.parent)
                    Execute<IPointerExitHandler>(t.gameObject, h => h.OnPointerExit(pointer));
            GameObject old = pointer.pointerEnter;
            pointer.pointerEnter = target;
            if (target != null)
                for (Transform t = target.transform; t != null && (old == null || !old.transform.IsChildOf(t)); t = t.parent)
                    Execute<IPointerEnterHandler>(t.gameObject, h => h.OnPointerEnter(pointer));
        }

        public static GameObject TopObject(Vector2 screenPoint)
        {
            Graphic top = RaycastAll(screenPoint).FirstOrDefault();
            return top != null ? top.gameObject : null;
        }

        public static bool IsPressing { get { return pointer != null; } }

        /// <summary>A finger goes down; over = the object under it (by default the topmost raycast hit).</summary>
        public static void PointerDown(Vector2 position, GameObject over = null)
        {
            if (over == null) over = TopObject(position);
            // clickCount is always 1 here, where Unity raises it for repeated presses on the same
            // object within a short time.
            pointer = new PointerEventData(null) { position = position, pressPosition = position, eligibleForClick = true, clickCount = 1 };
            EnterExit(over);
            GameObject press = ExecuteHierarchy<IPointerDownHandler>(over, h => h.OnPointerDown(pointer));
            if (press == null) press = GetEventHandler<IPointerClickHandler>(over);
            pointer.pointerPress = press;
            pointer.rawPointerPress = over;
            pointer.pointerDrag = GetEventHandler<IDragHandler>(over);
        }

        /// <summary>The finger moves; past the drag threshold the drag begins, then each move drags.</summary>
        public static void PointerMove(Vector2 position)
        {
            if (pointer == null) return;
            pointer.delta = position - pointer.position;
            pointer.position = position;
            EnterExit(TopObject(position));
            if (pointer.pointerDrag == null) return;
            if (!pointer.dragging && (position - pointer.pressPosition).magnitude >= DragThreshold)
            {
                Execute<IBeginDragHandler>(pointer.pointerDrag, h => h.OnBeginDrag(pointer));
                pointer.dragging = true;
            }
            if (pointer.dragging && pointer.pointerDrag != null)
            {
                if (pointer.pointerPress != pointer.pointerDrag)
                {
                    Execute<IPointerUpHandler>(pointer.pointerPress, h => h.OnPointerUp(pointer));
                    pointer.eligibleForClick = false;
                    pointer.pointerPress = null;
                    pointer.rawPointerPress = null;
                }
                Execute<IDragHandler>(pointer.pointerDrag, h => h.OnDrag(pointer));
            }
        }

        /// <summary>The finger lifts: up, click or drop, end of drag, exit.</summary>
        public static void PointerUp(Vector2 position, GameObject over = null)
        {
            if (pointer == null) return;
            if (over == null) over = TopObject(position);
            Execute<IPointerUpHandler>(pointer.pointerPress, h => h.OnPointerUp(pointer));
            GameObject clickHandler = GetEventHandler<IPointerClickHandler>(over);
            if (pointer.pointerPress != null && pointer.pointerPress == clickHandler && pointer.eligibleForClick)
                Execute<IPointerClickHandler>(pointer.pointerPress, h => h.OnPointerClick(pointer));
            else if (pointer.pointerDrag != null && pointer.dragging)
                ExecuteHierarchy<IDropHandler>(over, h => h.OnDrop(pointer));
            if (pointer.pointerDrag != null && pointer.dragging)
                Execute<IEndDragHandler>(pointer.pointerDrag, h => h.OnEndDrag(pointer));
            pointer.pointerDrag = null;
            pointer.pointerPress = null;
            pointer.dragging = false;
            EnterExit(null);
            pointer = null;
        }
    }

    static class Events
    {
        internal static void UnityEventBase_Run(System.Action action)
        {
            try
            {
                action();
            }
            catch (System.Exception e)
            {
                Engine.Report(e);
            }
        }
    }
}
