// Stand-in for a PCR instrument (a device): listens on 127.0.0.1:<port> and answers each line
// STATUS with "<serial> BUSY" or "<serial> IDLE"; the connection stays open.
// Usage: dotnet run --project stubs/Instrument -- <port> <serial> [busy]
using System.Net;
using System.Net.Sockets;

var listener = new TcpListener(IPAddress.Loopback, int.Parse(args[0]));
listener.Start();
string answer = args[1] + (args.Length > 2 && args[2] == "busy" ? " BUSY" : " IDLE");
while (true)
{
    TcpClient client = listener.AcceptTcpClient();
    _ = Task.Run(() =>
    {
        using (client)
        {
            var reader = new StreamReader(client.GetStream());
            var writer = new StreamWriter(client.GetStream()) { AutoFlush = true };
            string? line;
            while ((line = reader.ReadLine()) != null)
            {
                if (line == "STATUS")
                    writer.WriteLine(answer);
            }
        }
    });
}
