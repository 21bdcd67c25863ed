/*
 * Shows a message page with Home and OK buttons. Its texts come from TranslationManager and the
 * given message, and are set once in the constructor. Each button queues the host's handler from
 * its field on the UI thread, so the click returns before the host acts.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Mellaza.Units;

namespace Mellaza.Pages
{
    public partial class RecoveryMediaCreatedPage : UserControl
    {
        /// <summary>
        /// The host sets these and they are read at click time, so they may be set after
        /// construction. While a field is null, its button does nothing.
        /// </summary>
        public EventHandler _HomeButtonEvent = null;
        public EventHandler _OKButtonEvent = null;

        /// <summary>
        /// Shows why no recovery media is to be created: message is the text Window1 gives.
        /// </summary>
        public RecoveryMediaCreatedPage(string message)
        {
            LogManager.LogMsg(LogManager.E_LEVEL.DEBUG, string.Format("  RecoveryMediaCreatedPage - Start"));
            InitializeComponent();

            _HomeButton.Content = TranslationManager.GetString(600);
            _Subtitle.Text = TranslationManager.GetString(601);
            _Message.Text = message;
            _OK.Content = TranslationManager.GetString(636);
        }

        private void _OK_Click(object sender, RoutedEventArgs e)
        {
            if (_OKButtonEvent != null)
            {
                // Both arguments to the handler arrive as null.
                Dispatcher.BeginInvoke(_OKButtonEvent, new object[2]);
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
