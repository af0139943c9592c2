using System.Runtime.CompilerServices;

namespace Analitico.Extensions
{
    internal static class DateTime
    {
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

        public static string ToTokenFormat(this System.DateTime? input)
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
        public static string ToLogFleString(this System.DateTime? input)
        {
            if (input == null)
            {
                return string.Empty;
            }

            return ToLogFleString(input.Value);
        }

        public static string ToAnsiString(this System.DateTime input)
        {
            return input.ToString("yyyyMMdd HH:mm:ss");
        }

        public static string ToDisplayString(this System.DateTime input)
        {
            return input.ToString("dd/MM/yyyy HH:mm:ss");
        }

        public static string ToFileString(this System.DateTime input)
        {
            return input.ToString("yyyyMMddHHmmss");
        }

        public static string ToDatabaseString(this System.DateTime input)
        {
            return input.ToString("yyyy-MM-ddTHH:mm:ss");
        }

        public static string ToTokenString(this System.DateTime input)
        {
            return input.ToString("yyyyMMddHHmmss");
        }
        public static string ToLogDirString(this System.DateTime input)
        {
            return input.ToString("yyyyMMdd");
        }
        public static string ToLogFleString(this System.DateTime input)
        {
            return input.ToString("yyyyMMddHH");
        }
    }
}
