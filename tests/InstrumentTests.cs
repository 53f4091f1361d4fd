/*
 * Tests the instrument scan against instrument processes started on free local ports, then the
 * stop notice sent to the front end. The scan test connects two instruments, kills one and checks
 * that only it is dropped, while the other keeps its first connection. It then restarts the killed
 * one and checks it rejoins.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using Qualero.LineGene.Communications;
using Xunit;

namespace Qualero.LineGene.Tests
{
    public class InstrumentTests
    {
        [Fact]
        public void ScansConnectKeepDropAndAddInstruments()
        {
            int idlePort = TestConfig.FreePort(), busyPort = TestConfig.FreePort();
            // The spaces and trailing comma in the list check that entries are trimmed and empty
            // ones skipped.
            TestConfig.WriteUserProperties("Instruments=127.0.0.1:" + idlePort + ", 127.0.0.1:" + busyPort + ",\n");
            var idle = TestConfig.StartInstrument(idlePort, "SN-IDLE", false);
            var busy = TestConfig.StartInstrument(busyPort, "SN-BUSY", true);
            try
            {
                PcrInstruments.ConnectInstrument();
                Assert.Equal(2, PcrInstruments.InstrumentDic.Count);
                Assert.False(PcrInstruments.InstrumentDic["SN-IDLE"].IsBusy);
                Assert.True(PcrInstruments.InstrumentDic["SN-BUSY"].IsBusy);
                DateTime connected = PcrInstruments.InstrumentDic["SN-IDLE"].ConnectionTime;
                Assert.InRange(connected, DateTime.Now.AddSeconds(-10), DateTime.Now);

                // Waiting for exit ensures the socket is closed before the update, so Refresh on
                // the kept connection fails and the instrument is dropped.
                busy.Kill();
                busy.WaitForExit();
                PcrInstruments.UpdateConnectInstrument();
                Assert.Equal(new[] { "SN-IDLE" }, PcrInstruments.InstrumentDic.Keys);
                // An unchanged ConnectionTime shows the instrument that still answers was kept,
                // not reconnected.
                Assert.Equal(connected, PcrInstruments.InstrumentDic["SN-IDLE"].ConnectionTime);

                busy = TestConfig.StartInstrument(busyPort, "SN-BUSY", true);
                PcrInstruments.UpdateConnectInstrument();
                Assert.True(PcrInstruments.InstrumentDic["SN-BUSY"].IsBusy);
                Assert.Equal(2, PcrInstruments.InstrumentDic.Count);
            }
            finally
            {
                idle.Kill();
                busy.Kill();
            }
        }

        [Fact]
        public void RunningExperStopIsToldToTheMetroUI()
        {
            // Port 0 lets the system pick a free port, which is read back from LocalEndpoint.
            var metroUI = new TcpListener(IPAddress.Loopback, 0);
            metroUI.Start();
            int port = ((IPEndPoint)metroUI.LocalEndpoint).Port;
            TestConfig.WriteUserProperties("MetroUIPort=" + port + "\n");

            CommunicateWithMetroUIHelper.InstatanceRunningExperStop();
            using (TcpClient told = metroUI.AcceptTcpClient())
                Assert.Equal("RunningExperStop", new StreamReader(told.GetStream()).ReadLine());

            metroUI.Stop();
            // With the listener stopped the connection is refused, and the SocketException reaches
            // the caller.
            Assert.Throws<SocketException>(() => CommunicateWithMetroUIHelper.InstatanceRunningExperStop());
        }
    }
}
