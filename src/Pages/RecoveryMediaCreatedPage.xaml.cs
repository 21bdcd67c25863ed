using System;
using System.Windows.Controls;
using Mellaza.Units;

namespace Mellaza.Pages
{
    public partial class RecoveryMediaCreatedPage : UserControl
    {
        public EventHandler _HomeButtonEvent = null;
        public EventHandler _OKButtonEvent = null;

        public RecoveryMediaCreatedPage(string message)
        {
            InitializeComponent();
        }
    }
}
