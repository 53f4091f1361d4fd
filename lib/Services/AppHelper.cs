using System;
using System.IO;
using Qualero.LineGene.Commons;

namespace Qualero.LineGene.Services
{
    public static class AppHelper
    {
        public static class Config
        {
            public static string GetConfigDir()
            {
                return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Config");
            }
        }

        /// <summary>
        /// PadMode of user.properties: the program runs on the tablet beside its Metro UI front end.
        /// </summary>
        public static bool IsRunOnPadMode
        {
            get
            {
                string value;
                PropertiesReader.Read(Path.Combine(Config.GetConfigDir(), "user.properties")).TryGetValue("PadMode", out value);
                return string.Equals(value, "true", StringComparison.OrdinalIgnoreCase);
            }
        }

        public static IThemeNamable CurrentTheme { get; set; }
    }
}
