/*
 * Code-behind for a user control whose constructor only loads its XAML-defined layout through
 * InitializeComponent.
 */
using System.Windows.Controls;

namespace TSCAN_Manager.Controls
{
    /// <summary>
    /// Interaction logic for SignedTemperatureControl.xaml
    /// </summary>
    public partial class SignedTemperatureControl : UserControl
    {
        public SignedTemperatureControl()
        {
            InitializeComponent();
        }
    }
}
