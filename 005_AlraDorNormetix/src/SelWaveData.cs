/*
 * Record of one wave: all targets it spawned, the sample copies among them and the analyzable
 * objects filed under it.
 */
using AlraDor.Normetix;
using System.Collections.Generic;
using UnityEngine;

namespace AlraDor.Normetix
{
    public class SelWaveData
    {
        public int waveIndex;
        public List<SelTarget> targets = new List<SelTarget>();
        public List<SelTarget> selectedTargets = new List<SelTarget>();
        public List<SelAnalyzableObject> analyzables = new List<SelAnalyzableObject>();
    }
}
