/*
 * Appends timestamped lines to log files under local application data and deletes old log files.
 * WriteLog builds the folder and file name from the current Argentinian time through the DateTime
 * format extensions. CleanLogs uses File.GetFiles and File.DeleteFile to remove .mlde files by
 * age.
 */
using Analitico.Constants;
using Analitico.Extensions;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Analitico.Helpers
{
    internal static class Log
    {
        internal const string logPrefix = "LDE_";
        internal const string logExtension = "mlde";
        internal const string logDir = "LDE/";

        /// <summary>
        /// Every exception is swallowed, so a logging failure does not reach the caller. When
        /// useFecha is true, the display-format timestamp and a dash are placed before the text.
        /// </summary>
        internal static void WriteLog(string text, bool shouldWriteLocal = false, bool shouldWriteIO = true, bool useFecha = true)
        {
            try
            {
                if (useFecha == true)
                {
                    text = Extensions.DateTime.ToDisplayString(DateTimeConstants.currentArgentinianDateTime()) + " - " + text;
                }

                string directory = logDir + Extensions.DateTime.ToLogDirString(DateTimeConstants.currentArgentinianDateTime());
                string file = logPrefix + Extensions.DateTime.ToLogFileString(DateTimeConstants.currentArgentinianDateTime()) + $".{logExtension}";
                _ = File.SaveFile(text, directory, file, true, out _, Environment.SpecialFolder.LocalApplicationData);
            }
            catch (Exception)
            {

            }
        }
        /// <summary>
        /// Searches all subfolders of local application data, not only LDE, and deletes .mlde files
        /// last accessed before midnight qDias days ago. A negative qDias makes GetFiles return
        /// every .mlde file, so all of them are deleted.
        /// </summary>
        internal static void CleanLogs(int qDias)
        {
            try
            {
                List<FileInfo> files = File.GetFiles("", "mlde", true, qDias, true, Environment.SpecialFolder.LocalApplicationData);
                if (files != null)
                {
                    if (files.Count() > 0)
                    {
                        foreach (FileInfo file in files)
                        {
                            File.DeleteFile(file.DirectoryName, file.Name, Environment.SpecialFolder.LocalApplicationData);
                        }
                    }
                }
            }
            catch (Exception)
            {
                // Do Nothing
            }
        }
    }
}
