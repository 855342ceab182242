/*
 * Turns a shot on this UI element into a submit event by forwarding it to the ISubmitHandler on
 * the same object; when there is none, Invoke does nothing after Awake has logged an error.
 */
using UnityEngine;
using UnityEngine.EventSystems;

[DisallowMultipleComponent]
public class UIGeneralInteractable : MonoBehaviour, IGraphicsInteractable
{

    private ISubmitHandler submitHandler;

    private void Awake()
    {
        TryGetComponent(out submitHandler);
        if (submitHandler == null)
            Debug.LogError("Graphics Interactable does not contain ISubmitHandler");
    }

    #region IGraphicsInteractable

    public void Invoke()
    {
        if (submitHandler == null)
            return;

        submitHandler.OnSubmit(new BaseEventData(EventSystem.current));
    }

    #endregion
}
