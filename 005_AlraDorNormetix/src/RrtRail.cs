/*
 * Moves one rail's targets back and forth between two end markers. RegisterRailingObject places a
 * target at a random point along the rail and wraps it in an RrtRailObject that holds its motion
 * state. Update then moves each active object toward one end, holds it there and turns it around.
 * RrtManager drives the rail through Configure, ResetRail, SpawnTargets, ActivateRail and
 * DestroyActiveRailTargets, and Configure has to come before spawning because spawn counts and
 * speeds are read from the shared config.
 */
using System;
using System.Collections.Generic;
using AlraDor.Utility;
using UnityEngine;
using Random = UnityEngine.Random;

namespace AlraDor.Normetix
{
    public class RrtRail : MonoBehaviour
    {
        [SerializeField, Min(0.001f)] private float objectMovementVelocity = 0;
        [SerializeField] private GameObject railStart = null;
        [SerializeField] private GameObject railEnd = null;
        
        /// <summary>
        /// Holds every object spawned in the current run; fallen targets stay here with isActive
        /// false until ResetRail or DestroyActiveRailTargets.
        /// </summary>
        private List<RrtRailObject> railObjects = new List<RrtRailObject>();

        /// <summary>
        /// This is the first hold after spawning; later holds use each object's own random
        /// holdTime.
        /// </summary>
        private float defaultMoveDelay = 0.25f;

        public RrtRailConfigurableData railConfig;

        
        private RrtManager.RrtConfigurableConfig config;
        
        /// <summary>
        /// The constructor needs the GameObject to carry an RrtTarget and links that target back to
        /// this object, which is how TargetDestroyed stops the motion.
        /// </summary>
        public class RrtRailObject
        {
            public readonly GameObject railObject;
            public GameObject travellingTo;
            public GameObject travellingFrom;
            public float targetMovingVelocity = 4f;
            public float holdTime = 0.5f;
            
            public bool isOnHold;
            public float holdTimeLeft;
            public readonly RrtTarget targetInstance;


            public bool isActive = true;

            public RrtRailObject(GameObject @object)
            {
                railObject = @object;
                targetInstance = railObject.GetComponent<RrtTarget>();
                targetInstance.railObject = this;
            }
        }

        [Serializable]
        public class RrtRailConfigurableData
        {
            public int barrierIndex;

            public RrtManager.BarrierType barrierType
            {
                get { return (RrtManager.BarrierType) barrierIndex; }
                set { barrierIndex = (int) value; }
            }

            public bool isActivated = true;
            public int targetCount = 5;
            public int targetEndurance = 1;
            public float targetVelocity = 20;

            /// <summary>
            /// The constructor runs after the field initializers, so targetVelocity ends up as 2,
            /// not 20.
            /// </summary>
            public RrtRailConfigurableData()
            {
                targetCount = 5;
                targetEndurance = 1;
                targetVelocity = 2;
                barrierType = RrtManager.BarrierType.None;
            }
        }

        [SerializeField] private bool moveObjects = false;
        
        private void Awake()
        {
            railConfig = new RrtRailConfigurableData();
        }


        /// <summary>
        /// MoveTowards never overshoots and lands exactly on the destination once it is within one
        /// step, so the equality check catches arrival and starts a hold of holdTime.
        /// </summary>
        private void Update()
        {
            if (!moveObjects) return;

            foreach (var railObject in railObjects)
            {
                // Objects that are not yet activated, or already destroyed, stay frozen where they
                // are.
                if (!railObject.isActive) continue;

                if (railObject.isOnHold)
                {
                    railObject.holdTimeLeft -= Time.deltaTime;

                    // The spawn hold also ends in a swap: an object spawned with from = railStart
                    // and to = railEnd first travels toward railStart.
                    if (railObject.holdTimeLeft <= 0)
                    {
                        railObject.isOnHold = false;
                        GameObject to = railObject.travellingFrom;
                        railObject.travellingFrom = railObject.travellingTo;
                        railObject.travellingTo = to;
                    }
                }
                else
                {
                    railObject.railObject.transform.position = Vector3.MoveTowards(
                        railObject.railObject.transform.position, railObject.travellingTo.transform.position,
                        railObject.targetMovingVelocity * Time.deltaTime);

                    if (railObject.railObject.transform.position == railObject.travellingTo.transform.position)
                    {
                        railObject.isOnHold = true;
                        railObject.holdTimeLeft = railObject.holdTime;
                    }
                }
            }
        }

