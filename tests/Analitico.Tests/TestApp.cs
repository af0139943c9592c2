using Analitico.Host;
using Npgsql;
using SQLite;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Analitico.Tests;

/// <summary>
/// Starts the app as the platform stand-in does, on fresh data: the seed rows in the local
/// PostgreSQL database (bash stubs/db/setup.sh) and an empty local database.
/// </summary>
static class TestApp
{
    public static readonly string Root;
    public static readonly string DataHome = Path.Combine(Path.GetTempPath(), $"analitico-tests-{Environment.ProcessId}");

    static TestApp()
    {
        Root = AppContext.BaseDirectory;
        while (!File.Exists(Path.Combine(Root, "stubs", "db", "seed.sql")))
            Root = Path.GetDirectoryName(Root);
        Environment.SetEnvironmentVariable("XDG_DATA_HOME", DataHome);
        if (Environment.GetEnvironmentVariable("ANALITICO_EXTERNAL_DB") == null)
            Environment.SetEnvironmentVariable("ANALITICO_EXTERNAL_DB", "Host=127.0.0.1;Port=5432;Username=analitico;Password=analitico;Database=analitico");
        Server = new Stubs.Server(ServerUrl, Environment.GetEnvironmentVariable("ANALITICO_EXTERNAL_DB"));
        Environment.SetEnvironmentVariable("ANALITICO_API_URL", ServerUrl);
        Environment.SetEnvironmentVariable("ANALITICO_MAPS_API_URL", ServerUrl);
    }

    /// <summary>
    /// The stand-in for the vendor's API and the directions service.
    /// </summary>
    public const string ServerUrl = "http://127.0.0.1:5081/";
    public static readonly Stubs.Server Server;

    public static Phone Start(bool fresh = true)
    {
        if (fresh)
        {
            Sql(File.ReadAllText(Path.Combine(Root, "stubs", "db", "seed.sql")));
            PlatformKey("IC_Desarrollo", "731904");
            PlatformKey("IG_Desarrollo", "582036");
            string local = Path.Combine(DataHome, "Analitico", "analitico-ldb.db3");
            if (File.Exists(local))
            {
                using var db = new SQLiteConnection(local);
                foreach (var table in new[] { "Users", "Serial", "Keys", "Companies" })
                    db.Execute($"DELETE FROM \"{table}\"");
            }
        }
        return new Phone { Timeout = TimeSpan.FromSeconds(60) };
    }

    /// <summary>
    /// Starts the app and signs in through the login screen.
    /// </summary>
    public static Phone SignedIn(string user = "admin", string password = "Admin1!")
    {
        var phone = Start();
        phone.Do($"type txtUser {user}");
        phone.Do($"type txtPassword {password}");
        Assert.Contains("== MainPage", phone.Do("press Ingresar"));
        return phone;
    }

    /// <summary>
    /// Sets the support key in a platform database.
    /// </summary>
    public static void PlatformKey(string catalog, string key) =>
        Sql("UPDATE usuarios SET password = @key WHERE cod_usuario = 'Soporte'", catalog, ("key", key));

    public static object Sql(string sql, params (string name, object value)[] parameters) => Sql(sql, null, parameters);

    public static object Sql(string sql, string database, params (string name, object value)[] parameters)
    {
        var builder = new NpgsqlConnectionStringBuilder(Environment.GetEnvironmentVariable("ANALITICO_EXTERNAL_DB"));
        builder.Database = database ?? builder.Database;
        using var connection = new NpgsqlConnection(builder.ConnectionString);
        connection.Open();
        using var command = new NpgsqlCommand(sql, connection);
        foreach (var (name, value) in parameters)
            command.Parameters.AddWithValue(name, value ?? DBNull.Value);
        return command.ExecuteScalar();
    }

    /// <summary>
    /// Takes a step while the external database cannot be reached.
    /// </summary>
    public static string WithoutExternalDb(Func<string> step)
    {
        string connection = Helpers.DBExternal.connectionString;
        Helpers.DBExternal.connectionString = "Host=127.0.0.1;Port=1;Username=none;Password=none;Database=none;Timeout=1";
        try
        {
            return step();
        }
        finally
        {
            Helpers.DBExternal.connectionString = connection;
        }
    }

    /// <summary>
    /// Runs an async method of the app on its UI thread and waits for its result.
    /// </summary>
    public static T OnUi<T>(Func<Task<T>> function) => Phone.Ui.Invoke(function).GetAwaiter().GetResult();
}
