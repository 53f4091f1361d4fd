/*
 * Wraps one TCP connection to an instrument. Connect opens the socket, then Refresh sends STATUS
 * and parses the reply into serial number and busy flag. A host that refuses the connection, or
 * fails that first Refresh, is closed and yields null, so a returned instance has SerialNo set.
 * Later Refresh calls reuse the same socket and stream pair.
 */
using System;
using System.IO;
using System.Net.Sockets;
using Qualero.LineGene.Services;

namespace Qualero.LineGene.Communications
{
    /// <summary>
    /// The open connection to one instrument: STATUS is answered "serial BUSY" or "serial IDLE".
    /// </summary>
    internal class PcrInstrument : IInstrument
    {
        private readonly TcpClient _client;
        private readonly StreamReader _reader;
        private readonly StreamWriter _writer;

        private PcrInstrument(string address, TcpClient client)
        {
            Address = address;
            _client = client;
            _reader = new StreamReader(client.GetStream());
            // AutoFlush pushes each STATUS out at once; without it the command would stay buffered
            // and the following ReadLine would wait until the receive timeout.
            _writer = new StreamWriter(client.GetStream()) { AutoFlush = true };
            ConnectionTime = DateTime.Now;
        }

        public string Address { get; private set; }

        public string SerialNo { get; private set; }

        public bool IsBusy { get; private set; }

        public DateTime ConnectionTime { get; private set; }

        /// <summary>
        /// Connects the instrument at host:port; null when it does not answer.
        /// </summary>
        public static PcrInstrument Connect(string address)
        {
            int colon = address.LastIndexOf(':');
            // The 5000 ms receive timeout makes ReadLine on a silent instrument throw IOException,
            // which Refresh turns into false.
            var client = new TcpClient { ReceiveTimeout = 5000 };
            try
            {
                client.Connect(address.Substring(0, colon), int.Parse(address.Substring(colon + 1)));
            }
            catch (SocketException)
            {
                client.Close();
                return null;
            }
            var instrument = new PcrInstrument(address, client);
            if (instrument.Refresh())
                return instrument;
            instrument.Close();
            return null;
        }

        /// <summary>
        /// Asks the instrument's state; false when it no longer answers.
        /// </summary>
        public bool Refresh()
        {
            string answer;
            try
            {
                _writer.WriteLine("STATUS");
                answer = _reader.ReadLine();
            }
            catch (IOException)
            {
                return false;
            }
            if (answer == null)
                return false;
            string[] words = answer.Split(' ');
            SerialNo = words[0];
            // "SN1 BUSY" gives busy; "SN1 IDLE" or a bare "SN1" gives idle.
            IsBusy = words.Length > 1 && words[1] == "BUSY";
            return true;
        }

        public void Close()
        {
            _client.Close();
        }
    }
}
