/*
 * Keeps a fixed-height CSV table in two forms: an in-memory string matrix, and a spreadsheet saved
 * at a given path through the save library. The constructor opens the file. If there is none, it
 * creates one with every cell empty and a header row taken from Notation. It then copies every
 * cell into valueMatrix. Row operations edit valueMatrix, then rewrite every cell to the
 * spreadsheet and save, so the matrix is what gets persisted. Width comes from Notation, which a
 * subclass supplies and which is already read during construction.
 */
using UnityEngine;
using System.IO;
using System;
using ES3Types;

namespace AlraDor.Independent {

    public abstract class CSVFile 
    {
        /// <summary>
        /// Indexed as [row][column]; for files made by CreateFile, row 0 holds the header names.
        /// </summary>
        public string[][] valueMatrix;

        protected string path;
        protected int fileHeight;
        protected ES3Spreadsheet data;
        public abstract string[] Notation { get; }

        public CSVFile(string path, int fileHeight) {
            this.path = path;
            this.fileHeight = fileHeight;
            // Only the outer array is allocated here; LoadValueMatrix gives each row an array of
            // Notation.Length cells.
            this.valueMatrix = new string[fileHeight][];
            this.data = CSVSaveSystem.OpenFile(path);
            // If no file, crate new one.
            if (!HasFile()) {
                CreateFile();
            }

            LoadValueMatrix();
        }

        /* Functionality methods */
        public bool HasFile () {
            return data != null;
        }
        public void CreateFile () 
        {
            // Passing false loads any existing file at path instead of overwriting it, but the
            // loops below still blank its cells.
            data = CSVSaveSystem.CreateFile(path, false);
            for (int y = 0; y < fileHeight; y++) {
                for (int x = 0; x < Notation.Length; x++) {
                    data.SetCell(x, y, "");
                }
            }
            // The header is written after the blank fill so that row 0 ends up holding Notation
            // rather than empty strings.
            for(int x = 0; x < Notation.Length; x++) {
                data.SetCell(x, 0, Notation[x]);
            }
            data.Save(path);
        }
        
        public void LoadValueMatrix () {
            for (int y = 0; y < fileHeight; y++) {
                valueMatrix[y] = new string[Notation.Length];
                for (int x = 0; x < Notation.Length; x++) {
                    valueMatrix[y][x] = data.GetCell<string>(x, y);
                }
            }
        }

        private void SaveDataFromMatrix () {
            for (int y = 0; y < valueMatrix.Length; y++) {
                // Width is taken from row 0, so every row is written with that many columns.
                for (int x = 0; x < valueMatrix[0].Length; x++) {
                    if (valueMatrix[y][x] != null) {
                        data.SetCell(x, y, valueMatrix[y][x]);
                    }
                    else {
                        // Null cells are written as blanks rather than skipped, so older content
                        // in that cell is overwritten.
                        data.SetCell(x, y, "");
                    }
                }
            }
            data.Save(path);
        }
        
        /* CSV Operations */
        public string Path { 
            get { return path; } 
        }
        
        public string[] GetRowValues(int row) {
            if (row < 0 || row >= fileHeight) {
                throw new IndexOutOfRangeException($"Invalid row of cvs file");
            }
            // The row is copied rather than returned, so changes to the result do not reach
            // valueMatrix.
            int width = valueMatrix[0].Length;
            string[] result = new string[width];
            for (int x = 0; x < width; x++) {
                result[x] = valueMatrix[row][x];
            }
            return result;
        }
        
        public void AddRow(object[] args) {
            // Find next empty row
            bool foundEmpty = false;
            int found = 0;
            for (int y = 0; y < fileHeight; y++) {
                // A row counts as free only when its first cell is exactly an empty string; with a
                // header in row 0, the first row found is usually 1.
                if (valueMatrix[y][0] == "") {
                    foundEmpty = true;
                    found =  y;
                    break;
                }
            }

            if (!foundEmpty) {
                throw new IndexOutOfRangeException($"CSV file is full");
            }

            for (int x = 0; x < args.Length; x++) {
                data.SetCell<object>(x, found, args[x]);
                // Arguments beyond the matrix width still reach the spreadsheet but not the
                // matrix.
                if (x < valueMatrix[found].Length) {
                    valueMatrix[found][x] = args[x]?.ToString();
                }
            }
            
            SaveDataFromMatrix();
        }
        
        public void UpdateRow(int row, object[] args) {
            if (row >= fileHeight) {
                throw new IndexOutOfRangeException($"CSV file is only {fileHeight} rows height");
            }
            // A fresh array breaks the shared reference that InsertRow leaves between row and row
            // + 1. Its length follows args, so this row can end up narrower or wider than row 0.
            valueMatrix[row] = new string[args.Length];
            for (int x = 0; x < args.Length; x++) {
                data.SetCell<object>(x, row, args[x]);
                valueMatrix[row][x] = args[x].ToString();
            }
            SaveDataFromMatrix();
        }
        
        public void InsertRow(int row, object[] args) {
            if (row < 0) {
                throw new IndexOutOfRangeException($"CSV file does not have negative rows");
            } else if (row >= fileHeight) {
                throw new IndexOutOfRangeException($"CSV file is only {fileHeight} rows height");
            }

            // Shift all rows beyond "row" by 1
            string[] lastRow = valueMatrix[row];
            // Trace with fileHeight 3 and row 1: afterwards rows 1 and 2 both reference the old
            // row 1, and the old row 2 is discarded, so the table's last row is dropped.
            for(int y = row; y < fileHeight; y++) {
                var storedValues = valueMatrix[y];
                valueMatrix[y] = lastRow;
                lastRow = storedValues;
            }

            // Update newly available row and save
            UpdateRow(row, args);
        }
        
        public void RemoveRow(int row) {
            if (row < 0) {
                throw new IndexOutOfRangeException($"CSV file does not have negative rows");
            } else if (row >= fileHeight) {
                throw new IndexOutOfRangeException($"CSV file is only {fileHeight} rows height");
            }
            // The cleared row gets the header's column count, and its empty first cell lets AddRow
            // reuse it.
            object[] emptyRow = new object[Notation.Length];
            for (int x = 0; x < emptyRow.Length; x++) {
                emptyRow[x] = "";
            }
            UpdateRow(row, emptyRow);
        }

        public void SaveData() {
            SaveDataFromMatrix();
        }
        
        public void Delete() {
            // Only the file on disk is removed; valueMatrix and data keep their contents.
            ES3.DeleteFile(path);
        }
    }
}
