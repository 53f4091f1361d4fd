/*
 * Settings for the server; only the TCP port it listens on.
 */
namespace Qualero.LineGene.Communications
{
    public class PcrServerSettings
    {
        public int ListenPort { get; set; }
    }
}
