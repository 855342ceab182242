/*
 * Collects per-run hit statistics from analyzable objects that announce themselves through a
 * static registration event, and keeps a frame-driven timer. StartAnalysis and StopAnalysis switch
 * the timer on and off, and Update advances it by Time.deltaTime while it is on. Registrations are
 * counted only while the data's catchHits flag is set.
 */
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;


namespace AlraDor.Normetix {
    public abstract class AnalysisBase : MonoBehaviour {
        protected bool useTimer = false;
        protected float timer = 0;

        public class AnalysisBaseData {
            public bool catchHits;
            public float time;
            public int incrementToShoots;
            public List<AnalyzableObjectBase> registeredObjects = new();
            public int totalHits;
            public int totalShootMisses;
            /// <summary>
            /// For example, 5 registered objects plus an incrementToShoots of 2 gives 7.
            /// </summary>
            public int totalShoots => registeredObjects.Count + incrementToShoots;
        }
        public float Timer => timer;
        protected AnalysisBaseData analysisData = new AnalysisBaseData();

        protected void Awake() {
            // The static registration event is subscribed here and unsubscribed in OnDestroy, so a
            // destroyed component no longer receives registrations.
            AnalyzableObjectBase.e_AnalyzableObjectRegistrationEvent += RegisterAnalyzable;
        }

        protected void OnDestroy() {
            AnalyzableObjectBase.e_AnalyzableObjectRegistrationEvent -= RegisterAnalyzable;
        }

        private void Update() {
            if (useTimer) {
                timer += Time.deltaTime;
            }
        }

        public virtual void StartAnalysis() {
            StartTimer();
        }

        public virtual void StopAnalysis() {
            StopTimer();
        }

        public virtual void RegisterAnalyzable(AnalyzableObjectBase sender) {
            // catchHits starts false on a fresh data object, so nothing is recorded until it is
            // set.
            if (!analysisData.catchHits) {
                return;
            }

            if (sender == null) {
                return;
            }
            
            // Duplicates are ignored, and each new object lands in exactly one of totalHits or
            // totalShootMisses, so their sum equals registeredObjects.Count.
            if (!analysisData.registeredObjects.Contains(sender)) {
                analysisData.registeredObjects.Add(sender);
                if (sender.isHit) {
                    ++analysisData.totalHits;
                } else {
                    ++analysisData.totalShootMisses;
                }
            }
        }
        public void StartTimer() {
            useTimer = true;
        }

        public void StopTimer() {
            useTimer = false;
        }


        public virtual void ClearData() {
            // Only the data is replaced: the timer value and its running state stay as they were,
            // and catchHits goes back to false.
            analysisData = new AnalysisBaseData();
        }
    }
}
