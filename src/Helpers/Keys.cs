/*
 * Supplies the access key for a platform, reusing a stored key while one exists and otherwise
 * obtaining and storing a new one. GetKeyAsync first asks DBInternal to delete keys, passing
 * forcesRefresh, and then reads the stored key. On a miss it either queries the platform's
 * database through Api with DBQuery.Platform.GetKey or generates a key with PMgr, then saves it
 * with an expiry and returns it. GetProductDataForPlatform maps a platform to the product data the
 * Api configuration needs.
 */
using Analitico.Constants;
using Analitico.Models;
using System;
using System.Net.Http;
using System.Threading.Tasks;

using Newtonsoft.Json;

using Newtonsoft.Json.Linq;

namespace Analitico.Helpers
{
    internal static class Keys
    {
        /// <summary>
        /// Only iCheck and iGestion have product data; any other platform throws ArgumentException.
        /// </summary>
        internal static ProductData GetProductDataForPlatform(Platforms platform)
        {
            return platform switch
            {
                Platforms.iCheck => ProductData.iCheck,
                Platforms.iGestion => ProductData.iGestion,
                _ => throw new ArgumentException($"{nameof(GetProductDataForPlatform)} - Invalid Convertion: {platform}"),
            };
        }
        /// <summary>
        /// Any exception, including an empty API result, an empty generated key or an unsupported
        /// platform, is logged and turned into the string 000000. Callers therefore get that value
        /// instead of an exception.
        /// </summary>
        internal static async Task<string> GetKeyAsync(Platforms platform, bool forcesRefresh)
        {
            try
            {
                // Eliminamos los vigentes
                await DBInternal.DeleteKeysAsync(platform, forcesRefresh);

                // Buscamos la clave
                string storedKey = await DBInternal.GetKeyAsync(platform);

                // A key that is empty or only whitespace counts as missing and falls through to
                // fetching a new one.
                if (!string.IsNullOrEmpty(storedKey) & !string.IsNullOrWhiteSpace(storedKey))
                {
                    return storedKey;
                }

                DateTime currentDateTime = DateTimeConstants.currentArgentinianDateTime();
                bool created;

                switch (platform)
                {
                    case Platforms.iCheck:
                    case Platforms.iGestion:
                        Log.WriteLog($"{nameof(GetKeyAsync)}: 'Buscando Keys para {platform} en la base externa", false);
                        string conString = DBPlatform.GetConnectionString(platform);
                        string selectFrom = DBQuery.Platform.GetKey();

                        Api apiPlt = new Api(AppConstants.api_config(GetProductDataForPlatform(platform)));

                        object apiResult = await apiPlt.GetGenericAsync(conString, TdcApi.String, selectFrom, null, CancellationToken.None);

                        // A null result interpolates to an empty string, so null and empty both
                        // raise the exception below.
                        if (string.IsNullOrEmpty($"{apiResult}"))
                        {
                            throw new Exception($"No trajo datos de la api");
                        }

                        Log.WriteLog($"{nameof(GetKeyAsync)}: 'Trajo la clave de la base externa", false);

                        // Ajustes a la fecha de vigencia
                        DateTime proximoDia = currentDateTime.AddDays(1);
                        // Keys from the external database stay valid until the next midnight:
                        // fetched at 14:35 on the 10th, they expire at 00:00 on the 11th.
                        DateTime keyTime = new DateTime(proximoDia.Year, proximoDia.Month, proximoDia.Day, 0, 0, 0);
                        Models.Keys auxKeys = new Models.Keys() { Id = 0, Platforms = platform, Key = $"{apiResult}", Valid = keyTime };
                        Log.WriteLog($"{nameof(GetKeyAsync)}: 'Creando \"{auxKeys}\"'", false);
                        created = await DBInternal.SetKeyAsync(auxKeys);
                        Log.WriteLog($"{nameof(GetKeyAsync)}: 'Creo {created} registros'", false);
                        return $"{apiResult}";
                    case Platforms.Apps:
                        Log.WriteLog($"{nameof(GetKeyAsync)}: 'Generando Key para {platform} en PMgr", false);

                        string appKey = PMgr.Generator.GTP4A(KeyConstants.internalProductsIdentifierV2, currentDateTime);

                        if (string.IsNullOrEmpty(appKey))
                        {
                            throw new Exception($"No trajo datos del generador de PMgr");
                        }


                        Log.WriteLog($"GetKeyAsync: 'Trajo la clave del generador", false);

                        // Ajustes a la fecha de vigencia
                        DateTime dtAppKey = currentDateTime.AddHours(1);
                        // App keys stay valid until the start of the next hour: generated at
                        // 14:35, they expire at 15:00. At 23:35, AddHours rolls over and gives
                        // 00:00 the next day.
                        DateTime keyAppTime = new DateTime(dtAppKey.Year, dtAppKey.Month, dtAppKey.Day, dtAppKey.Hour, 0, 0);
                        Models.Keys auxAppKeys = new Models.Keys() { Id = 0, Platforms = platform, Key = appKey, Valid = keyAppTime };
                        Log.WriteLog($"{nameof(GetKeyAsync)}: 'Creando \"{auxAppKeys}\"'", false);
                        created = await DBInternal.SetKeyAsync(auxAppKeys);
                        Log.WriteLog($"{nameof(GetKeyAsync)}: 'Creo {created} registros'", false);
                        return appKey;
                    default:
                        throw new Exception($"Invalid Pltaform");
                }
            }
            catch (Exception e)
            {
                Log.WriteLog($"Error {nameof(GetKeyAsync)}: {e}'", true, true);
                return "000000";
            }
        }
    }
}
