using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using TSCAN_Manager.Business;
using TSCAN_Manager.Model;

namespace TSCAN_Manager.Controls
{
    /// <summary>
    /// Reads and uploads the settings of one Wi-Fi device, through Config_Server.
    /// </summary>
    public partial class DeviceConfig : Window
    {
        private DeviceInfo deviceInfo;
        private Config_Server configServer;

        /// <summary>
        /// The window edits the device's own DeviceInfo, so what a read brings also shows in the
        /// device's panel.
        /// </summary>
        public DeviceConfig(DeviceInfo deviceInfo, Wi_Fi_Server server)
        {
            this.deviceInfo = deviceInfo;
            InitializeComponent();
            this.configServer = new Config_Server(this.deviceInfo, this, server);
            DataContext = this.deviceInfo;
            Controls = SettingsList.Build(this.deviceInfo, SettingsPanel);
        }

        public DeviceInfo DeviceInfo { get => deviceInfo; }

        public List<SettingControl> Controls { get; }

        private void ReadButton_Click(object sender, RoutedEventArgs e)
        {
            configServer.ReadConfig();
        }

        private void UploadButton_Click(object sender, RoutedEventArgs e)
        {
            configServer.Upload();
        }

        public void OwnerClosing()
        {
            // Unhooked first, otherwise Window_Closing would cancel this Close.
            this.Closing -= Window_Closing;
            Close();
        }

        /// <summary>
        /// A user close only hides the window so it can be shown again.
        /// </summary>
        private void Window_Closing(object sender, CancelEventArgs e)
        {
            e.Cancel = true;
            this.Hide();
        }
    }
}
