using System.Windows.Controls;

namespace TSCAN_Manager.Controls
{
	/// <summary>
	/// Logica di interazione per Powered.xaml
	/// </summary>
	public partial class Powered : UserControl
	{
		/// <summary>
		/// Shows a fixed content panel with no logic.
		/// </summary>
		public Powered()
		{
			this.InitializeComponent();
		}
	}
}
