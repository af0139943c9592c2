/*
 * Plain settings holder for the API connection: server address, endpoints, product and function
 * identity, and two timeouts. String members start empty instead of null, and PData stays null
 * until assigned.
 */
namespace Analitico.Models
{
    public class ApiConfig
    {
        public string apiServer { get; set; } = string.Empty;

        public string apiEndpoint { get; set; } = string.Empty;

        public string functionEndpoint { get; set; } = string.Empty;

        /// <summary>
        /// Default request timeout is 30 seconds, while the token timeout below is measured in
        /// minutes (default 5).
        /// </summary>
        public int timeOutInSeconds { get; set; } = 30;

        public int tokenTimeOutInMinutes { get; set; } = 5;

        public string productName { get; set; } = string.Empty;

        public string functionName { get; set; } = string.Empty;

        public string functionVersion { get; set; } = string.Empty;

        public ProductData? PData { get; set; } 

        public ApiConfig()
        {

        }
    }
}
