/*
 * Drives the quick-draw opponent. Setup stores the manager's hit callback, marks which bones count
 * for the chosen body-hit mode and plays an introduction line. Arm and Disarm start timed blends
 * of the aim rig weight, and Update advances those blends every frame. Body hits arrive through
 * the hit receiver event or through ReceiveBodyHit and OnHit, and each is passed to the manager.
 * When the manager reports that the round ended, the character plays a losing line and ragdolls
 * for 2.5 s; EliminatePlayer plays the shot sound, muzzle flash and winning line.
 */
using AlraDor.Independent;
using AlraDor.NormetixCore;
using AlraDor.Utility;
using Sirenix.OdinInspector;
using UnityEngine;
using UnityEngine.Animations.Rigging;
using static AlraDor.NormetixCore.ShootingHandler;
using Random = UnityEngine.Random;

namespace AlraDor.Normetix
{
    [ShootInteractOptions(ShootInteractOptionsAttribute.InteractionOptions.None)]
    public class QdrTarget : TargetBase, IBodyHitReceiver
    {
        [SerializeField] private Rig                   aimRig;
        [SerializeField] private AudioClipSettingSO    shootSound;
        [SerializeField] private GameObject            muzzleFlashObject;
        [SerializeField] private Transform             muzzleFlashParent;
        [SerializeField] private RagdollController     ragdoll;
        [SerializeField] private CharacterHitReceiver  hitReceiver;

        [SerializeField] public Transform analysisCamFollow;
        [SerializeField] public Transform analysisCamLookAt;

        [SerializeField, RequiredListLength(MinLength = 1)]
        private AudioClipSettingSO[] introductionVoiceLines;

        [SerializeField, RequiredListLength(MinLength = 1)]
        private AudioClipSettingSO[] winningVoiceLines;
        
        [SerializeField, RequiredListLength(MinLength = 1)]
        private AudioClipSettingSO[] losingVoiceLines;

        private bool playVoiceLines;

        /// <summary>
        /// Manager callback; its result decides whether the character reacts as shot.
        /// </summary>
        private QdrManager.OnPlayerHitTarget onShotDel;

        // animation tranisitions
        [SerializeField] private bool transitionRig;
        /// <summary>
        /// Update reads these transition values each frame while transitionRig is set.
        /// </summary>
        [SerializeField] private float totalTransitionTime;
        [SerializeField] private float currentTransitionTime;
        [SerializeField] private float startingPosition;
        [SerializeField] private float endingPosition;

        /// <summary>
        /// Body part of the most recent ReceiveBodyHit; OnHit passes this on instead of reading a
        /// part from the shot.
        /// </summary>
        private BodyPart latesBodyPartHit;

        private void Awake()
        {
            // Direct hits from the character's hit receiver go to the same handler as hits routed
            // through OnHit.
            hitReceiver.e_OnHitEvent += OnCharacterHit;
        }

        private void Update()
        {
            if (!transitionRig)
            {
                return;
            }

            currentTransitionTime += Time.deltaTime;
            // Progress fraction: for example, 0.3 s into a 0.75 s blend gives 0.4. Once it reaches
            // 1 the weight is snapped to the end value, so a frame that overshoots cannot leave
            // the weight past its target.
            var delta = currentTransitionTime / totalTransitionTime; 
            UpdateRigPosition(delta, startingPosition, endingPosition);

            if (delta >= 1)
            {
                transitionRig = false;
                aimRig.weight = endingPosition;
            }
        }

        internal void Setup(QdrManager.OnPlayerHitTarget del, QdrManager.QdrBodyValidHit bodyHit, bool playVoiceLines)
        {
            // Re-enables hits and drops the rig to weight 0, so a fresh target starts with its aim
            // lowered.
            canBeHit = true;
            onShotDel = del;
            this.playVoiceLines = playVoiceLines;
            
            UpdateRigPosition(1f, 0f, 0f);
            
            PrepareBones(bodyHit);

            PlayRandomVoiceLine(VoiceLineType.Introduction);
        }

        protected override void OnHit(ShootObject hit)
        {
            base.OnHit(hit);

            // Reports the part recorded by the last ReceiveBodyHit.
            OnCharacterHit(latesBodyPartHit);
        }

        private void PrepareBones(QdrManager.QdrBodyValidHit bodyHit)
        {
            // Each bone redirector is set to counted or not counted. Everything marks all bones,
            // HeadBody marks body and head, Head marks only the head, and any bone left unmatched
            // falls through to false.
            var bones = TransformUtils.GetComponentsInAllChildren<CharacterHitRedirector>(transform);

            foreach (var bone in bones)
            {
                // everything works
                if (bodyHit == QdrManager.QdrBodyValidHit.Everything)
                {
                    bone.ChangeIsTargetState(true);

                    continue;
                }

                // only head and bodd
                if (bodyHit == QdrManager.QdrBodyValidHit.HeadBody)
                {
                    if (bone.BodyPart == BodyPart.Body || bone.BodyPart == BodyPart.Head)
                    {
                        bone.ChangeIsTargetState(true);

                        continue;
                    }
                }

                // only head
                if (bodyHit == QdrManager.QdrBodyValidHit.Head)
                {
                    if (bone.BodyPart == BodyPart.Head)
                    {
                        bone.ChangeIsTargetState(true);

                        continue;
                    }
                }

                bone.ChangeIsTargetState(false);
            }
        }

