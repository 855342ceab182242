/*
 * Runs a selection drill in waves: each wave briefly shows a sample target, then reveals a grid of
 * targets where copies of the sample must be hit and other kinds cost a penalty. SpawnTargets
 * places targets in distinct random cells of the spawn area and records them in a SelWaveData kept
 * in waveDatas, which also collects analyzable objects as they register. OnTargetHit scores hits
 * and, once no marked target remains, OnWaveEnded hides that wave and starts the next or ends the
 * drill. DrillStart clears a previous run, AfterCountdown starts wave 0, and DrillEnd passes all
 * wave records to the analysis manager.
 */
using AlraDor.Independent;
using AlraDor.NormetixCore;
using AlraDor.Utility;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using UnityEngine;

namespace AlraDor.Normetix
{
    [RequireComponent(typeof(SelAnalysisManager))]
    public class SelManager: DrillWithPenalties<SelTarget, SelConfigurationUIManager, SelAnalysisManager, SelAnalyzableObject, SelEndMenuManager, SelConfigurationData, SelAnalysisUIManager, SelAnalysisManager.SelAnalysisData, SelGameUI, DrillWithPenaltyStatistics>
    {

        /// <summary>
        /// Parent of every spawned target and wave holder; its z is the depth of the whole grid.
        /// </summary>
        [SerializeField] Transform spawnLine;
        [SerializeField] Transform targetShowContainer;
        [SerializeField] SelSettingsSO settings;
        /// <summary>
        /// x is the spawn area's left edge and the width is taken as |x| + |y|, so (-3, 3) with a
        /// cell size of 0.5 gives 12 columns; the y thresholds work the same way for rows.
        /// </summary>
        [SerializeField] Vector2Int _spawnThresholdsX;
        [SerializeField] Vector2Int _spawnThresholdsY;

        /// <summary>
        /// One entry per started wave, at the position equal to its wave index, so code that
        /// indexes it by waveIndex needs that wave's entry to exist.
        /// </summary>
        List<SelWaveData> waveDatas = new List<SelWaveData>();
        List<GameObject> targetHolders = new List<GameObject>();
        SelTarget _showedTarget;
        /// <summary>
        /// Wave hidden by DeactivateWaveTargets; a value out of range makes that method do nothing.
        /// </summary>
        int prevWaveIndex = -1;


        [SerializeField] AudioClipSettingSO wrongTargetHitSound;
        [SerializeField] AudioClipSettingSO correctTargetHitSound;


        SelWaveData currentWaveData;
        int waveIndex;


        public override string SAVING_KEY
        {
            get
            {
                return "config_sel";
            }
        }
        public override string SCOREBOARD_KEY
        {
            get
            {
                return "SEL";
            }
        }
        public override string DRILL_NAME
        {
            get
            {
                return "Selection";
            }
        }

        /// <summary>
        /// The event is static, so the handler is removed again in OnDestroy; otherwise the event
        /// would keep calling into a destroyed manager.
        /// </summary>
        private void Awake()
        {
            base.Awake();
            AnalyzableObjectBase.e_AnalyzableObjectRegistrationEvent += OnAnalyzableRegistered;
        }

        private void OnDestroy()
        {
            base.OnDestroy();
            AnalyzableObjectBase.e_AnalyzableObjectRegistrationEvent -= OnAnalyzableRegistered;
        }

        /// <summary>
        /// Files each new SelAnalyzableObject once under a wave. A SelTarget found among its
        /// parents supplies its own wave, so objects that register after the next wave has begun
        /// still join their target's wave; otherwise the current wave is used, whose entry must
        /// already exist.
        /// </summary>
        void OnAnalyzableRegistered(AnalyzableObjectBase sender)
        {
            if(sender == null)
                return;
            if(!(sender is SelAnalyzableObject))
                return;
            int waveIndex = this.waveIndex;
            SelTarget parentTarget = sender.transform.GetComponentInParent<SelTarget>(3);
            if(parentTarget != null)
                waveIndex = parentTarget.waveIndex;
            if (!waveDatas[waveIndex].analyzables.Contains(sender as SelAnalyzableObject))
                waveDatas[waveIndex].analyzables.Add(sender as SelAnalyzableObject);
        }


