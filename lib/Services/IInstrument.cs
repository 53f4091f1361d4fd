/*
 * Read-only view of a connected instrument: its serial number, busy state and connection time.
 */
using System;

namespace Qualero.LineGene.Services
{
    public interface IInstrument
    {
        string SerialNo { get; }

        bool IsBusy { get; }

        DateTime ConnectionTime { get; }
    }
}
