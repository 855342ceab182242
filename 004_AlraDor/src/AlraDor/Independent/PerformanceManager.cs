/*
 * Console commands that show or hide the performance overlay and switch its graph and
 * system-information modules between off and full.
 */
using Tayx.Graphy;
using Tayx.Graphy.Utils;
using QFSW.QC;

namespace AlraDor.Independent
{
	public static class PerformanceManager
	{
		/// <summary>
		/// Both flags start true, assuming the modules begin enabled, and change only through these
		/// toggles; they are never read back from the manager.
		/// </summary>
		private static bool graphsEnabled = true;
		private static bool sysInfoEnabled = true;

		[CommandDescription("Toggles performance window")]
		public static void TogglePerformance()
		{
			G_Singleton<GraphyManager>.Instance.ToggleActive();
		}

		[CommandDescription("Toggles graphs in performance window")]
		public static void TogglePerformanceGraph()
		{
			GraphyManager graphyManager = G_Singleton<GraphyManager>.Instance;

			// The FPS, RAM and audio modules always switch together, and the flag flips after each
			// call.
			if (graphsEnabled) {
				graphyManager.FpsModuleState = GraphyManager.ModuleState.OFF;
				graphyManager.RamModuleState = GraphyManager.ModuleState.OFF;
				graphyManager.AudioModuleState = GraphyManager.ModuleState.OFF;
			} else {
				graphyManager.FpsModuleState = GraphyManager.ModuleState.FULL;
				graphyManager.RamModuleState = GraphyManager.ModuleState.FULL;
				graphyManager.AudioModuleState = GraphyManager.ModuleState.FULL;
			}

			graphsEnabled = !graphsEnabled;
		}

		[CommandDescription("Toggle system information in performance window")]
		public static void TogglePerformanceInfo()
		{
			GraphyManager graphyManager = G_Singleton<GraphyManager>.Instance;

			if (sysInfoEnabled) {
				graphyManager.AdvancedModuleState = GraphyManager.ModuleState.OFF;
			} else {
				graphyManager.AdvancedModuleState = GraphyManager.ModuleState.FULL;
			}

			sysInfoEnabled = !sysInfoEnabled;
		}
	}
}
