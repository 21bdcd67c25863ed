using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using Mellaza.Units;

namespace Mellaza.Pages
{
    public partial class MenuPage : UserControl
    {
        /// <summary>
        /// Set by the host after the page is built, so they are read at click time. While a field
        /// is null, its button does nothing.
        /// </summary>
        public EventHandler SoftwareReinstallEvent = null;
        public EventHandler RecoveryDiscCreationEvent = null;
        public EventHandler _SystemRecoveryEvent = null;
        public EventHandler _RemoveRPEvent = null;

        public MenuPage()
        {
            LogManager.LogMsg(LogManager.E_LEVEL.DEBUG, string.Format("  MenuPage - Start"));
            InitializeComponent();

            _SystemRecovery.Content = TranslationManager.GetString(1);
            _MSSystemRestore.Content = TranslationManager.GetString(2);
            _MSBackupAndRestore.Content = TranslationManager.GetString(3);
            _SoftwareReinstall.Content = TranslationManager.GetString(4);
            _CreateRecoveryMedia.Content = TranslationManager.GetString(5);
            _RemoveRP.Content = TranslationManager.GetString(6);
            _ComputerCheckup.Content = TranslationManager.GetString(7);
            _GetAssistance.Content = TranslationManager.GetString(8);
            _Contact.Content = TranslationManager.GetString(9);
        }

        #region Checks
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            EnableByCheck(new DoWorkEventHandler(Director.Worker_IsSystemRecoveryEnabled), _SystemRecovery, _SystemRecoveryReason);
            EnableByCheck(new DoWorkEventHandler(Director.Worker_IsMSSystemRestoreEnabled), _MSSystemRestore, _MSSystemRestoreReason);
            EnableByCheck(new DoWorkEventHandler(Director.Worker_IsMSBackupAndRestoreEnabled), _MSBackupAndRestore, _MSBackupAndRestoreReason);
            EnableByCheck(new DoWorkEventHandler(Director.Worker_IsSoftwareReinstallEnabled), _SoftwareReinstall, _SoftwareReinstallReason);
            EnableByCheck(new DoWorkEventHandler(Director.Worker_IsCreateRecoveryMediaEnabled), _CreateRecoveryMedia, _CreateRecoveryMediaReason);
            EnableByCheck(new DoWorkEventHandler(Director.Worker_IsRemoveRPEnabled), _RemoveRP, _RemoveRPReason);
            EnableByCheck(new DoWorkEventHandler(Director.Worker_IsComputerCheckupEnabled), _ComputerCheckup, _ComputerCheckupReason);
            EnableByCheck(new DoWorkEventHandler(Director.Worker_IsGetAssistanceEnabled), _GetAssistance, _GetAssistanceReason);
            EnableByCheck(new DoWorkEventHandler(Director.Worker_IsContactInfoEnabled), _Contact, _ContactReason);

            ShowByCheck(new DoWorkEventHandler(Director.Worker_IsGetAssistanceShowing), _GetAssistance);
            ShowByCheck(new DoWorkEventHandler(Director.Worker_IsContactInfoShowing), _Contact);
        }

        /// <summary>
        /// Disables the button and runs its check on a background worker. The result, a bool or a
        /// TestResultInfo, comes back on the UI thread and enables the button when it passes; a
        /// failed TestResultInfo with a Reason shows that Reason below the button. A check that
        /// throws is logged and leaves the button disabled.
        /// </summary>
        private void EnableByCheck(DoWorkEventHandler check, Button button, TextBlock reason)
        {
            button.IsEnabled = false;

            BackgroundWorker worker = new BackgroundWorker();
            worker.DoWork += check;
            worker.RunWorkerCompleted += delegate(object sender, RunWorkerCompletedEventArgs e)
            {
                if (e.Error != null)
                {
                    LogManager.LogException(string.Format("MenuPage.{0}", check.Method.Name), e.Error);
                    return;
                }

                TestResultInfo result = e.Result as TestResultInfo;
                if (result == null)
                {
                    button.IsEnabled = (bool)e.Result;
                    return;
                }

                button.IsEnabled = result.IsPassed;
                if (!result.IsPassed && !string.IsNullOrEmpty(result.Reason))
                {
                    reason.Text = result.Reason;
                    reason.Visibility = Visibility.Visible;
                }
            };
            worker.RunWorkerAsync();
        }

        /// <summary>
        /// Runs a bool check on a background worker that shows or collapses the button. The button
        /// starts collapsed, and stays so when the check throws.
        /// </summary>
        private void ShowByCheck(DoWorkEventHandler check, Button button)
        {
            BackgroundWorker worker = new BackgroundWorker();
            worker.DoWork += check;
            worker.RunWorkerCompleted += delegate(object sender, RunWorkerCompletedEventArgs e)
            {
                if (e.Error != null)
                {
                    LogManager.LogException(string.Format("MenuPage.{0}", check.Method.Name), e.Error);
                    return;
                }

                button.Visibility = (bool)e.Result ? Visibility.Visible : Visibility.Collapsed;
            };
            worker.RunWorkerAsync();
        }
        #endregion

        #region Buttons
        /// <summary>
        /// Queued rather than called directly, so the click handler returns before the host swaps
        /// the page; both arguments arrive as null.
        /// </summary>
        private void QueueEvent(EventHandler handler)
        {
            if (handler != null)
            {
                Dispatcher.BeginInvoke(handler, new object[2]);
            }
        }

        /// <summary>
        /// Starts an outside tool through Director without waiting for it.
        /// </summary>
        private void RunTool(DoWorkEventHandler tool)
        {
            BackgroundWorker worker = new BackgroundWorker();
            worker.DoWork += tool;
            worker.RunWorkerAsync();
        }

        private void _SystemRecovery_Click(object sender, RoutedEventArgs e)
        {
            QueueEvent(_SystemRecoveryEvent);
        }

        private void _MSSystemRestore_Click(object sender, RoutedEventArgs e)
        {
            RunTool(new DoWorkEventHandler(Director.Worker_RunMSSystemRecovery));
        }

        private void _MSBackupAndRestore_Click(object sender, RoutedEventArgs e)
        {
            RunTool(new DoWorkEventHandler(Director.Worker_RunMSBackupAndRestore));
        }

        private void _SoftwareReinstall_Click(object sender, RoutedEventArgs e)
        {
            QueueEvent(SoftwareReinstallEvent);
        }

        private void _CreateRecoveryMedia_Click(object sender, RoutedEventArgs e)
        {
            QueueEvent(RecoveryDiscCreationEvent);
        }

        private void _RemoveRP_Click(object sender, RoutedEventArgs e)
        {
            QueueEvent(_RemoveRPEvent);
        }

        private void _ComputerCheckup_Click(object sender, RoutedEventArgs e)
        {
            RunTool(new DoWorkEventHandler(Director.Worker_RunComputerCheckup));
        }

        private void _GetAssistance_Click(object sender, RoutedEventArgs e)
        {
            RunTool(new DoWorkEventHandler(Director.Worker_RunHPGetAssistance));
        }

        private void _Contact_Click(object sender, RoutedEventArgs e)
        {
            RunTool(new DoWorkEventHandler(Director.Worker_OpenContactHPWebsite));
        }
        #endregion
    }
}
