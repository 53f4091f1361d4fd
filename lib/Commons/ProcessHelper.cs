using System.Diagnostics;
using System.Linq;

namespace Qualero.LineGene.Commons
{
    public static class ProcessHelper
    {
        /// <summary>
        /// True when another process with this process's name runs.
        /// </summary>
        public static bool IsProcessStarted()
        {
            Process current = Process.GetCurrentProcess();
            return Process.GetProcessesByName(current.ProcessName).Any(p => p.Id != current.Id);
        }
    }
}
