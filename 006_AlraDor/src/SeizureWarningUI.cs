/*
 * Sets the static isActive flag and asks UIManager to show the warning view, logging any exception
 * instead of throwing it.
 */
using AlraDor.Independent;

public abstract class SeizureWarningUI : ViewBase
{
    public static bool isActive = false;

    public static void ShowWarning()
    {
        try
        {
            isActive = true;
            UIManager.Show<SeizureWarningUI>();
        }
        catch(System.Exception bug)
        {
            UnityEngine.Debug.LogError(bug.Message);
        }
    }
}
