/*
 * The end menu for this drill; it adds nothing to DrillEndMenuBase.
 */
using UnityEngine;

namespace AlraDor.Normetix
{
    public class QdrEndMenuManager : DrillEndMenuBase
    {
        #region UPDATE UI COMPONENTS
        #endregion
    }
}
