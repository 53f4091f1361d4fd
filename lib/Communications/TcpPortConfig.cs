using Qualero.LineGene.Commons;

namespace Qualero.LineGene.Communications
{
    public static class TcpPortConfig
    {
        /// <summary>
        /// Sets AppConsts.ServiceListenPort from TcpPort of the file; without TcpPort it stays unchanged.
        /// </summary>
        public static void SetTcpPort(string path)
        {
            string port;
            if (PropertiesReader.Read(path).TryGetValue("TcpPort", out port))
                AppConsts.ServiceListenPort = int.Parse(port);
        }
    }
}
