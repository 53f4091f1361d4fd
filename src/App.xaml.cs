using System.Windows;
using System.Windows.Threading;
using Qualero.LineGene.Commons.Log;
using Qualero.LineGene.View;
using Qualero.LineGene.View.UI.Windows;
using Qualero.LineGene.Services;

namespace Qualero.LineGene.Server
{
    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>
    public partial class App : Application
    {
        /// <summary>
        /// The main window is created but never shown here. The app lives in the tray, and the
        /// window appears only when the tray command shows it.
        /// </summary>
        protected override void  OnStartup(StartupEventArgs e)
        {
            // Initialize default theme.
            InitializeDefaultTheme();

            // Every exception that reaches the dispatcher is logged, shown and marked handled, so the
            // process keeps running instead of terminating.
            Dispatcher.UnhandledException += Dispatcher_UnhandledException;
            WaitBoxHelper.WaitBoxProvider = () => new WaitBoxWindow();

            MainWindow window = new MainWindow();
            window.Hide();
        }

        private void Dispatcher_UnhandledException(object sender, DispatcherUnhandledExceptionEventArgs e)
        {
            GenericLogHelper.Logger.Error(e.Exception);
            MsgBoxHelper.MsgBox.ShowError(e.Exception.Message);
            e.Handled = true;
        }

        private void InitializeDefaultTheme()
        {
            //Set this theme for all application.
            ThemeManager.Provider.ApplyApplicationThemes();
        }

        protected override void OnExit(ExitEventArgs e)
        {
            base.OnExit(e);
        }

        public void Activate()
        {
            MainWindow.Activate();
            MainWindow.Focus();
        }
    }
}
