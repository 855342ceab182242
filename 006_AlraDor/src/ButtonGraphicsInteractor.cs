/*
 * Lets shot-based UI interaction press a Button by firing its onClick listeners; uses the sibling
 * Button when none is assigned.
 */
using UnityEngine;
using UnityEngine.UI;

public class ButtonGraphicsInteractor : MonoBehaviour, IGraphicsInteractable
{
    [SerializeField]
    private Button redirector;

    private void Awake()
    {
        if(redirector == null)
            redirector = GetComponent<Button>();
    }


    #region IGraphicsInteractable

    public void Invoke() 
    {
        Debug.Log("INVOKE");
        redirector.onClick.Invoke();
    }

    #endregion
}
