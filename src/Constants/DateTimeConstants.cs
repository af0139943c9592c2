/*
 * Fixes Argentina's UTC offset and the date formats used across the app, and
 * currentArgentinianDateTime shifts UTC by that offset.
 */
using System;

namespace Analitico.Constants
{
    internal static class DateTimeConstants
    {
        // GMT Argentina
        internal const int argentinianGmt = -3;

        // Formatos de fecha y hora
        internal const string ansiFormat = "yyyyMMdd HH:mm:ss";
        internal const string displayFormat = "dd/MM/yyyy HH:mm:ss";
        internal const string fileFormat = "yyyyMMddHHmmss";
        /// <summary>
        /// The unquoted T is copied into the output literally.
        /// </summary>
        internal const string dbFormat = "yyyy-MM-ddTHH:mm:ss";
        internal const string tokenFormat = "yyyyMMddHHmmss";
        internal const string logDirFormat = "yyyyMMdd";
        internal const string logFileFormat = "yyyyMMddHH";

        ///<summary>
        ///Obtiene la hora y fecha actual en Argentina
        ///</summary>
        internal static DateTime currentArgentinianDateTime()
        {
            DateTime utcDateTime = DateTime.UtcNow;
            // This is a fixed three-hour shift, so 15:00 UTC becomes 12:00. AddHours keeps the
            // Kind, so the result is still marked Utc.
            DateTime argentinianDateTime = utcDateTime.AddHours(argentinianGmt);
            return argentinianDateTime;
        }
    }
}
