using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Mellaza.Units;

namespace Mellaza.Pages
{
    public partial class SoftwareReinstallPage : UserControl
    {
        public enum E_Status { IDLE, INSTALLING }

        /// <summary>
        /// Set by the host right after construction. _CompleteProcessPendingItem is invoked when
        /// the software list has been read, PostInstallComplete with a string message when the
        /// checked entries have been installed.
        /// </summary>
        public EventHandler HomeButtonAction = null;
        public EventHandler PostInstallComplete = null;
        public EventHandler _CompleteProcessPendingItem = null;
        public bool isActived = false;
        public int SoftwareCount = 0;
        public E_Status Status = E_Status.IDLE;

        private Queue<SoftwareEntry> _installQueue = new Queue<SoftwareEntry>();
        private List<string> _installedTitles = new List<string>();
        private List<string> _failedTitles = new List<string>();

        public SoftwareReinstallPage()
        {
            LogManager.LogMsg(LogManager.E_LEVEL.DEBUG, string.Format("  SoftwareReinstallPage - Start"));
            InitializeComponent();

            _HomeButton.Content = TranslationManager.GetString(600);
            _Subtitle.Text = TranslationManager.GetString(1202);
            _Description.Text = TranslationManager.GetString(1203);
            _InstallButton.Content = TranslationManager.GetString(1204);
            _InstallButton.IsEnabled = false;

            // The list is read in the background. Its completion is delivered on the UI thread
            // after the constructor's caller has returned, so the host's handlers are set by then.
            BackgroundWorker worker = new BackgroundWorker();
            worker.DoWork += new DoWorkEventHandler(Director.Worker_QuerySoftware);
            worker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(QueryWorker_RunWorkerCompleted);
            worker.RunWorkerAsync();
        }

        /// <summary>
        /// Adds a check box for each entry that has a description file; SoftwareCount is their
        /// number.
        /// </summary>
        private void QueryWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            List<SoftwareEntry> swList = (List<SoftwareEntry>)e.Result;
            foreach (SoftwareEntry entry in swList)
            {
                if (entry.CvaPathName == "")
                {
                    continue;
                }

                CheckBox box = new CheckBox();
                box.Content = entry.Title;
                box.Tag = entry;
                box.Margin = new Thickness(0, 0, 0, 6);
                box.Checked += new RoutedEventHandler(SoftwareCheckBox_Changed);
                box.Unchecked += new RoutedEventHandler(SoftwareCheckBox_Changed);
                _SoftwareList.Children.Add(box);
            }
            SoftwareCount = _SoftwareList.Children.Count;
            LogManager.LogMsg(LogManager.E_LEVEL.DEBUG, string.Format("  SoftwareReinstallPage - {0} software listed", SoftwareCount));

            if (_CompleteProcessPendingItem != null)
            {
                Dispatcher.BeginInvoke(_CompleteProcessPendingItem, new object[2]);
            }
        }

        private void SoftwareCheckBox_Changed(object sender, RoutedEventArgs e)
        {
            _InstallButton.IsEnabled = (GetCheckedEntries().Count > 0);
        }

        private List<SoftwareEntry> GetCheckedEntries()
        {
            List<SoftwareEntry> entries = new List<SoftwareEntry>();
            foreach (CheckBox box in _SoftwareList.Children)
            {
                if (box.IsChecked == true)
                {
                    entries.Add((SoftwareEntry)box.Tag);
                }
            }
            return entries;
        }

        /// <summary>
        /// Installs the checked entries one after another. Home, the list and Install stay
        /// disabled, and Status stays INSTALLING, until the last one has finished.
        /// </summary>
        private void _InstallButton_Click(object sender, RoutedEventArgs e)
        {
            _installQueue = new Queue<SoftwareEntry>(GetCheckedEntries());
            _installedTitles.Clear();
            _failedTitles.Clear();

            Status = E_Status.INSTALLING;
            _HomeButton.IsEnabled = false;
            _InstallButton.IsEnabled = false;
            _SoftwareList.IsEnabled = false;
            InstallNext();
        }

        private void InstallNext()
        {
            if (_installQueue.Count > 0)
            {
                SoftwareEntry entry = _installQueue.Peek();
                _StatusText.Text = TranslationManager.GetString(1205).Replace("00", entry.Title);

                BackgroundWorker worker = new BackgroundWorker();
                worker.DoWork += new DoWorkEventHandler(Director.Worker_InstallSoftware);
                worker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(InstallWorker_RunWorkerCompleted);
                worker.RunWorkerAsync(entry);
                return;
            }

            StringBuilder sb = new StringBuilder();
            if (_installedTitles.Count > 0)
            {
                sb.AppendLine(TranslationManager.GetString(1206));
                sb.AppendLine(string.Join(Environment.NewLine, _installedTitles));
                sb.AppendLine();
            }
            if (_failedTitles.Count > 0)
            {
                sb.AppendLine(TranslationManager.GetString(1207));
                sb.AppendLine(string.Join(Environment.NewLine, _failedTitles));
            }

            _StatusText.Text = "";
            _HomeButton.IsEnabled = true;
            _InstallButton.IsEnabled = true;
            _SoftwareList.IsEnabled = true;
            Status = E_Status.IDLE;

            if (PostInstallComplete != null)
            {
                Dispatcher.BeginInvoke(PostInstallComplete, new object[] { sb.ToString().Trim(), null });
            }
        }

        /// <summary>
        /// e.Result is the installer's return code; 0 is a success.
        /// </summary>
        private void InstallWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            SoftwareEntry entry = _installQueue.Dequeue();
            if ((int)e.Result == 0)
            {
                _installedTitles.Add(entry.Title);
            }
            else
            {
                _failedTitles.Add(entry.Title);
            }
            InstallNext();
        }

        private void _HomeButton_Click(object sender, RoutedEventArgs e)
        {
            if (HomeButtonAction != null)
            {
                Dispatcher.BeginInvoke(HomeButtonAction, new object[2]);
            }
        }

        /// <summary>
        /// Ctrl+Shift+R writes the software component report to the user's documents folder,
        /// with the report's own confirmation and Explorer prompts.
        /// </summary>
        private void UserControl_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.R && Keyboard.Modifiers == (ModifierKeys.Control | ModifierKeys.Shift))
            {
                e.Handled = true;
                string reportPathName = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments), "SwReinstallReport.csv");
                Director.GenerateSwReinstallReport(reportPathName, false);
            }
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            isActived = true;
            // Takes keyboard focus, so the report's key gesture reaches the page before anything
            // in it has been clicked.
            Focus();
        }

        private void UserControl_Unloaded(object sender, RoutedEventArgs e)
        {
            isActived = false;
        }
    }
}
