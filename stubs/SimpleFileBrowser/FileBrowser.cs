// Stand-in for SimpleFileBrowser.FileBrowser (Simple File Browser): the dialog takes the host's answer.
using System;
using System.Collections;
using System.IO;
using System.Linq;

namespace SimpleFileBrowser
{
    public static class FileBrowser
    {
        public enum PickMode { Files, Folders, FilesAndFolders }

        public struct Filter
        {
            public readonly string extension;

            public Filter(string name, string extension)
            {
                this.extension = extension.ToLowerInvariant();
            }
        }

        private static Filter[] filters = new Filter[0];
        private static bool showAllFiles = true;

        // The path the next dialog picks, set by the host; null cancels the dialog.
        public static string NextAnswer { get; set; }

        public static bool Success { get; private set; }
        public static string[] Result { get; private set; }

        public static void SetFilters(bool showAllFilesFilter, params Filter[] filters)
        {
            FileBrowser.filters = filters ?? new Filter[0];
            showAllFiles = showAllFilesFilter;
        }

        // The dialog has no filter list to preselect in.
        public static void SetDefaultFilter(string defaultFilter)
        {
        }

        // Stays open for one frame, then picks NextAnswer if the dialog could pick it.
        public static IEnumerator WaitForLoadDialog(PickMode pickMode, bool allowMultiSelection, string initialPath,
            string initialFilename, string title, string loadButtonText)
        {
            Success = false;
            Result = null;
            yield return null;

            string answer = NextAnswer;
            NextAnswer = null;
            if (answer != null && CanPick(pickMode, answer))
            {
                Success = true;
                Result = new[] { Path.GetFullPath(answer) };
            }
        }

        private static bool CanPick(PickMode pickMode, string path)
        {
            if (Directory.Exists(path))
                return pickMode != PickMode.Files;
            if (!File.Exists(path) || pickMode == PickMode.Folders)
                return false;
            string extension = Path.GetExtension(path).ToLowerInvariant();
            return showAllFiles || filters.Length == 0 || filters.Any(f => f.extension == extension);
        }
    }

    public static class FileBrowserHelpers
    {
        public static byte[] ReadBytesFromFile(string path) => File.ReadAllBytes(path);
    }
}
