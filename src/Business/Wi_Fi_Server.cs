/*
 * Runs a UDP server that tracks devices on the network and sends them text commands. The
 * constructor binds a receive socket on port 64888 and a send socket on 64887, starts an
 * asynchronous receive loop and starts a 30-second timer. Each received datagram is parsed into a
 * Data object and, by its command, adds, refreshes or removes an entry of the shared DeviceList,
 * with list changes run on the UI dispatcher. Message payloads go to the Config_Server given to
 * the latest sendAMessage call. OnReceive re-arms the next receive itself, also after a failure,
 * so the loop keeps running.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.Windows;
using System.Windows.Threading;

using TSCAN_Manager.Model;

namespace TSCAN_Manager.Business
{
    public class Wi_Fi_Server
    {
        private Socket receiveSocket;
        private Socket sendSocket;
        private Dispatcher dispatcher;

        private DeviceList deviceList;

        /// <summary>
        /// Receive buffer shared by the receive loop; OnReceive swaps in a new one before each
        /// re-arm.
        /// </summary>
        private byte[] byteData = new byte[1024];
        /// <summary>
        /// Receive port; the send socket and every destination port use PORT - 1.
        /// </summary>
        private int PORT = 64888;

        Data msgToSend;

        private IPEndPoint ipeSender = new IPEndPoint(IPAddress.Any, 0);
        private IPEndPoint ipeReceiver = new IPEndPoint(IPAddress.Any, 0);

        Config_Server configServer;

        /// <summary>
        /// TimeoutCount given to a device on login and on every keep-alive.
        /// </summary>
        private const int TIMEOUT = 2;

        /// <summary>
        /// Static so sendAMessage can derive the destination port from it; each new instance
        /// overwrites it.
        /// </summary>
        private static IPEndPoint localIPEndPoint;

        /// <summary>
        /// Application.Current.MainWindow must be set before construction, otherwise reading its
        /// Dispatcher throws.
        /// </summary>
        public Wi_Fi_Server(DeviceList deviceList)
        {
            this.deviceList = deviceList;

            // To dispatch the events on the UI thread
            dispatcher = Application.Current.MainWindow.Dispatcher;

            // init sockets. As yet, we don't know to whom we'll be sending.
            receiveSocket = new Socket(AddressFamily.InterNetwork, SocketType.Dgram, ProtocolType.Udp);
            sendSocket = new Socket(AddressFamily.InterNetwork, SocketType.Dgram, ProtocolType.Udp);

            ipeReceiver = new IPEndPoint(IPAddress.Any, PORT);
            localIPEndPoint = ipeReceiver;

            // Example: 64888 - 1 binds the send socket to any local address on port 64887.
            ipeSender = new IPEndPoint(ipeReceiver.Address, PORT - 1);

            // Binding SocketIp endpoint.
            receiveSocket.Bind(ipeReceiver);
            sendSocket.Bind(ipeSender);

            // Start listening of messages.
            EndPoint epSender = ipeReceiver;
            // Starts the first receive; every later one is started from OnReceive or
            // restartReceive.
            receiveSocket.BeginReceiveFrom(byteData, 0, byteData.Length, SocketFlags.None, ref epSender, new AsyncCallback(OnReceive), epSender);

            //Disable devices that have stopped comunicating.
            DispatcherTimer dispatcherTimer = new DispatcherTimer(System.Windows.Threading.DispatcherPriority.Background);
            dispatcherTimer.Tick += new EventHandler(dispatcherTimer_Tick);
            // Every 30 seconds the list is asked to drop devices that are not operative.
            dispatcherTimer.Interval = TimeSpan.FromSeconds(30);
            dispatcherTimer.Start();
        }
        /// <summary>
        /// Rewrites the decimal separator of a numeric string to match the current culture so that
        /// Decimal.Parse in OnReceive reads it. The culture is probed by parsing "3.3". If that
        /// gives exactly 3.3, the culture uses a dot, so commas become dots ("3,7" becomes "3.7").
        /// If parsing fails or gives another value, dots become commas ("3.7" becomes "3,7").
        /// </summary>
        private string checkCommand(string strcmd)
        {
            decimal d;
            if (Decimal.TryParse("3.3", out d))
            {
                if (d == 3.3m)
                {
                    strcmd = strcmd.Replace(",", ".");
                }
                else
                {
                    strcmd = strcmd.Replace(".", ",");
                }
            }
            else
            {
                strcmd = strcmd.Replace(".", ",");
            }

            return (strcmd);
        }

        public void setKeepAlive(TinyDeviceInfo tinydeviceInfo)
        {
            if (deviceList != null)
            {
                // An index of -1 means the serial number is not in the list, so the device is
                // added as if it had logged in. Otherwise the entry is refreshed in place and its
                // TimeoutCount is reset to TIMEOUT.
                int index = deviceList.isPresent(tinydeviceInfo.SerialNumber);
                if (index == -1)
                {
                    // Was a login command missed?. If this is the case, we'll add the device here.
                    tinydeviceInfo.Operative = true;
                    tinydeviceInfo.TimeoutCount = TIMEOUT;
                    addDeviceToList(tinydeviceInfo);
                }
                else
                {
                    deviceList.assignList(index, "TimeoutCount", TIMEOUT);
                    deviceList.assignList(index, "Operative", true);
                    deviceList.assignList(index, "Status", tinydeviceInfo.Status);
                    deviceList.assignList(index, "EnvironmentT", tinydeviceInfo.EnvironmentT);
                    deviceList.assignList(index, "BatteryLvl", tinydeviceInfo.BatteryLvl);

                    // A value of -1 means the field was not supplied, so the stored value is kept.
                    // When TempStatus is missing, a stored 2 or 3 is kept and any other value is
                    // reset to 0.
                    if (tinydeviceInfo.Temperature != -1) deviceList.assignList(index, "Temperature", tinydeviceInfo.Temperature);
                    if (tinydeviceInfo.TempStatus != -1) deviceList.assignList(index, "TempStatus", tinydeviceInfo.TempStatus);
                    else if (deviceList.getDeviceAtIndex(index).TempStatus != 2 && deviceList.getDeviceAtIndex(index).TempStatus != 3) deviceList.assignList(index, "TempStatus", 0);

                }
            }
        }

        /// <summary>
        /// Copies a TinyDeviceInfo into a new DeviceInfo and appends it to the list. An entry whose
        /// serial number is null is dropped without notice. Temperature fields follow the same -1
        /// rule as in setKeepAlive.
        /// </summary>
        public void addDeviceToList(TinyDeviceInfo tinydeviceInfo)
        {
            DeviceInfo deviceInfo = new DeviceInfo();
            if (tinydeviceInfo.SerialNumber != null)
            {
                deviceInfo.SerialNumber = tinydeviceInfo.SerialNumber;
                deviceInfo.EndPoint = tinydeviceInfo.EndPoint;
                deviceInfo.TimeoutCount = tinydeviceInfo.TimeoutCount;
                deviceInfo.Operative = tinydeviceInfo.Operative;
                deviceInfo.Model = tinydeviceInfo.Model;
                deviceInfo.HwRelease = tinydeviceInfo.HwRelease;
                deviceInfo.FwRelease = tinydeviceInfo.FwRelease;
                deviceInfo.SystemName = tinydeviceInfo.SystemName;
                deviceInfo.Status = tinydeviceInfo.Status;
                deviceInfo.EnvironmentT = tinydeviceInfo.EnvironmentT;
                deviceInfo.BatteryLvl = tinydeviceInfo.BatteryLvl;

                if (tinydeviceInfo.Temperature != -1) deviceInfo.Temperature = tinydeviceInfo.Temperature;
                if (tinydeviceInfo.TempStatus != -1) deviceInfo.TempStatus = tinydeviceInfo.TempStatus;

                deviceList.addDeviceToList(deviceInfo);
            }
        }

        // This eventHandler is called on every tick of the dispatcher. Removes devices that are no longer operative
        void dispatcherTimer_Tick(object sender, EventArgs e)
        {
            dispatcher.Invoke(() =>
            {
                if (deviceList != null) deviceList.removeNotOperatives();
            });
        }

        //ar: the async object passed as a parameter
        public void OnSend(IAsyncResult ar)
        {
            // Completes the BeginSendTo started in sendAMessage; any error is shown in a message
            // box instead of escaping the callback.
            try
            {
                dispatcher.Invoke(() => { sendSocket.EndSend(ar); });
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "T-SCAN Manager", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        public void sendAMessage(string msg, DeviceInfo deviceInfo, Config_Server config_Server)
        {
            // Every outgoing text is wrapped as a List command addressed by serial number.
            // config_Server is stored so later Message datagrams reach it.
            msgToSend = new Data();

            //all messages are going to be handled as a list.
            msgToSend.cmdCommand = Data.Command.List;
            msgToSend.serialNumber = deviceInfo.SerialNumber;
            msgToSend.strMessage = msg;
            configServer = config_Server;

            byte[] SendMessage = msgToSend.ToByte();

            ((IPEndPoint)deviceInfo.EndPoint).Port = localIPEndPoint.Port - 1;

            // The destination port was just set to localIPEndPoint.Port - 1, for example 64887,
            // the same port the send socket is bound to.
            if (deviceInfo != null) sendSocket.BeginSendTo(SendMessage, 0, SendMessage.Length, SocketFlags.None, deviceInfo.EndPoint, new AsyncCallback(OnSend), deviceInfo.EndPoint);
        }

        private void OnReceive(IAsyncResult ar)
        {
            try
            {
                //epSender is the socketIp object used to collect the data sent by the remote device.
                EndPoint epSender = ipeSender;

                // This method completes an asynchronous receive operation and returns the number of bytes successfully received
                receiveSocket.EndReceiveFrom(ar, ref epSender);

                //Convert the array of bytes to an instance of Data.
                Data msgReceived = new Data(byteData);
                // Only KeepAlive datagrams fill these fields from the message. The battery level
                // is always parsed, while temperature and temperature status are parsed only when
                // present.
                TinyDeviceInfo deviceInfo = new TinyDeviceInfo();
                if (msgReceived.cmdCommand == Data.Command.KeepAlive)
                {
                    deviceInfo.EndPoint = epSender;
                    deviceInfo.SerialNumber = msgReceived.serialNumber;
                    deviceInfo.Model = msgReceived.modelName;
                    deviceInfo.HwRelease = msgReceived.hwRelease;
                    deviceInfo.FwRelease = msgReceived.fwRelease;
                    deviceInfo.SystemName = msgReceived.device_p_n;
                    deviceInfo.Status = msgReceived.status;
                    deviceInfo.EnvironmentT = msgReceived.environmentT;

                    // A malformed number makes Decimal.Parse or int.Parse throw, which ends in the
                    // catch below.
                    msgReceived.batteryLvl = checkCommand(msgReceived.batteryLvl);
                    deviceInfo.BatteryLvl = Decimal.Parse(msgReceived.batteryLvl);

                    if (msgReceived.temperature != null)
                    {
                        msgReceived.temperature = checkCommand(msgReceived.temperature);
                        deviceInfo.Temperature = Decimal.Parse(msgReceived.temperature);
                    }
                    if (msgReceived.tempstatus != null) deviceInfo.TempStatus = int.Parse(msgReceived.tempstatus);
                }

                // List changes run through dispatcher.Invoke, which blocks this socket callback
                // thread until the UI thread has finished them.
                switch (msgReceived.cmdCommand)
                {
                    case Data.Command.Login:
                        deviceInfo.Operative = true;
                        deviceInfo.TimeoutCount = TIMEOUT;
                        dispatcher.Invoke(() => { addDeviceToList(deviceInfo); });
                        break;

                    case Data.Command.KeepAlive:
                        if (msgReceived.serialNumber != null)
                        {
                            dispatcher.Invoke(() => { setKeepAlive(deviceInfo); });
                        }
                        break;

                    case Data.Command.Logout:
                        deviceInfo.Operative = false;
                        deviceInfo.TimeoutCount = 0;
                        dispatcher.Invoke(() => { deviceList.removeSenderFromList(deviceInfo);});
                        break;

                    case Data.Command.Message:
                        if (msgReceived.strMessage != null && msgReceived.strMessage != string.Empty)
                        {
                            // Called directly on the socket callback thread, not through the
                            // dispatcher.
                            configServer.OnDataReceived(msgReceived.strMessage);
                        }
                        break;
                }

                // A new zeroed buffer ensures no bytes of this datagram remain when a shorter one
                // arrives next.
                byteData = new byte[1024];

                //Restart listening for udp data packages.
                receiveSocket.BeginReceiveFrom(byteData, 0, byteData.Length, SocketFlags.None, ref epSender, new AsyncCallback(OnReceive),epSender);
            }
            catch (Exception ex)
            {
                // The buffer is reset and the receive re-armed before the message box is shown, so
                // the loop survives a bad datagram. A socket or disposed error during the re-arm
                // is ignored and leaves the loop stopped.
                byteData = new byte[1024];

                //Keep listening for udp data packages after a failed one.
                try
                {
                    restartReceive();
                }
                catch (SocketException)
                {
                }
                catch (ObjectDisposedException)
                {
                }

                MessageBox.Show(ex.Message, "T-SCAN Manager", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// Issues the same receive call as the constructor, on the current byteData buffer.
        /// </summary>
        private void restartReceive()
        {
            EndPoint epAny = ipeSender;
            receiveSocket.BeginReceiveFrom(byteData, 0, byteData.Length, SocketFlags.None, ref epAny, new AsyncCallback(OnReceive), epAny);
        }
    }
}
