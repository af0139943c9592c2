namespace Analitico.Models
{
    //P-DATA
    public enum ProductData
    {
        iGestion = 1001,
        iCheck = 2020,
        iCounter = 3300,
        iSign = 4000,
        /// <summary>
        /// The unary plus has no effect, so the value is 5005.
        /// </summary>
        iAPI = +5005,
    }
}
