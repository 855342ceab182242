using UnityEngine;

namespace AlraDor.Normetix
{
	[System.Serializable]
	public enum DrillDifficulty
	{
		Custom,
		Easy,
		Normal,
		Expert
	}

	[System.Serializable]
	public enum DrillState 
	{
		Playing,
		Configurating,
		Analysis,
		Endmenu,
		Scoreboard
	}

	/// <summary>
	/// Flags enum, so penalties combine bitwise; None is 0, meaning no penalty.
	/// </summary>
	[System.Serializable, System.Flags]
	public enum Penalty
	{
		None = 0,
		ShotMissed = 1,
		Custom = 2
	}

    public enum PenaltySeverity
    {
	    Low,
	    Medium,
	    High
    }

	/// <summary>
	/// Targets that can be put back to their starting place.
	/// </summary>
	public interface IResettableTarget
	{
		void ResetToDefaultPosition();
	}

	/// <summary>
	/// Marks the parts of one drill (configuration, game and analysis screens) as one set.
	/// </summary>
	public interface IDrillSystem<Manager, Target, Config, Analysis, AnalyzableObj, EndMenu, ConfigData, AnalysisUI,
		AnalysisData, GameUI, DrillStatistics>
	{
	}
}
