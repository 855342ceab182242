/*
 * Gives the drill its own end-menu type for the generic drill classes; all behaviour comes from
 * DrillEndMenuBase.
 */
using UnityEngine.UI;
using TMPro;

using AlraDor.Utility;


namespace AlraDor.Normetix
{
    public class RtmEndMenuManager : DrillEndMenuBase
    {
    }
}
