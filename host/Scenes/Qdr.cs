// Scene 12 QdrDrill (quick draw): the opponent stands ahead of the camera; two time queues (slow, fast) and the drill's presets.
using System.Collections.Generic;
using AlraDor.Independent;
using AlraDor.Normetix;
using AlraDor.NormetixCore;
using UnityEngine;
using UnityEngine.Animations.Rigging;

namespace AlraDorHost
{
    public static partial class Registry
    {
        /// <summary>
        /// Builds scene 12. The preview slot is created first, then the drill scene is filled with
        /// the quick-draw manager, its target prefab, its time queues and the three presets.
        /// </summary>
        private static void BuildQdrDrill()
        {
            // Asleep, so FillReferences gives the manager's preview slot this one rather than a waking target.
            var slot = new GameObject("PreviewSlot");
            slot.SetActive(false);
            slot.AddComponent<QdrCowboyTarget>();
            DrillScene<QdrManager>(d =>
            {
                // The preview position is set 6 m ahead on the ground, and the default spawn point
                // is placed at the origin.
                NoPreviewYet(d.Manager);
                ((Transform)GetField(d.Manager, "previewTargetSpawnPosition")).position = new Vector3(0f, 0f, 6f);
                d.Manager.TargetPrefabs.Add(Prefab("Qdr/QdrCowboyTarget", QdrTargetPrefab));
                ((Transform)GetField(d.Manager, "defaultSpawnPoint")).position = Vector3.zero;
                // Spawn distances range from 4 m to 15 m; the presets below use 5, 8 and 12 m, all
                // inside that range.
                d.Manager.spawnDistanceRange = new Vector2(4f, 15f);
                // The queues are added in order, so Slow is at index 0 and Fast at index 1. The
                // presets below pass 0 (Easy) or 1 (Normal and Expert). Each list holds five
                // shrinking times, for example 3 s down to 1 s for Slow.
                d.Manager.readOnlyConfig.timeQueues.Add(QdrTimeQueue("Slow", 3f, 2.5f, 2f, 1.5f, 1f));
                d.Manager.readOnlyConfig.timeQueues.Add(QdrTimeQueue("Fast", 1.5f, 1.2f, 1f, 0.8f, 0.6f));
                // The score is the rounds won.
                SetField(d.Manager, "hasPointsScoreBoard", true);
                SetField(d.Manager, "hasTimeScoreBoard", false);
                d.SelectAllShots(true);

                // Difficulty rises through distance, time mode and valid hit area: Easy is 5 m
                // with any body part, Normal is 8 m with head or body, and Expert is 12 m with
                // head only.
                QdrPreset(d.Preset<QdrConfig>(DrillDifficulty.Easy), 5f, 0, QdrManager.QdrBodyValidHit.Everything);
                QdrPreset(d.Preset<QdrConfig>(DrillDifficulty.Normal), 8f, 1, QdrManager.QdrBodyValidHit.HeadBody);
                QdrPreset(d.Preset<QdrConfig>(DrillDifficulty.Expert), 12f, 1, QdrManager.QdrBodyValidHit.Head);
            });
        }

        private static void QdrPreset(QdrConfig c, float distance, int timeMode, QdrManager.QdrBodyValidHit bodyHit)
        {
            c.spawnDistance = distance;
            c.timeModeIndex = timeMode;
            c.bodyHit = bodyHit;
            // The beep is on in every preset.
            c.doBeep = true;
        }

        private static QdrTimeQueue QdrTimeQueue(string name, params float[] times)
        {
            var queue = ScriptableObject.CreateInstance<QdrTimeQueue>();
            queue.Name = name;
            // The times are copied into a new list, so the queue does not share the params array.
            queue.times = new List<float>(times);
            return queue;
        }

        // A sound asset with a blank clip.
        public static AudioClipSettingSO SilentSound()
        {
            var sound = ScriptableObject.CreateInstance<AudioClipSettingSO>();
            // The settings object is created with no fields set.
            sound.audio = new AudioClipSettings();
            return sound;
        }

        // A 1.8 m figure: head, body and legs are hit boxes reporting to its hit receiver.
        private static QdrTarget QdrTargetPrefab()
        {
            var go = new GameObject("QdrCowboyTarget");
            go.AddComponent<Animator>();
            // The ragdoll sits on a child at the figure's foot and drives the root's Animator.
            var ragdoll = Point("Ragdoll", Vector3.zero, go.transform).AddComponent<RagdollController>();
            SetField(ragdoll, "animator", go.GetComponent<Animator>());
            CharacterHitReceiver receiver = go.AddComponent<CharacterHitReceiver>();
            // The three boxes stack to 1.8 m: the head is centred at 1.65 m and 0.3 m tall,
            // spanning 1.5 to 1.8; the body spans 0.8 to 1.5; the legs span 0 to 0.8.
            foreach (var (part, y, size) in new[] { (BodyPart.Head, 1.65f, new Vector3(0.25f, 0.3f, 0.25f)),
                         (BodyPart.Body, 1.15f, new Vector3(0.45f, 0.7f, 0.3f)), (BodyPart.Leg, 0.4f, new Vector3(0.4f, 0.8f, 0.3f)) })
            {
                GameObject bone = Point(part.ToString(), new Vector3(0f, y, 0f), go.transform);
                bone.AddComponent<BoxCollider>().size = size;
                var redirector = bone.AddComponent<CharacterHitRedirector>();
                SetField(redirector, "bodyPart", part);
                // Each box is tagged with its body part and can be hit.
                SetField(redirector, "canBeHit", true);
            }
            QdrTarget target = go.AddComponent<QdrCowboyTarget>();
            SetField(target, "aimRig", go.AddComponent<Rig>());
            SetField(target, "shootSound", SilentSound());
            // The muzzle flash is a blank object placed at a muzzle point to the figure's right at
            // chest height.
            SetField(target, "muzzleFlashObject", Prefab("Drill/Blank", () => new GameObject("Blank")));
            SetField(target, "muzzleFlashParent", Point("Muzzle", new Vector3(0.3f, 1.2f, -0.2f), go.transform).transform);
            SetField(target, "ragdoll", ragdoll);
            SetField(target, "hitReceiver", receiver);
            // The analysis camera looks at chest height from 3 m behind and slightly above.
            target.analysisCamLookAt = Point("AnalysisCamLookAt", new Vector3(0f, 1.2f, 0f), go.transform).transform;
            target.analysisCamFollow = Point("AnalysisCamFollow", new Vector3(0f, 1.5f, -3f), go.transform).transform;
            // The three voice-line fields get empty arrays rather than being left unset.
            foreach (string lines in new[] { "introductionVoiceLines", "winningVoiceLines", "losingVoiceLines" }) SetField(target, lines, new AudioClipSettingSO[0]);
            return target;
        }
    }
}
