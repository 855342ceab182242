/*
 * Opens or creates the spreadsheet files that CSVFile uses, and exposes the root folder of the
 * product's saved data as a console command.
 */
using System;
using ES3Types;
using UnityEngine;
using System.IO;
using QFSW.QC;

namespace AlraDor.Independent {

    public static class CSVSaveSystem
    {
        [CommandDescription("Returns path to persistent data folder")]
        public static string GetPersistentDataPath()
        {
            return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "AlraDor", Application.productName);
        }

        public static ES3Spreadsheet OpenFile(string path) 
        {
            // Returns null when no file exists at path, so the caller can decide to create one. A
            // failed load is logged with the path and the exception is rethrown.
            ES3Spreadsheet data = new ES3Spreadsheet();
            try {
                if (ES3.FileExists(path)) {
                    data.Load(path);
                } else {
                    return null;
                }
            } catch (Exception) {
                Debug.LogError("CSV file load failed. Path: " + path);
                throw;
            }

            return data;
        }
        
        public static ES3Spreadsheet CreateFile(string path, bool overrideFile)
        {
            // With overrideFile true, an existing file is replaced by an empty spreadsheet;
            // otherwise its contents are loaded and returned unchanged.
            if (ES3.FileExists(path)) {
                if (overrideFile) {
                    ES3Spreadsheet data = new ES3Spreadsheet();
                    data.Save(path);
                    return data;
                } 
                else {
                    ES3Spreadsheet data = new ES3Spreadsheet();
                    data.Load(path);
                    return data;
                }
            } 
            ES3Spreadsheet dat = new ES3Spreadsheet();
            dat.Save(path);
            return dat;
        }
    }
}
