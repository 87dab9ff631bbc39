using System.Windows.Controls;

namespace TSCAN_Manager.Controls
{
    /// <summary>
    /// Interaction logic for TemperatureControl.xaml
    /// </summary>
    public partial class TemperatureControl : UserControl
    {
        /// <summary>
        /// Caption plus degrees and decimal combo boxes; there is no sign choice.
        /// </summary>
        public TemperatureControl()
        {
            InitializeComponent();
        }
    }
}
