/*
 * Checks a candidate password against fixed rules and returns whether it passes, together with a
 * Spanish message for the first rule it breaks.
 */
using System.Linq;
using System.Text.RegularExpressions;

namespace Analitico.Helpers
{
    internal static class Password
    {
        internal const string specialCharacters = "@!?#$%&*+-=_:;";

        /// <summary>
        /// Checks run in order and stop at the first failure, so an empty string reports the length
        /// rule, not emptiness. Spaces inside the password are allowed because \s is in the allowed
        /// class.
        /// </summary>
        internal static (bool, string) ValidatePassword(string password)
        {
            if (password == null)
            {
                return (false, "La Clave no puede estar vacia");
            }

            if (password.Length < 6 || password.Length > 15)
            {
                return (false, "La Clave debe ser de entre 6 y 15 caracteres");
            }

            if (password.StartsWith(" ") || password.EndsWith(" "))
            {
                return (false, "La Clave no puede empezar o terminar con un espacio");
            }

            if (!password.Any(char.IsUpper))
            {
                return (false, "La Clave debe contener al menos una letra mayuscula");
            }
            
            if (!password.Any(char.IsLower))
            {
                return (false, "La Clave debe contener al menos una letra minuscula");
            }
            
            if (!password.Any(char.IsDigit))
            {
                return (false, "La Clave debe contener al menos un numero");
            }
            
            if (!password.Any(@char => specialCharacters.Contains(@char)))
            {
                return (false, $"La Clave debe contener al menos un caracter especial: {specialCharacters}");
            }

            if (Regex.IsMatch(password, invalidCharsPattern))
            {
                return (false, "La Clave contiene caracteres invalidos");
            }

            return (true, "Clave valida");
        }
        /// <summary>
        /// Matches any character outside ASCII letters, digits, the special characters and
        /// whitespace. The hyphen is escaped by hand because Regex.Escape leaves it as is, and
        /// inside the class it would form a range. A letter such as Ñ passes char.IsUpper but is
        /// rejected here.
        /// </summary>
        private static string invalidCharsPattern = $@"[^a-zA-Z0-9{Regex.Escape(specialCharacters).Replace("-", @"\-")}\s]";
    }
}
