/*
 * Gathers fixed settings for the app: connection details for three databases, the analytics API
 * and the directions service, timeouts, default map coordinates and the local SQLite file. api_url
 * and google_maps_api_url are read from environment variables once, when the class is first used,
 * and fall back to built-in addresses when the variable is absent. api_config packs the API
 * settings together with a product code into an ApiConfig. GetCultureInfo hands out a formatting
 * culture with fixed separators and date patterns.
 */
using Analitico.Models;
using System;
using System.Globalization;
using System.Threading;
using Microsoft.Maui.Storage;
using System.IO;
using SQLite;

namespace Analitico.Constants
{
    internal static class AppConstants
    {
        // App name
        internal const string appName = "Analitico";

        // External DB
        internal const string external_db_server = "external-db.example";
        internal const string external_db_catalog = "os_internal";
        internal const string external_db_user = "ext_user";
        internal const string external_db_password = "<EXTERNAL_DB_PASSWORD>";
        internal const int external_db_port = 5432;

        // ICheck DB
        internal const string ic_db_server = "db1.example";
        internal const string ic_db_catalog = "IC_Desarrollo";
        internal const string ic_db_user = "db_user";
        internal const string ic_db_password = "<DB_PASSWORD>";

        // IGestion DB
        internal const string ig_db_server = "db2.example";
        internal const string ig_db_catalog = "IG_Desarrollo";
        internal const string ig_db_user = "db_user";
        internal const string ig_db_password = "<DB_PASSWORD>";

        // API info

        // A setting: ANALITICO_API_URL when it is given.
        internal static string api_url = Environment.GetEnvironmentVariable("ANALITICO_API_URL") ?? "https://api.analytics.example/";

        /// <summary>
        /// Sent as functionVersion by api_config, not used as part of any address.
        /// </summary>
        internal const string api_version = "1.0.0";
        internal const string api_endpoint = "/api";
        internal const string api_function_endpoint = "/generic";

        // Google API
        internal const string google_maps_api_key = "<GOOGLE_MAPS_API_KEY>";
        // The directions service's base address, a setting: ANALITICO_MAPS_API_URL when it is given.
        internal static string google_maps_api_url = Environment.GetEnvironmentVariable("ANALITICO_MAPS_API_URL") ?? "https://maps.googleapis.com/";

        // Lat. y Long. default (Demo: Buenos Aires)
        internal const double bs_as_latitude = -34.6037;
        internal const double bs_as_longitude = -58.3816;

        // Timeout para iteraciones con la BD
        internal const int ic_db_timeout = 90;
        internal const int ig_db_timeout = 90;

        // Timeout para iteraciones con la API
        internal const int api_timeout = 90;

        // Timeout para iteraciones con la API TOKEN
        internal const int api_token_timeout = 30;

        internal const int app_user_timer_minutes = 5;
        internal const int app_keys_timer_minutes = 10;

        /// <summary>
        /// Builds a new ApiConfig on each call, using the product enum's name for both names:
        /// ProductData.iCheck gives productName "iCheck" and functionName "iCheck.Mobile", while an
        /// undefined value such as 7 gives "7" and "7.Mobile". api_timeout goes in as seconds and
        /// api_token_timeout as minutes.
        /// </summary>
        internal static ApiConfig api_config(ProductData productData)
        {
            var apiConfig = new ApiConfig()
            {
                apiServer = api_url,
                apiEndpoint = api_endpoint,
                functionEndpoint = api_function_endpoint,
                timeOutInSeconds = api_timeout,
                tokenTimeOutInMinutes = api_token_timeout,
                productName = productData.ToString(),
                functionName = productData.ToString() + ".Mobile",
                functionVersion = api_version,
                PData = productData
            };
            return apiConfig;
        }

        internal static CultureInfo GetCultureInfo()
        {
            CultureInfo ci;
            try
            {
                // Cloning leaves the thread's own culture untouched and gives a writable copy,
                // since the current culture may be read-only.
                ci = (CultureInfo)Thread.CurrentThread.CurrentCulture.Clone();
                ci.NumberFormat.CurrencyDecimalSeparator = ".";
                ci.NumberFormat.NumberDecimalSeparator = ".";
                ci.NumberFormat.PercentDecimalSeparator = ".";
                ci.NumberFormat.CurrencyGroupSeparator = ",";
                ci.NumberFormat.NumberGroupSeparator = ",";
                ci.NumberFormat.PercentGroupSeparator = ",";
                // Two digits are the default precision for the N, C and P formats, so
                // 1234.5.ToString("N", ci) gives "1,234.50".
                ci.NumberFormat.CurrencyDecimalDigits = 2;
                ci.NumberFormat.NumberDecimalDigits = 2;
                ci.NumberFormat.PercentDecimalDigits = 2;
                ci.NumberFormat.CurrencySymbol = "$";
                ci.NumberFormat.PercentSymbol = "%";
                ci.DateTimeFormat.DateSeparator = "/";
                ci.DateTimeFormat.TimeSeparator = ":";
                // The quoted 'de' parts are literal text placed between the day, the month name
                // and the year.
                ci.DateTimeFormat.LongDatePattern = "dddd, d 'de' MMMM 'de' yyyy";
                ci.DateTimeFormat.ShortDatePattern = "dd/MM/yyyy";
                ci.DateTimeFormat.ShortTimePattern = "HH:mm";
                ci.DateTimeFormat.LongTimePattern = "HH:mm:ss";
            }
            catch
            {
                // On any failure the caller still gets a culture, but it is a plain clone without
                // the fixed formats above.
                ci = (CultureInfo)Thread.CurrentThread.CurrentCulture.Clone();
            }
            return ci;
        }

        internal static string internal_db_file = AppConstants.appName.ToLower() + "-ldb.db3";
        /// <summary>
        /// Static initializers run in textual order, so internal_db_file must stay declared above
        /// this line or it would still be null here. The file lands in the app's private data
        /// directory as "analitico-ldb.db3".
        /// </summary>
        internal static string internal_db_path = Path.Combine(FileSystem.AppDataDirectory, internal_db_file);
        /// <summary>
        /// Create makes the file when it is missing, and SharedCache lets connections in this
        /// process share one cache.
        /// </summary>
        internal static SQLiteOpenFlags internal_db_flags = SQLiteOpenFlags.Create | SQLiteOpenFlags.ReadWrite | SQLiteOpenFlags.SharedCache;
    }
}