        void DestroyAllTargets()
        {
            foreach (var waveData in waveDatas)
                foreach (var target in waveData.targets)
                    Destroy(target.gameObject);
            foreach (var holder in targetHolders)
                if(holder != null)
                    Destroy(holder);
            if (_showedTarget != null)
                Destroy(_showedTarget.gameObject);
            targetHolders.Clear();
            waveDatas.Clear();
            currentWaveData = null;
        }

        /// <summary>
        /// Hides rather than destroys the targets, so waveDatas still holds them when DrillEnd
        /// hands it to the analysis.
        /// </summary>
        void DeactivateWaveTargets()
        {

            if (prevWaveIndex < 0)
            {
                return;
            }
            if (prevWaveIndex >= waveDatas.Count)
            {
                return;
            }
            foreach (var target in waveDatas[prevWaveIndex].targets)
            {
                target.gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// Grid cell: x and y are column and row, xPosition and yPosition the offset from the
        /// area's corner, so cell (2, 1) at cell size 0.5 sits at (1.0, 0.5). Equality compares
        /// only column and row.
        /// </summary>
        public struct Sector
        {
            public float x;
            public float y;
            public float xPosition;
            public float yPosition;
            public bool isAvailable;
            public Sector(int x, int y, bool isAvailable, float xPosition, float yPosition)
            {
                this.x = x;
                this.y = y;
                this.isAvailable = isAvailable;
                this.xPosition = xPosition;
                this.yPosition = yPosition;
            }
            public static bool operator ==(Sector a, Sector b)
            {
                if(a.x == b.x && a.y == b.y)
                    return true;
                return false;
            }
            public static bool operator !=(Sector a, Sector b)
            {
                if (a.x == b.x && a.y == b.y)
                    return false;
                return true;
            }
        }

        /// <summary>
        /// Every target is spawned hidden into currentWaveData, which OnNewWave creates first; the
        /// sample is shown for 800 ms and then the whole wave appears.
        /// </summary>
        async Task SpawnTargets()
        {
            analysisManager.OnWaveStart();
            List<List<Sector>> freeSectors = new List<List<Sector>>();
            List<Sector> pickedSectors = new List<Sector>();
            // The counts are truncated: a span of 5 at cell size 0.4 gives 12.5, so 12 cells.
            int horizontalCount = (int)((Mathf.Abs(_spawnThresholdsX.x) + Mathf.Abs(_spawnThresholdsX.y)) / settings.sectorSize);
            int verticalCount = (int)((Mathf.Abs(_spawnThresholdsY.x) + Mathf.Abs(_spawnThresholdsY.y)) / settings.sectorSize);
            if (horizontalCount * verticalCount < config.TargetCount)
            {
                Debug.LogError("Not enough sectors to spawn targets");
                return;
            }
            for (int y = 0; y < verticalCount; y++)
            {
                freeSectors.Add(new List<Sector>());
                for (int x = 0; x < horizontalCount; x++)
                {
                    freeSectors[y].Add(new Sector(x, y, true, (x * settings.sectorSize), (y * settings.sectorSize)));
                }
            }

            // Picks a remaining row, then a cell in it, and removes that cell, dropping rows that
            // run empty, so no cell repeats and Range never sees an empty row.
            for (int i = 0; i < config.TargetCount; i++)
            {
                int randomY = UnityEngine.Random.Range(0, freeSectors.Count);
                int randomX = UnityEngine.Random.Range(0, freeSectors[randomY].Count);
                Sector sector = freeSectors[randomY][randomX];
                freeSectors[randomY].RemoveAt(randomX);
                if (freeSectors[randomY].Count == 0)
                    freeSectors.RemoveAt(randomY);
                pickedSectors.Add(sector);
            }
            // Sample kind in [0, TargetVariety); it indexes settings.Targets, so TargetVariety
            // must not exceed that list's count.
            int targetIndex = UnityEngine.Random.Range(0, config.TargetVariety);


            // The first three picked cells (all of them, when fewer) get copies of the sample,
            // each marked as a valid target; all other cells get other kinds.
            int sampleCopyCount = Mathf.Min(3, pickedSectors.Count);
            for (int i = 0; i < sampleCopyCount; i++)
            {
                var targetObject = settings.Targets[targetIndex];
                // Cell centre is edge + column × size + size / 2: edge -3, column 2, size 0.5
                // gives -3 + 1 + 0.25 = -1.75. Depth comes from spawnLine.
                Vector3 startPosition = new Vector3(_spawnThresholdsX.x + pickedSectors[i].x * settings.sectorSize + settings.sectorSize / 2, _spawnThresholdsY.x + pickedSectors[i].y * settings.sectorSize + settings.sectorSize / 2, spawnLine.transform.position.z);
                SelTarget target = Instantiate(targetObject, startPosition, targetObject.transform.rotation, spawnLine).GetComponent<SelTarget>();
                target.transform.localScale = new Vector3(settings.Targets[targetIndex].transform.localScale.x * config._targetScale, settings.Targets[targetIndex].transform.localScale.y * config._targetScale, settings.Targets[targetIndex].transform.localScale.z * config._targetScale);
                target.waveIndex = this.waveIndex;
                currentWaveData.targets.Add(target);
                target.Index = targetIndex;

                // Activate clears isValidTarget, so MarkAsTarget must follow it; distractors skip
                // the mark and therefore count as wrong hits.
                target.Activate(pickedSectors[i]);
                target.e_OnHitEvent += OnTargetHit;
                target.MarkAsTarget();
                currentWaveData.selectedTargets.Add(target);
                target.gameObject.SetActive(false);
            }



            // Distractors are drawn only from the other kinds, so none of them can look like the
            // sample; with no other kind the wave holds only the sample's copies.
            List<int> indexList = Enumerable.Range(0, config.TargetVariety).ToList();
            indexList.Remove(targetIndex);

            // With TargetVariety of 1 or less no other kind exists, so the remaining cells stay
            // empty.
            for (int i = sampleCopyCount; i < pickedSectors.Count && indexList.Count > 0; i++)
            {
                UnityEngine.Random.InitState(i * pickedSectors.Count * (int)DateTime.Now.Ticks * DateTime.UtcNow.Millisecond);
                int randomIndex = UnityEngine.Random.Range(0, indexList.Count);
                int randomTargetIndex = indexList[randomIndex];
                var targetObject = settings.Targets[randomTargetIndex];
                Vector3 startPosition = new Vector3(_spawnThresholdsX.x + pickedSectors[i].x * settings.sectorSize + settings.sectorSize / 2, _spawnThresholdsY.x + pickedSectors[i].y * settings.sectorSize + settings.sectorSize / 2, spawnLine.transform.position.z);
                SelTarget target = Instantiate(targetObject, startPosition, targetObject.transform.rotation, spawnLine).GetComponent<SelTarget>();
                target.transform.localScale = new Vector3(settings.Targets[randomTargetIndex].transform.localScale.x * config._targetScale, settings.Targets[randomTargetIndex].transform.localScale.y * config._targetScale, settings.Targets[randomTargetIndex].transform.localScale.z * config._targetScale);
                target.waveIndex = this.waveIndex;
                currentWaveData.targets.Add(target);
                target.Index = randomTargetIndex;

                target.Activate(pickedSectors[i]);
                target.e_OnHitEvent += OnTargetHit;

                target.gameObject.SetActive(false);
            }

            // The wait matches the sample's 0.8 s lifetime, so the wave's targets appear as the
            // sample vanishes.
            _showedTarget = Instantiate(settings.Targets[targetIndex], targetShowContainer).GetComponent<SelTarget>();
            Destroy(_showedTarget.gameObject, 0.8f);
            await Task.Delay(800);
            foreach (var target in currentWaveData.targets)
            {
                target.gameObject.SetActive(true);
            }
        }

        /// <summary>
        /// A marked target counts as correct and loses its mark; any other plays the wrong-hit
        /// sound if one is set, applies a high penalty, calls PlayBuzzard and counts as wrong.
        /// Either way the hit target is hidden. The wave ends only when no target in it is still
        /// marked: with three copies the third correct hit ends it, and wrong hits never do.
        /// </summary>
        private void OnTargetHit(IHittable sender = null)
        {
            if (sender == null)
                return;
            SelTarget target = (sender as SelTarget);
            if (target == null)
                return;

            if (target.isValidTarget)
            {
                analysisManager.CorrectTargetHit();
                target.isValidTarget = false;

            }
            else
            {
                if (wrongTargetHitSound != null)
                {
                    SoundManager.Instance.OnPlayNewAudio(wrongTargetHitSound.audio);
                }
                PenaltyActivated(PenaltySeverity.High);
                PlayBuzzard();
                analysisManager.WrongTargetHit();
            }
            target.gameObject.SetActive(false);

            bool allTargetsHit = true;
            foreach (var c_target in currentWaveData.targets)
            {
                if (c_target.isValidTarget)
                {
                    allTargetsHit = false;
                    break;
                }
            }
            if (allTargetsHit)
            {
                analysisManager.OnWaveEnded();
                OnWaveEnded();
            }

        }

        protected override void DrillStart()
        {
            DestroyAllTargets();
        }

        /// <summary>
        /// waveIndex starts at -1 because OnNewWave increments it before use, so the first wave is
        /// 0.
        /// </summary>
        protected override void AfterCountdown()
        {
            base.AfterCountdown();
            waveIndex = -1;
            prevWaveIndex = 0;
            OnNewWave();
        }

        /// <summary>
        /// The record goes into waveDatas before spawning so lookups by waveIndex find it;
        /// PlayBuzzard runs only after SpawnTargets finishes its 800 ms wait.
        /// </summary>
        public async Task OnNewWave()
        {
            waveIndex++;
            currentWaveData = new SelWaveData
            {
                waveIndex = waveIndex,

            };
            waveDatas.Add(currentWaveData);
            await SpawnTargets();
            PlayBuzzard();
        }

        /// <summary>
        /// prevWaveIndex is set first because DeactivateWaveTargets hides the wave it names. The
        /// drill ends after wave WaveCount - 1: with WaveCount 5, after index 4, the fifth wave.
        /// </summary>
        protected void OnWaveEnded()
        {
            prevWaveIndex = waveIndex;

            GameObject waveHolder = new GameObject("Wave targets: " + waveIndex);
            waveHolder.transform.parent = spawnLine;

            foreach (var target in waveDatas[waveIndex].targets)
            {
                target.transform.parent = waveHolder.transform;
            }
            if (_showedTarget != null)
                Destroy(_showedTarget.gameObject);
            DeactivateWaveTargets();
            if (waveIndex >= config.WaveCount - 1)
            {

                 StartCoroutine(EndGame(true));
                return;
            }
            OnNewWave();
        }

        protected override void DrillEnd()
        {
            analysisManager.SetWaveData(waveDatas);
        }
        void ShowEndMenu()
        {
            input.GameManagments.StartGame.Enable();
            ScoreBoardManager.e_onScoreBoardClosed -= ShowEndMenu;
            UIManager.Hide<SelGameUI>();
            UIManager.Show<SelEndMenuManager>();
        }

        protected override void OnDataLoaded()
        {
            base.OnDataLoaded();
            ChangeDrifficultyLevel(config.DrillDifficulty);
            configurationManager.UpdateUIFromSettings(config);
        }

        internal override void LoadDefaultVals()
        {
            base.LoadDefaultVals();
        }
    }
    [Serializable]
    public class SelConfigurationData : DrillConfigurationPenaltiesData
    {
        public int _targetCount = 10;
        public int _waveCount = 5;
        [Min(0)] public int _targetVariety = 4;
        public float _targetScale = 1;

        public float TargetScale
        {
            get
            {
                return _targetScale;
            }
        }
        public int TargetCount
        {
            get
            {
                return _targetCount;
            }
        }
        public int WaveCount
        {
            get
            {
                return _waveCount;
            }
        }
        public int TargetVariety
        {
            get
            {
                return _targetVariety;
            }
        }

        public override bool Equals(object obj)
        {
            SelConfigurationData objA = obj as SelConfigurationData;
            if(objA == null)
                return false;
            if(_targetCount != objA._targetCount)
                return false;
            if(_waveCount != objA._waveCount)
                return false;
            if(_targetVariety != objA._targetVariety)
                return false;
            if(_targetScale != objA._targetScale)
                return false;
            return true;
        }
    }
    [Serializable]
    public class SelSavableData
    {
        public int difficulty;
        public int targetCount;
        public int waveCount;
        public int targetVariety;
        public float targetScale;
    }
}
