/*
 * Fails with an ApplicationException naming the path when Config/user.properties is absent.
 * Otherwise it logs the theme name through a logger named after this class.
 */
using System;
using System.IO;
using Qualero.LineGene.Commons.Log;

namespace Qualero.LineGene.Services
{
    public class AppStartupService
    {
        /// <summary>
        /// Named AppStartupService, because GetCurrentClassLogger reads the declaring type of the
        /// calling frame, here this class's constructor.
        /// </summary>
        private readonly ILogger logger = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Checks the settings the program needs; a missing Config/user.properties throws.
        /// </summary>
        public void Startup(string themeName)
        {
            string path = Path.Combine(AppHelper.Config.GetConfigDir(), "user.properties");
            if (!File.Exists(path))
                throw new ApplicationException("The settings file is missing: " + path);
            logger.Debug("Startup with theme " + themeName);
        }
    }
}
