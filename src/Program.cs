/*
 * Entry point that runs three startup checks in order before it creates App: it reads the theme
 * name, runs AppStartupService with that name and stops if ProcessHelper reports that another
 * instance has started. Each failure is logged and Main returns without running the app. Only an
 * ApplicationException from startup is shown to the user, in a message box titled with the
 * executable's file name.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Windows;
using Qualero.LineGene.Commons;
using Qualero.LineGene.Services;
using Qualero.LineGene.View;

namespace Qualero.LineGene.Server
{
    static class Program
    {
        /// <summary>
        /// Kept in a static field for the lifetime of the process.
        /// </summary>
        static App _app;

        /// <summary>
        /// WPF needs the entry thread to be a single-threaded apartment.
        /// </summary>
        [STAThread]
        static void Main(string[] args)
        {
            var logger = new Qualero.LineGene.Commons.Log.SimpleLogger("Main");
            logger.Debug("Start...");

            string themeName = null;
            try
            {
                logger.Debug("get theme name...");
                themeName = ThemeManager.Provider.GetThemeName();
            }
            catch (Exception ex)
            {
                logger.Debug(ex.ToString());
                // Without a theme name, Main exits silently, with only the debug log entry.
                return;
            }

            try
            {
                logger.Debug("AppStartupService.Startup...");
                //应用软件全局初始化
                new AppStartupService().Startup(themeName);
            }
            catch (ApplicationException ex)
            {
                logger.Debug(ex.ToString());
                // Other exception types from Startup are not caught here.
                string appName = Path.GetFileName(Assembly.GetExecutingAssembly().Location);
                MessageBox.Show(ex.Message, appName, MessageBoxButton.OK, MessageBoxImage.Error);
                return;
            }

            try
            {
                if (ProcessHelper.IsProcessStarted())
                {
                    MsgBoxHelper.MsgBox.ShowError(I18nHelper.GetMessage("MultipuleStartup"));
                    return;
                }
            }
            catch (Exception ex)
            {
                logger.Debug(ex.ToString());
                return;
            }

            // Assigned only after every check has passed, just before App is created.
            AppHelper.CurrentTheme = ThemeManager.Provider;

            logger.Debug("App.Run...");
            _app = new App();
            _app.Run();
        }
    }
}
