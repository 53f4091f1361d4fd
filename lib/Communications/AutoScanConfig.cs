using Qualero.LineGene.Commons;

namespace Qualero.LineGene.Communications
{
    public static class AutoScanConfig
    {
        /// <summary>
        /// AutoScan of the file; without it the instruments are scanned.
        /// </summary>
        public static bool IsAutoScan(string path)
        {
            string autoScan;
            return !PropertiesReader.Read(path).TryGetValue("AutoScan", out autoScan) || bool.Parse(autoScan);
        }
    }
}
