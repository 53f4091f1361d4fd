/*
 * Loads the embedded Messages.properties resource once, at type initialization, into a dictionary.
 * Texts are looked up by key, with the key itself returned when there is no entry.
 */
using System.Collections.Generic;
using System.IO;
using Qualero.LineGene.Commons;

namespace Qualero.LineGene.Services
{
    public static class I18nHelper
    {
        /// <summary>
        /// Filled by the static initializer; a missing resource makes the first use of the type
        /// throw TypeInitializationException.
        /// </summary>
        private static readonly Dictionary<string, string> _messages = Load();

        /// <summary>
        /// The text for key from Messages.properties; an unknown key returns the key.
        /// </summary>
        public static string GetMessage(string key)
        {
            string text;
            return _messages.TryGetValue(key, out text) ? text : key;
        }

        private static Dictionary<string, string> Load()
        {
            using (var reader = new StreamReader(typeof(I18nHelper).Assembly.GetManifestResourceStream(
                "Qualero.LineGene.Services.Messages.properties")))
            {
                return PropertiesReader.Read(reader);
            }
        }
    }
}
