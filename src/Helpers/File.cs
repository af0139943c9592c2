/*
 * Wraps file access under one of the user's special folders, by default local application data.
 * SaveFile and DeleteFile combine that folder, an optional subfolder and a file name, create the
 * directory if needed, and judge success by whether the file exists afterwards. GetFiles lists
 * files by extension and filters them by last-access time against a day cutoff, and ReadFile
 * returns a file's whole text. Log uses these to write and prune its files.
 */
using Analitico.Constants;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Analitico.Helpers
{
    internal static class File
    {
        /// <summary>
        /// An empty folder keeps the path at the special folder itself, and a null folder throws on
        /// Length. WriteLine adds a newline after data, and appends chooses between adding to the
        /// file and replacing it.
        /// </summary>
        public static bool SaveFile(string data, string folder, string file, bool appends, out string filePath, Environment.SpecialFolder specialFolder = Environment.SpecialFolder.LocalApplicationData)
        {
            var _storedPath = Environment.GetFolderPath(specialFolder);
            if (folder.Length > 0)
            {
                _storedPath = Path.Combine(_storedPath, folder);
            }

            if (Directory.Exists(_storedPath) == false)
            {
                Directory.CreateDirectory(_storedPath);
            }

            var fullFileName = Path.Combine(_storedPath, file);

            using (StreamWriter writer = new StreamWriter(fullFileName, appends))
            {
                writer.WriteLine(data);
            }
            filePath = fullFileName;
            return System.IO.File.Exists(fullFileName);
        }
        /// <summary>
        /// Returns true whenever the file is absent afterwards, including when it never existed.
        /// Path.Combine drops earlier parts when a later part is rooted, so an absolute folder, as
        /// Log.CleanLogs passes, replaces the special folder.
        /// </summary>
        public static bool DeleteFile(string folder, string file, Environment.SpecialFolder specialFolder = Environment.SpecialFolder.LocalApplicationData)
        {

            var _storedPath = Environment.GetFolderPath(specialFolder);
            if (folder.Length > 0)
            {
                _storedPath = Path.Combine(_storedPath, folder);
            }

            if (Directory.Exists(_storedPath) == false)
            {
                Directory.CreateDirectory(_storedPath);
            }

            var fullFileName = Path.Combine(_storedPath, file);
            if (System.IO.File.Exists(fullFileName))
            {
                System.IO.File.Delete(fullFileName);
            }
            return System.IO.File.Exists(fullFileName) == false;
        }

        /// <summary>
        /// ext is given without the dot, since *. is prepended, and a negative qDias returns every
        /// match unfiltered. Otherwise the cutoff is midnight qDias days before the current
        /// Argentinian time: with qDias 7 at 15:00 on the 10th, it is 00:00 on the 3rd. anteriores
        /// true keeps files last accessed before the cutoff, false keeps those accessed after it,
        /// and both results are sorted by name.
        /// </summary>
        public static List<FileInfo> GetFiles(string folder, string ext, bool allDirs, long qDias, bool anteriores, Environment.SpecialFolder specialFolder = Environment.SpecialFolder.LocalApplicationData)
        {
            var _storedPath = Environment.GetFolderPath(specialFolder);
            if (folder.Length > 0)
            {
                _storedPath = Path.Combine(_storedPath, folder);
            }

            if (Directory.Exists(_storedPath) == false)
            {
                return new List<FileInfo>();
            }

            var files = (new DirectoryInfo(_storedPath)).GetFiles("*." + ext, allDirs == true ? SearchOption.AllDirectories : SearchOption.TopDirectoryOnly).ToList();
            if (files == null)
            {
                return new List<FileInfo>();
            }

            if (files.Count() == 0)
            {
                return new List<FileInfo>();
            }

            if (qDias < 0)
            {
                return files;
            }

            if (anteriores == true)
            {
                return files.Where(file => file.LastAccessTime < new DateTime(DateTimeConstants.currentArgentinianDateTime().AddDays(-qDias).Year, DateTimeConstants.currentArgentinianDateTime().AddDays(-qDias).Month, DateTimeConstants.currentArgentinianDateTime().AddDays(-qDias).Day, 0, 0, 0)).OrderBy(file => file.Name).ToList();
            }
            return files.Where(file => file.LastAccessTime > new DateTime(DateTimeConstants.currentArgentinianDateTime().AddDays(-qDias).Year, DateTimeConstants.currentArgentinianDateTime().AddDays(-qDias).Month, DateTimeConstants.currentArgentinianDateTime().AddDays(-qDias).Day, 0, 0, 0)).OrderBy(file => file.Name).ToList();
        }

        /// <summary>
        /// A missing path returns an empty string, the same as an empty file.
        /// </summary>
        public static string ReadFile(string path)
        {
            string text;
            if (System.IO.File.Exists(path))
            {
                using (StreamReader reader = new StreamReader(path))
                {
                    text = reader.ReadToEnd();
                }
            }
            else
            {
                return string.Empty;
            }
            return text;
        }


    }
}
