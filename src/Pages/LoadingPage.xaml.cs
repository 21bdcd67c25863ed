using System;
using System.Windows;
using System.Windows.Controls;
using Mellaza.Units;

namespace Mellaza.Pages
{
    public partial class LoadingPage : UserControl
    {
        /// <summary>
        /// Set by the host after construction; shown when the page is loaded.
        /// </summary>
        public string Title = "";
        public EventHandler StopAction = null;

        public LoadingPage()
        {
            LogManager.LogMsg(LogManager.E_LEVEL.DEBUG, string.Format("  LoadingPage - Start"));
            InitializeComponent();
        }

        /// <summary>
        /// Ends the wait: StopAction is queued on the UI thread, so the host swaps the page after
        /// the caller returns. Both arguments arrive as null.
        /// </summary>
        public void Stop()
        {
            if (StopAction != null)
            {
                Dispatcher.BeginInvoke(StopAction, new object[2]);
            }
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            _Title.Text = Title;
        }
    }
}
