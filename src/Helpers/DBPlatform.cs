/*
 * Runs SQL text against a SQL Server database chosen per platform. GetConnectionString maps a
 * Platforms value to a connection string, which callers pass to ExecuteCommand for statements or
 * to ExecuteReader for queries. Both run their worker through a RetryHandler's ExecuteTask and
 * open and dispose a new connection on each call. ExecuteReader turns the rows into JSON and
 * deserializes that into the requested type.
 */
using Analitico.Models;
using Microsoft.Data.SqlClient;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Analitico.Helpers;

internal static class DBPlatform
{
    internal static string GetConnectionString(Platforms platform)
    {
        // Any platform other than the two listed gets an empty string, on which Open would throw;
        // each listed string sets a 90-second connection timeout.
        return platform switch
        {
            Platforms.iCheck => $"Data Source={"db1.example"};Initial Catalog={"IC_Desarrollo"};User ID={"<DB_USER>"};Password={"<DB_PASSWORD>"};Connection Timeout={90};Persist Security Info=True;",
            Platforms.iGestion => $"Data Source={"db2.example"};Initial Catalog={"IG_Desarrollo"};User ID={"<DB_USER>"};Password={"<DB_PASSWORD>"};Connection Timeout={90};Persist Security Info=True;",
            _ => string.Empty,
        };
    }

    internal static async Task<bool> ExecuteCommand(string connectionString, string command, RetryHandler retryHandler = null)
    {
        retryHandler ??= new RetryHandler();
        return await retryHandler.ExecuteTask(() =>
        {
            return ExecuteCommandAsync(connectionString, command);
        });
    }

    private static async Task<bool> ExecuteCommandAsync(string connectionString, string command)
    {
        Log.WriteLog("ExecuteCommandAsync: 'Iniciando Proceso'");
        using (SqlConnection sqlConnection = new(connectionString))
        {
            Log.WriteLog("ExecuteCommandAsync: 'Abriendo Conexion'");
            sqlConnection.Open();
            Log.WriteLog("ExecuteCommandAsync: 'Abrio Conexion'");
            using (SqlCommand sqlCommand = new(command, sqlConnection))
            {
                Log.WriteLog($"ExecuteCommandAsync: 'Ejecutando Comando'{Environment.NewLine}{command}");
                await sqlCommand.ExecuteNonQueryAsync();
                Log.WriteLog("ExecuteCommandAsync: 'Ejecuto Comando'");
            }
        }
        // The affected-row count is discarded; reaching here means no exception was thrown.
        return true;
    }

    internal static async Task<T> ExecuteReader<T>(string connectionString, string command, RetryHandler retryHandler = null)
    {
        retryHandler ??= new RetryHandler();
        return await retryHandler.ExecuteTask(() =>
        {
            return ExecuteReaderAsync<T>(connectionString, command);
        });
    }

    private static async Task<T> ExecuteReaderAsync<T>(string connectionString, string command)
    {
        Log.WriteLog("ExecuteReaderAsync: 'Iniciando Proceso'");
        List<Dictionary<string, object>> result = new();
        using (SqlConnection sqlConnection = new(connectionString))
        {
            Log.WriteLog("ExecuteReaderAsync: 'Abriendo Conexion'");
            sqlConnection.Open();
            Log.WriteLog("ExecuteReaderAsync: 'Abrio Conexion'");
            using (SqlCommand sqlCommand = new(command, sqlConnection))
            {
                Log.WriteLog($"ExecuteReaderAsync: 'Ejecutando Comando'{Environment.NewLine}{command}");
                // CloseConnection makes closing the reader also close the connection; the outer
                // using disposes the connection in any case.
                SqlDataReader sqlDataReader = await sqlCommand.ExecuteReaderAsync(System.Data.CommandBehavior.CloseConnection);
                Log.WriteLog("ExecuteReaderAsync: 'Ejecuto Comando'");
                Log.WriteLog("ExecuteReaderAsync: 'Leyendo Respuesta'");
                while (await sqlDataReader.ReadAsync())
                {
                    Log.WriteLog("ExecuteReaderAsync: 'Leyendo Data'");
                    var data = new Dictionary<string, object>();
                    // Each row becomes a dictionary keyed by column name; a repeated column name
                    // keeps only its last value.
                    for (int i = 0; i < sqlDataReader.FieldCount; i++)
                    {
                        data[sqlDataReader.GetName(i)] = sqlDataReader.GetValue(i);
                    }
                    result.Add(data);
                }
                Log.WriteLog("ExecuteReaderAsync: 'Leyo Respuesta'");
            }
        }
        // Round-trips through JSON, so T must fit a JSON array of objects, such as a list of a
        // model whose property names match the columns. Two rows with columns Id and Name become a
        // two-element array. Indentation only affects the intermediate text.
        return JsonConvert.DeserializeObject<T>(JsonConvert.SerializeObject(result, Newtonsoft.Json.Formatting.Indented));
    }
}
