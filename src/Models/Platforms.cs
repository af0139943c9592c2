/*
 * Three platform values with explicit numbers 0 through 2.
 */
namespace Analitico.Models
{
    internal enum Platforms
    {
        iCheck = 0,
        iGestion = 1,
        Apps = 2,
    }
}
