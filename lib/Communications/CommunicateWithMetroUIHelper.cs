using System.IO;
using System.Net;
using System.Net.Sockets;
using Qualero.LineGene.Commons;
using Qualero.LineGene.Services;

namespace Qualero.LineGene.Communications
{
    /// <summary>
    /// Talks to the Metro UI, the tablet's front end, on 127.0.0.1:MetroUIPort of user.properties.
    /// </summary>
    public static class CommunicateWithMetroUIHelper
    {
        /// <summary>
        /// Tells the Metro UI that the running experiment stopped; throws when it cannot be reached.
        /// </summary>
        public static void InstatanceRunningExperStop()
        {
            int port = int.Parse(PropertiesReader.Read(
                Path.Combine(AppHelper.Config.GetConfigDir(), "user.properties"))["MetroUIPort"]);
            using (var client = new TcpClient())
            {
                client.Connect(IPAddress.Loopback, port);
                using (var writer = new StreamWriter(client.GetStream()))
                {
                    writer.WriteLine("RunningExperStop");
                }
            }
        }
    }
}
