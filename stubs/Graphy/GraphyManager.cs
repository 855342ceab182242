// Stand-in for Tayx.Graphy.GraphyManager and Tayx.Graphy.Utils.G_Singleton (Graphy): keeps the overlay's on/off and module states.
using UnityEngine;

namespace Tayx.Graphy.Utils
{
    public class G_Singleton<T> : MonoBehaviour where T : MonoBehaviour
    {
        private static T _instance;

        public static T Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = FindObjectOfType<T>();
                }
                return _instance;
            }
        }
    }
}

namespace Tayx.Graphy
{
    public class GraphyManager : Utils.G_Singleton<GraphyManager>
    {
        public enum ModuleState
        {
            FULL,
            OFF
        }

        /// <summary>
        /// The toggle and the module states are only stored here; Graphy also shows or hides the
        /// overlay and its modules.
        /// </summary>
        private bool _active = true;

        public ModuleState FpsModuleState { get; set; } = ModuleState.FULL;
        public ModuleState RamModuleState { get; set; } = ModuleState.FULL;
        public ModuleState AudioModuleState { get; set; } = ModuleState.FULL;
        public ModuleState AdvancedModuleState { get; set; } = ModuleState.FULL;

        public void ToggleActive()
        {
            _active = !_active;
        }
    }
}
