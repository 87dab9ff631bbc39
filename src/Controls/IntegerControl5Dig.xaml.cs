using System.Windows.Controls;

namespace TSCAN_Manager.Controls
{
    /// <summary>
    /// Interaction logic for IntegerControl5Dig.xaml
    /// </summary>
    public partial class IntegerControl5Dig : UserControl
    {
        /// <summary>
        /// Caption and a text box capped at five characters; no digit filtering happens here.
        /// </summary>
        public IntegerControl5Dig()
        {
            InitializeComponent();
        }
    }
}
