using System.Windows.Controls;

namespace TSCAN_Manager.Controls
{
    /// <summary>
    /// Interaction logic for RelayControl.xaml
    /// </summary>
    public partial class RelayControl : UserControl
    {
        /// <summary>
        /// Caption with a combo box; its items are supplied outside this class.
        /// </summary>
        public RelayControl()
        {
            InitializeComponent();
        }
    }
}
