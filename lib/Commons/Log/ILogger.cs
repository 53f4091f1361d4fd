/*
 * Logging contract: plain text messages at debug level and errors passed as exceptions.
 */
using System;

namespace Qualero.LineGene.Commons.Log
{
    public interface ILogger
    {
        void Debug(string message);

        void Error(Exception ex);
    }
}
