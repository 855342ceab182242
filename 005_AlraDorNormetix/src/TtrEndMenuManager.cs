/*
 * The target-thrower drill's end-menu type. It adds nothing to DrillEndMenuBase.
 */
using System.Runtime.CompilerServices;
using Febucci.UI;
using TMPro;
using UnityEngine;

namespace AlraDor.Normetix
{
    public class TtrEndMenuManager : DrillEndMenuBase
    {
    }
}
