using System.Windows;
using System.Windows.Controls;

namespace TSCAN_Manager.Controls
{
    /// <summary>
    /// Lógica de interacción para BoolControl.xaml
    /// </summary>
    public partial class BoolControl : UserControl
    {
        
        /// <summary>
        /// Label on the left, switch sized to its content on the right; no properties exposed.
        /// </summary>
        public BoolControl()
        {
            InitializeComponent();
        }

       
    }
}
