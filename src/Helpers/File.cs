using Analitico.Constants;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Analitico.Helpers
{
    internal static class File
    {
        public static bool SaveFile(string data, string folder, string file, bool appends, out string fleNme, Environment.SpecialFolder FDR = Environment.SpecialFolder.LocalApplicationData)
        {
            var _storedPath = Environment.GetFolderPath(FDR);
            if (folder.Length > 0)
            {
                _storedPath = Path.Combine(_storedPath, folder);
            }

            if (Directory.Exists(_storedPath) == false)
            {
                Directory.CreateDirectory(_storedPath);
            }

            var fullFliNme = Path.Combine(_storedPath, file);

            using (StreamWriter x = new StreamWriter(fullFliNme, appends))
            {
                x.WriteLine(data);
            }
            fleNme = fullFliNme;
            return System.IO.File.Exists(fullFliNme);
        }
        public static bool DeleteFile(string folder, string file, Environment.SpecialFolder FDR = Environment.SpecialFolder.LocalApplicationData)
        {

            var _storedPath = Environment.GetFolderPath(FDR);
            if (folder.Length > 0)
            {
                _storedPath = Path.Combine(_storedPath, folder);
            }

            if (Directory.Exists(_storedPath) == false)
            {
                Directory.CreateDirectory(_storedPath);
            }

            var fullFliNme = Path.Combine(_storedPath, file);
            if (System.IO.File.Exists(fullFliNme))
            {
                System.IO.File.Delete(fullFliNme);
            }
            return System.IO.File.Exists(fullFliNme) == false;
        }

        public static List<FileInfo> GetFiles(string folder, string ext, bool allDirs, long qDias, bool anteriores, Environment.SpecialFolder FDR = Environment.SpecialFolder.LocalApplicationData)
        {
            var _storedPath = Environment.GetFolderPath(FDR);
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

        public static string ReadFile(string Rta)
        {
            string t;
            if (System.IO.File.Exists(Rta))
            {
                using (StreamReader x = new StreamReader(Rta))
                {
                    t = x.ReadToEnd();
                }
            }
            else
            {
                return string.Empty;
            }
            return t;
        }


    }
}
