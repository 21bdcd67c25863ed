using System;
using System.Windows.Controls;
using Mellaza.Units;

namespace Mellaza.Pages
{
    public partial class SoftwareReinstallPage : UserControl
    {
        public enum E_Status { IDLE, INSTALLING }

        public EventHandler HomeButtonAction = null;
        public EventHandler PostInstallComplete = null;
        public EventHandler _CompleteProcessPendingItem = null;
        public bool isActived = false;
        public int SoftwareCount = 0;
        public E_Status Status = E_Status.IDLE;

        public SoftwareReinstallPage()
        {
            InitializeComponent();
        }
    }
}
