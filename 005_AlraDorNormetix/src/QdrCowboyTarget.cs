/*
 * A QdrTarget subtype whose only own member is a private moveRig flag that starts false.
 */
using UnityEngine;
using UnityEngine.Animations.Rigging;

namespace AlraDor.Normetix
{
    public class QdrCowboyTarget : QdrTarget
    {
        bool moveRig = false;

    }
}
