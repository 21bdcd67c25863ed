using System;
using System.Windows;
using System.Windows.Controls;
using Mellaza.Units;

namespace Mellaza.Pages
{
    public partial class PowerCautionPage : UserControl
    {
        public enum CAUTION_MODE { AC_ONLY, BATTERY_ONLY }

        public PowerCautionPage()
        {
            LogManager.LogMsg(LogManager.E_LEVEL.DEBUG, string.Format("  PowerCautionPage - Start"));
            InitializeComponent();
        }

        /// <summary>
        /// Shows the caution for the mode: AC_ONLY asks for the AC adapter, BATTERY_ONLY also
        /// gives the battery's percentage in place of the "00" in its text. The host shows and
        /// hides the blocking area itself.
        /// </summary>
        public void SetCautionMode(CAUTION_MODE mode, byte batteryLifePercent)
        {
            if (mode == CAUTION_MODE.BATTERY_ONLY)
            {
                _CautionText.Text = TranslationManager.GetString(34).Replace("00", batteryLifePercent.ToString());
            }
            else
            {
                _CautionText.Text = TranslationManager.GetString(33);
            }
            LayoutRoot.Visibility = Visibility.Visible;
        }
    }
}
