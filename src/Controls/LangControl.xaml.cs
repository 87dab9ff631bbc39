using System.Windows.Controls;

namespace TSCAN_Manager.Controls
{
    /// <summary>
    /// Interaction logic for LangControl.xaml
    /// </summary>
    public partial class LangControl : UserControl
    {
        /// <summary>
        /// Caption with the SystemLanguage combo box; the items come from outside.
        /// </summary>
        public LangControl()
        {
            InitializeComponent();
        }
    }
}
