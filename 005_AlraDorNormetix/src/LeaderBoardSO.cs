/*
 * Leaderboard asset holding a key plus column flags. The initializer sets only hasDifficulty to
 * true, leaving hasPoints and hasTime false.
 */
using Sirenix.OdinInspector;
using UnityEngine;

namespace AlraDor.Normetix
{
    [CreateAssetMenu(fileName = "LeaderBoard", menuName = "ScriptableObjects/Leaderboard")]
    public class LeaderBoardSO : SerializedScriptableObject
    {
        [SerializeField] public string Key;
        [SerializeField] public bool hasPoints, hasTime, hasDifficulty = true;

    }
}
