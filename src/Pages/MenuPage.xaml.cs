using System;
using System.Windows.Controls;
using Mellaza.Units;

namespace Mellaza.Pages
{
    public partial class MenuPage : UserControl
    {
        public EventHandler SoftwareReinstallEvent = null;
        public EventHandler RecoveryDiscCreationEvent = null;
        public EventHandler _SystemRecoveryEvent = null;
        public EventHandler _RemoveRPEvent = null;

        public MenuPage()
        {
            InitializeComponent();
        }
    }
}
