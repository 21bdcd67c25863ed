using System;
using System.Windows.Controls;
using Mellaza.Units;

namespace Mellaza.Pages
{
    public partial class PowerCautionPage : UserControl
    {
        public enum CAUTION_MODE { AC_ONLY, BATTERY_ONLY }

        public PowerCautionPage()
        {
            InitializeComponent();
        }

        public void SetCautionMode(CAUTION_MODE mode, byte batteryLifePercent)
        {
            throw new NotImplementedException();
        }
    }
}
