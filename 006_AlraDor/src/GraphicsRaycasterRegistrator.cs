/*
 * Registers this object's GraphicRaycaster with UIShootInteractionManager when it awakens.
 */
using UnityEngine;
using UnityEngine.UI;


public class GraphicsRaycasterRegistrator : MonoBehaviour
{
    private void Awake()
    {
        UIShootInteractionManager.RegisterRaycaster(gameObject.GetComponent<GraphicRaycaster>());
    }
}
