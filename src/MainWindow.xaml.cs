/*
 * Main window that builds one DeviceList and hands it to a Wi_Fi_Server, a DevicesListPanel and a
 * USBConfig, so all three share the same list. Its buttons reopen the two panels, and closing the
 * window tells both panels through OwnerClosing.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Net.Http.Headers;
using System.Net.Sockets;
using System.Net.NetworkInformation;
using System.Net.Http;
using System.Net.WebSockets;
using System.Net.Security;
using System.Web;
using System.Windows.Shell;

using TSCAN_Manager.Controls;
using TSCAN_Manager.Business;
using TSCAN_Manager.Model;

namespace TSCAN_Manager
{
    /// <summary>
    /// Logica di interazione per MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window
    {
        private DeviceList deviceList = null;
        private DevicesListPanel devicesPanel = null;
        private USBConfig usbConfigPanel = null;
        private Wi_Fi_Server server = null;

        public MainWindow()
        {
            // The list must exist first because the server and both panels take it in their
            // constructors, and the devices panel also takes the server.
            this.deviceList = new DeviceList();
            this.server = new Wi_Fi_Server(deviceList);
            this.devicesPanel = new DevicesListPanel(this.deviceList, this.server);
            this.usbConfigPanel = new USBConfig(this.deviceList);


            // The devices panel is shown at start-up, before this window's own components are
            // initialized.
            this.devicesPanel.Show();
            InitializeComponent();
        }

        private void LaunchDeviceList_Click(object sender, RoutedEventArgs e)
        {
            this.devicesPanel.Show();
        }

        private void USB_Click(object sender, RoutedEventArgs e)
        {
            this.usbConfigPanel.Show();
        }

        private void Configure_Click(object sender, RoutedEventArgs e)
        {

        }

        private void Banner_Closed(object sender, EventArgs e)
        {
            this.devicesPanel.OwnerClosing();
            this.usbConfigPanel.OwnerClosing();
        }
    }
}
