using System.Windows.Controls;

namespace TSCAN_Manager.Controls
{
    /// <summary>
    /// Interaction logic for IntegerControl6Dig.xaml
    /// </summary>
    public partial class IntegerControl6Dig : UserControl
    {
        /// <summary>
        /// Caption and a text box capped at six characters; no digit filtering happens here.
        /// </summary>
        public IntegerControl6Dig()
        {
            InitializeComponent();
        }
    }
}
