/*
 * WPF user control code-behind; the constructor only builds the layout defined in its XAML.
 */
using System.Windows.Controls;

namespace TSCAN_Manager.Controls
{
    public partial class IntegerControl4Dig : UserControl
    {
        public IntegerControl4Dig()
        {
            InitializeComponent();
        }
    }
}
