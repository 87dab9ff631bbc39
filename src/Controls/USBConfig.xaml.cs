using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using TSCAN_Manager.Business;
using TSCAN_Manager.Model;

namespace TSCAN_Manager.Controls
{
    /// <summary>
    /// Reads and uploads the settings of a device on a serial port, through USB_Server.
    /// </summary>
    public partial class USBConfig : Window
    {
        private DeviceInfo deviceInfo;
        private USB_Server usbServer;

        public USBConfig(DeviceList deviceList)
        {
            this.deviceInfo = new DeviceInfo();
            InitializeComponent();
            this.usbServer = new USB_Server(this.deviceInfo, this, deviceList);
            DataContext = this.deviceInfo;
            Controls = SettingsList.Build(this.deviceInfo, SettingsPanel);

            Binding bindPorts = new Binding("ArrayComPortsNames")
            {
                Source = usbServer.USB_Port
            };
            BindingOperations.SetBinding(COM_Selection, ItemsControl.ItemsSourceProperty, bindPorts);
        }

        public List<SettingControl> Controls { get; }

        /// <summary>
        /// The port list is read again each time it opens, so a device plugged in later shows up.
        /// </summary>
        private void COM_Selection_DropDownOpened(object sender, EventArgs e)
        {
            usbServer.USB_Port.getPortsNames();
        }

        private void USB_Connect_Click(object sender, RoutedEventArgs e)
        {
            usbServer.USB_Connect();
        }

        private void UploadButton_Click(object sender, RoutedEventArgs e)
        {
            usbServer.Upload();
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
