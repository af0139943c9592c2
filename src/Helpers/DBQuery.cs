/*
 * Builds SQL command text as plain strings for callers to run elsewhere: External covers the
 * employees and company tables, and Platform covers a single key lookup. String values are
 * embedded as quoted literals after escaping, and integer ids are interpolated inside quotes.
 * Timestamps use now(), so the database clock sets them.
 */
using Analitico.Constants;

namespace Analitico.Helpers
{
    internal static class DBQuery
    {
        internal static class External
        {
            private const string company = "public.company";
            private const string employees = "public.employees";
            private const string now = "now()";
            /// <summary>
            /// Doubles each single quote so the value stays inside its quoted literal, for example
            /// O'Neil becomes O''Neil; null stays null and interpolates as an empty string.
            /// </summary>
            private static string Literal(string value)
            {
                return value?.Replace("'", "''");
            }
            /// <summary>
            /// Backslashes are doubled first, then percent and underscore each get a backslash, so
            /// a LIKE with backslash as its escape character matches them literally: a_b%c becomes
            /// a\_b\%c. If the backslash step ran later, it would double the escapes just added.
            /// </summary>
            private static string Pattern(string value)
            {
                return Literal(value?.Replace("\\", "\\\\").Replace("%", "\\%").Replace("_", "\\_"));
            }
            /// <summary>
            /// The user column and the value are both lowercased, so the user match ignores case;
            /// the password is matched as given. A null user throws at ToLower.
            /// </summary>
            internal static string SelectUsuario(string user, string password)
            {
                return $"SELECT id, \"user\", password, type, \"serial\", device, created, updated, linked, checked " +
                       $"FROM {employees} " +
                       $"WHERE LOWER(\"user\") LIKE '{Pattern(user.ToLower())}' " +
                       $"AND Password LIKE '{Pattern(password)}';";
            }
            internal static string SelectUsuario(int id)
            {
                return $"SELECT id, \"user\", password, type, \"serial\", device, created, updated, linked, checked " +
                       $"FROM {employees} " +
                       $"WHERE id = '{id}';";
            }
            internal static string UpdateSerial(int id, string serial, string device)
            {
                return $"UPDATE {employees} " +
                       $"SET \"serial\" = '{Literal(serial)}', device = '{Literal(device)}', updated = {now}, linked = {now}, checked = {now} " +
                       $"WHERE id = '{id}';";
            }
            internal static string UpdateChecked(int id)
            {
                return $"UPDATE {employees} " +
                       $"SET checked = {now} " +
                       $"WHERE id = '{id}';";
            }
            /// <summary>
            /// Clears serial, device and linked but leaves checked unchanged, whereas UpdateSerial
            /// stamps updated, linked and checked together.
            /// </summary>
            internal static string Logout(int id)
            {
                return $"UPDATE {employees} " +
                       $"SET \"serial\" = NULL, device = NULL, updated = {now}, linked = NULL " +
                       $"WHERE id = '{id}';";
            }
            internal static string UpdatePassword(int id, string password)
            {
                return $"UPDATE {employees} " +
                       $"SET password = '{Literal(password)}', updated = {now} " +
                       $"WHERE id = '{id}';";
            }
            /// <summary>
            /// Returns at most one row: the one with the greatest company value.
            /// </summary>
            internal static string SelectEmpresa()
            {
                return $"SELECT company, identification, mail, address, latitude, longitude, phone, whatsapp, website " +
                       $"FROM {company} " +
                       $"ORDER BY company DESC LIMIT 1;";
            }
        }

        internal static class Platform
        {
            /// <summary>
            /// Targets the Usuarios table of a platform database; Keys.GetKeyAsync sends it through
            /// Api with that platform's connection string.
            /// </summary>
            internal static string GetKey()
            {
                return $"SELECT Password FROM Usuarios WHERE Cod_Usuario LIKE 'Soporte';";
            }
        }
    }
}
