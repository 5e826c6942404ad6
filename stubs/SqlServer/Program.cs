// Stand-in for SQL Server, not SQL Server: see ServidorTds.cs.
// Uso: dotnet run --project stubs/SqlServer -- [puerto=1433] [archivo SQLite=IdFleetDB.sqlite]
using SqlServerStub;

var servidor = new ServidorTds(args.Length > 0 ? int.Parse(args[0]) : 1433,
    args.Length > 1 ? args[1] : "IdFleetDB.sqlite");
servidor.Iniciar();
Console.WriteLine($"Stand-in de SQL Server escuchando en 127.0.0.1:{servidor.Puerto}");
await Task.Delay(Timeout.Infinite);
