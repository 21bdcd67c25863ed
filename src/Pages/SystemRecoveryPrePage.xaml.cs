/*
 * Shows a confirmation screen ahead of system recovery, filling its labels with translated strings
 * when constructed and passing clicks on its three buttons to handlers the hosting code assigns.
 * Each handler is queued on the dispatcher rather than called directly.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;

namespace Mellaza.Pages
{
    public partial class SystemRecoveryPrePage : UserControl
    {
        /// <summary>
        /// Set by the host; while a field is null, clicks on that button do nothing.
        /// </summary>
        public EventHandler _HomeButtonEvent = null;
		public EventHandler _OkButtonEvent = null;
        public EventHandler _CancelButtonEvent = null;

        public SystemRecoveryPrePage()
        {
			LogManager.LogMsg(LogManager.E_LEVEL.DEBUG, string.Format("  SystemRecoveryPrePage - Start"));
            // Must run before the text assignments, since it creates the named elements they use.
            InitializeComponent();

			_HomeButton.Content = TranslationManager.GetString(600);

			_Subtitle.Text = TranslationManager.GetString(706);
			_Para01.Text = TranslationManager.GetString(752);
			_Description.Text = TranslationManager.GetString(742);

			_OK.Content = TranslationManager.GetString(729);
            _Cancel.Content = TranslationManager.GetString(730);
        }

		private void _OK_Click(object sender, RoutedEventArgs e)
		{
            if (_OkButtonEvent != null)
			{
				// The two-element array passes null sender and null event arguments; BeginInvoke
				// queues the handler to run after this click handler returns.
				this.Dispatcher.BeginInvoke(_OkButtonEvent, new object[2]);
			}
		}

		private void _Cancel_Click(object sender, RoutedEventArgs e)
		{
            if (_CancelButtonEvent != null)
            {
                this.Dispatcher.BeginInvoke(_CancelButtonEvent, new object[2]);
            }
		}

		private void _HomeButton_Click(object sender, System.Windows.RoutedEventArgs e)
		{
            if (_HomeButtonEvent != null)
            {
                this.Dispatcher.BeginInvoke(_HomeButtonEvent, new object[2]);
            }
		}
    }
}
