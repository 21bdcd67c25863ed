using System;
using System.Windows.Controls;
using Mellaza.Units;

namespace Mellaza.Pages
{
    public partial class RemovingRPPage : UserControl
    {
        public EventHandler _HomeButtonEvent = null;

        public RemovingRPPage()
        {
            InitializeComponent();
        }
    }
}
