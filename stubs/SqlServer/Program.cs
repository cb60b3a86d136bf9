// A stand-in for SQL Server, for running the library here: it speaks the part of SQL Server's
// protocol (TDS) that SqlClient uses for a stored procedure call, and hands each call to the MariaDB
// procedure of the same name. It is not SQL Server and runs nothing else.
//
// dotnet run --project stubs/SqlServer -- [port] [MariaDB connection string]
using System.Net;
using System.Net.Sockets;

int port = args.Length > 0 ? int.Parse(args[0]) : 14330;
string mariaDb = args.Length > 1 ? args[1] : "Server=127.0.0.1;Port=3306;User ID=standin;Password=standin";

TcpListener listener = new TcpListener(IPAddress.Loopback, port);
listener.Start();
Console.WriteLine($"SQL Server stand-in on 127.0.0.1:{port}");
while (true)
{
    TcpClient client = await listener.AcceptTcpClientAsync();
    _ = Task.Run(() => new TdsSession(client, mariaDb).Run());
}
