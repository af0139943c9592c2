/*
 * Product codes with explicit, non-sequential numbers; api_config uses their names.
 */
namespace Analitico.Models
{
    //P-DATA
    public enum ProductData
    {
        iGestion = 1001,
        iCheck = 2020,
        iCounter = 3300,
        iSign = 4000,
        iAPI = 5005,
    }
}
