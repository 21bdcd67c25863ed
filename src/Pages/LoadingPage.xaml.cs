using System;
using System.Windows.Controls;
using Mellaza.Units;

namespace Mellaza.Pages
{
    public partial class LoadingPage : UserControl
    {
        public string Title = "";
        public EventHandler StopAction = null;

        public LoadingPage()
        {
            InitializeComponent();
        }

        public void Stop()
        {
            throw new NotImplementedException();
        }
    }
}
