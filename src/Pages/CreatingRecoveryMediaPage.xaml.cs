using System;
using System.Windows.Controls;
using Mellaza.Units;

namespace Mellaza.Pages
{
    public partial class CreatingRecoveryMediaPage : UserControl
    {
        public enum E_Status { IDLE, BUSY }

        public EventHandler HomeButtonEvent = null;
        public EventHandler CancelButtonEvent = null;
        public EventHandler _PostCompleteEvent = null;
        public EventHandler WaitForDiscEvent = null;
        public E_Status Status = E_Status.IDLE;

        public CreatingRecoveryMediaPage(string driveLetter, RecoveryMediaRequirement requirement, int startNumber)
        {
            InitializeComponent();
        }

        public void MediaArriveEvent(object obj, EventArgs args)
        {
            throw new NotImplementedException();
        }

        public void WaitForMedia(object obj, EventArgs args)
        {
            throw new NotImplementedException();
        }
    }
}
