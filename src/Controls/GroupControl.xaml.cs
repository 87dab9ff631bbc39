using System.Windows.Controls;

namespace TSCAN_Manager.Controls
{
    /// <summary>
    /// Interaction logic for GroupControl.xaml
    /// </summary>
    public partial class GroupControl : UserControl
    {
        /// <summary>
        /// A bold caption only, used as a heading with no input.
        /// </summary>
        public GroupControl()
        {
            InitializeComponent();
        }
    }
}
