/*
 * Stores leaderboards as pairs of CSV files, one for times and one for points, for each category
 * and difficulty. LeaderBoard wraps each pair and loads, sorts and resaves both files every time
 * it is constructed. ActivateScoreboard is the entry point after a run: it keeps the run in the
 * static lastActivationObject, checks its placement, and then either raises e_onScoreBoardClosed
 * at once or opens the name selection window. The chosen name flows back through
 * OnReceivedResultFromNameSel, which may register the score through RegisterScore before showing
 * the result board. GetLeaderBoard serves the menu by matching keys against LeaderBoardSO assets
 * loaded once from Resources.
 */
using AlraDor.Independent;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace AlraDor.Normetix
{
    public static class ScoreBoardManager
    {
        [Flags]
        public enum ScoreboardCategory
        {
            Time = 0,
            Points
        }

        /// <summary>
        /// Carries one finished run into the scoreboard; the constructor does not set difficulty,
        /// so it stays 0 unless the caller assigns it.
        /// </summary>
        public class ScoreboardActivationObject
        {
            public string LeaderBoardName;
            public int difficulty;
            public float time;
            public float points;
            public bool useTime, usePoints;
            public bool useDifficulty;
            public bool registered_Time, registered_Points;
            /// <summary>
            /// Overwritten by GetPlacement in ActivateScoreboard; int.MaxValue until then.
            /// </summary>
            internal int timePlacement = int.MaxValue, pointPlacement = int.MaxValue;
            public ScoreboardActivationObject(string LeaderBoardName, float time, float points, bool useTime, bool usePoints, bool useDifficulty)
            {
                this.LeaderBoardName = LeaderBoardName;
                this.time = time;
                this.points = points;
                this.useDifficulty = useDifficulty;
                this.useTime = useTime;
                this.usePoints = usePoints;

            }
        }

        [Serializable]
        public class LeaderBoard
        {
            public string categoryName;
            public int difficultyIndex;

            /// <summary>
            /// Each file is bound to the path built from categoryName and difficultyIndex, so one
            /// LeaderBoard reads and writes a single category at a single difficulty.
            /// </summary>
            ScoreBoardFile timeData;
            ScoreBoardFile pointData;

            public int recordCount = 0;

            public List<ScoreBoardRecord> times { get { return timeData.records; } }
            public List<ScoreBoardRecord> allTimes { get { return timeData.allRecords; } }

            public List<ScoreBoardRecord> points { get { return pointData.records; } }
            public List<ScoreBoardRecord> allPoints { get { return pointData.allRecords; } }



            public bool hasPoints;
            public bool hasTimes;
            public bool hasDifficulty = true;


            public LeaderBoard(ScoreboardActivationObject actvObject)
            {
                hasTimes = actvObject.useTime;
                hasPoints = actvObject.usePoints;
                hasDifficulty = actvObject.useDifficulty;

                categoryName = actvObject.LeaderBoardName;
                difficultyIndex = actvObject.difficulty;

                // Boards without difficulty always use the Normal value, so every difficulty reads
                // and writes the same pair of files.
                if (!hasDifficulty)
                {
                    difficultyIndex = (int)DrillDifficulty.Normal;
                }

                recordCount = 0;
                // Files are loaded and sorted (times with true, points with false) and then saved
                // immediately, so constructing a LeaderBoard writes both files to disk.
                timeData = new ScoreBoardFile(GeneratePath(categoryName, difficultyIndex, true));
                pointData = new ScoreBoardFile(GeneratePath(categoryName, difficultyIndex, false));

                timeData.GenerateAndSortRecords(true);
                pointData.GenerateAndSortRecords(false);

                SaveData();

            }

            public LeaderBoard(string key, bool hasTime, bool hasPoints, int difficulty, bool hasDifficulty)
            {
                this.hasTimes = hasTime;
                this.hasPoints = hasPoints;
                this.hasDifficulty = hasDifficulty;
                this.categoryName = key;
                this.difficultyIndex = difficulty;
                if (!hasDifficulty)
                    difficultyIndex = (int)DrillDifficulty.Normal;
                recordCount = 0;
                timeData = new ScoreBoardFile(GeneratePath(categoryName, difficultyIndex, true));
                pointData = new ScoreBoardFile(GeneratePath(categoryName, difficultyIndex, false));

                timeData.GenerateAndSortRecords(true);
                pointData.GenerateAndSortRecords(false);

                SaveData();
            }





            /// <summary>
            /// Reloads the chosen file before adding, so records saved by another LeaderBoard
            /// instance are included. Each record stores both time and points, both files are saved
            /// afterwards, and the result is whatever TryAddRecord reports.
            /// </summary>
            public bool RegisterNewRecord(string name, float time, float points, ScoreboardCategory category)
            {
                var data = category == ScoreboardCategory.Time ? timeData : pointData;

                data.GenerateRecords();

                bool result = data.TryAddRecord(new ScoreBoardRecord(name, time, points), category == ScoreboardCategory.Time);

                SaveData();

                return result;
            }

            public void GetPlacement(float time, float points, out int timePlacement, out int pointPlacement)
            {
                timePlacement = timeData.CheckPlace(time, true);
                pointPlacement = pointData.CheckPlace(points, false);
            }

            void SaveData()
            {
                timeData.SaveData();
                pointData.SaveData();
            }

            /// <summary>
            /// Times rank ascending and points descending, and the returned place is one-based.
            /// With times 10, 12 and 15, a value of 11 returns 2, 12 returns 3 because equal values
            /// go after existing ones, and 20 returns 4.
            /// </summary>
            public int CheckTimePlacement(float val, ScoreboardCategory category)
            {
                if (category == ScoreboardCategory.Time)
                {
                    for (int i = 0; i < times.Count; i++)
                    {
                        if (val < times[i].timeVal)
                            return i + 1;
                    }
                    return times.Count + 1;

                }
                else
                {
                    for (int i = 0; i < points.Count; i++)
                    {
                        if (val > points[i].pointVal)
                            return i + 1;
                    }
                    return points.Count + 1;

                }
            }

            internal void DeleteData()
            {
                timeData.Delete();
                pointData.Delete();
            }
        }

        [Serializable]
        public class ScoreBoardRecord
        {
            public string name;
            public float timeVal;
            public float pointVal;
            /// <summary>
            /// Local clock time at construction.
            /// </summary>
            public DateTime timeCreated;



            public ScoreBoardRecord(string name, float time, float pointVal)
            {
                this.name = name;
                this.timeVal = time;
                this.pointVal = pointVal;
                this.timeCreated = DateTime.Now;
            }

            public object[] GetObjects()
            {
                return new object[] { this.name, this.timeVal, this.pointVal, this.timeCreated };
            }

        }



        /// <summary>
        /// Shared between ActivateScoreboard, the name callback and RegisterScore; RegisterScore
        /// must only run after ActivateScoreboard has set it.
        /// </summary>
        static ScoreboardActivationObject lastActivationObject;

        // Denna skall metoden som kallas för när en bana är klar
        public static void ActivateScoreboard(ScoreboardActivationObject activationObject)
        {
            //Save actiovation object

            lastActivationObject = activationObject;
            //Check if score is worth registering

            LeaderBoard category = new LeaderBoard(lastActivationObject);

            category.GetPlacement(lastActivationObject.time, lastActivationObject.points, out lastActivationObject.timePlacement, out lastActivationObject.pointPlacement);

            float time = -1, points = -1;

            // A run qualifies only through a measure it actually uses, and only with a placement
            // below 10.
            if ((lastActivationObject.timePlacement < 10 && lastActivationObject.useTime) || (lastActivationObject.pointPlacement < 10 && lastActivationObject.usePoints))
            {
                ScoreBoardNameSelectionManager manager = ScoreBoardNameSelectionManager.ShowScoreboardNameSelection();

                // Unused measures stay -1, which FillIndicators shows as not measured.
                if (lastActivationObject.useTime) { time = lastActivationObject.time; }
                if (lastActivationObject.usePoints) { points = lastActivationObject.points; }

                manager.FillIndicators(time, points);

                // The handler removes itself on its first call, so each activation answers exactly
                // one name result.
                ScoreBoardNameSelectionManager.e_nameResult += OnReceivedResultFromNameSel;
            }
            else
            {
                ScoreBoardClosing();
            }

        }

        public delegate void GeneralDelegate();
        public static event GeneralDelegate e_onScoreBoardClosed;

        private static void ScoreBoardClosing()
        {
            e_onScoreBoardClosed?.Invoke();
        }

        /// <summary>
        /// If Some String is entered besides __showBoard__, then the score results will be registered on the selected leader board. If no name is entered,then any placement will be ignored.
        /// </summary>
        /// <param name="name"></param>
        private static void OnReceivedResultFromNameSel(string name)
        {
            // Unsubscribing first makes this a one-shot handler; the name selection event is
            // static and would otherwise keep calling it for later windows.
            ScoreBoardNameSelectionManager.e_nameResult -= OnReceivedResultFromNameSel;

            if (name == string.Empty)
            {
                ScoreBoardClosing();
                return;
            }

            // "__showBoard__" opens the board without registering anything; any other non-empty
            // name is saved first.
            if (name != "__showBoard__")
            {
                RegisterScore(name);
            }

            ScoreBoardUIManager manager = ScoreBoardUIManager.ShowScoreboard();
            // A new LeaderBoard is built after registering, so the board reads the files that were
            // just saved.
            manager.InitScoreBoard(new LeaderBoard(lastActivationObject), lastActivationObject);
            manager.e_onScoreBoardClosed += ScoreBoardClosing;
        }

        /// <summary>
        /// The key must match a LeaderBoardSO; otherwise GetLeaderBoard returns null and DeleteData
        /// is called on that null.
        /// </summary>
        public static void ClearCategory(string key,int difficulty)
        {
            GetLeaderBoard(key, difficulty).DeleteData();
        }


        static List<LeaderBoardSO> leaderBoardsObjects;
        /// <summary>
        /// Loads the assets from the Leaderboard Resources folder only on the first call and caches
        /// them. Each match returns a new LeaderBoard, which reads and resaves its files; no match
        /// returns null.
        /// </summary>
        public static LeaderBoard GetLeaderBoard(string key, int difficulty)
        {

            if (leaderBoardsObjects == null)
            {
                leaderBoardsObjects = Resources.LoadAll<LeaderBoardSO>("Leaderboard").ToList();
            }

            LeaderBoard active = null;

            for (int i = 0; i < leaderBoardsObjects.Count; i++)
            {
                if (leaderBoardsObjects[i].Key == key)
                {
                    active = new LeaderBoard(key, leaderBoardsObjects[i].hasTime, leaderBoardsObjects[i].hasPoints, difficulty, leaderBoardsObjects[i].hasDifficulty);
                    break;
                }
            }

            return active;
        }



        /// <summary>
        /// Writes to the time file and to the points file only for the measures the run used,
        /// storing each outcome in registered_Time and registered_Points.
        /// </summary>
        public static void RegisterScore(string name)
        {

            LeaderBoard category = new LeaderBoard(lastActivationObject);

            if (lastActivationObject.useTime)
            {
                lastActivationObject.registered_Time = category.RegisterNewRecord(name, lastActivationObject.time, lastActivationObject.points, ScoreboardCategory.Time);
            }

            if (lastActivationObject.usePoints)
            {
                lastActivationObject.registered_Points = category.RegisterNewRecord(name, lastActivationObject.time, lastActivationObject.points, ScoreboardCategory.Points);
            }

        }

        private static LeaderBoard RegisterNewCategoryWithLastActivationObject()
        {
            return new LeaderBoard(lastActivationObject);
        }

        /// <summary>
        /// Joins the persistent data path, Saves\Scoreboards and a file name; key APT, difficulty 2
        /// and timePrime true give SCB_APT_2_Time.csv.
        /// </summary>
        public static string GeneratePath(string leaderBoardName, int difficulty, bool timePrime)
        {
            return Path.Combine(Path.Combine(CSVSaveSystem.GetPersistentDataPath(), "Saves\\Scoreboards"), "SCB_" + leaderBoardName + "_" + difficulty.ToString() + "_" + (timePrime ? "Time" : "Points") + ".csv");
        }
    }
}
