/*
 * End menu for this drill. It adds nothing to DrillEndMenuBase.
 */
using AlraDor.NormetixCore;
using UnityEngine;

namespace AlraDor.Normetix
{
    public class SelEndMenuManager : DrillEndMenuBase
    {
    }
}
