/*
 * Hosts the application's single main window and swaps full-window pages in and out of one content
 * grid, keeping the current page in _CurrentPage and routing each page's button events back to
 * handlers here. Pages for the menu, system recovery, software reinstall, recovery partition
 * removal and recovery media creation are built on demand and wired before being shown. A raw
 * window hook receives power and device-change messages. While _IsWaitingMedia is set, arrivals
 * and removals are passed to a background detector whose result is checked against the media set
 * in progress and forwarded to the visible media page. A power-status worker reports progress to a
 * handler that shows or hides a blocking overlay on the media pages.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Shapes;
using System.Windows.Interop;
using Microsoft.Win32;
using System.Runtime.InteropServices;
using System.Management;
using System.ComponentModel;
using System.IO;
using System.Windows.Threading;
using BurnLibrary;
using BurnLibrary.Info;
using Mellaza.Pages;
using Mellaza.Units;
using Mellaza.Managers;

namespace Mellaza
{
    /// <summary>
    /// Interaction logic for Window1.xaml
    /// </summary>
    public partial class Window1 : System.Windows.Window
    {
        /// <summary>
        /// for autorun event
        /// </summary>
        private const int WM_SYSCOMMAND = 0x0112;
        /// <summary>
        /// Win32 message and event codes that WndProc compares against the incoming msg and wParam
        /// values.
        /// </summary>
        private const int WM_DEVICECHANGE = 0x0219;
        private const int DBT_DEVICEARRIVAL = 0x8000;
        private const int DBT_DEVNODES_CHANGED = 0x0007;
        private const int WM_CLOSE = 0x0010;
        /// <summary>
        /// Static but not readonly because it is passed by ref to RegisterPowerSettingNotification,
        /// which needs an assignable variable; WndProc compares incoming power-setting
        /// notifications against the same value.
        /// </summary>
        private static Guid GUID_MONITOR_POWER_ON = new Guid("02731015-4510-4526-99E6-E5A17EBD1AEA");
        private const int DBT_DEVICEREMOVECOMPLETE = 0x8004;
        private const int SC_MONITORPOWER = 0xF170;
        private const int DEVICE_NOTIFY_WINDOW_HANDLE = 0x00000000;
        private const int PBT_POWERSETTINGCHANGE = 0x8013;
        private const int WM_POWERBROADCAST = 0x0218;
        /// <summary>
        /// Handle returned by RegisterPowerSettingNotification in Window_Loaded; nothing else in
        /// this class reads it.
        /// </summary>
        private IntPtr _hMonitorOn;
        private const int PBT_APMRESUMEAUTOMATIC = 0x12;

        /// <summary>
        /// User32 import used once in Window_Loaded. With flag 0 (DEVICE_NOTIFY_WINDOW_HANDLE) the
        /// recipient is a window handle, so notifications arrive as WM_POWERBROADCAST messages that
        /// reach WndProc.
        /// </summary>
        [DllImport("User32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        static extern IntPtr RegisterPowerSettingNotification(IntPtr hRecipient,
                                                                ref Guid PowerSettingGuid,
                                                                Int32 Flags);

        /// <summary>
        /// The page currently shown in _contentGrid. UpdatePage and the page builders keep it in
        /// step with the grid, and WndProc, the detector callbacks and Window_Closing use it to
        /// decide where events go.
        /// </summary>
        private System.Windows.Controls.UserControl _CurrentPage = null;
        /// <summary>
        /// Built once by the first RunSoftwareReinstall and kept for the window's lifetime, so
        /// later visits reuse it and Window_Closing can check its install status even when another
        /// page is showing.
        /// </summary>
        private Pages.SoftwareReinstallPage _softwareReinstallPage = null;
        /// <summary>
        /// One-shot timer. _timer_Tick stops it on the first tick, three seconds after
        /// construction.
        /// </summary>
        private DispatcherTimer _timer = new DispatcherTimer();
        /// <summary>
        /// Gate for device-change handling in WndProc. Arrival and removal messages are acted on
        /// only while this is true. ShowMainPage, ContinueWithInsertedMediaEvent, an arrival, and
        /// successful media hand-offs clear it. Resume, cancel, wait-for-disc requests and rejected
        /// media set it.
        /// </summary>
        private bool _IsWaitingMedia = false;
        /// <summary>
        /// Checks the OS version first, then initialises the XAML, hooks system events, shows the
        /// version text and starts the one-shot timer.
        /// </summary>
        public Window1()
        {
            Version OSVersion = Environment.OSVersion.Version;
            // Folds the version into one number as major plus minor divided by ten. For example,
            // 6.1 gives 6.1 and passes, 6.2 gives 6.2 and 10.0 gives 10.0, and both of those exit.
            // 5.1 gives 5.1 and passes.
            double OSType = OSVersion.Major + (Convert.ToDouble(OSVersion.Minor) * 1 / 10);
            if (OSType > 6.1) // not support win 8
            {
                string msg = string.Format("{0}", TranslationManager.GetString(120));
                System.Windows.MessageBox.Show(msg, TranslationManager.GetString(116));
                // Ends the process with code 1 before InitializeComponent, so no window is ever
                // shown on a rejected version.
                Environment.Exit(1);
            }

            // Any exception in setup is only logged. The constructor then returns with whatever
            // part of the setup had already succeeded.
            try
            {
                this.InitializeComponent();
                SystemEvents.DisplaySettingsChanged += new EventHandler(SystemEvents_DisplaySettingsChanged);
                SystemEvents.PowerModeChanged += new PowerModeChangedEventHandler(SystemEvents_PowerModeChanged);
                // The message overlay starts hidden. This needs InitializeComponent to have
                // created _msgWindow first.
                this._msgWindow.Visibility = Visibility.Hidden;
                UpdateVersion();

                _timer.Tick += new EventHandler(_timer_Tick);
                _timer.Interval = TimeSpan.FromSeconds(3); // 3 seconds
                _timer.Start();
            }
            catch (Exception ex)
            {
                string api = string.Format("Window1.Window1");
                LogManager.LogException(api, ex);
            }
        }

        /// <summary>
        /// Reads the version text from a file named "ver" in the directory of the executable path
        /// given as the first command-line argument, and puts it into translated string 37.
        /// </summary>
        private void UpdateVersion()
        {
            string version = "";
            string Currentpath = System.IO.Path.GetDirectoryName(Environment.GetCommandLineArgs()[0]);
            string VersionFile = string.Format(@"{0}\{1}", Currentpath, "ver");
            try
            {
                // If the file is missing or unreadable, the exception is logged and version keeps
                // its initial value. The text below is still shown.
                version = File.ReadAllText(VersionFile);
            }
            catch (Exception ex)
            {
                string api = string.Format("UpdateVersion");
                LogManager.LogException(api, ex);
            }
            this._txtVersion.Visibility = Visibility.Visible;
            // Replace substitutes every occurrence of "00" in the translated template, not just
            // the first, so the template is expected to contain that marker exactly where the
            // version belongs.
            this._txtVersion.Text = TranslationManager.GetString(37).Replace("00", version);
        }

        private void SystemEvents_PowerModeChanged(object sender, PowerModeChangedEventArgs e)
        {
        }

        /// <summary>
        /// Called on every display-settings change. It forces the window back to its fixed 800 by
        /// 602 size and lays it out again at once.
        /// </summary>
        private void SystemEvents_DisplaySettingsChanged(object sender, EventArgs e)
        {
            LogManager.LogMsg(LogManager.E_LEVEL.DEBUG, "Resolution chanaged triggers main window redraw.");
            this.Width = 800;
            this.Height = 602;
            this.UpdateLayout();
        }

        /// <summary>
        /// Runs on the UI thread for each progress report of the power worker started in
        /// Window_Loaded. The worker's UserState must be a PowerManager.SYSTEM_POWER_STATUS. The
        /// overlay matters only while a media-related page is showing.
        /// </summary>
        private void powerWorker_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            // With no page in the grid yet, there is nothing to protect, so the report is dropped
            // and the overlay is left as it is.
            if (this._contentGrid.Children.Count == 0)
            {
                return;
            }

            // Only the first child is examined. UpdatePage keeps the grid at exactly one child.
            UIElement currentElement = this._contentGrid.Children[0];
            if (currentElement is UcrdPreWarningPage ||
                currentElement is RequestMediaPage ||
                currentElement is CreatingRecoveryMediaPage)
            {
                PowerManager.SYSTEM_POWER_STATUS powerStatus = (PowerManager.SYSTEM_POWER_STATUS) e.UserState;
            
                // AC mode requires both that the line is not reported as battery and that a system
                // battery exists. A machine with no battery therefore never counts as AC mode
                // here.
                bool isACMode = false;
                if (powerStatus.ACLineStatus != (byte)PowerManager.ACLineStatus.Battery &&
                     powerStatus.BatteryFlag != (byte)PowerManager.BatteryFlag.NoSystemBattery)
                {
                    isACMode = true;
                }

                // On AC power the blocking overlay is hidden, if it is not already, and nothing
                // else changes.
                if (isACMode)
                {
                    if (this._BlockingArea.Visibility == Visibility.Hidden)
                    {
                        return;
                    }
                    else
                    {
                        this._BlockingArea.Visibility = Visibility.Hidden;
                        return;
                    }
                }

                // isACMode is false only when one of these two conditions holds, so exactly one
                // caution mode is set. No battery gives AC_ONLY, and running on battery gives
                // BATTERY_ONLY. Both also pass the battery percentage.
                if (powerStatus.BatteryFlag == (byte)PowerManager.BatteryFlag.NoSystemBattery)
                {
                    _PowerCautionPage.SetCautionMode(PowerCautionPage.CAUTION_MODE.AC_ONLY,
                                                     powerStatus.BatteryLifePercent);
                }
                else if (powerStatus.ACLineStatus == (byte)PowerManager.ACLineStatus.Battery)
                {
                    _PowerCautionPage.SetCautionMode(PowerCautionPage.CAUTION_MODE.BATTERY_ONLY,
                                                      powerStatus.BatteryLifePercent);
                }
                
                // After setting the caution mode, the overlay is made visible. The check avoids
                // re-setting it when it already shows.
                if (this._BlockingArea.Visibility == Visibility.Visible)
                {
                    return;
                }
                else
                {
                    this._BlockingArea.Visibility = Visibility.Visible;
                    return;
                }
            }

            // Any other page never needs the power overlay, so it is hidden.
            this._BlockingArea.Visibility = Visibility.Hidden;
        }

        private void _timer_Tick(object sender, EventArgs e)
        {
            // Stopping the timer inside its own handler makes this tick run only once.
            _timer.Stop();
            string tmpstr = "";
            for (int i = 0; i < 20; i++) { tmpstr += "HP is Amazing!! "; }
        }

        /// <summary>
        /// The common way to switch pages. The header text shows only for the menu page,
        /// _CurrentPage is updated, and the grid is emptied before the new page is added, so it
        /// holds exactly one child.
        /// </summary>
        private void UpdatePage(System.Windows.Controls.UserControl page)
        {
            if (page is Pages.MenuPage)
            {
                this._HeaderText.Visibility = Visibility.Visible;
            }
            else
            {
                this._HeaderText.Visibility = Visibility.Hidden;
            }

            this._CurrentPage = page;
            this._contentGrid.Children.Clear();
            this._contentGrid.Children.Add(page);
        }

        /// <summary>
        /// Builds a fresh menu page on every call and wires its four choices to this window's
        /// handlers. Media waiting is cleared first, so device messages are ignored while the menu
        /// shows.
        /// </summary>
        public void ShowMainPage(Object obj, EventArgs e)
        {
            try
            {
                this._IsWaitingMedia = false;
                Pages.MenuPage mainPage = new Pages.MenuPage();
                mainPage.SoftwareReinstallEvent = new EventHandler(this.RunSoftwareReinstall);
                mainPage.RecoveryDiscCreationEvent = new EventHandler(this.RunRecoveryDiscCreation);
                mainPage._SystemRecoveryEvent = new EventHandler(this.ShowSystemRecoveryPrePage);
                mainPage._RemoveRPEvent = new EventHandler(RemoveRP);
                this.UpdatePage(mainPage);
            }
            catch (Exception ex)
            {
                string api = string.Format("MainWindow.ShowMainPage");
                LogManager.LogException(api, ex);
            }
        }

        /// <summary>
        /// Confirmation step before system recovery. Home and Cancel both return to the menu, and
        /// OK starts ShowSystemRecoveryPage.
        /// </summary>
        public void ShowSystemRecoveryPrePage(Object obj, EventArgs args)
        {
            Pages.SystemRecoveryPrePage page = new Pages.SystemRecoveryPrePage();
            page._HomeButtonEvent = new EventHandler(this.ShowMainPage);
            page._CancelButtonEvent = new EventHandler(this.ShowMainPage);
            page._OkButtonEvent = new EventHandler(this.ShowSystemRecoveryPage);
            this.UpdatePage(page);
        }

        /// <summary>
        /// Does not change the page itself. It only starts Director.Worker_RunSystemRecovery on a
        /// background thread, and the worker is not kept or given a completion handler here.
        /// </summary>
        public void ShowSystemRecoveryPage(Object obj, EventArgs args)
        {
            BackgroundWorker worker = new BackgroundWorker();
            worker.DoWork += new DoWorkEventHandler(Director.Worker_RunSystemRecovery);
            worker.RunWorkerAsync();
        }

        /// <summary>
        /// Does the same steps as UpdatePage. Because it changes WPF controls, it must run on the
        /// window's dispatcher thread even when the caller is a background worker.
        /// </summary>
        public void Worker_UpdateChildView(object sender, System.Windows.Controls.UserControl page)
        {
            if (page is Pages.MenuPage)
            {
                this._HeaderText.Visibility = Visibility.Visible;
            }
            else
            {
                this._HeaderText.Visibility = Visibility.Hidden;
            }
            this._CurrentPage = page;
            this._contentGrid.Children.Clear();
            this._contentGrid.Children.Add(page);
        }

        /// <summary>
        /// Runs after the window handle exists. It starts power monitoring, sets the title, header
        /// and background, picks the first page from the command line, and registers for monitor
        /// power notifications.
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                // WorkerReportsProgress must be true for the worker's reports to raise
                // ProgressChanged. Because the worker is started on the UI thread, those events
                // come back to that thread.
                BackgroundWorker powerWorker = new BackgroundWorker();
                powerWorker.DoWork += PowerManager.Worker_GetPowerStatus;
                powerWorker.ProgressChanged += powerWorker_ProgressChanged;
                powerWorker.WorkerReportsProgress = true;
                powerWorker.RunWorkerAsync();

                this.Title = TranslationManager.GetString(117);
                this._HeaderText.Text = TranslationManager.GetString(0);
                ImageBrush imgBrush = new ImageBrush();
                Mellaza.Managers.MachineManager.Brandings Branding = Mellaza.Managers.MachineManager.Branding;
                // Chooses one of two background image pairs from the machine's branding. Any value
                // not matched by the first case, including the named second one, gets the second
                // pair. Within a pair the image follows FlowDirection, so right-to-left layouts
                // get their mirrored picture.
                switch (Branding)
                {
                    case Managers.MachineManager.Brandings.SOLVORIX:

                        if (this.FlowDirection == FlowDirection.LeftToRight)
                        {
                            imgBrush.ImageSource = ResourceManager.GetBitmapImage(Mellaza.Properties.Resources.MainWnd_CPQ_LR);
                        }
                        else
                        {
                            imgBrush.ImageSource = ResourceManager.GetBitmapImage(Mellaza.Properties.Resources.MainWnd_CPQ_RL);
                        }
                        break;

                    case Managers.MachineManager.Brandings.HP:
                    default:
                        if (this.FlowDirection == FlowDirection.LeftToRight)
                        {
                            imgBrush.ImageSource = ResourceManager.GetBitmapImage(Mellaza.Properties.Resources.MainWnd_HP_LR);
                        }
                        else
                        {
                            imgBrush.ImageSource = ResourceManager.GetBitmapImage(Mellaza.Properties.Resources.MainWnd_HP_RL);
                        }
                        break;
                }
                this.Background = imgBrush;
                string[] arguments = Environment.GetCommandLineArgs();
                // The first argument is the program path. With no other argument the menu opens. A
                // single argument of exactly \CRM goes straight to recovery media creation.
                if (arguments.Length == 1)
                {
                    // Queued with BeginInvoke so the page is built after Loaded has finished. The
                    // null sender and args match the EventHandler signature.
                    Dispatcher.BeginInvoke(new EventHandler(this.ShowMainPage), new object[] { null, null });
                }
                else if (arguments.Length == 2 && arguments[1] == @"\CRM")
                {
                    Dispatcher.BeginInvoke(new EventHandler(this.RunRecoveryDiscCreation), new object[] { null, null });
                }
                else
                {
                    // Any other command line throws into the catch below. That logs the error and
                    // skips the power-setting registration, leaving the window with no page in the
                    // grid.
                    throw new NotSupportedException();
                }
                WindowInteropHelper helper = new WindowInteropHelper(this);
                var source = HwndSource.FromHwnd(helper.Handle);
                // Registers this window's handle for the monitor-power setting. The resulting
                // WM_POWERBROADCAST messages are decoded in WndProc.
                _hMonitorOn = RegisterPowerSettingNotification(source.Handle,ref GUID_MONITOR_POWER_ON,DEVICE_NOTIFY_WINDOW_HANDLE);
            }
            catch (Exception ex)
            {
                string api = string.Format("MainWindow.Window_Loaded");
                LogManager.LogException(api, ex);
            }
        }

        #region Software ReInstall

        /// <summary>
        /// Opens software reinstall. On the first visit it shows a loading page and builds the
        /// cached reinstall page behind it. On later visits the cached page is reused.
        /// </summary>
        public void RunSoftwareReinstall(Object sender, EventArgs e)
        {
            this._HeaderText.Visibility = Visibility.Hidden;
            if (this._softwareReinstallPage != null)
            {
                // While the cached page reports itself active, the call returns without switching
                // pages, leaving only the header hidden.
                if (this._softwareReinstallPage.isActived == true)
                {
                    return;
                }
                else
                {
                    // An inactive cached page is shown again through the same handler the loading
                    // page would call, queued on the dispatcher.
                    Dispatcher.BeginInvoke(new EventHandler(LoadingPageStopAction), new object[] { null, null });
                    return;
                }
            }

            Mellaza.Pages.LoadingPage lPage = new Mellaza.Pages.LoadingPage();
            lPage.FlowDirection = TranslationManager.TextDirection;
            // When the loading page finishes, it calls LoadingPageStopAction, which swaps in
            // _softwareReinstallPage. That is why the field is filled right after the loading page
            // is shown.
            lPage.StopAction = LoadingPageStopAction;
            lPage.Title = TranslationManager.GetString(1201) + "...";
            this.UpdatePage(lPage);

            this._softwareReinstallPage = new Mellaza.Pages.SoftwareReinstallPage();
            this._softwareReinstallPage.HomeButtonAction = new EventHandler(ShowMainPage);
            this._softwareReinstallPage.PostInstallComplete = PostInstallComplete;
            this._softwareReinstallPage._CompleteProcessPendingItem = CompleteAddSwEntry;
        }

        /// <summary>
        /// Stops the loading page, which is expected to still be the current page when the
        /// reinstall page finishes its pending item. The as-cast gives null for any other page
        /// type.
        /// </summary>
        public void CompleteAddSwEntry(object obj, EventArgs args)
        {
            Mellaza.Pages.LoadingPage lPage = this._CurrentPage as Mellaza.Pages.LoadingPage;
            lPage.Stop();
        }

        /// <summary>
        /// Shows a message after installation only when the sender object is a non-null string. Any
        /// other value is ignored silently.
        /// </summary>
        public void PostInstallComplete(Object obj, EventArgs args)
        {
            try
            {
                if (obj == null)
                {
                    return;
                }

                if (!(obj is string))
                {
                    return;
                }

                string msg = obj as string;
                UpdateNews(msg);
            }
            catch (Exception ex)
            {
                string api = string.Format("MainWindow.PostInstallComplete");
                LogManager.LogException(api, ex);
            }
        }

        /// <summary>
        /// Replaces the loading page with the cached reinstall page. When it found no software, a
        /// translated notice is queued as a message box.
        /// </summary>
        public void LoadingPageStopAction(Object obj, EventArgs e)
        {
            this.UpdatePage(this._softwareReinstallPage);
            if (_softwareReinstallPage.SoftwareCount == 0)
            {
                string msg = TranslationManager.GetString(1223);
                UpdateNews(msg);
            }
        }

        #endregion //End of Software ReInstall

        #region Recovery Disc Creation

        /// <summary>
        /// Entry point for recovery media creation, from the menu, RemoveRPPage or the \CRM
        /// argument. Without a recovery partition it shows an explanatory page. Otherwise the page
        /// depends on how far media creation has progressed.
        /// </summary>
        public void RunRecoveryDiscCreation(object sender, EventArgs e)
        {
            this._HeaderText.Visibility = Visibility.Hidden;
            if (!Mellaza.Managers.RecoveryPartitionManager.Exists)
            {
                string msg = TranslationManager.GetString(662); // no any recovery partition can be used for creating recovery media
                // These branches set _CurrentPage and the grid directly instead of calling
                // UpdatePage. The header has already been hidden above, so the result is the same.
                Pages.RecoveryMediaCreatedPage page = new Pages.RecoveryMediaCreatedPage(msg);
                page._HomeButtonEvent = new EventHandler(this.ShowMainPage);
                page._OKButtonEvent = new EventHandler(this.ShowMainPage);
                _CurrentPage = page;
                this._contentGrid.Children.Clear();
                this._contentGrid.Children.Add(page);
                return;
            }

            MachineManager.RECOVERY_MEDIA_CREATION_STATUS creationStatus = MachineManager.HasRecoveryMediaCreated;
            switch (creationStatus)
            {
                // No media made yet. The pre-warning page continues to PostAllowPreWarning, which
                // asks for media.
                case MachineManager.RECOVERY_MEDIA_CREATION_STATUS.NONE:
                    Pages.UcrdPreWarningPage warningPage = new Pages.UcrdPreWarningPage();
                    warningPage._postContinue = new EventHandler(this.PostAllowPreWarning);
                    warningPage._HomeButtonEvent = new EventHandler(this.ShowMainPage);
                    this._CurrentPage = warningPage;
                    this._contentGrid.Children.Clear();
                    this._contentGrid.Children.Add(warningPage);
                    break;

                // A multi-piece set was started but not finished. Continue resumes it through
                // ResumeRecoveryMediaCreation.
                case MachineManager.RECOVERY_MEDIA_CREATION_STATUS.PARTIAL:
                    Pages.RecoveryMediaIncompletePage page = new Pages.RecoveryMediaIncompletePage();
                    page._HomeButtonEvent = new EventHandler(this.ShowMainPage);
                    page._ContinueButtonEvent = new EventHandler(this.ResumeRecoveryMediaCreation);
                    this._CurrentPage = page;
                    this._contentGrid.Children.Clear();
                    this._contentGrid.Children.Add(page);
                    break;

                case MachineManager.RECOVERY_MEDIA_CREATION_STATUS.COMPLETE:
                    string msg;
                    RecoveryMediaCreationStatus status = RecoveryMediaCreationStatusManager.GetStatus();
                    if (status != null)
                    {
                        // Formats the last creation time as a zero-padded year-month-day string,
                        // with a four-digit year and two-digit month and day, so month 3 becomes
                        // 03. It replaces every "00" marker in string 630.
                        string date2Str = string.Format("{0:D4}-{1:D2}-{2:D2}",
                                                        status._lastCreateTime.Year,
                                                        status._lastCreateTime.Month,
                                                        status._lastCreateTime.Day);
                        msg =  TranslationManager.GetString(630).Replace("00", date2Str);
                    }
                    else
                    {
                        // With no saved status record, a generic completed message is used instead
                        // of the dated one.
                        msg = TranslationManager.GetString(661);
                    }
                    Pages.RecoveryMediaCreatedPage createdPage = new Pages.RecoveryMediaCreatedPage(msg);
                    createdPage._HomeButtonEvent = new EventHandler(this.ShowMainPage);
                    createdPage._OKButtonEvent = new EventHandler(this.ShowMainPage);
                    this._CurrentPage = createdPage;
                    this._contentGrid.Children.Clear();
                    this._contentGrid.Children.Add(createdPage);
                    break;

                default:
                    // An unexpected status is only logged. The previous page stays, but with its
                    // header hidden.
                    string msg2 = string.Format("RunRecoveryDiscCreation - HasRecoveryMediaCreated = {0}", creationStatus);
                    LogManager.LogMsg(LogManager.E_LEVEL.EXCEPTION, msg2);
                    break;
            }
        }

        /// <summary>
        /// Continues an unfinished multi-piece set. It reads the saved status, starts at the next
        /// piece after the last completed one, and begins waiting for media.
        /// </summary>
        private void ResumeRecoveryMediaCreation(Object obj, EventArgs argrs)
        {
            int startNumber = -1;
            // Set before the page is shown, so any arrival from now on is passed to the detector.
            this._IsWaitingMedia = true;
            long imageSize = Mellaza.Managers.RecoveryPartitionManager.GetImageSizeInByte(true);

            RecoveryMediaCreationStatus status = RecoveryMediaCreationStatusManager.GetStatus();
            int totalMediaCount = status._totalMediaCount;
            // The saved count is of completed pieces. For example, a last complete piece of 2
            // makes this run start at piece 3.
            startNumber = status._lastCompletePiece + 1;
            RecoveryMediaRequirement mediaReq = new RecoveryMediaRequirement(status._mediaType);

            Pages.CreatingRecoveryMediaPage page = new CreatingRecoveryMediaPage("", mediaReq, startNumber);
            page.HomeButtonEvent = new EventHandler(this.ShowMainPage); 
            page.CancelButtonEvent = new EventHandler(this.ShowMainPage);
            page._PostCompleteEvent = new EventHandler(this.UpdateNews);
            page.WaitForDiscEvent = new EventHandler(EnableWaitForDisc);
            this.UpdatePage(page);

            // A result other than a space means an optical drive already holds media. Because no
            // arrival message will come for it, the same detector WndProc uses is started here
            // with that drive's mask and isAdded true.
            char mediaODD = DiskManager.GetExistMediaODD();
            if (mediaODD != ' ')
            {
                uint diskMask = DiskManager.ConvertToUnitMask(mediaODD);
                bool isAdded = true;

                List<object> argList = new List<object>();
                argList.Add(diskMask);
                argList.Add(isAdded);
                BackgroundWorker workerDetector = new BackgroundWorker();
                workerDetector.DoWork += new DoWorkEventHandler(Director.Worker_DetectMedia);
                workerDetector.RunWorkerCompleted += new RunWorkerCompletedEventHandler(MediaDetector_RunWorkerCompleted);
                workerDetector.WorkerReportsProgress = true;
                // The argument list must be the drive mask followed by the added flag, the same
                // layout WndProc builds. The result goes to MediaDetector_RunWorkerCompleted.
                workerDetector.RunWorkerAsync(argList);
            }
        }

        /// <summary>
        /// After the pre-warning is accepted, shows the request-media page and starts a one-off
        /// background check for media that is already inserted.
        /// </summary>
        public void PostAllowPreWarning(Object obj, EventArgs args)
        {
            this._HeaderText.Visibility = Visibility.Hidden;
            Pages.RequestMediaPage requestMediaPage = new Pages.RequestMediaPage();
            requestMediaPage._HomeButtonEvent = new EventHandler(ShowMainPage);
            requestMediaPage._CancelInsertedMediaEvent =new EventHandler( CancelInsertedMediaEvent);
            requestMediaPage._ContinueWithInsertedMediaEvent = new EventHandler(ContinueWithInsertedMediaEvent);

            this._CurrentPage = requestMediaPage;
            this._contentGrid.Children.Clear();
            this._contentGrid.Children.Add(this._CurrentPage);
            
            BackgroundWorker workerDetector = new BackgroundWorker();
            workerDetector.DoWork += new DoWorkEventHandler(Director.Worker_DetectInsertedMedia);
            workerDetector.RunWorkerCompleted += new RunWorkerCompletedEventHandler(InsertedMediaDetector_RunWorkerCompleted);
            workerDetector.WorkerReportsProgress = true;
            // The result goes to InsertedMediaDetector_RunWorkerCompleted, which either hands the
            // found media to the request page or turns on waiting for device messages.
            workerDetector.RunWorkerAsync();
        }

        /// <summary>
        /// Runs on the UI thread when the inserted-media check ends. A one-element result means
        /// media was found, and its single element is itself the list passed to the page. Any other
        /// count means nothing usable, so arrivals are awaited.
        /// </summary>
        private void InsertedMediaDetector_RunWorkerCompleted(Object sender, RunWorkerCompletedEventArgs e)
        {
            List<object> res = (List<object>)e.Result;
            if(res.Count ==1)
            {
                Mellaza.Pages.RequestMediaPage requestMediaPage = this._CurrentPage as Mellaza.Pages.RequestMediaPage;
                List<Object> mediaInfo = (List<object>)res[0];
                // The page is resolved from _CurrentPage at completion time; when the user has moved
                // to another page the as-cast yields null and the media is not handed on.
                if (requestMediaPage != null)
                {
                    this.Dispatcher.BeginInvoke(new EventHandler(requestMediaPage.MediaArriveEvent), new object[] { mediaInfo, null });
                }
                this._IsWaitingMedia = false;
            }
            else
            {
                this._IsWaitingMedia = true;
            }
        }

        /// <summary>
        /// When the user rejects the media offered on the request page, the window goes back to
        /// acting on arrival messages.
        /// </summary>
        public void CancelInsertedMediaEvent(Object obj, EventArgs args)
        {
            this._IsWaitingMedia = true;
        }

        /// <summary>
        /// Starts creating a new media set from piece 1. The sender must be a list of the target
        /// path followed by a RecoveryMediaRequirement, and device messages are ignored from now
        /// on.
        /// </summary>
        public void ContinueWithInsertedMediaEvent(Object obj, EventArgs args)
        {
            this._IsWaitingMedia = false;
            List<object> list = (List<object>)obj;
            string path = (string)list[0];
            RecoveryMediaRequirement mediaNeeded = (RecoveryMediaRequirement)list[1];
            long imageSize = Mellaza.Managers.RecoveryPartitionManager.GetImageSizeInByte(mediaNeeded.MediaCount != 1);

            Pages.CreatingRecoveryMediaPage page = new CreatingRecoveryMediaPage(path, mediaNeeded, 1);
            page.HomeButtonEvent = new EventHandler(this.ShowMainPage);
            page.CancelButtonEvent = new EventHandler(this.ShowMainPage);
            page._PostCompleteEvent = new EventHandler(this.UpdateNews);
            page.WaitForDiscEvent = new EventHandler(EnableWaitForDisc);        
            this.UpdatePage(page);
        }

        /// <summary>
        /// Called by the creating page when it needs the next disc. Waiting is turned on before the
        /// page is told, so the next arrival is processed. The page's WaitForMedia is queued only
        /// if it is still the current page.
        /// </summary>
        private void EnableWaitForDisc(Object obj, EventArgs args)
        {
            this._IsWaitingMedia = true;

            if (this._CurrentPage is CreatingRecoveryMediaPage)
            {
                CreatingRecoveryMediaPage page = (CreatingRecoveryMediaPage)this._CurrentPage;
                this.Dispatcher.BeginInvoke(new EventHandler(page.WaitForMedia), new Object[] { null, null });
            }
        }
        #endregion //End Of Recovery Disc Creation

        /// <summary>
        /// Queues the message on the dispatcher instead of showing it directly. BeginInvoke can be
        /// called from any thread, so worker callbacks can use this overload, and the caller is not
        /// blocked by the modal box.
        /// </summary>
        private void UpdateNews(string msg)
        {
            this.Dispatcher.BeginInvoke(new EventHandler(this.UpdateNews), new object[] { msg, null });
        }

        /// <summary>
        /// Shows the text in a message box owned by the main window. A non-string sender gives a
        /// null text.
        /// </summary>
        private void UpdateNews(Object obj, EventArgs args)
        {
            string infoMsg = obj as string;
            MessageBox.Show(System.Windows.Application.Current.MainWindow, infoMsg);
        }

        //if the hotplug is related to CRMer, then you MUST run this fucntion!
        protected IntPtr WndProc(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
        {
            // Every exception is logged and swallowed, so the hook always returns normally.
            try
            {
                switch (msg)
                {
                    // Two power events are handled: a monitor power-setting change and an
                    // automatic resume from sleep. Both lead to a redraw, because the window may
                    // not repaint by itself afterwards.
                    case WM_POWERBROADCAST:
                        // Get messages when the system switches the monitor on.
                        if (wParam == (IntPtr)PBT_POWERSETTINGCHANGE)
                        {
                            // Marshal data from the message to the POWERBROADCAST_SETTING structure.
                            POWERBROADCAST_SETTING ps = (POWERBROADCAST_SETTING)
                            Marshal.PtrToStructure(lParam, typeof(POWERBROADCAST_SETTING));

                            // Is the event the one about monitor's display status change
                            if (ps.PowerSetting == GUID_MONITOR_POWER_ON)
                            {
                                // The setting's value is read from SizeOf(ps) bytes past the start
                                // of the message data, and its size is taken from DataLength.
                                IntPtr pData = IntPtr.Add(lParam, Marshal.SizeOf(ps));

                                if (ps.DataLength == Marshal.SizeOf(typeof(Int32)))
                                {
                                    /* Get the data value from the pData structure, which can have one 
                                        * of the following values:
                                        * 0 - The monitor display is off.
                                        * 1 - The monitor display is on.
                                        * 2 - The monitor display is dimmed.
                                        */
                                    Int32 val = (Int32)Marshal.PtrToStructure(pData, typeof(Int32));
                                    // Only value 1, monitor on, triggers the forced redraw of both
                                    // the window and the current page. Value 0 is only logged.
                                    if (val == 1)
                                    {
                                        LogManager.LogMsg(LogManager.E_LEVEL.DEBUG, "Monitor is on");
                                        this.InvalidateVisual();
                                        // Invoke is synchronous, so this returns only after the
                                        // dispatcher has processed its queue at Render priority.
                                        this.Dispatcher.Invoke(DispatcherPriority.Render, EmptyDelegate);
                                        //In C#, EmptyDelegate is not necessarily an empty function- its main purpose is to
                                        //flush the messages in the WPF event loop.
                                        //So this.Dispatcher.Invoke(DispatcherPriority.Render, EmptyDelegate);
                                        //will force a redraw . By default, Windows Presentation Foundation (WPF) uses single buffering.
                                        //So if something covers and uncovers a window, it won't be redrawn until Invalidate is called on the window.
                                        _CurrentPage.InvalidateVisual();
                                    }
                                    else if (val == 0)
                                    {
                                        LogManager.LogMsg(LogManager.E_LEVEL.DEBUG, "Monitor is off");
                                    }
                                }
                                else if (ps.DataLength == Marshal.SizeOf(typeof(Guid)))
                                {
                                    Guid data = (Guid)Marshal.PtrToStructure(pData, typeof(Guid));
                                }

                            }

                        }
                        else if (wParam == (IntPtr)PBT_APMRESUMEAUTOMATIC)
                        {
                            LogManager.LogMsg(LogManager.E_LEVEL.DEBUG, "System Resume");
                            this.InvalidateVisual();
                        }

                        break;

                    //Please refer to http://msdn.microsoft.com/en-us/library/windows/desktop/aa363480(v=vs.85).aspx#wm_devicechange
                    case WM_DEVICECHANGE:
                        // Arrival and removal messages carry a device structure in lParam. Global
                        // notifications such as DBT_DEVNODES_CHANGED come with lParam zero and
                        // take the else branch.
                        if (lParam != IntPtr.Zero)
                        {
                            // three case:
                            //a. add a recovery partition to a machine without recovery partition set.
                            //b. add detachable disk media.
                            if ((((int)wParam == DBT_DEVICEARRIVAL) || ((int)wParam == DBT_DEVICEREMOVECOMPLETE))
                                && this._IsWaitingMedia == true)
                            {
                                //CAUTION:First adding new partition, and then formating them, the sequence of these mesage are:
                                // [Add] Device(Partition 4) is added
                                // [Added]Device(Partition 4 without file system) is added
                                // [Added]Device(Repair notification): Windows may be able to repair this scheme.
                                // [Format] Format
                                // [Added]Device(Partition 4 file system only) is added. And 0x20000 is set.
                                // [Added]Device: Modulates devices and mounted volumes has changed... $C0X parameter is set properly
                                // [Added]Device(Partition 4 file system only OK) is added

                                uint diskMask = DiskManager.GetDriveLetterMask(lParam);

                                // An arrival clears waiting, so further arrival messages are
                                // ignored until a handler sets it again. A removal leaves waiting
                                // on, so a disc can be swapped.
                                bool isAdded = true;
                                switch ((int)wParam)
                                {
                                    case DBT_DEVICEARRIVAL:
                                        isAdded = true;
                                        this._IsWaitingMedia = false;
                                        break;
                                    case DBT_DEVICEREMOVECOMPLETE:
                                        isAdded = false;
                                        break;
                                }

                                // The list order, drive mask then added flag, is what
                                // Director.Worker_DetectMedia receives. Its result is checked on
                                // the UI thread in MediaDetector_RunWorkerCompleted.
                                List<object> argList = new List<object>();
                                argList.Add(diskMask);
                                argList.Add(isAdded);
                                BackgroundWorker workerDetector = new BackgroundWorker();
                                workerDetector.DoWork += new DoWorkEventHandler(Director.Worker_DetectMedia);
                                workerDetector.RunWorkerCompleted += new RunWorkerCompletedEventHandler(MediaDetector_RunWorkerCompleted);
                                workerDetector.WorkerReportsProgress = true;
                                workerDetector.RunWorkerAsync(argList);
                            }
                        }
                        else
                        {
                            if ((int)wParam == DBT_DEVNODES_CHANGED)
                            {
                                //DBT_DEVNODES_CHANGED means add to or remove from the system.
                                //So, this is a global message and lParam must be 0.
                                LogManager.LogMsg(LogManager.E_LEVEL.DEBUG, "DBT_DEVNODES_CHANGED");
                            }
                        }

                        break;
                }
            }
            catch (Exception ex)
            {
                LogManager.LogException(@"MainWindow.WndProc", ex);
            }
            // Returns zero without setting handled, so WPF still processes every message after
            // this hook.
            return IntPtr.Zero;
        }

        /// <summary>
        /// Receives the detector's verdict on a media change. The result must be a five-element
        /// list: drive letter string, DriveType, DISC_TYPE, added flag and a flag asking for an
        /// unsupported-media message. Anything else is dropped.
        /// </summary>
        private void MediaDetector_RunWorkerCompleted(Object sender, RunWorkerCompletedEventArgs e)
        {
            LogManager.LogMsg(LogManager.E_LEVEL.DEBUG, "MediaDetector_RunWorkerCompleted Enter");
            if (e.Result == null ||
                !(e.Result is List<object>) ||
                ((List<object>)e.Result).Count != 5)
            {
                return;
            }

            List<object> res = (List<object>)e.Result;
            string mediaDrive = res[0] as string;
            DriveType deviceType = (DriveType)res[1];
            DISC_TYPE mediaType = (DISC_TYPE)res[2];

            bool isAdded = (bool)res[3];
            bool hasAMsg = (bool)res[4];
            // Checks run only for arrivals. A removal skips them and goes straight to notifying
            // the current page.
            if (isAdded)
            {
                RecoveryMediaCreationStatus ucrdstatus = RecoveryMediaCreationStatusManager.GetStatus();
                // Without a saved status record the set check is skipped and only the drive-type
                // checks apply.
                if (ucrdstatus != null)
                {
                    bool isSupport = false;

                    RecoveryMediaRequirement.MEDIA_TYPE curType = RecoveryMediaRequirement.MEDIA_TYPE.UNKNOWN;
                    // The saved media type is used only for a multi-piece set that is partway
                    // done. For example, a total of 3 with 1 complete uses it. A single-piece set,
                    // or one with 0 or all pieces complete, leaves curType UNKNOWN.
                    if (ucrdstatus._totalMediaCount > 1 && ucrdstatus._lastCompletePiece > 0 && ucrdstatus._lastCompletePiece < ucrdstatus._totalMediaCount)
                    {
                        curType = ucrdstatus._mediaType;
                    }

                    string typeString = "";
                    // Each of DVD, DVD_DL and BD accepts only its matching writable disc types. A
                    // mismatch stores the translated name of the expected type for the prompt
                    // below.
                    switch (curType)
                    {
                        case RecoveryMediaRequirement.MEDIA_TYPE.DVD:
                            switch (mediaType)
                            {
                                case DISC_TYPE.CD_DVD_W:
                                case DISC_TYPE.DVD_W:
                                    isSupport = true;
                                    break;

                                default:
                                    typeString = TranslationManager.GetString(608);
                                    break;
                            }
                            break;

                        case RecoveryMediaRequirement.MEDIA_TYPE.DVD_DL:
                            switch (mediaType)
                            {
                                case DISC_TYPE.DVD_DL_W:
                                case DISC_TYPE.DVD_DL_RW_W:
                                    isSupport = true;
                                    break;

                                default:
                                    typeString = TranslationManager.GetString(610);
                                    break;
                            }
                            break;

                        case RecoveryMediaRequirement.MEDIA_TYPE.BD:
                            switch (mediaType)
                            {
                                case DISC_TYPE.BD:
                                    isSupport = true;
                                    break;

                                default:
                                    typeString = TranslationManager.GetString(640);
                                    break;
                            }
                            break;

                        case RecoveryMediaRequirement.MEDIA_TYPE.CD:
                        case RecoveryMediaRequirement.MEDIA_TYPE.USB_FLASH_DRIVE:
                        case RecoveryMediaRequirement.MEDIA_TYPE.NO_RECORDER:
                        case RecoveryMediaRequirement.MEDIA_TYPE.UNKNOWN:
                            break;
                    }

                    // A disc that fits the set goes on to the drive-type checks below. With
                    // curType UNKNOWN, or a CD or USB type, isSupport stays false: the mismatch
                    // prompt is then shown with an empty type name, and the method returns.
                    if (!isSupport)
                    {
                        String msg = TranslationManager.GetString(623).Replace("00", typeString);
                        if (MessageBox.Show(msg) == MessageBoxResult.OK)
                        {
                            BackgroundWorker worker = new BackgroundWorker();
                            worker.DoWork += new DoWorkEventHandler(Director.Worker_EjectODD);
                            // Ejection runs on a background thread with a drive root such as
                            // "E:\", and waiting is turned back on so the replacement disc is
                            // processed.
                            worker.RunWorkerAsync(string.Format(@"{0}:\", mediaDrive));
                            this._IsWaitingMedia = true;
                        }

                        return;
                    }
                }

                // Checks that depend on the device kind. Removable drives are checked for size,
                // optical drives for disc type, and all other kinds pass unchecked.
                switch (deviceType)
                {
                    case DriveType.Removable:
                        int diskNumber;
                        int partitionNumber;
                        long partitionSize;
                        bool isActive;
                        bool hasExtended;
                        DiskManager.GetPartitionInfo(string.Format(@"{0}:\", mediaDrive),
                                                      out diskNumber, out partitionNumber, out partitionSize,
                                                      out isActive, out hasExtended);

                        long diskSize;
                        DiskManager.GetDiskInfo(diskNumber, out diskSize);

                        // The need is the image size plus the factory size plus a 100 MB margin,
                        // compared with the whole disk size, not its free space. For example, a 20
                        // GB image plus a 5 GB factory area plus 100 MB will not fit on a 16 GB
                        // drive.
                        long spaceNeeds = 0;
                        spaceNeeds += Mellaza.Managers.RecoveryPartitionManager.GetImageSizeInByte(false);
                        spaceNeeds += Mellaza.Managers.RecoveryPartitionManager.GetFactorySizeInByte();
                        spaceNeeds += UnitConvert.MBToByte(100); // 100 MB extra
                        if (spaceNeeds > diskSize)
                        {
                            String msg = TranslationManager.GetString(649);
                            // The return happens only when the box returns OK. Any other result
                            // falls through, and the drive is offered to the current page.
                            if (MessageBox.Show(msg) == MessageBoxResult.OK)
                            {
                                this._IsWaitingMedia = true;
                                return;
                            }
                        }

                        break;

                    case DriveType.CDRom:
                        // Disc types listed first, including UNKNOW for a drive reported without a
                        // known disc, continue to the page. The listed rewritable types get
                        // message 656, and every other type gets message 657. Both of those eject
                        // after OK and return whatever the answer.
                        switch (mediaType)
                        {
                            case DISC_TYPE.UNKNOW:
                            case DISC_TYPE.CD_DVD_W:
                            case DISC_TYPE.DVD_DL_W:
                            case DISC_TYPE.DVD_W:
                            case DISC_TYPE.DVD_DL_RW_W:
                            case DISC_TYPE.HD_DVD_W:
                            case DISC_TYPE.HD_DVD_RAM:
                            case DISC_TYPE.BD:
                                break;

                            case DISC_TYPE.DVD_RW:
                            case DISC_TYPE.DVD_DASH_RW:
                            case DISC_TYPE.DVD_DL_RW:
                            case DISC_TYPE.BD_RE:
                                {
                                    String msg = TranslationManager.GetString(656);
                                    if (MessageBox.Show(msg) == MessageBoxResult.OK)
                                    {
                                        BackgroundWorker worker = new BackgroundWorker();
                                        worker.DoWork += new DoWorkEventHandler(Director.Worker_EjectODD);
                                        worker.RunWorkerAsync(string.Format(@"{0}:\", mediaDrive));
                                        this._IsWaitingMedia = true;
                                    }
                                    return;
                                }

                            default:
                                {
                                    String msg = TranslationManager.GetString(657);
                                    if (MessageBox.Show(msg) == MessageBoxResult.OK)
                                    {
                                        BackgroundWorker worker = new BackgroundWorker();
                                        worker.DoWork += new DoWorkEventHandler(Director.Worker_EjectODD);
                                        worker.RunWorkerAsync(string.Format(@"{0}:\", mediaDrive));
                                        this._IsWaitingMedia = true;
                                    }
                                    return;
                                }
                        }
                        break;

                    default:
                        break;
                }
            }
            
            string typeName = BurnLibrary.Info.DiscInfo.GetDiscTypeName(mediaType);

            // Forwards the media to whichever media page is current. A drive only reported without
            // a recognised disc only refreshes the request page and keeps waiting.
            if (this._CurrentPage is RequestMediaPage)
            {
                RequestMediaPage requestMediaPage = this._CurrentPage as RequestMediaPage;
                if (isAdded)// device plug-in
                {
                    switch (deviceType)
                    {
                        case DriveType.CDRom:
                            // An optical drive with no recognised disc refreshes the device list.
                            // When the detector asks for it, the drive is also ejected after the
                            // unsupported message is confirmed.
                            if (mediaType == DISC_TYPE.UNKNOW) // device only
                            {
                                requestMediaPage.DeviceChanged();
                                if (hasAMsg)
                                {
                                    MessageBoxResult retValue = MessageBox.Show(System.Windows.Application.Current.MainWindow,"The inserted media is not supported!!");
                                    if (retValue == MessageBoxResult.OK)
                                    {
                                        BackgroundWorker worker = new BackgroundWorker();
                                        worker.DoWork += new DoWorkEventHandler(Director.Worker_EjectODD);
                                        worker.RunWorkerAsync(string.Format(@"{0}:\", mediaDrive));
                                    }
                                }

                                this._IsWaitingMedia = true;
                                return;
                            }

                            // The forwarded list has three elements: drive letter, DriveType and
                            // DISC_TYPE. Waiting is cleared because the page now owns this media.
                            List<Object> argList = new List<Object>();
                            argList.Add(mediaDrive);
                            argList.Add(deviceType);
                            argList.Add(mediaType);
                            this.Dispatcher.BeginInvoke(new EventHandler(requestMediaPage.MediaArriveEvent), new object[] { argList, null });
                            this._IsWaitingMedia = false;
                            break;

                        case DriveType.Removable:
                            {
                                List<Object> argList1 = new List<Object>();
                                argList1.Add(mediaDrive);
                                argList1.Add(deviceType);
                                argList1.Add(mediaType);
                                this.Dispatcher.BeginInvoke(new EventHandler(requestMediaPage.MediaArriveEvent), new object[] { argList1, null });
                                this._IsWaitingMedia = false;
                            }
                            break;
                    }
                }
                else // device plug-out
                {
                    // A removal refreshes the request page only for optical drives or drives with
                    // no root directory. Removable drives are not refreshed here.
                    if (deviceType == DriveType.CDRom ||
                        deviceType == DriveType.NoRootDirectory)
                    {
                        requestMediaPage.DeviceChanged();
                    }
                }
            }
            else if (this._CurrentPage is CreatingRecoveryMediaPage)
            {
                // During creation only optical arrivals are passed on, in the same three-element
                // list. Waiting is left as it is, because EnableWaitForDisc controls it for this
                // page.
                CreatingRecoveryMediaPage creatingRecoveryMediaPage = this._CurrentPage as CreatingRecoveryMediaPage;
                if (isAdded)// device plug-in
                {
                    if (deviceType == DriveType.CDRom)
                    {
                        List<Object> argList2 = new List<Object>();
                        argList2.Add(mediaDrive);
                        argList2.Add(deviceType);
                        argList2.Add(mediaType);
                        this.Dispatcher.BeginInvoke(new EventHandler(creatingRecoveryMediaPage.MediaArriveEvent), new object[] { argList2, null });
                    }
                }
            }
        }

        /// <summary>
        /// SourceInitialized is the first point where the HwndSource exists. Adding the hook here,
        /// before Loaded, means WndProc sees messages from the window's start.
        /// </summary>
        protected override void OnSourceInitialized(EventArgs e)
        {
            base.OnSourceInitialized(e);
            HwndSource source = PresentationSource.FromVisual(this) as HwndSource;
            source.AddHook(WndProc);
        }

        /// <summary>
        /// Opens the recovery-partition removal page and tells it whether a full media set already
        /// exists. From it the user can continue removal, create media first, or go home.
        /// </summary>
        public void RemoveRP(object obj, EventArgs args)
        {
            bool isComplete = false;

            //check status
            switch (Managers.MachineManager.HasRecoveryMediaCreated)
            {
                case Managers.MachineManager.RECOVERY_MEDIA_CREATION_STATUS.NONE:
                case Managers.MachineManager.RECOVERY_MEDIA_CREATION_STATUS.PARTIAL:
                    isComplete = false;
                    break;

                case Managers.MachineManager.RECOVERY_MEDIA_CREATION_STATUS.COMPLETE:
                    isComplete = true;
                    break;

                default:
                    // A status other than the three known ones throws out of this handler. Nothing
                    // here catches it.
                    throw new NotSupportedException();
            }

            Pages.RemoveRPPage page = new Pages.RemoveRPPage(isComplete);
            page._ContinueEvent = new EventHandler(RemovingRP);
            page._CreateRecoveryMediaEvent = new EventHandler(RunRecoveryDiscCreation);
            page._HomeButtonEvent = new EventHandler(ShowMainPage);
            this.UpdatePage(page);
        }

        /// <summary>
        /// Shows the page that performs the removal. Its only route back is the home button, which
        /// leads to the menu.
        /// </summary>
        public void RemovingRP(object obj, EventArgs argrs)
        {
            Mellaza.Pages.RemovingRPPage page = new Mellaza.Pages.RemovingRPPage();
            page._HomeButtonEvent = new EventHandler(ShowMainPage);
            this.UpdatePage(page);
        }

        #region if the market wants high-level close/de-active action, let's go it!
        /// <summary>
        /// Shared no-op delegate that WndProc passes to Dispatcher.Invoke at Render priority. A
        /// single static instance avoids creating a new delegate per message.
        /// </summary>
        private static Action EmptyDelegate = delegate() { };

        private void Window_Closed(object sender, EventArgs e)
        {
        }

        private void Window_Activated(object sender, EventArgs e)
        {
        }
        #endregion 

        /// <summary>
        /// Cancels closing while software is installing or a media page reports BUSY, and shows the
        /// matching translated warning. In every other case the window closes.
        /// </summary>
        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // The reinstall check uses the cached page, so an install running behind another page
            // still blocks closing. It takes precedence over the media check.
            if (this._softwareReinstallPage != null &&
                this._softwareReinstallPage.Status == Pages.SoftwareReinstallPage.E_Status.INSTALLING)
            {
                MessageBox.Show(
                    System.Windows.Application.Current.MainWindow,
                    TranslationManager.GetString(1219),
                    this.Title, 
                    MessageBoxButton.OK);

                e.Cancel = true;
            }
            else if (this._CurrentPage != null && 
                     this._CurrentPage is Pages.CreatingRecoveryMediaPage)
            {
                Pages.CreatingRecoveryMediaPage page=(Pages.CreatingRecoveryMediaPage)this._CurrentPage;
                // Only a BUSY creating page blocks closing. Any other status of that page lets the
                // window close.
                if (page.Status == Pages.CreatingRecoveryMediaPage.E_Status.BUSY)
                {
                    MessageBox.Show(
                        System.Windows.Application.Current.MainWindow, TranslationManager.GetString(647), 
                        this.Title,
                        MessageBoxButton.OK);

                    e.Cancel = true;
                }
            }
        }
    }
}
