using System;
using System.Windows;
using System.Windows.Controls;
using Mellaza.Units;

namespace Mellaza.Pages
{
    public partial class RemoveRPPage : UserControl
    {
        /// <summary>
        /// Set by the host. While a field is null, its button does nothing.
        /// </summary>
        public EventHandler _ContinueEvent = null;
        public EventHandler _CreateRecoveryMediaEvent = null;
        public EventHandler _HomeButtonEvent = null;

        /// <summary>
        /// isComplete tells whether a full set of recovery media has been created. When it has
        /// not, the page says so and offers to create it before the partition is removed.
        /// </summary>
        public RemoveRPPage(bool isComplete)
        {
            LogManager.LogMsg(LogManager.E_LEVEL.DEBUG, string.Format("  RemoveRPPage - Start"));
            InitializeComponent();

            _HomeButton.Content = TranslationManager.GetString(600);
            _Subtitle.Text = TranslationManager.GetString(800);
            _Description.Text = TranslationManager.GetString(801);
            _Incomplete.Text = TranslationManager.GetString(802);
            _CreateRecoveryMedia.Content = TranslationManager.GetString(803);
            _Continue.Content = TranslationManager.GetString(604);

            if (isComplete)
            {
                _Incomplete.Visibility = Visibility.Collapsed;
                _CreateRecoveryMedia.Visibility = Visibility.Collapsed;
            }
        }

        private void _Continue_Click(object sender, RoutedEventArgs e)
        {
            if (_ContinueEvent != null)
            {
                // Queued rather than called directly, so the click handler returns before the host
                // swaps the page; both arguments arrive as null.
                this.Dispatcher.BeginInvoke(_ContinueEvent, new object[2]);
            }
        }

        private void _CreateRecoveryMedia_Click(object sender, RoutedEventArgs e)
        {
            if (_CreateRecoveryMediaEvent != null)
            {
                this.Dispatcher.BeginInvoke(_CreateRecoveryMediaEvent, new object[2]);
            }
        }

        private void _HomeButton_Click(object sender, RoutedEventArgs e)
        {
            if (_HomeButtonEvent != null)
            {
                this.Dispatcher.BeginInvoke(_HomeButtonEvent, new object[2]);
            }
        }
    }
}
