using System.Windows;
using System.Windows.Controls;

namespace TSCAN_Manager.Controls
{
    /// <summary>
    /// Interaction logic for IPAddressPanel.xaml
    /// </summary>
    public partial class IPAddressPanel : UserControl
    {
        /// <summary>
        /// Caption plus four text boxes of up to three characters, one per octet.
        /// </summary>
        public IPAddressPanel()
        {
            InitializeComponent();
        }
    }
}
