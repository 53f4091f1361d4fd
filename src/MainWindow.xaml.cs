/*
 * Runs the PCR server behind a tray icon. The constructor sets the TCP port from user.properties,
 * builds the server and starts it on a BackgroundWorker. After a successful start, a 15-second
 * timer refreshes the instrument and user grids, unless auto-scan is off or a process named
 * Purification is running. Code on background threads reaches the UI only through
 * Dispatcher.Invoke. The isStarting flag and the instruments' busy states decide which tray menu
 * items are enabled. Closing the window only hides it unless the tray Exit item started the
 * shutdown.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.ComponentModel;
using System.Threading.Tasks;
using MainView = Qualero.LineGene.View.UI.Windows;
using System.Diagnostics;
using Qualero.LineGene.Commons.Log;
using Qualero.LineGene.Communications;
using Qualero.LineGene.Services;
using Qualero.LineGene.View;
using Microsoft.Windows.Controls;

namespace Qualero.LineGene.Server
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window
    {
        /// <summary>
        /// Row model for the instrument grid; every column is a preformatted string.
        /// </summary>
        private class MyInstrument
        {
            public string SerialNo { get; set; }

            public string InstrumentState { get; set; }

            public string ConnectionTime { get; set; }
        }

        /// <summary>
        /// Row model for the users grid, filled from UpperConnectionManager._conns.
        /// </summary>
        private class MyUser
        {
            public string UserName { get; set; }
            public string UserLoginTime { get; set; }
            public string UserIP { get; set; }
        }

        private PcrServer _pcrServer;
        /// <summary>
        /// Set only by the tray Exit item, so that OnClosing lets the window really close during
        /// shutdown instead of hiding it.
        /// </summary>
        private bool isContextMenuExit = false;
        /// <summary>
        /// True while ServerStartWorker or ServerRestart runs; the tray right-click handler reads
        /// it to disable Restart.
        /// </summary>
        private bool isStarting = false;
        private BackgroundWorker _worker;
        private ILogger logger = LogManager.GetCurrentClassLogger();
        /// <summary>
        /// System.Timers.Timer raises Elapsed on a thread-pool thread, so its handler must send all
        /// UI work through the dispatcher.
        /// </summary>
        System.Timers.Timer ConnectInstrumentTimer = new System.Timers.Timer();

        public MainWindow()
        {
            InitializeComponent();

            // The stop icon stays until ServerStart finishes and swaps in the start icon.
            taskbarIcon.Icon = GetStopIcon();
            taskbarIcon.ForceCreate(false);

            // 15000 ms is 15 s between scans; the timer is started by ServerStart, not here.
            ConnectInstrumentTimer.Interval =  15000;
            ConnectInstrumentTimer.Elapsed += ConnectInstrumentTimer_Elapsed;

            // The port is set from user.properties before the server settings below are created.
            string configFilePath = System.IO.Path.Combine(AppHelper.Config.GetConfigDir(), "user.properties");
            TcpPortConfig.SetTcpPort(configFilePath);

            var config = new PcrServerSettings
            {
                ListenPort = AppConsts.ServiceListenPort,
            };
            _pcrServer = new PcrServer(config);

            _worker = new BackgroundWorker();
            _worker.WorkerReportsProgress = true;
            _worker.DoWork += ServerStartWorker;
            // Starting runs off the UI thread so the window and tray stay responsive;
            // ServerStartWorker catches its own errors.
            _worker.RunWorkerAsync();
        }

        void ConnectInstrumentTimer_Elapsed(object sender, System.Timers.ElapsedEventArgs e)
        {
            try
            {
                // The timer is stopped while the handler runs so that a scan longer than 15 s
                // cannot overlap the next one; finally restarts it on every path, including the
                // early returns.
                ConnectInstrumentTimer.Stop();
                // The auto-scan setting is read again from user.properties on each tick, so a
                // change takes effect without a restart.
                if (AutoScanConfig.IsAutoScan(System.IO.Path.Combine(AppHelper.Config.GetConfigDir(), "user.properties")) == false)
                    return;
                if (IsPurificationRunning() == true)
                    return;

                PcrInstruments.UpdateConnectInstrument();
                ShowConnectedInstrument();
                ShowConnectedUsers();
            }
            catch (Exception ex)
            {
                // Errors here are only logged, with no message box, because this runs unattended
                // on every tick.
                logger.Error(ex);
            }
            finally
            {
                ConnectInstrumentTimer.Start();
            }
        }

        #region Connected Instrument
        private void RefreshInstrumentButton_Click(object sender, RoutedEventArgs e)
        {
            // Runs on the thread pool; ShowConnectedInstrument marshals the grid update back to
            // the UI thread.
            Task t = new Task(RefreshInstrument);
            t.Start();
        }

        private void RefreshInstrument()
        {
            try
            {
                PcrInstruments.UpdateConnectInstrument();
                ShowConnectedInstrument();
            }
            catch (Exception ex)
            {
                GenericLogHelper.Logger.Error(ex);
                MsgBoxHelper.MsgBox.ShowError(ex.Message);
            }
        }

        private void RefreshUsersButton_Click(object sender, RoutedEventArgs e)
        {
            Task t = new Task(RefreshUser);
            t.Start();
        }

        private void RefreshUser()
        {
            try
            {
                ShowConnectedUsers();
            }
            catch (Exception ex)
            {
                GenericLogHelper.Logger.Error(ex);
                MsgBoxHelper.MsgBox.ShowError(ex.Message);
            }
        }

        private void ShowConnectedInstrument()
        {
            // Invoke blocks the caller until the update is done, which lets the timer, tasks and
            // worker touch the grid. Called from the UI thread, as in the tray handler, it runs
            // the delegate directly.
            this.Dispatcher.Invoke(
                new Action(() =>
                {
                    ShowConnectedInstrumentCore();
                }));
        }

        private void ShowConnectedInstrumentCore()
        {
            try
            {
                IList<MyInstrument> instruments = new List<MyInstrument>();
                foreach (KeyValuePair<string, Qualero.LineGene.Services.IInstrument> item in PcrInstruments.InstrumentDic)
                {
                    MyInstrument instrument = new MyInstrument();
                    instrument.SerialNo = item.Value.SerialNo;

                    if (item.Value.IsBusy == true)
                    {
                        instrument.InstrumentState = I18nHelper.GetMessage("MainWindow.InstrumentBusy");
                    }
                    else
                    {
                        instrument.InstrumentState = I18nHelper.GetMessage("MainWindow.InstrumentFree");
                    }                    

                    // 24-hour time to the second, with no fractions.
                    instrument.ConnectionTime = item.Value.ConnectionTime.ToString("yyyy-MM-dd HH:mm:ss");
                    instruments.Add(instrument);
                }
                // A new list is assigned on each call, which replaces the whole grid content
                // instead of updating rows.
                gridInstrument.ItemsSource = instruments;
            }
            catch (Exception)
            {
                // Any failure while reading the instruments leaves the grid empty rather than
                // showing a partial list.
                gridInstrument.ItemsSource = null;
            }
        }

        private void ShowConnectedUsers()
        {
            // Unlike the instrument version, exceptions inside this delegate are not caught here.
            gridUsers.Dispatcher.Invoke(
                new Action(() =>
                {
                    IList<MyUser> users = new List<MyUser>();
                    foreach (var item in UpperConnectionManager._conns)
                    {
                        MyUser user = new MyUser();
                        user.UserName = item.UserName;
                        user.UserLoginTime = item.UserLoginTime.ToString("yyyy-MM-dd HH:mm:ss");
                        user.UserIP = item.RemoteAddress;
                        users.Add(user);
                    }
                    gridUsers.ItemsSource = users;
                }));
        }

        #endregion

        #region Taskbar Icon Click
        /// <summary>
        /// Gets the taskbar <see cref="System.Drawing.Icon"/> for the stopped state.
        /// </summary>
        private static System.Drawing.Icon GetStopIcon()
        {
            // 16x16 is the small tray icon size; GetStartIcon uses the same size.
            return ThemeManager.Provider.GetIcon(
                "TaskbarIcons.StopIcon.ico", new System.Drawing.Size(16, 16));
        }

        private static System.Drawing.Icon GetStartIcon()
        {
            return ThemeManager.Provider.GetIcon(
                "TaskbarIcons.StartIcon.ico", new System.Drawing.Size(16, 16));
        }

        /// <summary>
        /// Synchronous Invoke at Normal priority: background callers wait until each status update
        /// has been applied.
        /// </summary>
        private void InvokeAction(Action action)
        {
            this.Dispatcher.Invoke(action, System.Windows.Threading.DispatcherPriority.Normal);
        }

        /// <summary>
        /// Handles the user management command.
        /// </summary>
        public void OnExecuteUserManageCommand(object sender, System.Windows.Input.ExecutedRoutedEventArgs e)
        {
            // Marked handled before the dialog opens, so the routed command stops here even if
            // opening fails.
            e.Handled = true;
            try
            {
                // Unlike UserManagement_Click, this dialog gets no Owner.
                System.Windows.Window window = new MainView.UserManagementWindow();
                window.ShowDialog();
            }
            catch (Exception ex)
            {
                GenericLogHelper.Logger.Error(ex);
                MsgBoxHelper.MsgBox.ShowError(ex.Message);
            }
        }

        private void ServerStartWorker(object sender, DoWorkEventArgs e)
        {
            // Set on the worker thread. It is cleared after the catch, so Restart is enabled again
            // even after a failed start.
            isStarting = true;
            try
            {
                ServerStart();
            }
            catch (Exception ex)
            {
                GenericLogHelper.Logger.Error(ex);
                MsgBoxHelper.MsgBox.ShowError(ex.Message);
                // The failure text goes through the dispatcher because this runs on the worker
                // thread.
                InvokeAction(new Action(() =>
                {
                    this.txtPcrServerState.Text = I18nHelper.GetMessage("MainWindow.FailedToStartup");
                }));
            }
            isStarting = false;
        }

        private void ServerStart()
        {
            InvokeAction(new Action(() => 
            {
                this.txtPcrServerState.Text = I18nHelper.GetMessage("MainWindow.ServerStarting");
            }));
            // The server starts first, then instruments are connected and shown, then the scan
            // timer starts; the first automatic refresh therefore comes 15 s after startup.
            _pcrServer.Start();

            PcrInstruments.ConnectInstrument();
            ShowConnectedInstrument();
            ConnectInstrumentTimer.Start();

            if (AppHelper.IsRunOnPadMode)
            {
                CommunicateWithMetroUIHelper.InstatanceRunningExperStop();
            }

            InvokeAction(new Action(() =>
            {
                // Status text and icon switch to running only after every earlier step succeeded.
                // If one throws, the "starting" text stays, and only ServerStartWorker replaces it
                // with a failure message.
                this.txtPcrServerState.Text = I18nHelper.GetMessage("MainWindow.ServerRuning");
                this.taskbarIcon.Icon = GetStartIcon();
            }));
        }

        private void ServerStop()
        {
            InvokeAction(new Action(() =>
            {
                this.txtPcrServerState.Text = I18nHelper.GetMessage("MainWindow.ServerStopping");
            }));

            // Client connections are closed before the server stops, then the scan timer is
            // stopped.
            UpperConnectionManager.Current.CloseConnect();

            _pcrServer.Stop();
            ConnectInstrumentTimer.Stop();

            InvokeAction(new Action(() =>
            {
                // Both grids are cleared because the stopped server has no instruments or users to
                // show.
                this.gridInstrument.ItemsSource = null;
                this.gridUsers.ItemsSource = null;
                this.txtPcrServerState.Text = I18nHelper.GetMessage("MainWindow.ServerStopped");
                this.taskbarIcon.Icon = GetStopIcon();
            }));
        }

        private void UserManagement_Click(object sender, RoutedEventArgs e)
        {
            e.Handled = true;
            try
            {
                System.Windows.Window window = new MainView.UserManagementWindow();
                // With an Owner, the dialog stays above this window and minimizes with it.
                window.Owner = this;
                window.ShowDialog();
            }
            catch (Exception ex)
            {
                GenericLogHelper.Logger.Error(ex);
                MsgBoxHelper.MsgBox.ShowError(ex.Message);
            }
        }

        private void tbRestart_Click(object sender, RoutedEventArgs e)
        {
            // Restart runs on the thread pool; ServerStop and ServerStart marshal their own UI
            // updates.
            Task t = new Task(ServerRestart);
            t.Start();
        }

        private void ServerRestart()
        {
            // Restart is disabled in the tray menu while this runs. If ServerStop throws,
            // ServerStart is skipped and the server stays stopped.
            isStarting = true;
            try
            {
                ServerStop();
                ServerStart();
            }
            catch (Exception ex)
            {
                GenericLogHelper.Logger.Error(ex);
                MsgBoxHelper.MsgBox.ShowError(ex.Message);
            }
            isStarting = false;
        }

        private void tbExit_Click(object sender, RoutedEventArgs e)
        {
            // Must be set before Shutdown so that OnClosing lets MainWindow close.
            isContextMenuExit = true;
            System.Windows.Application.Current.Shutdown();
        }

        protected override void OnClosing(System.ComponentModel.CancelEventArgs e)
        {
            // Any other close, such as the title-bar button, is cancelled and only hides the
            // window, so the server keeps running in the tray.
            if (!isContextMenuExit)
            {
                e.Cancel = true;
                System.Windows.Application.Current.MainWindow.Hide();
                isContextMenuExit = false;
            }
        }

        /// <summary>
        /// Runs when the tray is right-clicked, before the context menu opens, so the menu items
        /// reflect the current state.
        /// </summary>
        private void taskbarIcon_TrayRightMouseDown(object sender, RoutedEventArgs e)
        {
            try
            {
                // Also refreshes the instrument grid on each right-click.
                ShowConnectedInstrument();
                bool isBusy = false;

                foreach (KeyValuePair<string, Qualero.LineGene.Services.IInstrument> item in PcrInstruments.InstrumentDic)
                {
                    if (item.Value.IsBusy == true)
                    {
                        isBusy = true;
                        break;
                    }
                }

                //if current instrument state is Busy, then shut-down Server button and Restart Server is disabled
                if (isStarting)
                {
                    // While starting, only Restart is changed, so Exit keeps the state the
                    // previous right-click left it in.
                    this.taskbarRestart.IsEnabled = false;
                }
                else if(isBusy)
                {
                    this.taskbarRestart.IsEnabled = false;
                    this.taskbarExit.IsEnabled = false;
                }
                else
                {
                    this.taskbarRestart.IsEnabled = true;
                    this.taskbarExit.IsEnabled = true;
                }
            }
            catch (Exception)
            {
            }
        }

        private static bool IsPurificationRunning()
        {
            // GetProcessesByName matches the process name without its .exe extension; any match
            // counts as running.
            if (Process.GetProcessesByName("Purification").Length > 0)
                return true;
            return false;
        }
        #endregion
    }

    /// <summary>
    /// Command for clicks on the tray icon: brings the window to the front if it is visible,
    /// otherwise shows it.
    /// </summary>
    public class NotifyIconClickCommand : System.Windows.Input.ICommand
    {
        #region ICommand 成员
        public event EventHandler CanExecuteChanged;

        public void Execute(object parameter)
        {
            if (System.Windows.Application.Current.MainWindow.Visibility == Visibility.Visible)
            {
                System.Windows.Application.Current.MainWindow.Activate();
            }
            else
            {
                System.Windows.Application.Current.MainWindow.Hide();
                // A hidden window is shown with ShowActivated set, so it takes focus when it
                // appears.
                System.Windows.Application.Current.MainWindow.ShowActivated = true;
                System.Windows.Application.Current.MainWindow.Show();
            }
        }

        public bool CanExecute(object parameter)
        {
            // Always executable, so nothing raises CanExecuteChanged.
            return true;
        }
        #endregion
    }
}
