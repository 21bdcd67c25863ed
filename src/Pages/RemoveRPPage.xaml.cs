using System;
using System.Windows.Controls;
using Mellaza.Units;

namespace Mellaza.Pages
{
    public partial class RemoveRPPage : UserControl
    {
        public EventHandler _ContinueEvent = null;
        public EventHandler _CreateRecvoeryMediaEvent = null;
        public EventHandler _HomeButtonEvent = null;

        public RemoveRPPage(bool isComplete)
        {
            InitializeComponent();
        }
    }
}
