/*
 * Runs SQL text against a PostgreSQL database through Npgsql, wrapping each call in a RetryHandler
 * that is created when none is passed. Every attempt opens its own connection from the shared
 * connectionString, logs each step and disposes the connection when it finishes. ExecuteCommand
 * runs a statement for its side effects. ExecuteReader collects all rows as column-name
 * dictionaries and turns them into the caller's type through a JSON round trip.
 */
using Analitico.Extensions;
using Newtonsoft.Json;
using Npgsql;
using System.Collections.Generic;
using System.Data;
using System.Threading.Tasks;

namespace Analitico.Helpers
{
    internal static class DBExternal
    {
        /// <summary>
        /// One connection string shared by every call in this class: the setting
        /// ANALITICO_EXTERNAL_DB when it is given, else the fixed one.
        /// </summary>
        static internal string connectionString = Environment.GetEnvironmentVariable("ANALITICO_EXTERNAL_DB") ?? "Server=db.example;Username=<db-user>;Database=<db-name>;Port=5432;Password=<db-password>;SSLMode=Prefer";

        /// <summary>
        /// The command text runs exactly as given, with no parameters. The result is true once the
        /// command completes, and any failure surfaces as an exception rather than false.
        /// </summary>
        internal static async Task<bool> ExecuteCommand(string command, RetryHandler retryHandler = null)
        {            
            if (retryHandler == null)
                retryHandler = new RetryHandler();
            return await retryHandler.ExecuteTask(() => ExecuteCommandAsync(command));            
        }

        private async static Task<bool> ExecuteCommandAsync(string command)
        {
            Log.WriteLog("ExecuteCommandAsync: 'Iniciando Proceso'", false, true);
            using (var conn = new NpgsqlConnection(connectionString))
            {
                Log.WriteLog("ExecuteCommandAsync: 'Abriendo Conexion'", false, true);
                conn.Open();
                Log.WriteLog("ExecuteCommandAsync: 'Abrio Conexion'", false, true);

                using (var cmd = new NpgsqlCommand(command, conn))
                {
                    Log.WriteLog("ExecuteCommandAsync: 'Ejecutando Comando'" + System.Environment.NewLine + command, false, true);
                    // The affected row count is discarded, so an update that matches no rows still
                    // returns true.
                    await cmd.ExecuteNonQueryAsync();
                    Log.WriteLog("ExecuteCommandAsync: 'Ejecuto Comando'", false, true);
                }                
            }
            return true;
        }

        internal static async Task<T> ExecuteReader<T>(string command, RetryHandler retryHandler = null)
        {
            if (retryHandler == null)
                retryHandler = new RetryHandler();
            return await retryHandler.ExecuteTask(() => ExecuteReaderAsync<T>(command));            
        }

        /// <summary>
        /// Serializes the rows and deserializes them as T, so T must accept a JSON array of
        /// objects, such as a list of a class or a DataTable; zero rows produce "[]".
        /// </summary>
        private async static Task<T> ExecuteReaderAsync<T>(string command)
        {
            Log.WriteLog("ExecuteReaderAsync: 'Iniciando Proceso'", false, true);
            var result = new List<Dictionary<string, object>>();
            using (var conn = new NpgsqlConnection(connectionString))
            {
                Log.WriteLog("ExecuteReaderAsync: 'Abriendo Conexion'", false, true);
                conn.Open();
                Log.WriteLog("ExecuteReaderAsync: 'Abrio Conexion'", false, true);

                using (var cmd = new NpgsqlCommand(command, conn))
                {
                    Log.WriteLog("ExecuteReaderAsync: 'Ejecutando Comando'" + System.Environment.NewLine + command, false, true);
                    var reader = await cmd.ExecuteReaderAsync(CommandBehavior.CloseConnection); //Se cierra la conexion al terminar de leer la respuesta
                    Log.WriteLog("ExecuteReaderAsync: 'Ejecuto Comando'", false, true);
                    Log.WriteLog("ExecuteReaderAsync: 'Leyendo Respuesta'", false, true);
                    while (await reader.ReadAsync())
                    {
                        Log.WriteLog("ExecuteReaderAsync: 'Leyendo Data'", false, true);
                        var row = new Dictionary<string, object>();

                        // When two columns share a name, such as two columns both named id, only
                        // the last value is kept because the indexer overwrites it.
                        for (int i = 0; i < reader.FieldCount; i++)
                            row[reader.GetName(i)] = reader.GetValue(i);

                        result.Add(row);

                    }
                    Log.WriteLog("ExecuteReaderAsync: 'Leyo Respuesta'", false, true);
                }
            }

            // Indented formatting only shapes the intermediate text; it does not change the
            // result.
            return JsonConvert.DeserializeObject<T>(JsonConvert.SerializeObject(result, Formatting.Indented));
        }
    }
}
