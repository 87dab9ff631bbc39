/*
 * Shows one device's state in a panel and opens that device's configuration window. Labels, a
 * shape's fill and a range control's value are bound to properties of the given DeviceInfo. Three
 * indicators are shown or hidden in code each time that object raises PropertyChanged. The
 * DeviceConfig built in the constructor is shown by the configuration button and handed
 * OwnerClosing when the control unloads.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using TSCAN_Manager.Business;
using TSCAN_Manager.Model;

namespace TSCAN_Manager.Controls
{
    /// <summary>
    /// Lógica de interacción para DevicePanel.xaml
    /// </summary>
    public partial class DevicePanel : UserControl
    {
        private DeviceInfo deviceInfo;
        private Wi_Fi_Server server;
        /// <summary>
        /// Created once per panel, so every click of the configuration button shows this same
        /// instance.
        /// </summary>
        public DeviceConfig deviceConfig;

        public DevicePanel(DeviceInfo deviceInfo, Wi_Fi_Server server)
        {
            this.deviceInfo = deviceInfo;
            this.server = server;
            deviceConfig = new DeviceConfig(this.deviceInfo, this.server);

            this.deviceInfo.PropertyChanged += deviceInfo_PropertyChanged;
            // SetBinding must run after InitializeComponent, because it uses the named elements
            // that the XAML creates.
            InitializeComponent();

            SetBinding();
        }

        private void deviceInfo_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {

            // The handler ignores which property changed and recomputes all three indicators each
            // time, so they keep their XAML defaults until the first event. A TempStatus of 0 or 4
            // hides the temperature label, and any other value shows it.
            if (deviceInfo.TempStatus == 0 || deviceInfo.TempStatus == 4)
                TemperatureLabel.Visibility = Visibility.Hidden;
            else
                TemperatureLabel.Visibility = Visibility.Visible;

            // At or below 6.5 the low-battery mark shows: 6.5 shows it and 6.6 hides it.
            if (deviceInfo.BatteryLvl <= 6.5M)
                Lobat.Visibility = Visibility.Visible;
            else
                Lobat.Visibility = Visibility.Hidden;

            if (deviceInfo.OnCharge)
                Powered.Visibility = Visibility.Visible;
            else
                Powered.Visibility = Visibility.Hidden;
        }

        public DeviceInfo DeviceInfo { get => deviceInfo; }

        private void SetBinding()
        {
            // Temperature lbl <-> Temperature
            Binding bindTemperatureLbl = new Binding("STemperature")
            {
                Source = deviceInfo
            };
            // Each binding sets Source explicitly, so the panel follows deviceInfo whatever its
            // DataContext is.
            BindingOperations.SetBinding(this.TemperatureLabel, ContentProperty, bindTemperatureLbl);

            // Serial lbl <-> Serial
            Binding bindSerialLbl = new Binding("SystemName")
            {
                Source = deviceInfo
            };
            BindingOperations.SetBinding(this.IdSerialNumber, ContentProperty, bindSerialLbl);

            // C/F lbl <-> C/F
            Binding bindC_FLbl = new Binding("SF_C")
            {
                Source = deviceInfo
            };
            BindingOperations.SetBinding(this.C_F, ContentProperty, bindC_FLbl);

            // TemperatureDisplay <-> BrushColor
            Binding bindTemperatureDisplay = new Binding("BrushColor")
            {
                Source = deviceInfo
            };
            BindingOperations.SetBinding(this.TemperatureDisplay, System.Windows.Shapes.Shape.FillProperty, bindTemperatureDisplay);

            //Battery <-> BatteryLvl
            Binding bindLvlBattery = new Binding("BatteryLvl")
            {
                Source = deviceInfo
            };
            // Battery's value tracks BatteryLvl, the same property the low-battery check reads.
            BindingOperations.SetBinding(this.Battery, System.Windows.Controls.Primitives.RangeBase.ValueProperty, bindLvlBattery);
        }

        private void ConfigurationButton_Click(object sender, RoutedEventArgs e)
        {
            deviceConfig.Show();
        }

        private void UserControl_Unloaded(object sender, RoutedEventArgs e)
        {
            // Runs on unload so the configuration window is handed OwnerClosing along with the
            // panel that created it.
            deviceConfig.OwnerClosing();
        }
    }
}