        /// <summary>
        /// Stops all movement and destroys every object's GameObject, including fallen ones, before
        /// clearing the list.
        /// </summary>
        public void ResetRail()
        {
            moveObjects = false;
            foreach (var railObj in railObjects)
            {
                GameObject.Destroy(railObj.railObject);
            }
            
            railObjects.Clear();
        }
        
        public void Configure(RrtManager.RrtConfigurableConfig config)
        {
            this.config = config;
        }

        /// <summary>
        /// This sets every listed object active and gives its target hits equal to the shared
        /// targetEndurance.
        /// </summary>
        public void ActivateRail()
        {
            moveObjects = true;

            // Endurance comes from the shared config, not from this rail's railConfig.
            int endurance = config.targetEndurance;
            foreach (var rObj in railObjects)
            {
                rObj.isActive = true;
                rObj.targetInstance.Activate(endurance);
            }
        }

        /// <summary>
        /// The count comes from config.targetPerRail, so a value of 5 returns five new, still
        /// inactive targets.
        /// </summary>
        public RrtTarget[] SpawnTargets(GameObject targetObject)
        {
            int totalObjects = config.targetPerRail;
            
            RrtTarget[] targets = new RrtTarget[totalObjects];

            for (int it = 0; it < totalObjects; it++)
            {
                targets[it] = RegisterRailingObject(targetObject);
            }

            return targets;
        }

        public void DestroyActiveRailTargets()
        {
            for (int i = 0; i < railObjects.Count; i++)
            {
                if (railObjects[i].isActive)
                {
                    // The active slot is nulled after its GameObject is destroyed, and RemoveAll
                    // then drops it while inactive, fallen objects are kept.
                    Destroy(railObjects[i].railObject.gameObject);
                    railObjects[i] = null;
                }
            }

            railObjects.RemoveAll(x => x == null || x.railObject.gameObject == null || x.Equals(null));
        }

        /// <summary>
        /// Spawns the object at a random point along the rail, picks a random end to travel from and the opposite one to travel to,
        /// and registers it for movement with the configured velocity
        /// </summary>
        /// <param name="railObject"></param>
        public RrtTarget RegisterRailingObject(GameObject railObject)
        {
            // Each end is equally likely, and the other end becomes the first travellingTo.
            GameObject startFrom = Random.Range(0, 2) == 0 ? railStart : railEnd;
            GameObject travelTo = null;

            if (startFrom == railStart)
            {
                travelTo = railEnd;
            }
            else
            {
                travelTo = railStart;
            }

            GameObject target = Instantiate(railObject, startFrom.transform.position, railObject.transform.rotation);

            target.transform.SetParent(this.transform);
            // Scale is reset after parenting, so the target gets local scale 1 under the rail
            // whatever scale the prefab had.
            target.transform.localScale = Vector3.one;
            // x is drawn between the two end markers, y is kept from startFrom, and z gets a
            // random offset of 0 to 0.1.
            target.transform.position = new Vector3(
                Random.Range(railStart.transform.position.x, railEnd.transform.position.x),
                target.transform.position.y, target.transform.position.z +Random.Range(0, 0.1f));

            RrtRailObject newRailObject = new RrtRailObject(target);
            // The object starts inactive and on hold for defaultMoveDelay; the hold counts down
            // only after ActivateRail sets isActive.
            newRailObject.isActive = false;
            newRailObject.travellingFrom = startFrom;
            newRailObject.travellingTo = travelTo;
            newRailObject.isOnHold = true;
            newRailObject.holdTimeLeft = defaultMoveDelay;


            var velocity = config.targetVelocity;

            if (config.randomizeVelocity)
            {
                // For velocity 1.5 the speed is drawn from 1.25 to 1.75, and for 0.5 from 0.5 to
                // 0.75.
                newRailObject.targetMovingVelocity = Random.Range(Math.Max(0.5f, velocity - 0.25f), velocity + 0.25f);
            }
            else
            {
                newRailObject.targetMovingVelocity = velocity;
            }

            // This per-object hold length, from 0.15 to 0.4 seconds, is used at every later
            // turnaround.
            newRailObject.holdTime = Random.Range(0.15f, 0.4f);

            railObjects.Add(newRailObject);

            return newRailObject.targetInstance;
        }

        /// <summary>
        /// Replaces the reference, so later edits to the passed config are seen through railConfig.
        /// </summary>
        public void LoadData(RrtRailConfigurableData cfg)
        {
            railConfig = cfg;
        }
    }
}
