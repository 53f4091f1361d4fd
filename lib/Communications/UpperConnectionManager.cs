/*
 * Tracks logged-in clients. Each UpperConnection records the user name, login time and remote IP
 * of its socket, and the manager keeps them in one static list. Add and Remove build a new list
 * under a lock and swap it in. CloseConnect swaps in an empty list and closes the detached sockets
 * outside the lock.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;

namespace Qualero.LineGene.Communications
{
    /// <summary>
    /// A logged-in client user.
    /// </summary>
    public class UpperConnection
    {
        private readonly TcpClient _client;

        internal UpperConnection(TcpClient client, string userName)
        {
            _client = client;
            UserName = userName;
            UserLoginTime = DateTime.Now;
            // The cast holds because a TcpClient's remote endpoint is an IP endpoint; only the
            // address is kept, not the port.
            RemoteAddress = ((IPEndPoint)client.Client.RemoteEndPoint).Address.ToString();
        }

        public string UserName { get; private set; }

        public DateTime UserLoginTime { get; private set; }

        public string RemoteAddress { get; private set; }

        internal void Close()
        {
            _client.Close();
        }
    }

    public class UpperConnectionManager
    {
        public static readonly UpperConnectionManager Current = new UpperConnectionManager();

        /// <summary>
        /// The logged-in connections. A change replaces the list, so a reader on another thread
        /// never sees it altered.
        /// </summary>
        public static List<UpperConnection> _conns = new List<UpperConnection>();

        private static readonly object _connsLock = new object();

        internal void Add(UpperConnection connection)
        {
            lock (_connsLock)
            {
                _conns = new List<UpperConnection>(_conns) { connection };
            }
        }

        internal void Remove(UpperConnection connection)
        {
            lock (_connsLock)
            {
                var conns = new List<UpperConnection>(_conns);
                conns.Remove(connection);
                _conns = conns;
            }
        }

        /// <summary>
        /// Closes every client connection and empties the list.
        /// </summary>
        public void CloseConnect()
        {
            List<UpperConnection> closing;
            lock (_connsLock)
            {
                closing = _conns;
                _conns = new List<UpperConnection>();
            }
            foreach (UpperConnection connection in closing)
                connection.Close();
        }
    }
}
