/*
 * Keeps a CSV scoreboard with Name, Time, Points and TimeCreated columns, where data rows start at
 * index 1. GenerateRecords parses the rows into allRecords and the first ten into records,
 * stopping at the first blank name. GenerateAndSortRecords orders the records by ascending time or
 * descending points and writes every data row back. TryAddRecord inserts a row at the ranked
 * position and reloads the records. CheckPlace predicts a 0-based place without writing anything.
 */
using AlraDor.Independent;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace AlraDor.Normetix
{
    public class ScoreBoardFile : CSVFile
    {
        public override string[] Notation => notation;
        private string[] notation = new string[] { "Name", "Time", "Points", "TimeCreated" };

        public List<ScoreBoardManager.ScoreBoardRecord> allRecords = new List<ScoreBoardManager.ScoreBoardRecord>();
        public List<ScoreBoardManager.ScoreBoardRecord> records = new List<ScoreBoardManager.ScoreBoardRecord>();

        public ScoreBoardFile(string path) : base(path, 25)
        { }

        public void GenerateAndSortRecords(bool timePref)
        {
            // A file that fails to load is not rewritten, so its stored records stay.
            if (!GenerateRecords())
                return;
            if (timePref)
                allRecords = allRecords.OrderBy(x => x.timeVal).ToList();
            else
                allRecords = allRecords.OrderByDescending(x => x.pointVal).ToList();

            GenerateValueMatrixOutOfRecords();
        }

        private void GenerateValueMatrixOutOfRecords()
        {
            // Each data row is rebuilt with one cell per notation column before it is filled.
            for (int i = 1; i < fileHeight; i++)
            {
                valueMatrix[i] = new string[Notation.Length];
            }

            for (int i = 1; i < fileHeight; i++)
            {
                object[] values = null;
                // Row i holds record i-1. Rows beyond the record count are written as empty
                // strings, which GenerateRecords treats as the end of the list.
                if (i <= allRecords.Count)
                {
                    values = allRecords[i - 1].GetObjects();
                }


                for (int j = 0; j < Notation.Length; j++)
                {
                    if (values != null)
                        valueMatrix[i][j] = values[j].ToString();
                    else
                        valueMatrix[i][j] = "";
                }
            }
            SaveData();
        }

        public bool GenerateRecords()
        {
            try
            {
                records.Clear();
                allRecords.Clear();

                for (int i = 1; i < fileHeight; i++)
                {
                    string[] fileRow = GetRowValues(i);



                    // An empty name ends reading, so rows after a blank one are never loaded.
                    if (fileRow[0] == "")
                        break;

                    string fileName = fileRow[0];
                    // float.Parse uses the current culture, so a file written with a different
                    // decimal separator can fail to load here; the file then stays as stored.
                    float fileTime = float.Parse(fileRow[1]);
                    float filePoints = float.Parse(fileRow[2]);

                    ScoreBoardManager.ScoreBoardRecord record = new ScoreBoardManager.ScoreBoardRecord(fileName, fileTime, filePoints);
                    allRecords.Add(record);

                    // File rows 1 to 10 form the top ten, kept in records as well as allRecords.
                    if (i <= 10)
                    {
                        records.Add(record);
                    }
                }
                return true;
            }
            catch (Exception e)
            {
                Debug.LogError("Error occurred during scoreboard file load " + e.Message);

                // Both lists are emptied so a half-read file leaves no partial results.
                records.Clear();
                allRecords.Clear();
                return false;
            }
        }


        /// <summary>
        /// Inserts the record before the first entry it beats. Returns true when its 0-based place
        /// is below 10, the top ten. Ties rank after the existing entries.
        /// </summary>
        public bool TryAddRecord(ScoreBoardManager.ScoreBoardRecord newRecord, bool timePref)
        {
            bool addedRecord = false, inTopTen = false;

            // placeIndex is a 0-based record position; topTen is the cutoff for the return value.
            int placeIndex = -1, topTen = 10;
            for (int i = 0; i < allRecords.Count; i++)
            {
                if (timePref)
                {
                    // Example: stored times 10, 12, 15 and a new time of 13 stop at index 2, so
                    // the row goes in at file row 3.
                    if (allRecords[i].timeVal > newRecord.timeVal)
                    {
                        addedRecord = true;
                        placeIndex = i;
                        break;
                    }
                }
                else
                {
                    if (allRecords[i].pointVal < newRecord.pointVal)
                    {
                        addedRecord = true;
                        placeIndex = i;
                        break;
                    }
                }
            }

            if (addedRecord)
            {
                // The file row is placeIndex + 1 because data rows start after the header row.
                InsertRow(placeIndex + 1, new object[] { newRecord.name, newRecord.timeVal, newRecord.pointVal, newRecord.timeCreated });
                if (placeIndex < topTen)
                {
                    inTopTen = true;
                }
            }
            else
            {
                // A record that beats nobody is appended only while a data row is still free.
                // Otherwise nothing is written and false is returned.
                if (allRecords.Count < (fileHeight - 1))
                {
                    placeIndex = allRecords.Count;
                    InsertRow(placeIndex + 1, new object[] { newRecord.name, newRecord.timeVal, newRecord.pointVal, newRecord.timeCreated });
                    if (placeIndex < topTen)
                    {
                        inTopTen = true;
                    }
                }
            }


            // Reloads so allRecords and records include the inserted row.
            GenerateRecords();
            return inTopTen;
        }

        /// <summary>
        /// Ranks a value the way TryAddRecord does but writes nothing. It returns the index of the
        /// first entry the value beats. If none is beaten, it returns the current count while there
        /// are fewer than 10 records, and int.MaxValue otherwise. Example: with 12 stored records
        /// and none beaten, the result is int.MaxValue.
        /// </summary>
        public int CheckPlace(float value, bool timePref)
        {
            bool addedRecord = false;
            int placeIndex = int.MaxValue;
            for (int i = 0; i < allRecords.Count; i++)
            {
                if (timePref)
                {
                    if (allRecords[i].timeVal > value)
                    {
                        addedRecord = true;
                        placeIndex = i;
                        break;
                    }
                }
                else
                {
                    if (allRecords[i].pointVal < value)
                    {
                        addedRecord = true;
                        placeIndex = i;
                        break;
                    }
                }
            }

            if (!addedRecord && allRecords.Count < 10)
                return allRecords.Count;
            else return placeIndex;
        }
    }
}
