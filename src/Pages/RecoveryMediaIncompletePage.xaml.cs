using System;
using System.Windows.Controls;
using Mellaza.Units;

namespace Mellaza.Pages
{
    public partial class RecoveryMediaIncompletePage : UserControl
    {
        public EventHandler _HomeButtonEvent = null;
        public EventHandler _ContinueButtonEvent = null;

        public RecoveryMediaIncompletePage()
        {
            InitializeComponent();
        }
    }
}
