/*
 * Shows a warning page whose continue button stays disabled until the acknowledgement checkbox is
 * ticked, and fills its texts from translation lookups when loaded. Both button clicks go to the
 * host through the two public handlers, queued on the dispatcher, and a handler left unassigned
 * makes its button do nothing.
 */
using System;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media.Animation;
using BurnLibrary;
using System.Data;
using System.Windows.Threading;
using System.Windows.Ink;


namespace Mellaza.Pages
{
    public partial class UcrdPreWarningPage : UserControl
    {
        /// <summary>
        /// Assigned by the host; it is invoked with a null sender and null event args.
        /// </summary>
        public EventHandler _postContinue;
        public EventHandler _HomeButtonEvent;

        public UcrdPreWarningPage()
        {
            LogManager.LogMsg(LogManager.E_LEVEL.DEBUG, String.Format("  UcrdPreWarningPage - Start"));
            InitializeComponent();
            // Starting disabled means continuing requires the checkbox, whose handlers below
            // toggle this flag.
            _continueButton.IsEnabled = false;
        }

        private void _allowCheckbox_Checked(object sender, RoutedEventArgs e)
        {
            _continueButton.IsEnabled = true;
        }

        private void _allowCheckbox_Unchecked(object sender, RoutedEventArgs e)
        {
            _continueButton.IsEnabled = false;
        }

        private void _continueButton_Click(object sender, RoutedEventArgs e)
        {
            if(_postContinue != null)
            {
                // BeginInvoke queues the call, so this click handler returns before the host runs;
                // the two-element array supplies a null sender and null EventArgs.
                Dispatcher.BeginInvoke(_postContinue, new object[2]);
            }
        }

        private void _HomeButton_Click(object sender, RoutedEventArgs e)
        {
            if (_HomeButtonEvent != null)
            {
                Dispatcher.BeginInvoke(_HomeButtonEvent, new object[2]);
            }
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            _HomeButton.Content = TranslationManager.GetString(600);
            _Subtitle.Text = TranslationManager.GetString(601);
            string para = TranslationManager.GetString(602);
            string search = TranslationManager.GetString(645);
            // Each "00" becomes the highlight text, so the split below cuts there too: "Press 00
            // now" with search "OK" gives "Press OK now", then pieces "Press " and " now",
            // rendered as a run, bold "OK", and a run.
            para = para.Replace("00", search);
            // StringSplitOptions.None keeps empty pieces, so adjacent or edge occurrences still
            // each get their own bold entry.
            string[] words = para.Split(new string[] { search }, StringSplitOptions.None);
            _Para01.Inlines.Clear();
            _Para01.Inlines.Add(new Run(words[0]));
            for (int i = 1; i < words.Length; i++)
            {
                Bold wordRun = new Bold();
                wordRun.Inlines.Add(search);
                _Para01.Inlines.Add(wordRun);
                _Para01.Inlines.Add(new Run(words[i]));
            }
            _allowText.Text = TranslationManager.GetString(603);
            _continueButton.Content = TranslationManager.GetString(604);
        }
    }
}
