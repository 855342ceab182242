/*
 * Cas end-of-drill menu, using DrillEndMenuBase without changes.
 */
using UnityEngine;
using AlraDor.Normetix;

public class CasEndMenuManager : DrillEndMenuBase
{

}
