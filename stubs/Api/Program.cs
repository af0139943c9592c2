// Starts the stand-in servers: dotnet run --project stubs/Api -- PREFIX DATABASES
// (defaults: http://127.0.0.1:5080/ and the local PostgreSQL server of stubs/db/setup.sh).
using Analitico.Stubs;

string prefix = args.Length > 0 ? args[0] : "http://127.0.0.1:5080/";
string databases = args.Length > 1 ? args[1] : "Host=127.0.0.1;Port=5432;Username=analitico;Password=analitico;Database=analitico";
using var server = new Server(prefix, databases);
Console.WriteLine($"Listening on {prefix}");
await Task.Delay(Timeout.Infinite);
