/*
 * Test helpers that write the user.properties file in the app's config directory, find an unused
 * loopback TCP port, poll a condition until a time limit, and start Instrument.dll under dotnet,
 * waiting until its port accepts connections.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using Qualero.LineGene.Services;
using Xunit;

// Every test writes the one Config/ of the test output.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Qualero.LineGene.Tests
{
    static class TestConfig
    {
        public static string UserProperties = Path.Combine(AppHelper.Config.GetConfigDir(), "user.properties");

        public static void WriteUserProperties(string text)
        {
            // File.WriteAllText does not create missing directories, so the config directory is
            // created first.
            Directory.CreateDirectory(AppHelper.Config.GetConfigDir());
            File.WriteAllText(UserProperties, text);
        }

        public static int FreePort()
        {
            // Port 0 lets the operating system assign a free port, which is read back and then
            // released.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        public static void WaitUntil(Func<bool> condition)
        {
            // Polls up to 100 times with 100 ms sleeps, about ten seconds, then asserts once more
            // so a timeout fails the test.
            for (int i = 0; i < 100 && !condition(); i++)
                Thread.Sleep(100);
            Assert.True(condition());
        }

        /// <summary>
        /// Starts the instrument stand-in and waits until it listens.
        /// </summary>
        public static Process StartInstrument(int port, string serial, bool busy)
        {
            Process process = Process.Start("dotnet", new[] {
                Path.Combine(AppContext.BaseDirectory, "Instrument.dll"), port.ToString(), serial, busy ? "busy" : "idle" });
            WaitUntil(() =>
            {
                // A completed connect shows the process is listening; a SocketException means it
                // is not yet, so polling continues.
                try { new TcpClient("127.0.0.1", port).Close(); return true; }
                catch (SocketException) { return false; }
            });
            return process;
        }
    }
}
