/*
 * Tests logins against a running server and accounts in the user file. The server test logs two
 * users in and gets a wrong password denied. It then watches the list shrink when a client
 * disconnects and empties it with CloseConnect. Last, it checks the server accepts logins again
 * after Stop and Start.
 */
using System;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using Qualero.LineGene.Communications;
using Qualero.LineGene.Services;
using Xunit;

namespace Qualero.LineGene.Tests
{
    public class ServerTests
    {
        /// <summary>
        /// Minimal line-based client: Login sends one LOGIN line and returns the server's single
        /// reply.
        /// </summary>
        private class Client
        {
            public readonly TcpClient Tcp;
            public readonly StreamReader Reader;
            private readonly StreamWriter _writer;

            public Client(int port)
            {
                Tcp = new TcpClient("127.0.0.1", port);
                Reader = new StreamReader(Tcp.GetStream());
                _writer = new StreamWriter(Tcp.GetStream()) { AutoFlush = true };
            }

            public string Login(string name, string password)
            {
                _writer.WriteLine("LOGIN " + name + " " + password);
                return Reader.ReadLine();
            }
        }

        [Fact]
        public void ClientUsersLogInAndAreListedUntilTheyLeave()
        {
            UserService.Save("anna", "pw1");
            // A password containing a space checks that the server splits LOGIN into at most three
            // words.
            UserService.Save("ben", "pw two");
            int port = TestConfig.FreePort();
            var server = new PcrServer(new PcrServerSettings { ListenPort = port });
            server.Start();
            try
            {
                var anna = new Client(port);
                var ben = new Client(port);
                var other = new Client(port);
                Assert.Equal("OK", anna.Login("anna", "pw1"));
                Assert.Equal("OK", ben.Login("ben", "pw two"));
                // The third client gives a wrong password for an existing user and must be denied
                // without being listed.
                Assert.Equal("DENIED", other.Login("anna", "pw2"));
                Assert.Equal(new[] { "anna", "ben" }, UpperConnectionManager._conns.Select(c => c.UserName).OrderBy(n => n));
                Assert.All(UpperConnectionManager._conns, c =>
                {
                    Assert.Equal("127.0.0.1", c.RemoteAddress);
                    Assert.InRange(c.UserLoginTime, DateTime.Now.AddSeconds(-10), DateTime.Now);
                });

                anna.Tcp.Close();
                // Removal happens on the server's serving thread once it sees end of stream, so
                // the test polls instead of asserting at once.
                TestConfig.WaitUntil(() => UpperConnectionManager._conns.Count == 1);
                UpperConnectionManager.Current.CloseConnect();
                Assert.Empty(UpperConnectionManager._conns);
                // Null means the server closed the remaining client's socket.
                Assert.Null(ben.Reader.ReadLine());

                server.Stop();
                // Restarting on the same port checks that Stop released the listener.
                server.Start();
                Assert.Equal("OK", new Client(port).Login("anna", "pw1"));
            }
            finally
            {
                UpperConnectionManager.Current.CloseConnect();
                server.Stop();
            }
        }

        [Fact]
        public void OnlyTheSavedPasswordOfAnExistingUserIsValid()
        {
            // Checks that a new password replaces the old one, that password case matters, and
            // that Delete removes the user from both Validate and GetUserNames.
            UserService.Save("carl", "old");
            Assert.True(UserService.Validate("carl", "old"));
            Assert.False(UserService.Validate("carl", "Old"));

            UserService.Save("carl", "new");
            Assert.False(UserService.Validate("carl", "old"));
            Assert.True(UserService.Validate("carl", "new"));
            Assert.Contains("carl", UserService.GetUserNames());

            UserService.Delete("carl");
            Assert.False(UserService.Validate("carl", "new"));
            Assert.DoesNotContain("carl", UserService.GetUserNames());
        }
    }
}
