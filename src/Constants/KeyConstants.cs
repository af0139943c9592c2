/*
 * Holds two product identifier strings as mutable static fields, not constants.
 */
namespace Analitico.Constants
{
    internal static class KeyConstants
    {
        internal static string internalProductsIdentifier = "<PRODUCTS_IDENTIFIER>";
        internal static string internalProductsIdentifierV2 = "<PRODUCTS_IDENTIFIER_V2>";
    }
}
