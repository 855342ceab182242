/*
 * End menu of the speed-shooting drill, using the shared end menu unchanged.
 */
using AlraDor.Normetix;
using Michsky.MUIP;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace AlraDor.Normetix
{
    public class SpsEndMenuManager : DrillEndMenuBase
    {

    }
}
