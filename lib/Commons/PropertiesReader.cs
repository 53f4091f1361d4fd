using System.Collections.Generic;
using System.IO;

namespace Qualero.LineGene.Commons
{
    /// <summary>
    /// Reads key=value lines; lines starting with # and blank lines are skipped.
    /// </summary>
    public static class PropertiesReader
    {
        /// <summary>
        /// The file's pairs; a missing file has none.
        /// </summary>
        public static Dictionary<string, string> Read(string path)
        {
            if (!File.Exists(path))
                return new Dictionary<string, string>();
            using (var reader = new StreamReader(path))
            {
                return Read(reader);
            }
        }

        public static Dictionary<string, string> Read(TextReader reader)
        {
            var values = new Dictionary<string, string>();
            string line;
            while ((line = reader.ReadLine()) != null)
            {
                line = line.Trim();
                int separator = line.IndexOf('=');
                if (line.Length == 0 || line.StartsWith("#") || separator < 0)
                    continue;
                values[line.Substring(0, separator).Trim()] = line.Substring(separator + 1).Trim();
            }
            return values;
        }
    }
}
