// A plain stand-in for the Unity engine (not Unity): the event system. Once a frame it sends the
// pointer's enter, exit, drag, click and scroll events to the handlers under the pointer.
using System;
using System.Collections.Generic;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using TMPro;

namespace UnityEngine
{
    static class Pointer
    {
        const float dragThreshold = 10f;
        const float doubleClickTime = 0.3f;

        static GameObject hovered, pressed, dragTarget, clickTarget, lastClicked;
        static Vector2 pressedAt, last;
        static bool dragging;
        static float lastClickTime;
        static int clickCount;

        internal static void reset()
        {
            hovered = pressed = dragTarget = clickTarget = lastClicked = null;
            dragging = false;
            clickCount = 0;
            lastClickTime = -1;
            TMP_InputField.focused = null;
        }

        internal static void process()
        {
            Vector2 pos = Input.mousePosition;
            GameObject target = raycast(pos);
            if (target != hovered)
            {
                enterAndExit(hovered, target, pos);
                hovered = target;
            }
            // Only the left button is read, and no pointer-down or pointer-up events are sent,
            // unlike Unity's standalone input module, which also handles the right and middle
            // buttons and sends both events.
            if (Input.GetMouseButtonDown(0))
            {
                pressed = target;
                pressedAt = pos;
                dragging = false;
                dragTarget = handlerUp<IDragHandler>(target);
                clickTarget = handlerUp<IPointerClickHandler>(target);
                TMP_InputField.focused = null;
            }
            if (Input.GetMouseButton(0) && pressed != null)
            {
                if (!dragging && dragTarget != null && (pos - pressedAt).magnitude >= dragThreshold)
                {
                    dragging = true;
                    execute<IBeginDragHandler>(dragTarget, h => h.OnBeginDrag(data(pos)));
                }
                if (dragging && pos != last && dragTarget) execute<IDragHandler>(dragTarget, h => h.OnDrag(data(pos)));
            }
            if (Input.GetMouseButtonUp(0) && pressed != null)
            {
                if (dragging)
                {
                    // A drop event is not sent to the object under the pointer at the end of a
                    // drag, as Unity's event system does.
                    if (dragTarget) execute<IEndDragHandler>(dragTarget, h => h.OnEndDrag(data(pos)));
                }
                else
                {
                    GameObject clicked = handlerUp<IPointerClickHandler>(target);
                    if (clicked != null && clicked == clickTarget)
                    {
                        clickCount = clicked == lastClicked && Time.time - lastClickTime < doubleClickTime ? clickCount + 1 : 1;
                        lastClicked = clicked;
                        lastClickTime = Time.time;
                        PointerEventData click = data(pos);
                        click.clickCount = clickCount;
                        execute<IPointerClickHandler>(clicked, h => h.OnPointerClick(click));
                    }
                }
                pressed = dragTarget = clickTarget = null;
                dragging = false;
            }
            if (Input.scroll != 0)
            {
                PointerEventData wheel = data(pos);
                wheel.scrollDelta = new Vector2(0, Input.scroll);
                execute<IScrollHandler>(handlerUp<IScrollHandler>(target), h => h.OnScroll(wheel));
            }
            last = pos;
        }

        static PointerEventData data(Vector2 pos)
        {
            return new PointerEventData { position = pos, delta = pos - last };
        }

        // The topmost active Graphic with raycastTarget on whose rect holds the point.
        static GameObject raycast(Vector2 pos)
        {
            List<GameObject> order = EngineLoop.activeObjects();
            for (int i = order.Count - 1; i >= 0; i--)
            {
                Graphic g = order[i].GetComponent<Graphic>();
                if (g != null && g.enabled && g.raycastTarget && ((RectTransform)order[i].transform).contains(pos)) return order[i];
            }
            return null;
        }

        static GameObject handlerUp<T>(GameObject go)
        {
            for (Transform t = go != null ? go.transform : null; t != null; t = t.parent)
            {
                if (t.gameObject.GetComponent<T>() != null) return t.gameObject;
            }
            return null;
        }

        static void enterAndExit(GameObject old, GameObject now, Vector2 pos)
        {
            var nowChain = new List<GameObject>();
            for (Transform t = now != null ? now.transform : null; t != null; t = t.parent) nowChain.Add(t.gameObject);
            GameObject common = null;
            for (Transform t = old ? old.transform : null; t != null; t = t.parent)
            {
                if (nowChain.Contains(t.gameObject))
                {
                    common = t.gameObject;
                    break;
                }
                execute<IPointerExitHandler>(t.gameObject, h => h.OnPointerExit(data(pos)));
            }
            foreach (GameObject go in nowChain)
            {
                if (go == common) break;
                execute<IPointerEnterHandler>(go, h => h.OnPointerEnter(data(pos)));
            }
        }

        static void execute<T>(GameObject go, Action<T> call)
        {
            if (!go) return;
            foreach (Component c in go.components.ToArray())
            {
                if (!(c is T handler) || !(c is Behaviour b) || !b.isActiveAndEnabled) continue;
                try
                {
                    call(handler);
                }
                catch (Exception e)
                {
                    EngineLoop.logException(e);
                }
            }
        }
    }
}
