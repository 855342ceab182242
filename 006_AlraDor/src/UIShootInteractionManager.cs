/*
 * Keeps a list of registered GraphicRaycasters and maps a screen position to UI elements for
 * shot-based interaction. TryInteract raycasts only through UIManager's topmost raycaster, not
 * through the registered list, and invokes every IGraphicsInteractable it hits.
 */
using AlraDor.Independent;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public static class UIShootInteractionManager
{
    private static List<GraphicRaycaster> raycasters = new List<GraphicRaycaster>();

    public static void RegisterRaycaster(GraphicRaycaster rcs)
    {
        if (rcs == null)
            return;
        if (rcs.gameObject == null)
            return;
        RemoveNulls();
        raycasters.Add(rcs);
    }

    private static void RemoveNulls()
    {
        raycasters.RemoveAll(r => r == null);
        // Entries equal to null are removed first, so the second pass only reads gameObject on the
        // entries that remain.
        raycasters.RemoveAll(r => r.gameObject == null);
    }

    public static bool TryInteract(Vector2 screenCoords)
    {
        RemoveNulls();
        List<RaycastResult> raycastResults = new List<RaycastResult>();
        bool returner = false;
        if (UIManager.instance.CurrentRaycasterOnTop != null)
        {
            PointerEventData data = new PointerEventData(EventSystem.current);
            data.position = screenCoords;
            raycastResults.Clear();
            UIManager.instance.CurrentRaycasterOnTop.Raycast(data, raycastResults);

            foreach (var item in raycastResults)
            {
                if (item.gameObject.TryGetComponent(out IGraphicsInteractable iGraphicsInteractable))
                {
                    iGraphicsInteractable.Invoke();
                    // Returns true if at least one element hit was interactable; with no topmost
                    // raycaster the result is false.
                    returner = true;
                }
            }
        }

        return returner;
    }
}
