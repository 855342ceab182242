/*
 * Raises two static events from this component's Start and OnApplicationQuit; each instance in a
 * scene raises them again.
 */
using UnityEngine;

namespace Normetix.Utility
{
    public class GameEventCaller : MonoBehaviour
    {
        public delegate void OnGameEvent ();
        public static event OnGameEvent e_OnApplicationQuit;
        public static event OnGameEvent e_OnApplicationStart;

		private void Start()
		{
            e_OnApplicationStart?.Invoke();
		}

		private void OnApplicationQuit()
		{
            e_OnApplicationQuit?.Invoke();
		}
    }
}
