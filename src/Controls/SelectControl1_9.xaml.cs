using System.Windows.Controls;

namespace TSCAN_Manager.Controls
{
    /// <summary>
    /// Interaction logic for SelectControl1_9.xaml
    /// </summary>
    public partial class SelectControl1_9 : UserControl
    {
        /// <summary>
        /// Caption with a combo box; nothing here limits the items to 1–9.
        /// </summary>
        public SelectControl1_9()
        {
            InitializeComponent();
        }
    }
}
