using AlraDor.NormetixCore;
using UnityEngine;

namespace AlraDor.Normetix
{
    /// <summary>
    /// Empty lifecycle methods; all behaviour comes from the base class.
    /// </summary>
    public class QdrAnalysisUIManager : DrillAnalysisUIBase<QdrManager, QdrTarget, QdrConfigurationManager, QdrAnalysisManager, QdrAnalysisObject, QdrEndMenuManager, QdrConfig,
        QdrAnalysisUIManager, QdrAnalysisManager.QdrAnalysisData, QdrGameUI, QdrStatistics>
    {
        // Start is called before the first frame update
        void Start()
        {

        }

        // Update is called once per frame
        void Update()
        {

        }
    }
}
