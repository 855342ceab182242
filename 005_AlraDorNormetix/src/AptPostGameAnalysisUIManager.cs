/*
 * Apt end-of-drill menu, using DrillEndMenuBase without changes.
 */
using QFSW.QC;
using UnityEngine;
using AlraDor.Normetix;
using AlraDor.Normetix.AppearingTargets;

public class AptPostGameAnalysisUIManager : DrillEndMenuBase
{

}
