/*
 * Lets an arena expose its transition settings through one read-only Config property.
 */
using UnityEngine;

namespace AlraDor.Normetix
{


public interface ICameraArenaConfig
{
    TransitionArenaConfigurableData Config { get; }

}

}
