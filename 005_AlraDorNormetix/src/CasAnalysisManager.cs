/*
 * Cas analysis manager that adds a dedicated Cinemachine camera to the shared penalty analysis,
 * switching its GameObject on while the analysis view is open and off when it ends.
 */
using UnityEngine;
using AlraDor.Normetix;
using QFSW.QC;
using Sirenix.OdinInspector;

public class CasAnalysisManager : DrillAnalysisWithPenalties<CasAnalysisObject, CasAnalysisManager.CasAnalysisData, CasTarget, CasAnalysisUIManager>
{
    
    [SerializeField] private Cinemachine.CinemachineVirtualCamera analysisCam;

    public class CasAnalysisData : DrillAnalysisWithPenalties<CasAnalysisObject, CasAnalysisManager.CasAnalysisData, CasTarget, CasAnalysisUIManager>.DrillAnalysisDataPenalty
    {
        
    }
    

    public override bool StartAnalysisView()
    {
        bool status = base.StartAnalysisView();
        // The camera is only enabled when the base class reports that the view actually started.
        if (!status)
            return false;
        analysisCam.gameObject.SetActive(true);
        return status;
    }

    public override void EndAnalysisView()
    {
        base.EndAnalysisView();
        analysisCam.gameObject.SetActive(false);
    }
}
