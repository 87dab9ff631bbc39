using System.Windows;
using System.Windows.Controls;

namespace TSCAN_Manager.Controls
{
    /// <summary>
    /// Lógica de interacción para StringControl.xaml
    /// </summary>
    public partial class StringControl : UserControl
    {
        
        /// <summary>
        /// Label and text box split the width equally; no properties exposed.
        /// </summary>
        public StringControl()
        {
            InitializeComponent();
        }

    }
}
