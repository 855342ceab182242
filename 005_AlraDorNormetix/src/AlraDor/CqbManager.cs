/*
 * Runs a close-quarters drill across an ordered set of sectors, driving a camera transition
 * controller from one sector to the next. After the countdown it advances the camera and activates
 * the sector at the controller's AfterBlendCompleteSector index. Each sector clear increments a
 * counter and then either moves on or ends the game as won. A no-shoot hit reported through the
 * static sector event ends the game as failed. DrillStart resets the counter and every sector, and
 * DrillEnd sends the camera back to its start, or, on a looping arena, through one further
 * transition.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using AlraDor.Normetix;

namespace AlraDor
{
    public class CqbManager : DrillWithPenalties<CqbTargetBase, CqbConfigurationManager, CqbAnalysisManager, CqbAnalyzableObject, CqbEndMenu, 
        CqbConfigurationData, CqbAnalysisUIManager, CqbAnalysisManager.CqbAnalysisData, CqbGameUI, CqbStatistics>
    {
        [SerializeField]
        private CqbArenaSettingsSO settings;
        [SerializeField]
        private List<CqbSector> sectors = new List<CqbSector>();

        [Tooltip("How much time should manager wait when all activated targets are no shoots.")]
        [SerializeField]
        private float waitIfAllNoShoots = 3f;

        [SerializeField]
        [Min(1)]
        int cqbArenaNumber;
        [SerializeField]
        CqbTransitionController camController;
        private int clearedSectors = 0;

        /// <summary>
        /// All three keys share one string, so arena number 2 yields "CQB2" for saving, scoreboard
        /// and drill name.
        /// </summary>
        public override string SAVING_KEY => $"CQB{cqbArenaNumber}";
        public override string SCOREBOARD_KEY => $"CQB{cqbArenaNumber}";
        public override string DRILL_NAME => $"CQB{cqbArenaNumber}";

        void Awake() {
            base.Awake();
            // Sorting by SectorNumber makes list positions line up with the index read from
            // AfterBlendCompleteSector, which every sector lookup below relies on.
            sectors = sectors.OrderBy(x => x.SectorNumber).ToList();
            camController.e_OnTransitionCompleted += OnTransitionToSectorCompleted;
            CqbSector.e_OnNoShootHit += OnNoShootHit;
        }

        void OnDestroy() {
            base.OnDestroy();
            camController.e_OnTransitionCompleted -= OnTransitionToSectorCompleted;
            CqbSector.e_OnNoShootHit -= OnNoShootHit;
        }

        protected override void DrillEnd() {
            if (settings.isInLoop) {
                // On a looping arena with all but one sector cleared, the camera advances once
                // more instead of returning to the start position.
                if (clearedSectors == sectors.Count - 1) {
                    camController.NextTransition();
                    return;
                }
            }

            camController.ReturnToStarterPosition();
        }

        protected override void DrillStart() {
            camController.ReturnToStarterPosition();
            clearedSectors = 0;

            foreach (var sector in sectors) {
                // Endurance is applied to each sector before it is reset and prepared.
                sector.SetTargetEndurance(config.targetEndurance);
                sector.ResetSector();
                sector.PrepareSector();
            }
        }

        protected override void AfterCountdown() {
            base.AfterCountdown();
            MoveToNextSector();
        }

        void MoveToNextSector() {
            camController.NextTransition();
            sectors[camController.AfterBlendCompleteSector].ActivateSector();
            // A clear handler is added to the newly activated sector each time the drill moves
            // into it.
            sectors[camController.AfterBlendCompleteSector].e_OnSectorCleared += OnSectorCleared;
        }

        private void OnSectorCleared() {
            clearedSectors++;

            // The drill succeeds one clear short of the configured count, so with sectorCount 4 it
            // ends on the third clear.
            if (clearedSectors == settings.sectorCount - 1) {
                StartCoroutine(EndGame(true));
                return;
            }

            MoveToNextSector();
        }

        private void OnNoShootHit() {
            PopupManager.CreateTMPPopup("Failed. No shoot target was shot!", TMPro.TextAlignmentOptions.Center, 2f, null, 50f);
            StartCoroutine(EndGame(false));
        }

        private void OnTransitionToSectorCompleted() {
            var currentSector = camController.AfterBlendCompleteSector;
            sectors[currentSector].OnTransitionToSectorCompleted();
        }
        protected override void OnDataLoaded()
        {
            base.OnDataLoaded();
            configurationManager.UpdateUIFromSettings(config);
        }
    }

}
