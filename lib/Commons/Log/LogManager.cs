using System.Diagnostics;
using System.Runtime.CompilerServices;

namespace Qualero.LineGene.Commons.Log
{
    public static class LogManager
    {
        /// <summary>
        /// A logger named after the class that calls this method.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static ILogger GetCurrentClassLogger()
        {
            return new SimpleLogger(new StackFrame(1).GetMethod().DeclaringType.Name);
        }
    }
}
