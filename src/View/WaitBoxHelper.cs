using System;
using System.Windows;

namespace Qualero.LineGene.View
{
    public static class WaitBoxHelper
    {
        /// <summary>
        /// Makes the window shown while a long task runs.
        /// </summary>
        public static Func<Window> WaitBoxProvider { get; set; }
    }
}
