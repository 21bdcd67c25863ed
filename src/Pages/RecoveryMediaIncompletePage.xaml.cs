/*
 * Shows that an earlier media set is incomplete, with texts from TranslationManager set in the
 * constructor. Home and Continue each queue the host's handler from their field on the UI thread,
 * so the click handler returns before the host swaps the page.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Mellaza.Units;

namespace Mellaza.Pages
{
    public partial class RecoveryMediaIncompletePage : UserControl
    {
        /// <summary>
        /// The host sets these and they are read at click time. A null field leaves its button
        /// doing nothing.
        /// </summary>
        public EventHandler _HomeButtonEvent = null;
        public EventHandler _ContinueButtonEvent = null;

        /// <summary>
        /// Says that an earlier media set is incomplete; Continue resumes it with its next disc.
        /// </summary>
        public RecoveryMediaIncompletePage()
        {
            LogManager.LogMsg(LogManager.E_LEVEL.DEBUG, string.Format("  RecoveryMediaIncompletePage - Start"));
            InitializeComponent();

            _HomeButton.Content = TranslationManager.GetString(600);
            _Subtitle.Text = TranslationManager.GetString(601);
            _Para01.Text = TranslationManager.GetString(637);
            _continueButton.Content = TranslationManager.GetString(604);
        }

        private void _continueButton_Click(object sender, RoutedEventArgs e)
        {
            if (_ContinueButtonEvent != null)
            {
                // Both arguments to the handler arrive as null.
                Dispatcher.BeginInvoke(_ContinueButtonEvent, new object[2]);
            }
        }

        private void _HomeButton_Click(object sender, RoutedEventArgs e)
        {
            if (_HomeButtonEvent != null)
            {
                Dispatcher.BeginInvoke(_HomeButtonEvent, new object[2]);
            }
        }
    }
}
