/*
 * Runs a step-by-step AT-command exchange with one device over a serial port. It either reads the
 * device's settings into a DeviceInfo or writes that object's settings back to the device.
 * USB_Connect or Upload begins an exchange by setting the shared state to SERIAL and starting a
 * 100 ms timer, and on each tick where the state has changed, SendCommands writes the command for
 * that state. Replies arrive on the serial thread in OnDataReceived, which cuts them into whole
 * lines and passes each line to SetProperty on the UI dispatcher; SetProperty stores the values
 * and moves the state to the next step. The state, the last step and the read/write flag are
 * static, so every instance shares them, and a step that gets no answer ends the run after a few
 * ticks.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO.Ports;
using System.Text;
using System.Windows.Threading;
using TSCAN_Manager.Controls;
using TSCAN_Manager.Model;

namespace TSCAN_Manager.Business
{
    /// <summary>
    /// A class to manage the TSCANs from the V2 board. It allws to connect and to upload setting to the devices
    /// </summary>
    public class USB_Server
    {
        /// <summary>
        /// Fires dispatcherTimer_Tick every 100 ms. USB_Connect and Upload start it. It is stopped
        /// by the STOP step, by states that have no command, by a closed port and by disconnecting.
        /// </summary>
        DispatcherTimer dispatcherTimer;
        /// <summary>
        /// The object the exchange reads into or writes from: SetProperty fills it, SendCommands
        /// reads it in upload mode, and failures are reported through its Error property.
        /// </summary>
        DeviceInfo deviceInfo;
        /// <summary>
        /// Supplies the dispatcher, both buttons, the brushes in Resources, the COM selection and
        /// the Controls list that SendCommands reads.
        /// </summary>
        USBConfig window;
        /// <summary>
        /// Searched by serial number in getMainDeviceInfo to find the entry that mirrors every
        /// value read.
        /// </summary>
        DeviceList deviceList;


        /// <summary>
        /// This enum constains all the possible states of the of the communication between the PC and the device
        /// </summary>
        private enum steps { SERIAL=0, WHOAMI, CONFMASK, NAME, TWRN, TALR, TVAL, RNUM, RPOS, AVOL, LANG, DIST, VREL, RELM, CALIB, DELTA, WIFISSID, WIFIPASS, TWRK, IPADDR, SUBNET, IPGTWY, UDPPORT, UDPDIP, TESTTEMP,TESTDIST, STATMASK, WIFIMAC, AUDIOPLAY, TESTLED, TESTLCD, TEMPMEAS,VBAT, ERROR, OK, STOP };

        /// <summary>
        /// the state of the comunication
        /// </summary>
        static steps state = steps.SERIAL;

        /// <summary>
        /// The previus state will be used to check if the device doesn't answer
        /// </summary>
        static steps lastStep = steps.STOP;

        /// <summary>
        /// this time will be of about 100ms*CONFIGTIMEOUT
        /// </summary>
        private const int CONFIGTIMEOUT = 4;
        
        /// <summary>
        /// The number of timer ticks spent waiting for the response of the device
        /// </summary>
        int count = 0;

        /// <summary>
        /// is used to determine is the communication with the device is for initializing memory or is to upload conf
        /// </summary>
        static bool isInit = true;

        /// <summary>
        /// The matching device of the device list, if the connected device is present there
        /// </summary>
        DeviceInfo mainDeviceInfo = null;

        /// <summary>
        /// What the port has received of a reply line that has not ended yet
        /// </summary>
        StringBuilder received = new StringBuilder();

        /// <summary>
        /// The serial port instance
        /// </summary>
        public USBSerialPort USB_Port { get; set; }
        
        /// <summary>
        /// the keywards containes in the commands from and to the devices
        /// </summary>
        Collection<string> keywords = new Collection<string>() { "SERIAL", "WHOAMI", "CONFMASK", "NAME", "TWRN", "TALR", "TVAL", "RNUM", "RPOS", "AVOL", "LANG", "DIST", "VREL", "RELM", "CALIB", "DELTA", "WIFISSID", "WIFIPASS", "TWRK", "IPADDR", "SUBNET", "IPGTWY", "UDPPORT", "UDPDIP", "TESTTEMP","TESTDIST", "STATMASK", "WIFIMAC", "AUDIOPLAY", "TESTLED", "TESTLCD", "TEMPMEAS","VBAT", "ERROR", "OK", "STOP"};
        
        /// <summary>
        /// The constructor of the object
        /// </summary>
        /// <param name="deviceInfo">The information of the selected device</param>
        /// <param name="window">The window of tha application</param>
        /// <param name="deviceList">The list of the current devices found in the directory</param>
        public USB_Server(DeviceInfo deviceInfo, USBConfig window, DeviceList deviceList)
        {
            this.deviceInfo=deviceInfo;
            this.window=window;
            this.deviceList= deviceList;  
           
            // The port is set to 8 data bits, 115200 baud, no parity and one stop bit; its name is
            // set later in USB_Connect from the window's COM selection.
            USB_Port = new USBSerialPort();
            USB_Port.IOSerialPort.DataBits = 8; 
            USB_Port.IOSerialPort.BaudRate=115200;

            USB_Port.IOSerialPort.Parity = Parity.None;
            USB_Port.IOSerialPort.StopBits = StopBits.One;
            
            // Background priority ranks the ticks below input and rendering on the UI dispatcher.
            // A new DispatcherTimer does not run until Start is called, which only USB_Connect and
            // Upload do.
            dispatcherTimer = new System.Windows.Threading.DispatcherTimer(System.Windows.Threading.DispatcherPriority.Background);
            dispatcherTimer.Tick += new EventHandler(dispatcherTimer_Tick);
            dispatcherTimer.Interval = TimeSpan.FromMilliseconds(100);

            USB_Port.getPortsNames();

            // SerialPort raises DataReceived on a worker thread, so OnDataReceived hands each line
            // to the dispatcher instead of touching deviceInfo itself.
            USB_Port.IOSerialPort.DataReceived += OnDataReceived;
        }

        /// <summary>
        /// This method check if the localization of the PC is USA or EU and modify the decimal sepatarator based on it
        /// </summary>
        /// <param name="strcmd">The command received</param>
        /// <returns>the command with the correct separator</returns>
        private string checkCommand(string strcmd)
        {
            decimal parsed;
            // Probes the current culture: parsing "3.3" gives exactly 3.3 only when '.' is the
            // decimal separator; otherwise the parse fails or gives a different number.
            if (decimal.TryParse("3.3",out parsed))
            {
                if (parsed==3.3M)
                {
                    // The culture uses '.', so any ',' becomes '.', for example "37,5" becomes
                    // "37.5".
                    strcmd = strcmd.Replace(",", ".");
                }
                else
                {
                    // The culture does not read '.' as the decimal point, so "37.5" becomes
                    // "37,5", which decimal.Parse under that culture then reads as 37.5.
                    strcmd = strcmd.Replace(".", ",");
                }

            }
            else
            {
                // If the probe does not parse at all, the text is still switched to ','.
                strcmd = strcmd.Replace(".", ",");
            }
            return strcmd;
        }

        /// <summary>
        /// Removes the quotes that would end a quoted parameter of a command
        /// </summary>
        /// <param name="value">The value to send</param>
        /// <returns>the value without quotes</returns>
        private static string quoteSafe(string value)
        {
            // A value such as my"net becomes mynet, so it cannot close its quoted parameter early.
            // Null passes through, and string concatenation then adds it as empty text.
            return value == null ? null : value.Replace("\"", string.Empty);
        }

        /// <summary>
        /// Checks if a device is still attached to the PC
        /// </summary>
        /// <param name="deviceList">The list of the current device on the directory</param>
        /// <param name="deviceInfo">The searched device</param>
        /// <returns>the main device </returns>
        private DeviceInfo getMainDeviceInfo(DeviceList deviceList, DeviceInfo deviceInfo)
        {
            // isPresent returns -1 when no entry has this serial number; otherwise it returns the
            // index of the entry that will mirror the values SetProperty reads from now on.
            int j = deviceList.isPresent(deviceInfo.SerialNumber);
            if (j != -1)
            {
                return deviceList[j];
            }
            return null;
        }

        /// <summary>
        /// The method for sending periodical command to the device every 100 millisecond
        /// </summary>        
        void dispatcherTimer_Tick(object sender, EventArgs e)
        {

            // The state checks here and SetProperty both run on the window's dispatcher, one at a
            // time, so a reply is never stored while a step is being sent.
            window.Dispatcher.Invoke(new Action(() =>
            {
                // A changed state means a run has just started or SetProperty has accepted a
                // reply. A command goes out only on such a tick.
                if (lastStep != state)
                {
                    if (isInit)
                    {
                        // Swapping between the Doing1 and Doing2 brushes on each step makes the
                        // pressed button blink: USB_Connect while reading, UploadButton while
                        // writing.
                        if (!window.USB_Connect.Background.Equals(window.Resources["Doing1"]))
                            window.USB_Connect.Background = (System.Windows.Media.Brush)window.Resources["Doing1"];
                        else
                            window.USB_Connect.Background = (System.Windows.Media.Brush)window.Resources["Doing2"];
                    }
                    else {
                        if (!window.UploadButton.Background.Equals(window.Resources["Doing1"]))
                            window.UploadButton.Background = (System.Windows.Media.Brush)window.Resources["Doing1"];
                        else
                            window.UploadButton.Background = (System.Windows.Media.Brush)window.Resources["Doing2"];
                    }

                    // Restarts the wait so that each step gets its own timeout.
                    count = 0;
                    SendCommands();
                    // Recording the step only after sending means later ticks wait for a reply
                    // instead of sending the command again.
                    lastStep = state;
                }
                else
                {
                    // Trace: a step is sent with count at 0, the next five unchanged ticks raise
                    // count to 5, and the sixth tick finds 5 > CONFIGTIMEOUT, so each step gets
                    // about 600 ms to be answered.
                    if (state != steps.STOP && count > CONFIGTIMEOUT)
                    {
                        window.USB_Connect.Background = (System.Windows.Media.Brush)window.Resources["Normal"];
                        window.UploadButton.Background = (System.Windows.Media.Brush)window.Resources["Normal2"];
                        // The message names the step that got no reply. Setting STOP makes the
                        // next tick differ from lastStep, so SendCommands runs its STOP branch,
                        // which stops the timer.
                        deviceInfo.Error = "Properties setting not properly terminated, last property: " + state;
                        state = steps.STOP;
                    }
                    else
                        count++;
                }
            }));



        }

        /// <summary>
        /// This method is the answer of the DataReceived of the serial interface
        /// </summary>
        /// <param name="text">is the text received from the serial interface</param>
        private void SetProperty(string text)
        {
            // A line such as +TVAL="20.0","40.0" followed by '\r' splits at every quote, plus,
            // equals, comma and line-end character. After the loop only TVAL, 20.0 and 40.0
            // remain, so responces[0] is the keyword and the rest are the values.
            string[] texts = text.Split(new char[] {'"', '+','=', ',', '\n','\r'});
            List<string> responces = new List<string>();
            //1) Eliminates empty strings  

            foreach (var x in texts)
            {
                // Adjacent separators, such as a closing quote followed by a comma, leave empty
                // pieces.
                if (x!=string.Empty)
                { 
                    responces.Add(x);
                }
            }
            //2) the responce will be based on the current state

            if (responces.Count>0)
            switch (keywords.IndexOf(responces[0]))
            {
                // keywords lists the names in the same order as steps, so IndexOf gives the enum
                // value of the reply's keyword; an unknown keyword gives -1 and matches no case.
                // Each case stores values only when the piece count fits that reply, but moves the
                // state on either way, so a malformed reply is skipped, not retried.
                case (int)steps.WHOAMI:
                    if (responces.Count == 4)
                    {
                        deviceInfo.Model = responces[1];
                        deviceInfo.HwRelease = responces[2];
                        deviceInfo.FwRelease = responces[3];
                            // mainDeviceInfo is the device-list entry found at the SERIAL step.
                            // The cases that store values copy them into it as well, so the list
                            // shows them too.
                            if (mainDeviceInfo!=null)
                            {
                                mainDeviceInfo.Model = deviceInfo.Model;
                                mainDeviceInfo.HwRelease = deviceInfo.HwRelease;
                                mainDeviceInfo.FwRelease = deviceInfo.FwRelease;
                            }
                    }
                    // The next step is chosen from the reply's keyword, not from the step that was
                    // sent. In read mode the order is SERIAL, WHOAMI, CONFMASK, NAME, the value
                    // settings up to UDPDIP, then STATMASK, VBAT and STOP.
                    state = steps.CONFMASK;
                    break;
                    
                case (int)steps.SERIAL:

                    if (responces.Count == 2) {
                        deviceInfo.SerialNumber = responces[1];
                        // This is the only place the match is looked up, once the serial number is
                        // known.
                        mainDeviceInfo = getMainDeviceInfo(deviceList, deviceInfo);
                    }
                    state = steps.WHOAMI;
                    break;
                case (int)steps.CONFMASK:

                    if (responces.Count == 2) {                        
                        // The position of a character in hexString is its digit value.
                        string hexString = "0123456789ABCDEF";
                        UInt16 bitmap = 0;                     

                        // Reads characters 4 to 7 of the mask, so the reply needs at least eight
                        // characters. Trace: "00000A05" gives 0x0, 0xA, 0x0, 0x5, shifted in four
                        // bits at a time, so bitmap is 0x0A05.
                        for (int k = 0; k < 4; k++)
                        {
                            bitmap <<= 4;
                            bitmap |= (UInt16)hexString.IndexOf(responces[1][k + 4]);
                        }

                        // Bits 0 to 12 map to the flags in the same order that
                        // createStringfromBooleans packs them. For 0x0A05, the set flags are
                        // Bluetooth (1), Dhcp (4), Dip_Switch_Head_Arm (512) and Appr_Speech
                        // (2048).
                        deviceInfo.Bluetooth = ((1 & bitmap) == 1);
                        deviceInfo.Wi_Fi = ((2 & bitmap) == 2);
                        deviceInfo.Dhcp = ((4 & bitmap) == 4);
                        deviceInfo.Immuni = ((8 & bitmap) == 8);

                        deviceInfo.Lcd = ((16 & bitmap) == 16);
                        deviceInfo.Dip_Switch_Hide = ((32 & bitmap) == 32);
                        deviceInfo.Alarm = ((64 & bitmap) == 64);
                        deviceInfo.Warning = ((128 & bitmap) == 128);

                        deviceInfo.Dip_Switch_Warn = ((256 & bitmap) == 256);
                        deviceInfo.Dip_Switch_Head_Arm = ((512 & bitmap) == 512);
                        deviceInfo.F_C_Degree = ((1024 & bitmap) == 1024);
                        deviceInfo.Appr_Speech = ((2048 & bitmap) == 2048);
                        deviceInfo.Res_Speech = ((4096 & bitmap) == 4096);
                        
                        if (mainDeviceInfo != null)
                        {
                            mainDeviceInfo.Bluetooth = deviceInfo.Bluetooth;
                            mainDeviceInfo.Wi_Fi = deviceInfo.Wi_Fi;
                            mainDeviceInfo.Dhcp = deviceInfo.Dhcp;
                            mainDeviceInfo.Immuni = deviceInfo.Immuni;
                            mainDeviceInfo.Lcd = deviceInfo.Lcd;
                            mainDeviceInfo.Alarm = deviceInfo.Alarm;
                            mainDeviceInfo.Dip_Switch_Hide = deviceInfo.Dip_Switch_Hide;
                            mainDeviceInfo.Warning = deviceInfo.Warning;
                            mainDeviceInfo.Dip_Switch_Warn = deviceInfo.Dip_Switch_Warn;
                            mainDeviceInfo.Dip_Switch_Head_Arm = deviceInfo.Dip_Switch_Head_Arm;
                            mainDeviceInfo.F_C_Degree = deviceInfo.F_C_Degree;
                            mainDeviceInfo.Appr_Speech = deviceInfo.Appr_Speech;
                            mainDeviceInfo.Res_Speech = deviceInfo.Res_Speech;
                        }
                        
                        
                    }
                    state = steps.NAME;
                    break;
                case (int)steps.NAME:

                    if (responces.Count == 2)
                    {
                        deviceInfo.SystemName = responces[1];
                        if (mainDeviceInfo!=null)
                        {
                            mainDeviceInfo.SystemName = deviceInfo.SystemName;
                        }
                    }
                    state = steps.TWRN;
                    break;
                case (int)steps.TWRN:
                    if (responces.Count == 2) {
                        // checkCommand converts the device's separator to the PC culture's
                        // separator before decimal.Parse. A value that does not parse throws
                        // before the state is advanced.
                        responces[1] = checkCommand(responces[1]);
                        deviceInfo.Twarn = decimal.Parse(responces[1]);
                        if (mainDeviceInfo != null)
                        {
                            mainDeviceInfo.Twarn = deviceInfo.Twarn;
                        }
                    }
                    state = steps.TALR;
                    break;
                case (int)steps.TALR:
                    if (responces.Count == 2) {
                        responces[1] = checkCommand(responces[1]);
                        deviceInfo.Talarm = decimal.Parse(responces[1]);
                        if (mainDeviceInfo != null)
                        {
                            mainDeviceInfo.Talarm = deviceInfo.Talarm;
                        }
                    }
                    state = steps.TVAL;
                    break;
                case (int)steps.TVAL:
                    // TVAL carries two values, the minimum and the maximum, so three pieces in
                    // all.
                    if (responces.Count == 3) {
                        responces[1] = checkCommand(responces[1]);
                        responces[2] = checkCommand(responces[2]);
                        deviceInfo.Tmin = decimal.Parse(responces[1]);
                        deviceInfo.Tmax = decimal.Parse(responces[2]);
                        if (mainDeviceInfo != null)
                        {
                            mainDeviceInfo.Tmin = deviceInfo.Tmin;
                            mainDeviceInfo.Tmax = deviceInfo.Tmax;
                        }
                    }
                    state = steps.RNUM;
                    break;
                case (int)steps.RNUM:
                    if (responces.Count == 3) {
                        // int.Parse also reads with the current culture; both pieces must be plain
                        // integers.
                        deviceInfo.Nmeas = int.Parse(responces[1]);
                        deviceInfo.Mperiod = int.Parse(responces[2]);
                        if (mainDeviceInfo != null)
                        {
                            mainDeviceInfo.Nmeas = deviceInfo.Nmeas;
                            mainDeviceInfo.Mperiod = deviceInfo.Mperiod;
                        }
                    }
                    state = steps.RPOS;
                    break;
                case (int)steps.RPOS:
                    if (responces.Count == 2) {
                        deviceInfo.Mposition = int.Parse(responces[1]);
                        if (mainDeviceInfo != null)
                        {
                            mainDeviceInfo.Mposition = deviceInfo.Mposition;
                        }
                    }
                    state = steps.AVOL;
                    break;
                case (int)steps.AVOL:
                    if (responces.Count == 2) {
                        deviceInfo.Vaudio = int.Parse(responces[1]);
                        if (mainDeviceInfo != null)
                        {
                            mainDeviceInfo.Vaudio = deviceInfo.Vaudio;
                        }
                    }
                    state = steps.LANG;
                    break;
                case (int)steps.LANG:
                    if (responces.Count == 2) {
                        deviceInfo.Lang = int.Parse(responces[1]);
                        if (mainDeviceInfo != null)
                        {
                            mainDeviceInfo.Lang = deviceInfo.Lang;
                        }
                    }
                    state = steps.DIST;
                    break;
                case (int)steps.DIST:
                    // DIST carries three integers, stored in the order Distance, StartDistance,
                    // DistanceAlarm, the same order in which the upload sends them.
                    if (responces.Count == 4) {
                        deviceInfo.Distance = int.Parse(responces[1]);
                        deviceInfo.StartDistance = int.Parse(responces[2]);
                        deviceInfo.DistanceAlarm = int.Parse(responces[3]);
                        if (mainDeviceInfo != null)
                        {
                            mainDeviceInfo.Distance = deviceInfo.Distance;
                            mainDeviceInfo.StartDistance = deviceInfo.StartDistance;
                            mainDeviceInfo.DistanceAlarm = deviceInfo.DistanceAlarm;
                        }
                    }
                    state = steps.VREL;
                    break;
                case (int)steps.VREL:
                    if (responces.Count == 4) {
                        deviceInfo.MinDelay = int.Parse(responces[1]);
                        deviceInfo.MaxDelay = int.Parse(responces[2]);
                        deviceInfo.Dmeas = int.Parse(responces[3]);
                        if (mainDeviceInfo != null)
                        {
                            mainDeviceInfo.MinDelay = deviceInfo.MinDelay;
                            mainDeviceInfo.MaxDelay = deviceInfo.MaxDelay;
                            mainDeviceInfo.Dmeas = deviceInfo.Dmeas;
                        }
                    }
                    state = steps.RELM;
                    break;
                case (int)steps.RELM:
                    if (responces.Count == 3) {
                        deviceInfo.Rconf = int.Parse(responces[1]);
                        deviceInfo.Rtime = int.Parse(responces[2]);
                        if (mainDeviceInfo != null)
                        {
                            mainDeviceInfo.Rconf = deviceInfo.Rconf;
                            mainDeviceInfo.Rtime = deviceInfo.Rtime;
                        }
                    }
                    state = steps.CALIB;
                    break;
                case (int)steps.CALIB:
                    if (responces.Count == 3)
                    {
                        deviceInfo.Mcalib = int.Parse(responces[1]);
                        responces[2] = checkCommand(responces[2]);
                        deviceInfo.Qcalib = decimal.Parse(responces[2]);
                        if (mainDeviceInfo != null)
                        {
                            mainDeviceInfo.Mcalib = deviceInfo.Mcalib;
                            mainDeviceInfo.Qcalib = deviceInfo.Qcalib;
                        }
                    }
                    state = steps.DELTA;
                    break;
                case (int)steps.DELTA:
                    if (responces.Count == 2) {
                        responces[1] = checkCommand(responces[1]);
                        deviceInfo.Delta = decimal.Parse(responces[1]);
                        if (mainDeviceInfo != null)
                        {
                            mainDeviceInfo.Delta = deviceInfo.Delta;
                        }
                    }
                    state = steps.WIFISSID;
                    break;
                case (int)steps.WIFISSID:
                    if (responces.Count == 2) {
                        deviceInfo.Ssid = responces[1];
                        if (mainDeviceInfo != null)
                        {
                            mainDeviceInfo.Ssid = deviceInfo.Ssid;
                        }
                    }
                    state = steps.WIFIPASS;
                    break;
                case (int)steps.WIFIPASS:
                    if (responces.Count == 2) {
                        deviceInfo.WPassword = responces[1];
                        if (mainDeviceInfo != null)
                        {
                            mainDeviceInfo.WPassword = deviceInfo.WPassword;
                        }
                    }
                    state = steps.TWRK;
                    break;
                case (int)steps.TWRK:
                    if (responces.Count == 3) {
                        responces[1] = checkCommand(responces[1]);
                        responces[2] = checkCommand(responces[2]);
                        deviceInfo.MinWrkTemp = decimal.Parse(responces[1]);
                        deviceInfo.MaxWrkTemp = decimal.Parse(responces[2]);
                        if (mainDeviceInfo != null)
                        {
                            mainDeviceInfo.MinWrkTemp = deviceInfo.MinWrkTemp;
                            mainDeviceInfo.MaxWrkTemp = deviceInfo.MaxWrkTemp;
                        }
                    }
                    state = steps.IPADDR;
                    break;
                case (int)steps.IPADDR:
                    if (responces.Count == 5) {
                        // The address arrives as four separate octet pieces and is joined with
                        // dots. For example, pieces IPADDR, 192, 168, 1, 10 give 192.168.1.10.
                        deviceInfo.IpAddress = responces[1] + "." + responces[2] + "." + responces[3] + "." + responces[4];
                        if (mainDeviceInfo != null)
                        {
                            mainDeviceInfo.IpAddress = deviceInfo.IpAddress;
                        }
                    }
                    state = steps.SUBNET;
                    break;
                case (int)steps.SUBNET:
                    if (responces.Count == 5) {
                        deviceInfo.SubnetMsk = responces[1] + "." + responces[2] + "." + responces[3] + "." + responces[4];
                        if (mainDeviceInfo != null)
                        {                            
                            mainDeviceInfo.SubnetMsk = deviceInfo.SubnetMsk;
                        }
                    }
                    state = steps.IPGTWY;
                    break;
                case (int)steps.IPGTWY:
                    if (responces.Count == 5) {
                        deviceInfo.IpGateway = responces[1] + "." + responces[2] + "." + responces[3] + "." + responces[4];
                        if (mainDeviceInfo != null)
                        {
                            mainDeviceInfo.IpGateway = deviceInfo.IpGateway;
                        }
                    }
                    state = steps.UDPPORT;
                    break;
                case (int)steps.UDPPORT:
                    if (responces.Count == 2) {
                        deviceInfo.UdpPort = int.Parse(responces[1]);
                        if (mainDeviceInfo != null)
                        {
                            mainDeviceInfo.UdpPort = deviceInfo.UdpPort;
                        }
                    }
                    state = steps.UDPDIP;
                    break;
                case (int)steps.UDPDIP:
                    if (responces.Count == 5) {
                        deviceInfo.UdpServerAddress = responces[1] + "." + responces[2] + "." + responces[3] + "." + responces[4];
                        if (mainDeviceInfo != null)
                        {
                            mainDeviceInfo.UdpServerAddress = deviceInfo.UdpServerAddress;
                        }
                    }
                    // After UDPDIP the chain goes straight to STATMASK; TESTTEMP and TESTDIST are
                    // not part of it.
                    state = steps.STATMASK;
                    break;
                // Replies with these keywords do not change the state, so a step that is answered
                // only by one of them ends with the timeout in dispatcherTimer_Tick.
                case (int)steps.OK:
                    if (responces.Count == 1) { }
                        break;
                case (int)steps.TESTTEMP:
                    if (responces.Count == 3) { }
                        break;
                    
                case (int)steps.TESTDIST:
                    if (responces.Count == 2) { }
                    break;
                case (int)steps.STATMASK:
                    if (responces.Count == 2) {
                        // The status is stored as the raw text of the piece.
                        deviceInfo.Status = responces[1];
                        if (mainDeviceInfo != null)
                        {
                            mainDeviceInfo.Status = deviceInfo.Status;
                        }
                    }
                    state = steps.VBAT;
                    break;
                case (int)steps.WIFIMAC:
                    if (responces.Count == 2) { }
                        break;
                case (int)steps.AUDIOPLAY:
                    if (responces.Count == 2) { }
                        break;
                case (int)steps.TESTLED:
                    if (responces.Count == 2) { }
                        break;
                case (int)steps.TESTLCD:
                    if (responces.Count == 2) { }
                        break;
                case (int)steps.TEMPMEAS:
                     // Of the three values, only the first two are kept. The state is not changed.
                     if (responces.Count == 4) {
                         responces[1] = checkCommand(responces[1]);
                        deviceInfo.Temperature = decimal.Parse(responces[1]);
                        deviceInfo.TempStatus=int.Parse(responces[2]);
                        if (mainDeviceInfo != null)
                        {
                            mainDeviceInfo.Temperature = deviceInfo.Temperature;
                            mainDeviceInfo.TempStatus = deviceInfo.TempStatus;
                        }
                    }
                    break;
                case (int)steps.VBAT:
                    // VBAT carries two values, and only the first is stored as the battery level.
                    if (responces.Count == 3) {
                        responces[1] = checkCommand(responces[1]);
                        deviceInfo.BatteryLvl = decimal.Parse(responces[1]);
                        if (mainDeviceInfo != null)
                        {
                            mainDeviceInfo.BatteryLvl = deviceInfo.BatteryLvl;
                        }
                    }
                    // STOP ends the run: the next tick passes it to SendCommands, which stops the
                    // timer and resets the buttons.
                    state = steps.STOP;
                    break;
                case (int)steps.ERROR:
                    if (responces.Count == 1) { }
                        break;
            }
        }

        /// <summary>
        /// A method used to send the bollean properties of the event in a packed number
        /// </summary>
        /// <returns>the string of the configuration mask</returns>
        private string createStringfromBooleans()
        {
            // Only hex[0] and hex[1] ever get bits, so the result always starts with "0000".
            byte[] hex = new byte[4];
            
            // hex[0] holds flag bits 0 to 7, in the bit order that SetProperty reads from
            // CONFMASK.
            if (deviceInfo.Bluetooth) hex[0] |= 0x01;
            if (deviceInfo.Wi_Fi) hex[0] |= 0x02;
            if (deviceInfo.Dhcp) hex[0] |= 0x04;
            if (deviceInfo.Immuni) hex[0] |= 0x08;
            if (deviceInfo.Lcd) hex[0] |= 0x10;
            if (deviceInfo.Dip_Switch_Hide) hex[0] |= 0x20;
            if (deviceInfo.Alarm) hex[0] |= 0x40;
            if (deviceInfo.Warning) hex[0] |= 0x80;

            // hex[1] holds flag bits 8 to 12.
            if (deviceInfo.Dip_Switch_Warn) hex[1] |= 0x01;
            if (deviceInfo.Dip_Switch_Head_Arm) hex[1] |= 0x02;
            if (deviceInfo.F_C_Degree) hex[1] |= 0x04;
            if (deviceInfo.Appr_Speech) hex[1] |= 0x08;
            if (deviceInfo.Res_Speech) hex[1] |= 0x10;

            StringBuilder strHex = new StringBuilder(hex.Length * 2);
            // Bytes are written from hex[3] down to hex[0] as two uppercase hex digits each, so
            // the low byte comes last. With Bluetooth, Dhcp, Dip_Switch_Head_Arm and Appr_Speech
            // set, hex[0]=0x05 and hex[1]=0x0A, giving "00000A05", which the CONFMASK parsing
            // turns back into the same flags.
            for (int i = 0; i < hex.Length; i++)
                strHex.AppendFormat("{0:X2}", hex[hex.Length - i - 1]);
            
            
            return strHex.ToString();
        }

        /// <summary>
        /// A method that based on the state send a specif message
        /// </summary>
        private void SendCommands()
        {
            // text stays empty for STOP and for states with no command, and SendPort is still
            // called with it.
            string text= string.Empty;
            // The third entry of window.Controls must hold a BoolControl, or the cast throws. Its
            // switch decides below whether the address settings are written or only queried.
            BoolControl boolControl = (BoolControl)window.Controls[2].UserControl;
            // With the port closed, nothing is sent and the timer is not stopped here.
            if (USB_Port.IOSerialPort.IsOpen)
            {
                // isInit is set to true by USB_Connect, which sends the query forms ending in '?'.
                // Upload sets it to false, which sends the set forms with each value in quotes.
                if (isInit) {
                    switch (state)
                    {
                        // SendPort writes each command as it stands, with no line ending added.
                        case steps.AVOL: text = "AT+AVOL?"; break;
                        case steps.CALIB: text = "AT+CALIB?"; break;
                        case steps.CONFMASK: text = "AT+CONFMASK?"; break;
                        case steps.DELTA: text = "AT+DELTA?"; break;
                        case steps.DIST: text = "AT+DIST?"; break;
                        case steps.IPADDR: text = "AT+IPADDR?"; break;
                        case steps.IPGTWY: text = "AT+IPGTWY?"; break;
                        case steps.SUBNET: text = "AT+SUBNET?"; break;
                        case steps.LANG: text = "AT+LANG?"; break;
                        case steps.NAME: text = "AT+NAME?"; break;
                        case steps.RELM: text = "AT+RELM?"; break;
                        case steps.RNUM: text = "AT+RNUM?"; break;
                        case steps.RPOS: text = "AT+RPOS?"; break;
                        case steps.SERIAL: text = "AT+SERIAL?"; break;
                        case steps.STATMASK: text = "AT+STATMASK?"; break;
                        case steps.TALR: text = "AT+TALR?"; break;
                        case steps.TVAL: text = "AT+TVAL?"; break;
                        case steps.TWRK: text = "AT+TWRK?"; break;
                        case steps.TWRN: text = "AT+TWRN?"; break;
                        case steps.UDPDIP: text = "AT+UDPDIP?"; break;
                        case steps.UDPPORT: text = "AT+UDPPORT?"; break;
                        case steps.VREL: text = "AT+VREL?"; break;
                        case steps.WHOAMI: text = "AT+WHOAMI?"; break;
                        case steps.WIFIPASS: text = "AT+WIFIPASS?"; break;
                        case steps.WIFISSID: text = "AT+WIFISSID?"; break;
                        case steps.VBAT: text = "AT+VBAT?"; break;
                            
                        // STOP ends a finished run: the timer stops and both buttons go back to
                        // their normal brushes. The port stays open, so Upload can follow.
                        case steps.STOP:
                            dispatcherTimer.Stop();
                            window.USB_Connect.Background = (System.Windows.Media.Brush)window.Resources["Normal"];
                            window.UploadButton.Background = (System.Windows.Media.Brush)window.Resources["Normal2"];
                            break;
                        // For a step with no command, such as OK or TESTTEMP, the timer stops and
                        // the port closes. SendPort then finds the port closed and resets the
                        // state to SERIAL.
                        default:
                            dispatcherTimer.Stop();
                            USB_Port.IOSerialPort.Close();
                            window.USB_Connect.Background = (System.Windows.Media.Brush)window.Resources["Normal"];
                            window.UploadButton.Background = (System.Windows.Media.Brush)window.Resources["Normal2"];
                            break;
                    }
                }
                else
                {
                    switch (state)
                    {
                        case steps.AVOL: text = "AT+AVOL=\"" + deviceInfo.Vaudio + "\""; break;
                        // "000000" pads Mcalib to six digits, so 42 becomes 000042. "+00.0;-00.0"
                        // gives a sign, at least two integer digits and one decimal, so 2.5
                        // becomes +02.5 and -1.2 becomes -01.2. The Replace swaps a culture comma
                        // for '.'.
                        case steps.CALIB: text = "AT+CALIB=\"" + deviceInfo.Mcalib.ToString("000000") + "\",\"" + deviceInfo.Qcalib.ToString("+00.0;-00.0").Replace(',','.') + "\""; break;
                        // The configuration mask is sent as eight hex digits.
                        case steps.CONFMASK: text = "AT+CONFMASK=\"" + createStringfromBooleans() + "\""; break;
                        case steps.DELTA: text = "AT+DELTA=\"" + deviceInfo.Delta.ToString("+00.0;-00.0").Replace(',', '.') + "\""; break;
                        // "000" pads each distance to three digits, so 45 becomes 045.
                        case steps.DIST: text = "AT+DIST=\"" + deviceInfo.Distance.ToString("000") + "\",\"" + deviceInfo.StartDistance.ToString("000") + "\",\"" + deviceInfo.DistanceAlarm.ToString("000") + "\""; break;
                        // When the BoolControl switch is enabled, the address, subnet and gateway
                        // are only queried, not written. Otherwise each of the four parts is sent
                        // in its own quotes.
                        case steps.IPADDR:  if (boolControl.Switch.IsControlEnabled)    text = "AT+IPADDR?";                        else  text = "AT+IPADDR=\"" + deviceInfo.IpAddressF + "\",\"" + deviceInfo.IpAddressS + "\",\"" + deviceInfo.IpAddressT + "\",\"" + deviceInfo.IpAddressIV + "\""; break;
                        case steps.IPGTWY:  if (boolControl.Switch.IsControlEnabled)    text = "AT+IPGTWY?";                        else  text = "AT+IPGTWY=\"" + deviceInfo.IpGatewayF + "\",\"" + deviceInfo.IpGatewayS + "\",\"" + deviceInfo.IpGatewayT + "\",\"" + deviceInfo.IpGatewayIV + "\""; break;
                        case steps.SUBNET:  if (boolControl.Switch.IsControlEnabled)    text = "AT+SUBNET?";                        else  text = "AT+SUBNET=\"" + deviceInfo.SubnetMskF + "\",\"" + deviceInfo.SubnetMskS + "\",\"" + deviceInfo.SubnetMskT + "\",\"" + deviceInfo.SubnetMskIV + "\""; break;
                        case steps.LANG: text = "AT+LANG=\"" + deviceInfo.Lang + "\""; break;
                        // Free-text values go through quoteSafe, so a quote inside them cannot end
                        // the parameter.
                        case steps.NAME: text = "AT+NAME=\"" + quoteSafe(deviceInfo.SystemName) + "\""; break;
                        // "0000" pads Rtime to four digits, so 30 becomes 0030; Rconf is sent
                        // unpadded.
                        case steps.RELM: text = "AT+RELM=\"" + deviceInfo.Rconf + "\",\"" + deviceInfo.Rtime.ToString("0000") + "\""; break;
                        case steps.RNUM: text = "AT+RNUM=\"" + deviceInfo.Nmeas + "\",\"" + deviceInfo.Mperiod + "\""; break;
                        case steps.RPOS: text = "AT+RPOS=\"" + deviceInfo.Mposition + "\""; break;
                        case steps.SERIAL: text = "AT+SERIAL=\"" + quoteSafe(deviceInfo.SerialNumber) + "\""; break;
                        // STATMASK, WHOAMI and VBAT are queried in both modes, so an upload also
                        // refreshes them.
                        case steps.STATMASK: text = "AT+STATMASK?"; break;
                        // "00.0" gives at least two integer digits and one decimal, with '.' after
                        // the Replace: 37.5 becomes "37.5" and 5 becomes "05.0".
                        case steps.TALR: text = "AT+TALR=\"" + deviceInfo.Talarm.ToString("00.0").Replace(',', '.') + "\""; break;
                        case steps.TVAL: text = "AT+TVAL=\"" + deviceInfo.Tmin.ToString("00.0").Replace(',','.') + "\",\""+ deviceInfo.Tmax.ToString("00.0").Replace(',', '.') + "\"" ; break;
                        case steps.TWRK: text = "AT+TWRK=\"" + deviceInfo.MinWrkTemp.ToString("00.0").Replace(',', '.') + "\",\""+deviceInfo.MaxWrkTemp.ToString("00.0").Replace(',', '.') + "\"" ; break;
                        case steps.TWRN: text = "AT+TWRN=\"" + deviceInfo.Twarn.ToString("00.0").Replace(',', '.') + "\"";  break;
                        case steps.UDPDIP: text = "AT+UDPDIP=\"" + deviceInfo.UdpServerAddressF + "\",\"" + deviceInfo.UdpServerAddressS + "\",\"" + deviceInfo.UdpServerAddressT + "\",\"" + deviceInfo.UdpServerAddressIV + "\""; break;
                        case steps.UDPPORT: text = "AT+UDPPORT=\"" + deviceInfo.SUdpPort + "\""; break;
                        // "0000" pads both delays to four digits and "000" pads Dmeas to three.
                        case steps.VREL: text = "AT+VREL=\"" + deviceInfo.MinDelay.ToString("0000") + "\",\"" + deviceInfo.MaxDelay.ToString("0000") + "\",\"" + deviceInfo.Dmeas.ToString("000") + "\""; break;
                        case steps.WHOAMI: text = "AT+WHOAMI?"; break;
                        case steps.WIFIPASS: text = "AT+WIFIPASS=\"" + quoteSafe(deviceInfo.WPassword) + "\""; break;
                        case steps.WIFISSID: text = "AT+WIFISSID=\"" + quoteSafe(deviceInfo.Ssid) + "\""; break;
                        case steps.VBAT: text = "AT+VBAT?"; break;

                        case steps.STOP:
                            dispatcherTimer.Stop();
                            window.USB_Connect.Background = (System.Windows.Media.Brush)window.Resources["Normal"];
                            window.UploadButton.Background = (System.Windows.Media.Brush)window.Resources["Normal2"];
                            break;
                        default:
                        dispatcherTimer.Stop();
                        USB_Port.IOSerialPort.Close();
                        window.USB_Connect.Background = (System.Windows.Media.Brush)window.Resources["Normal"];
                        window.UploadButton.Background = (System.Windows.Media.Brush)window.Resources["Normal2"];
                        break;
                    }                    
                }
                // Reached on every tick where the state changed, including STOP and the steps with
                // no command.
                SendPort(text);
            }
        }

        /// <summary>
        /// The sending method
        /// </summary>
        /// <param name="send">The string to send</param>
        private void SendPort(string send)
        {
            // Any exception is swallowed, so a failed write leaves the state unchanged and the
            // step then ends by timeout.
            try { 
                if (USB_Port.IOSerialPort.IsOpen)
                    USB_Port.IOSerialPort.Write(send);
                else
                {
                    // A closed port stops the timer and resets the state to SERIAL, ready for the
                    // next USB_Connect or Upload.
                    dispatcherTimer.Stop();
                    state = steps.SERIAL;
                }
            }
            catch { }
        }

        /// <summary>
        /// The delegate
        /// </summary>
        /// <param name="text"></param>
        private delegate void SetPropertyCallBack(string text);

        /// <summary>
        /// the even that occurres when the pc receved data from the serial
        /// </summary>
        private void OnDataReceived(object sender, SerialDataReceivedEventArgs e)
        {

            // Runs on the serial port's worker thread. The lock guards the buffer against the
            // Clear in USB_Connect.
            if (USB_Port.IOSerialPort.BytesToRead != 0)
            {
                // ReadExisting returns only what has arrived so far, which may be part of a reply
                // or more than one. It is gathered here and each whole line is parsed on its own.
                lock (received)
                {
                    received.Append(USB_Port.IOSerialPort.ReadExisting());
                    string text = received.ToString();
                    // end is the length up to and including the last '\n'. When no '\n' has
                    // arrived, -1 + 1 = 0, so nothing is removed or parsed yet. With
                    // +NAME="A"\r\n+TW buffered, the NAME line is parsed and "+TW" waits for more
                    // data.
                    int end = text.LastIndexOf('\n') + 1;
                    received.Remove(0, end);
                    // Empty lines are dropped. Each line keeps its '\r', which SetProperty's split
                    // removes. BeginInvoke queues the lines on the UI dispatcher in arrival order
                    // and does not wait for them.
                    foreach (string line in text.Substring(0, end).Split(new char[] { '\n' }, StringSplitOptions.RemoveEmptyEntries))
                        window.Dispatcher.BeginInvoke( new SetPropertyCallBack(SetProperty), new object[] { line });
                }
            }
        }

        /// <summary>
        /// This method is used when we want to connect or disconnect from the device
        /// </summary>
        public void USB_Connect()
        {
            // USB_Connect works as a toggle: an open port is closed, and a closed port is opened.
            if (USB_Port.IOSerialPort.IsOpen)
            {
                try
                {
                    // Closing also stops any run in progress and resets the state so the next
                    // connection starts from SERIAL.
                    USB_Port.IOSerialPort.Close();
                    dispatcherTimer.Stop();
                    state = steps.SERIAL;
                }
                catch { }

            }
            else
            {
                if (window.COM_Selection.SelectedItem != null)
                {
                    // The port name is the text of the selected COM entry.
                    USB_Port.IOSerialPort.PortName = window.COM_Selection.SelectedItem.ToString();
                    // A connection always starts in read mode.
                    isInit = true;
                    try
                    {
                        // SerialPort.Open throws when the port is missing or already in use; the
                        // catch below turns that into an error message.
                        USB_Port.IOSerialPort.Open();
                        if (USB_Port.IOSerialPort.IsOpen)
                        {
                            // A line left unended by an earlier connection is not part of this one.
                            lock (received) received.Clear();
                            // The first tick sends AT+SERIAL? as long as lastStep differs from
                            // SERIAL. A finished run leaves lastStep at STOP.
                            state = steps.SERIAL;
                            dispatcherTimer.Start();
                        }
                        else
                            deviceInfo.Error = "Please select a valid COM port";

                    }
                    catch { deviceInfo.Error = "The selected COM is not available"; }
                }
                else { deviceInfo.Error = "Please select a valid COM port";
                }
            }
        }

        /// <summary>
        /// This metod starts the comunication with the device to upload its configuration
        /// </summary>
        public void Upload()
        {
            // Upload needs a port already opened by USB_Connect. It switches to write mode and
            // restarts the chain from SERIAL, so the first command sent is AT+SERIAL with the
            // stored serial number. Each reply that carries a step's keyword advances the state
            // just as in read mode.
            if (USB_Port.IOSerialPort.IsOpen) {
                isInit = false;
                state = steps.SERIAL;
                dispatcherTimer.Start();
            }
            else
                deviceInfo.Error = "Please connect to the device";
        }


    }
}
