/*
 * Shows one device's temperature in a small panel. Three WPF bindings tie the label text, the unit
 * label and the shape fill to properties of the given DeviceInfo, and a change handler on the same
 * object shows or hides the temperature label according to TempStatus.
 */
using System.ComponentModel;
using System.Windows.Controls;
using TSCAN_Manager.Model;

namespace TSCAN_Manager.Controls
{
	/// <summary>
	/// Logica di interazione per TinyDevicePanel.xaml
	/// </summary>
	public partial class TinyDevicePanel : UserControl
	{
        private DeviceInfo deviceInfo;
        
        public TinyDevicePanel(DeviceInfo deviceInfo)
		{
            this.deviceInfo = deviceInfo;
            this.deviceInfo.PropertyChanged += new PropertyChangedEventHandler(deviceInfo_PropertyChanged);
			this.InitializeComponent();
            this.SetBinding();
		}

        private void deviceInfo_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Any property change re-checks the status, not only a TempStatus change. Status 0 or
            // 4 hides the label and any other value shows it. Hidden still keeps the label's
            // layout space, unlike Collapsed.
            if (deviceInfo.TempStatus == 0 || deviceInfo.TempStatus==4)
            {
                this.TemperatureLabel.Visibility = System.Windows.Visibility.Hidden;
            }
            else this.TemperatureLabel.Visibility = System.Windows.Visibility.Visible;
        }

        public DeviceInfo DeviceInfo
        {
            get { return this.deviceInfo; }
        }

        private void SetBinding()
        {
            // Each binding reads from the DeviceInfo passed to the constructor as its explicit
            // Source rather than from DataContext.
            System.Windows.Data.Binding bind = new System.Windows.Data.Binding("STemperature");
            bind.Source = this.deviceInfo;
            this.TemperatureLabel.SetBinding(ContentProperty, bind);
            bind = new System.Windows.Data.Binding("SF_C");
            bind.Source = this.deviceInfo;
            this.C_F.SetBinding(ContentProperty, bind);
            bind = new System.Windows.Data.Binding("BrushColor");
            bind.Source = this.deviceInfo;
            this.TemperatureDisplay.SetBinding(System.Windows.Shapes.Shape.FillProperty, bind);
        }

	}
}
