using System;
using System.Windows.Controls;
using Mellaza.Units;

namespace Mellaza.Pages
{
    public partial class RequestMediaPage : UserControl
    {
        public EventHandler _HomeButtonEvent = null;
        public EventHandler _CancelInsertedMediaEvent = null;
        public EventHandler _ContinueWithInsertedMediaEvent = null;

        public RequestMediaPage()
        {
            InitializeComponent();
        }

        public void MediaArriveEvent(object obj, EventArgs args)
        {
            throw new NotImplementedException();
        }

        public void DeviceChanged()
        {
            throw new NotImplementedException();
        }
    }
}
