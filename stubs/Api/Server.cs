// Stand-in for the two servers the app reaches and that are not to be had here, on 127.0.0.1:
// - the vendor's API: GET /api/generic with the signed headers Api.GetGenericHttpClient makes. It
//   reads them back with the protocol's own encoding, refuses an unreadable or expired token, runs
//   the command they carry on the local PostgreSQL database that the connection string's Initial
//   Catalog names (the platform databases of stubs/db), and answers a TdcApi.String request with the
//   first value as a JSON string;
// - the directions service: GET /maps/api/directions/json?origin=LAT,LNG&destination=LAT,LNG, a
//   route worked out from the two points (see Directions.cs).
using System.Data.Common;
using System.Globalization;
using System.Net;
using System.Text;
using System.Text.Json;
using Analitico.Constants;
using Analitico.Helpers;
using Npgsql;

namespace Analitico.Stubs;

public sealed class Server : IDisposable
{
    const string Split = "<#SPLIT-STREAM#>";
    const int TdcString = 1;
    readonly HttpListener listener = new();
    readonly string databases;

    /// <param name="prefix">Where to listen, as http://127.0.0.1:PORT/</param>
    /// <param name="databases">Connection string of the local PostgreSQL server; its database is replaced by the catalog.</param>
    public Server(string prefix, string databases)
    {
        this.databases = databases;
        listener.Prefixes.Add(prefix);
        listener.Start();
        _ = Task.Run(Listen);
    }

    public int Requests { get; private set; }

    async Task Listen()
    {
        while (listener.IsListening)
        {
            HttpListenerContext context;
            try { context = await listener.GetContextAsync(); }
            catch (Exception) { return; }
            _ = Task.Run(() => Answer(context));
        }
    }

    async Task Answer(HttpListenerContext context)
    {
        Requests++;
        var (status, body) = (404, "");
        try
        {
            string path = context.Request.Url.AbsolutePath;
            if (path == "/api/generic")
                (status, body) = await Generic(context.Request.Headers);
            else if (path == "/maps/api/directions/json")
                (status, body) = (200, Directions.Route(context.Request.QueryString["origin"], context.Request.QueryString["destination"]));
        }
        catch (Exception e)
        {
            (status, body) = (500, JsonSerializer.Serialize(e.Message));
        }
        context.Response.StatusCode = status;
        context.Response.ContentType = "application/json";
        byte[] bytes = Encoding.UTF8.GetBytes(body);
        await context.Response.OutputStream.WriteAsync(bytes);
        context.Response.Close();
    }

    /// <summary>
    /// Access_Token holds the expiry and the connection string, keyed by TDC and Product_Id;
    /// Refresh_Token holds the command and the same expiry, keyed by Access_Token.
    /// </summary>
    async Task<(int, string)> Generic(System.Collections.Specialized.NameValueCollection headers)
    {
        string accessToken = headers["Access_Token"], refreshToken = headers["Refresh_Token"];
        string[] token = Encription.XD(accessToken, $"{headers["TDC"]}{headers["Product_Id"]}").Split(Split);
        string[] execution = Encription.XD(refreshToken, accessToken).Split(Split);
        if (token.Length != 2 || execution.Length != 2 || token[0] != execution[1]
            || !DateTime.TryParseExact(token[0], "yyyyMMddHHmmss", CultureInfo.InvariantCulture, DateTimeStyles.None, out var expiry))
            return (401, JsonSerializer.Serialize("Token invalido"));
        if (expiry < DateTimeConstants.currentArgentinianDateTime())
            return (401, JsonSerializer.Serialize("Token vencido"));
        if (headers["TDC"] != $"{TdcString}")
            return (400, JsonSerializer.Serialize("Tipo de dato no soportado"));

        var catalog = new DbConnectionStringBuilder { ConnectionString = token[1] }["Initial Catalog"];
        var connection = new NpgsqlConnectionStringBuilder(databases) { Database = $"{catalog}" };
        await using var db = new NpgsqlConnection(connection.ConnectionString);
        await db.OpenAsync();
        await using var command = new NpgsqlCommand(execution[0], db);
        object value = await command.ExecuteScalarAsync();
        return (200, value is null or DBNull ? "" : JsonSerializer.Serialize($"{value}"));
    }

    public void Dispose() => listener.Close();
}
