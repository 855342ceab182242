/*
 * Wires the drill selection buttons. Each of the thirteen buttons loads its scene through
 * SceneManagement when clicked and looks up that scene's description when hovered. Descriptions
 * come from a serialized list matched by build index, and a failed match raises a popup. Awake
 * sets up every button and then shows the ShootingRange description as the starting selection. A
 * static hidden-drills flag is kept across menu instances.
 */
using AlraDor.Independent;
using Michsky.MUIP;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace AlraDor.Normetix
{
    public class MmnSceneSelectionMenu : MonoBehaviour
    {
        [SerializeField] private ButtonManager shrBTN, aptBTN, selBTN, rtmBTN, rrtBTN, cascBTN, spsBTN, ctsBTN, qdrBTN, mpcBtn,
            cqbArena1BTN, cqbArena2BTN, fbqBtn;

        [SerializeField] private List<SceneDescriptionSO> descriptions = new List<SceneDescriptionSO>();

        private SceneDescriptionSO activatedDescription;

        /// <summary>
        /// Static, so the value outlives this component and is seen again when the menu is rebuilt
        /// and Awake runs on a new instance.
        /// </summary>
        private static bool hiddenDrillsEnabled;

        private void Awake()
        {
            // Each branch stores the flag's current value again through the helper methods below;
            // no button is touched here.
            if (hiddenDrillsEnabled)
            {
                EnableHiddenDrills();
            }
            else
            {
                DisableHiddenDrills();
            }

            // Every button below follows the same pattern. Double-click checking is set off, a
            // click loads the scene for its SceneIndexer value, and a hover shows the description
            // whose BuildIndex equals that value cast to int.
            cascBTN.checkForDoubleClick = false;
            // LoadSceneAsync ignores a request for the scene that is already active and any
            // request made while a load is in progress.
            cascBTN.onClick.AddListener(() => SceneManagement.LoadSceneAsync(SceneManagement.SceneIndexer.CasDrill));
            cascBTN.onHover.AddListener(() => ShowSceneDescription((int)SceneManagement.SceneIndexer.CasDrill));


            rrtBTN.checkForDoubleClick = false;
            rrtBTN.onClick.AddListener(() => SceneManagement.LoadSceneAsync(SceneManagement.SceneIndexer.RrtDrill));
            rrtBTN.onHover.AddListener(() => ShowSceneDescription((int)SceneManagement.SceneIndexer.RrtDrill));

            rtmBTN.checkForDoubleClick = false;
            rtmBTN.onClick.AddListener(() => SceneManagement.LoadSceneAsync(SceneManagement.SceneIndexer.RtmDrill));
            rtmBTN.onHover.AddListener(() => ShowSceneDescription((int)SceneManagement.SceneIndexer.RtmDrill));

            selBTN.checkForDoubleClick = false;
            selBTN.onClick.AddListener(() => SceneManagement.LoadSceneAsync(SceneManagement.SceneIndexer.SelDrill));
            selBTN.onHover.AddListener(() => ShowSceneDescription((int)SceneManagement.SceneIndexer.SelDrill));


            aptBTN.checkForDoubleClick = false;
            aptBTN.onClick.AddListener(() => SceneManagement.LoadSceneAsync(SceneManagement.SceneIndexer.AptDrill));
            aptBTN.onHover.AddListener(() => ShowSceneDescription((int)SceneManagement.SceneIndexer.AptDrill));

            shrBTN.checkForDoubleClick = false;
            shrBTN.onClick.AddListener(() => SceneManagement.LoadSceneAsync(SceneManagement.SceneIndexer.ShootingRange));
            shrBTN.onHover.AddListener(() => ShowSceneDescription((int)SceneManagement.SceneIndexer.ShootingRange));


            spsBTN.checkForDoubleClick = false;
            spsBTN.onClick.AddListener(() => SceneManagement.LoadSceneAsync(SceneManagement.SceneIndexer.SpsDrill));
            spsBTN.onHover.AddListener(() => ShowSceneDescription((int)SceneManagement.SceneIndexer.SpsDrill));


            ctsBTN.checkForDoubleClick = false;
            ctsBTN.onClick.AddListener(() => SceneManagement.LoadSceneAsync(SceneManagement.SceneIndexer.CtsDrill));
            ctsBTN.onHover.AddListener(() => ShowSceneDescription((int)SceneManagement.SceneIndexer.CtsDrill));


            mpcBtn.checkForDoubleClick = false;
            mpcBtn.onClick.AddListener(() => SceneManagement.LoadSceneAsync(SceneManagement.SceneIndexer.MpcDrill));
            mpcBtn.onHover.AddListener(() => ShowSceneDescription((int)SceneManagement.SceneIndexer.MpcDrill));


            cqbArena1BTN.checkForDoubleClick = false;
            cqbArena1BTN.onClick.AddListener(() => SceneManagement.LoadSceneAsync(SceneManagement.SceneIndexer.CqbArena1));
            cqbArena1BTN.onHover.AddListener(() => ShowSceneDescription((int)SceneManagement.SceneIndexer.CqbArena1));


            cqbArena2BTN.checkForDoubleClick = false;
            cqbArena2BTN.onClick.AddListener(() => SceneManagement.LoadSceneAsync(SceneManagement.SceneIndexer.CqbArena2));
            cqbArena2BTN.onHover.AddListener(() => ShowSceneDescription((int)SceneManagement.SceneIndexer.CqbArena2));


            qdrBTN.checkForDoubleClick = false;

            qdrBTN.onClick.AddListener(() => SceneManagement.LoadSceneAsync(SceneManagement.SceneIndexer.QdrDrill));
            qdrBTN.onHover.AddListener(() => ShowSceneDescription((int)SceneManagement.SceneIndexer.QdrDrill));


            fbqBtn.checkForDoubleClick = false;
            fbqBtn.onClick.AddListener(() => SceneManagement.LoadSceneAsync(SceneManagement.SceneIndexer.FbqDrill));
            fbqBtn.onHover.AddListener(() => ShowSceneDescription((int)SceneManagement.SceneIndexer.FbqDrill));


            // Selects the ShootingRange description before any hover happens.
            ShowSceneDescription((int)SceneManagement.SceneIndexer.ShootingRange);

        }

        /// <summary>
        /// Scans the whole list without breaking, so when build indexes repeat the last match wins.
        /// Example: entries with BuildIndex 3, 7, 3 and a lookup for 3 keep the third entry.
        /// </summary>
        private void ShowSceneDescription(int buildIndex)
        {
            // Reset first so a failed lookup leaves null instead of the previous scene's
            // description.
            activatedDescription = null;
            foreach (SceneDescriptionSO des in descriptions)
            {
                if (des.BuildIndex == buildIndex)
                {
                    activatedDescription = des;
                }
            }

            // The popup appears on every hover, and at Awake, for any scene missing from the list.
            if (activatedDescription == null)
            {

                PopupManager.CreateTMPPopup($"Scene description with build index {buildIndex} not found", TMPro.TextAlignmentOptions.Center);
                return;
            }
        }

        /// <summary>
        /// These helpers only write the static flag.
        /// </summary>
        private void EnableHiddenDrills()
        {
            hiddenDrillsEnabled = true;
        }
        private void DisableHiddenDrills()
        {
            hiddenDrillsEnabled = false;
        }
    }
}
