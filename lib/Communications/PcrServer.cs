/*
 * Accepts client TCP connections on one background thread and serves each client on its own
 * background thread. A client's first valid LOGIN line registers it in the shared connection list
 * and is answered OK. Invalid lines before that get DENIED. The registration lasts until the
 * stream ends or breaks, when the finally block removes it and closes the socket.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using Qualero.LineGene.Services;

namespace Qualero.LineGene.Communications
{
    /// <summary>
    /// Listens for client users. A client sends "LOGIN name password" and is answered OK, when it
    /// joins UpperConnectionManager's list until it disconnects, or DENIED.
    /// </summary>
    public class PcrServer
    {
        private readonly PcrServerSettings _settings;
        private TcpListener _listener;

        public PcrServer(PcrServerSettings settings)
        {
            _settings = settings;
        }

        public void Start()
        {
            var listener = new TcpListener(IPAddress.Any, _settings.ListenPort);
            listener.Start();
            _listener = listener;
            // The listener is handed to the thread rather than read from the field, so a later
            // Start that replaces _listener does not change which listener this loop accepts on.
            new Thread(() => Accept(listener)) { IsBackground = true }.Start();
        }

        public void Stop()
        {
            _listener?.Stop();
        }

        private static void Accept(TcpListener listener)
        {
            try
            {
                while (true)
                {
                    // AcceptTcpClient blocks; Stop makes it throw, and the catch below treats that
                    // as the normal end of the loop.
                    TcpClient client = listener.AcceptTcpClient();
                    new Thread(() => Serve(client)) { IsBackground = true }.Start();
                }
            }
            catch (Exception ex) when (ex is SocketException || ex is InvalidOperationException)
            {
                // Stop() ends the listening.
            }
        }

        private static void Serve(TcpClient client)
        {
            UpperConnection connection = null;
            try
            {
                var reader = new StreamReader(client.GetStream());
                var writer = new StreamWriter(client.GetStream()) { AutoFlush = true };
                string line;
                while ((line = reader.ReadLine()) != null)
                {
                    // Once logged in, further lines are read and ignored; reading goes on only to
                    // notice when the client disconnects.
                    if (connection != null)
                        continue;
                    // Splitting into at most three parts lets the password contain spaces: "LOGIN
                    // user a b" gives name user and password "a b".
                    string[] words = line.Split(new[] { ' ' }, 3);
                    if (words.Length == 3 && words[0] == "LOGIN" && UserService.Validate(words[1], words[2]))
                    {
                        connection = new UpperConnection(client, words[1]);
                        UpperConnectionManager.Current.Add(connection);
                        writer.WriteLine("OK");
                    }
                    else
                    {
                        writer.WriteLine("DENIED");
                    }
                }
            }
            catch (Exception ex) when (ex is IOException || ex is ObjectDisposedException)
            {
                // The client's connection broke or was closed by CloseConnect.
            }
            finally
            {
                if (connection != null)
                    UpperConnectionManager.Current.Remove(connection);
                client.Close();
            }
        }
    }
}