        private void OnCharacterHit(BodyPart bodyPart)
        {
            // A missing delegate gives null, which the ?? below treats as false, so the character
            // does not react.
            var finalHit = onShotDel?.Invoke(bodyPart);

            // The manager returns true for a valid hit and also for a shot during the hold, so the
            // ragdoll plays in both cases.
            if (finalHit ?? false)
            {
                PlayRandomVoiceLine(VoiceLineType.Losing);
                
                ragdoll.EnableRagdoll();

                WaitForAction.ActionOverTime(2.5f, () =>
                    {
                        ragdoll.DisableRagdoll();
                    }
                );
            }
        }

        /// <summary>
        /// With forceOrigin the weight is first set to 1, so the blend runs the full time;
        /// otherwise it continues from the current weight.
        /// </summary>
        public void Disarm(float disarmInTime = 0.75f, bool forceOrigin = false)
        {
            if (forceOrigin)
            {
                UpdateRigPosition(1f, 1f, 1f);
            }
            
            StartTransition(1f, 0, disarmInTime, false);
        }

        public void Arm(float armInTime = 1f)
        {
            // Starting from weight 0 with the forced origin makes arming always take the full
            // armInTime.
            UpdateRigPosition(1f, 0f, 0f);
            StartTransition(0f, 1f, armInTime);
        }

        private void UpdateRigPosition(float delta, float start, float end)
        {
            // Linear interpolation: for example, start 1, end 0 and delta 0.25 give 0.75.
            var interpolatedValue = start + (end - start) * delta;
            aimRig.weight = interpolatedValue;
        }

        private void StartTransition(float start, float end, float time, bool forceOrigin = true)
        {
            transitionRig = true;

            startingPosition = start;
            endingPosition   = end;

            totalTransitionTime   = time;
            currentTransitionTime = 0;

            // Resumes partway by mapping the current weight back to a fraction of the blend. For
            // example, disarming from weight 0.6 with start 1 and end 0 gives (0.6-1)/(0-1)=0.4,
            // so 0.45 s of a 0.75 s blend remain.
            if (!forceOrigin)
            {
                var alreadyElapsed = (aimRig.weight - start) / (end - start);

                currentTransitionTime = totalTransitionTime * alreadyElapsed;
            }
        }

        public void EliminatePlayer()
        {
            SoundManager.Instance.OnPlayNewAudio(shootSound.audio);

            // The flash spawns at the muzzle parent with a reset local pose and is destroyed after
            // 2 s.
            var flash = Instantiate(muzzleFlashObject, muzzleFlashParent);
            flash.transform.localPosition = Vector3.zero;
            flash.transform.localRotation = Quaternion.identity;
            
            
            Destroy(flash, 2f);


            PlayRandomVoiceLine(VoiceLineType.Winning);
        }

        public void ReceiveBodyHit(ShootObject hit, BodyPart bodyPart)
        {
            // Stored before the hit is passed on, so OnHit can report which part was struck.
            latesBodyPartHit = bodyPart;
            
            HitReciever(hit);
        }

        public enum VoiceLineType
        {
            Introduction,
            Winning,
            Losing
        }
        
        public void PlayVoiceLine(VoiceLineType type)
        {
            if (!playVoiceLines)
            {
                return;
            }

            var hasIntroLines = introductionVoiceLines.Length != 0;
            
            
        }

        public void PlayRandomVoiceLine(VoiceLineType type)
        {
            if (!playVoiceLines)
            {
                return;
            }

            AudioClipSettingSO[] arrayToUse = null;

            switch (type)
            {
                case VoiceLineType.Introduction:
                    arrayToUse = introductionVoiceLines;
                    break;
                
                case VoiceLineType.Winning:
                    arrayToUse = winningVoiceLines;
                    break;
                
                case VoiceLineType.Losing:
                    arrayToUse = losingVoiceLines;
                    break;
            }
            
            // An empty array plays nothing.
            if (arrayToUse.Length == 0)
            {
                return;
            }

            // Integer Random.Range excludes the upper bound, so every index in the array has an
            // equal chance of being picked.
            var index = Random.Range(0, arrayToUse.Length);
            
            var audio = arrayToUse[index];
            SoundManager.Instance.OnPlayNewAudio(audio.audio);
        }
    }
}
