/*
 * Formats dates as strings through extension methods, with a nullable and a non-nullable overload
 * for each format. The nullable overloads return an empty string for null and otherwise pass the
 * value to the non-nullable overload of the same name. That overload applies one format string
 * from DateTimeConstants. Log uses the display, log-directory and log-file formats to stamp and
 * place its entries.
 */
using System.Runtime.CompilerServices;
using Analitico.Constants;

namespace Analitico.Extensions
{
    /// <summary>
    /// Because this class is itself named DateTime, every parameter names System.DateTime in full,
    /// and callers such as Log name the class as Extensions.DateTime.
    /// </summary>
    internal static class DateTime
    {
        /// <summary>
        /// Null gives an empty string, so callers need not check for null first; every other
        /// nullable overload below follows the same pattern.
        /// </summary>
        public static string ToAnsiString(this System.DateTime? input)
        {
            if (input == null)
            {
                return string.Empty;
            }

            return ToAnsiString(input.Value);
        }
        public static string ToDisplayString(this System.DateTime? input)
        {
            if (input == null)
            {
                return string.Empty;
            }

            return ToDisplayString(input.Value);
        }

        public static string ToFileString(this System.DateTime? input)
        {
            if (input == null)
            {
                return string.Empty;
            }

            return ToFileString(input.Value);
        }

        public static string ToDatabaseString(this System.DateTime? input)
        {
            if (input == null)
            {
                return string.Empty;
            }

            return ToDatabaseString(input.Value);
        }

        public static string ToTokenString(this System.DateTime? input)
        {
            if (input == null)
            {
                return string.Empty;
            }

            return ToTokenString(input.Value);
        }
        public static string ToLogDirString(this System.DateTime? input)
        {
            if (input == null)
            {
                return string.Empty;
            }

            return ToLogDirString(input.Value);
        }
        public static string ToLogFileString(this System.DateTime? input)
        {
            if (input == null)
            {
                return string.Empty;
            }

            return ToLogFileString(input.Value);
        }

        /// <summary>
        /// DateTime.ToString with a format string uses the current culture for any
        /// culture-dependent parts of the pattern, so output can vary with device settings.
        /// </summary>
        public static string ToAnsiString(this System.DateTime input)
        {
            return input.ToString(DateTimeConstants.ansiFormat);
        }

        public static string ToDisplayString(this System.DateTime input)
        {
            return input.ToString(DateTimeConstants.displayFormat);
        }

        public static string ToFileString(this System.DateTime input)
        {
            return input.ToString(DateTimeConstants.fileFormat);
        }

        public static string ToDatabaseString(this System.DateTime input)
        {
            return input.ToString(DateTimeConstants.dbFormat);
        }

        public static string ToTokenString(this System.DateTime input)
        {
            return input.ToString(DateTimeConstants.tokenFormat);
        }
        /// <summary>
        /// Log.WriteLog builds its folder and file names from the log-directory and log-file
        /// formats. Changing either format moves where new entries are written.
        /// </summary>
        public static string ToLogDirString(this System.DateTime input)
        {
            return input.ToString(DateTimeConstants.logDirFormat);
        }
        public static string ToLogFileString(this System.DateTime input)
        {
            return input.ToString(DateTimeConstants.logFileFormat);
        }
    }
}
