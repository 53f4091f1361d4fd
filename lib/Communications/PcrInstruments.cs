using System.Collections.Generic;
using System.IO;
using System.Linq;
using Qualero.LineGene.Commons;
using Qualero.LineGene.Services;

namespace Qualero.LineGene.Communications
{
    /// <summary>
    /// The connected instruments, listed in user.properties as Instruments=host:port,host:port.
    /// </summary>
    public static class PcrInstruments
    {
        private static readonly object _scanLock = new object();

        /// <summary>
        /// Serial number to instrument. A scan replaces the dictionary, so a reader on another
        /// thread never sees it altered.
        /// </summary>
        public static Dictionary<string, IInstrument> InstrumentDic = new Dictionary<string, IInstrument>();

        /// <summary>
        /// Closes the connections there are and connects every listed instrument anew.
        /// </summary>
        public static void ConnectInstrument()
        {
            lock (_scanLock)
            {
                foreach (PcrInstrument instrument in InstrumentDic.Values)
                    instrument.Close();
                InstrumentDic = new Dictionary<string, IInstrument>();
                UpdateConnectInstrument();
            }
        }

        /// <summary>
        /// Keeps and refreshes the instruments that still answer, drops those that don't and
        /// connects those newly reachable.
        /// </summary>
        public static void UpdateConnectInstrument()
        {
            lock (_scanLock)
            {
                string list;
                PropertiesReader.Read(Path.Combine(AppHelper.Config.GetConfigDir(), "user.properties"))
                    .TryGetValue("Instruments", out list);
                var instruments = new Dictionary<string, IInstrument>();
                foreach (string address in (list ?? "").Split(',').Select(a => a.Trim()).Where(a => a.Length > 0))
                {
                    PcrInstrument instrument = InstrumentDic.Values.Cast<PcrInstrument>().FirstOrDefault(i => i.Address == address);
                    if (instrument != null && !instrument.Refresh())
                    {
                        instrument.Close();
                        instrument = null;
                    }
                    instrument = instrument ?? PcrInstrument.Connect(address);
                    if (instrument != null)
                        instruments[instrument.SerialNo] = instrument;
                }
                InstrumentDic = instruments;
            }
        }
    }
}
