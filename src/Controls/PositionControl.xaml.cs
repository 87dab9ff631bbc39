using System.Windows.Controls;

namespace TSCAN_Manager.Controls
{
    /// <summary>
    /// Interaction logic for PositionControl.xaml
    /// </summary>
    public partial class PositionControl : UserControl
    {
        /// <summary>
        /// Caption with a combo box; its choices are filled in from outside.
        /// </summary>
        public PositionControl()
        {
            InitializeComponent();
        }
    }
}
