/*
 * Window that lists one DevicePanel per device and keeps the list in step with a DeviceList. It
 * reads each PropertyChanged name as a colon-separated command: an action word followed by serial
 * numbers, such as "Added:A1:B2". The Closing handler hides the window instead of closing it, and
 * only OwnerClosing really closes it.
 */
using System.ComponentModel;
using System.Linq;
using System.Windows;
using TSCAN_Manager.Business;
using TSCAN_Manager.Model;


namespace TSCAN_Manager.Controls
{
    /// <summary>
    /// Lógica de interacción para DevicesListPanel.xaml
    /// </summary>
    public partial class DevicesListPanel : Window
    {
        private DeviceList deviceList;
        private Wi_Fi_Server server;

        public DevicesListPanel(DeviceList deviceList, Wi_Fi_Server server)
        {
            this.deviceList = deviceList;
            this.server = server;
            this.deviceList.PropertyChanged += deviceList_PropertyChanged;
            InitializeComponent();
        }
        private void deviceList_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // For "Removed:X7", actions is ["Removed", "X7"]. Index 0 picks the action and the
            // rest are serials, and any other action word is ignored.
            string[] actions = e.PropertyName.Split(':');
            if (actions[0].Equals("Added"))
            {
                for (int i = 1; i < actions.Count(); i++)
                {
                    // Each list entry with a matching serial gets a new panel, and existing panels
                    // are not checked first.
                    for (int j = 0; j < deviceList.Count(); j++)
                    {
                        if (string.Equals(deviceList[j].SerialNumber, actions[i]))
                            DeviceListBox.Items.Add(new DevicePanel(deviceList[j], server));
                    }
                }
            }
            if (actions[0].Equals("Removed"))
            {
                for (int i = 1; i < actions.Count(); i++)
                {
                    // Walked from the end, so a RemoveAt does not move the next panel into the
                    // slot just checked.
                    for (int j = DeviceListBox.Items.Count - 1; j >= 0; j--)
                    {
                        // The cast expects every item in the list box to be a DevicePanel.
                        DevicePanel deviceToRemove = (DevicePanel)DeviceListBox.Items.GetItemAt(j);
                        if (string.Equals(deviceToRemove.DeviceInfo.SerialNumber, actions[i]))
                            DeviceListBox.Items.RemoveAt(j);
                    }
                }
            }
        }

        public void OwnerClosing()
        {
            // Detaching the handler first stops Close from being cancelled and turned into a hide.
            this.Closing -= Window_Closing;
            Close();
        }

        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // Cancelling keeps the window object alive, so it can be shown again later.
            e.Cancel = true;
            this.Hide();
        }
    }
}
