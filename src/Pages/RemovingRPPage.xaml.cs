using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using Mellaza.Units;

namespace Mellaza.Pages
{
    public partial class RemovingRPPage : UserControl
    {
        /// <summary>
        /// Set by the host. Home stays disabled until the removal has finished.
        /// </summary>
        public EventHandler _HomeButtonEvent = null;

        public RemovingRPPage()
        {
            LogManager.LogMsg(LogManager.E_LEVEL.DEBUG, string.Format("  RemovingRPPage - Start"));
            InitializeComponent();

            _HomeButton.Content = TranslationManager.GetString(600);
            _Subtitle.Text = TranslationManager.GetString(800);
            _Status.Text = TranslationManager.GetString(804);
        }

        /// <summary>
        /// Starts the removal once the page is shown. The worker was started on the UI thread, so
        /// its completion comes back there.
        /// </summary>
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            BackgroundWorker worker = new BackgroundWorker();
            worker.DoWork += new DoWorkEventHandler(Director.Worker_RemoveRecoveryPartition);
            worker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(worker_RunWorkerCompleted);
            worker.RunWorkerAsync();
        }

        /// <summary>
        /// The worker logs the failure of each step itself and goes on; only an error that escapes
        /// it gets the failure text.
        /// </summary>
        private void worker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            if (e.Error != null)
            {
                LogManager.LogException("RemovingRPPage.worker_RunWorkerCompleted", e.Error);
                _Status.Text = TranslationManager.GetString(806);
            }
            else
            {
                _Status.Text = TranslationManager.GetString(805);
            }
            _Progress.Visibility = Visibility.Collapsed;
            _HomeButton.IsEnabled = true;
        }

        private void _HomeButton_Click(object sender, RoutedEventArgs e)
        {
            if (_HomeButtonEvent != null)
            {
                // Queued rather than called directly; both arguments arrive as null.
                this.Dispatcher.BeginInvoke(_HomeButtonEvent, new object[2]);
            }
        }
    }
}
