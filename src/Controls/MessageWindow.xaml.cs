using System.Windows.Controls;

namespace Mellaza.Controls
{
    public partial class MessageWindow : UserControl
    {
        public MessageWindow()
        {
            // InitializeComponent builds the elements declared in the XAML, so no named element
            // exists before this call.
            InitializeComponent();
        }
    }
}
