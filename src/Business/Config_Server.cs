/*
 * Reads a device's settings over the Wi-Fi server link, or writes them back, as a fixed chain of
 * AT commands paced by a one-second UI timer. ReadConfig or Upload picks the mode and resets the
 * chain to SERIAL. Each timer tick sends the command for the current step, or resends it until a
 * retry limit is passed. Replies come in through OnDataReceived and are handed to the window's
 * dispatcher; SetProperty parses them into window.DeviceInfo and moves the chain to its next step,
 * which the following tick notices and sends. The chain ends at STOP, where the timer is stopped
 * and the upload button's look is reset.
 */
using System;
using System.Linq;
using System.Net.Sockets;
using System.Collections.Generic;
using System.Timers;
using System.Windows.Threading;
using System.Windows.Media;
using System.Collections.ObjectModel;
using TSCAN_Manager.Model;
using TSCAN_Manager.Controls;

namespace TSCAN_Manager.Business
{
    /// <summary>
    /// Holds no lock: the timer ticks and the parsing of replies both run on the window's
    /// dispatcher thread, so they never run at the same time.
    /// </summary>
    public class Config_Server
    {
        /// <summary>
        /// The instance given to the constructor; it is passed to the server with each message and
        /// must be non-null for anything to be sent. Values shown and edited go through
        /// window.DeviceInfo instead.
        /// </summary>
        private DeviceInfo deviceInfo;
        byte[] byteData = new byte[1024];
        /// <summary>
        /// Counts resends of the current step since it began; it is reset whenever the step changes
        /// and is compared with CONFIGTIMEOUT.
        /// </summary>
        int count = 0;
        private const int TIMEOUT = 2;
        /// <summary>
        /// Retry limit in ticks. With the one-second interval a step is sent once, resent nine
        /// times, and reported as failed on the eleventh tick, about ten seconds after it began.
        /// </summary>
        private const int CONFIGTIMEOUT = 8;
        /// <summary>
        /// Drives the whole exchange; it is created in the constructor but only started by
        /// ReadConfig or Upload, and only stopped from SendCommands at STOP.
        /// </summary>
        DispatcherTimer dispatcherTimerConfig;
        DeviceConfig window;



        /// <summary>
        /// The position of each keyword must match the integer value of the same name in steps,
        /// because SetProperty turns a reply's keyword into a step with IndexOf. Reordering either
        /// list without the other sends replies to the wrong case.
        /// </summary>
        private ObservableCollection<string> keywords = new ObservableCollection<string>()
        { "SERIAL", "WHOAMI", "CONFMASK", "NAME", "TWRN", "TALR", "TVAL", "RNUM", "RPOS", "AVOL", "LANG", "DIST", "VREL", "RELM", "CALIB", "DELTA", "WIFISSID", "WIFIPASS",
           "TWRK", "IPADDR", "SUBNET", "IPGTWY", "UDPPORT", "UDPDIP", "TESTTEMP", "TESTDIST", "STATMASK", "WIFIMAC", "AUDIOPLAY", "TESTLED", "TESTLCD",
           "TEMPMEAS", "VBAT", "ERROR", "OK", "STOP"};
        /// <summary>
        /// Values named after commands, used both as the chain position and, through their integer
        /// values, as indexes into keywords. The chain does not follow this declaration order;
        /// SetProperty alone sets which step comes next.
        /// </summary>
        enum steps
        {
            SERIAL, WHOAMI, CONFMASK, NAME, TWRN, TALR, TVAL, RNUM, RPOS, AVOL, LANG, DIST, VREL, RELM, CALIB, DELTA, WIFISSID, WIFIPASS, TWRK,
            IPADDR, SUBNET, IPGTWY, UDPPORT, UDPDIP, TESTTEMP,TESTDIST, STATMASK, WIFIMAC, AUDIOPLAY, TESTLED, TESTLCD, TEMPMEAS, VBAT, ERROR, OK, STOP
        }
        /// <summary>
        /// These three are static, so every instance shares one chain position, one mode and one
        /// last-seen step.
        /// </summary>
        private static steps state = steps.SERIAL;
        /// <summary>
        /// Starts at STOP so that the first tick after ReadConfig or Upload sees a different step
        /// and sends the first command at once instead of counting it as a resend.
        /// </summary>
        private static steps lastStep = steps.STOP;
        /// <summary>
        /// True means query mode (commands ending in "?"), false means write mode, where
        /// SendCommands builds set commands from window.DeviceInfo.
        /// </summary>
        private static bool isInit=true;
        Wi_Fi_Server server;


        /// <summary>
        /// Makes a decimal string from the device match the decimal separator of the current
        /// culture, so the later Decimal.Parse calls read it as intended.
        /// </summary>
        private string checkCommand(string strcmd)
        {
            
            decimal parsed;
            // Probes the culture by parsing "3.3": where the dot is the decimal separator the
            // result is exactly 3.3, so commas are turned into dots. Under a culture that uses the
            // dot as a group separator the probe yields 33, and dots are turned into commas
            // instead. For example "25.5" becomes "25,5" there and still parses as 25.5.
            if (decimal.TryParse("3.3", out parsed))
            {
                if (parsed == 3.3M)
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
                // If the probe cannot be parsed at all, the comma form is assumed.
                strcmd = strcmd.Replace(".", ",");
            }
            return strcmd;
        }

        /// <summary>
        /// Runs once a second on the dispatcher thread. It either starts a new step, resends the
        /// current one, or gives up once the retry limit has been passed.
        /// </summary>
        private void dispatcherTimerConfig_Tick(object sender, EventArgs e)
        {
            window.Dispatcher.Invoke(
            () =>
            {
                // The step differs from the one last handled, so a reply has moved the chain on,
                // or the sequence has just been started.
                if (lastStep != state)
                {
                    // Swapping between the two "Doing" brushes on each new step makes the upload
                    // button flicker while the exchange is in progress.
                    if (!window.UploadButton.Background.Equals(window.Resources["Doing1"] as Brush))
                        window.UploadButton.Background = window.Resources["Doing1"] as Brush;
                    else
                        window.UploadButton.Background = window.Resources["Doing2"] as Brush;
                    count = 0;
                    window.DeviceInfo.Error = " ";
                    // At STOP this call sends nothing; it stops the timer and resets the button
                    // instead.
                    SendCommands();
                    lastStep = state;
                }
                else
                {
                    // Example: a step begun with count 0 is resent on ticks that raise count to 1
                    // through 9. On the next tick 9 > 8 holds and the attempt is abandoned. While
                    // state is STOP this branch is never taken, so the else branch lets
                    // SendCommands stop the timer.
                    if (state != steps.STOP && count > CONFIGTIMEOUT)
                    {
                        window.UploadButton.Background = window.Resources["Normal2"] as Brush;
                        window.DeviceInfo.Error = "Properties setting not properly terminated, last property: " + state.ToString();
                        // lastStep follows, so the next tick does not take STOP for a new step and
                        // wipe the message.
                        lastStep = state = steps.STOP;
                    }
                    else
                    {
                        // No reply has moved the chain yet, so the same command is sent again.
                        SendCommands();
                        count++;
                    }
                }


            }
            );

        }
        /// <summary>
        /// Called with raw reply text, possibly from a thread other than the UI thread. BeginInvoke
        /// queues SetProperty on the window's dispatcher and returns without waiting, so replies
        /// are parsed in order on the same thread as the timer ticks.
        /// </summary>
        public void OnDataReceived(string InputData)
        {
            window.Dispatcher.BeginInvoke(new SetPropertyCallBack(this.SetProperty), InputData);

        }

        private delegate void SetPropertyCallBack(string text);
        /// <summary>
        /// Splits a reply into its keyword and fields, stores the fields in window.DeviceInfo and
        /// moves the chain to the step after that keyword. It is the reply's keyword, not the
        /// current step, that chooses the case.
        /// </summary>
        private void SetProperty(string text)
        {

            // Quotes, signs, equals signs, commas and line breaks all act as separators. So a
            // field that itself holds a comma, such as a decimal written "25,5", becomes two
            // pieces and fails the count check below.
            string[] readed = text.Split(new char[] { (';'), ('"'), ('+'), ('='), (','), ('\n'), ('\r') });
            List<string> readList = new List<string>();
            foreach (string item in readed)
            {
                // Empty pieces, the RESP marker and pieces holding a NUL character are dropped.
                // Example: RESP+TVAL="20.0","40.0" gives TVAL, 20.0, 40.0 as three items.
                if (item != string.Empty)
                    if (!item.Equals("RESP") && !item.Contains("\0"))
                    {
                        readList.Add(item);
                    }
            }
            // A keyword that is not in the list gives -1, and ERROR, OK and the test keywords have
            // no case. Both leave state unchanged, so the next tick resends the pending command.
            if (readList.Count > 0)
                switch (keywords.IndexOf(readList[0]))
                {
                    case (int)steps.WHOAMI:
                        // Each case stores fields only when the piece count matches what that
                        // reply should carry. It still advances state when the count is wrong, so
                        // a malformed reply leaves the old values in place and the chain moves on.
                        // A failing Parse throws before state is set, and the step is then resent.
                        if (readList.Count == 4)
                        {
                            window.DeviceInfo.Model = readList[1];
                            window.DeviceInfo.HwRelease = readList[2];
                            window.DeviceInfo.FwRelease = readList[3];
                        }
                        // The chain runs SERIAL, WHOAMI, CONFMASK, NAME, TWRN, TALR, TVAL, RNUM,
                        // RPOS, AVOL, LANG, DIST, VREL, RELM, CALIB, DELTA, WIFISSID, WIFIPASS,
                        // TWRK, IPADDR, SUBNET, IPGTWY, UDPPORT, UDPDIP, STATMASK, then STOP.
                        state = steps.CONFMASK;
                        break;
                    case (int)steps.SERIAL:
                        if (readList.Count == 2)
                        {
                            window.DeviceInfo.SerialNumber = readList[1];
                        }
                        state = steps.WHOAMI;
                        break;
                    case (int)steps.CONFMASK:
                        if (readList.Count == 2)
                        {
                            // Builds a 16-bit mask from characters 4 to 7 of the field, most
                            // significant first, using uppercase hex digits. Example "00000405"
                            // gives 0x0405, which sets Bluetooth (bit 0), Dhcp (bit 2) and
                            // F_C_Degree (bit 10). The field must be at least eight characters
                            // long.
                            string hexd = "0123456789ABCDEF";
                            ushort calc = 0;
                            for (int j = 0; j < 4; j++)
                            {
                                calc <<= 4;
                                calc |= (ushort)hexd.IndexOf(readList[1][j + 4]);
                            }
                            // These bit positions must match the ones createStringfromBooleans
                            // writes, so a mask read back after an upload gives the same flags.
                            window.DeviceInfo.Bluetooth = (0x0001 & calc) == 0x0001;
                            window.DeviceInfo.Wi_Fi = (0x0002 & calc) == 0x0002;
                            window.DeviceInfo.Dhcp = (0x0004 & calc) == 0x0004;
                            window.DeviceInfo.Immuni = (0x0008 & calc) == 0x0008;
                            window.DeviceInfo.Lcd = (0x0010 & calc) == 0x0010;
                            window.DeviceInfo.Dip_Switch_Hide = (0x0020 & calc) == 0x0020;
                            window.DeviceInfo.Alarm = (0x0040 & calc) == 0x0040;
                            window.DeviceInfo.Warning = (0x0080 & calc) == 0x0080;
                            window.DeviceInfo.Dip_Switch_Warn = (0x0100 & calc) == 0x0100;
                            window.DeviceInfo.Dip_Switch_Head_Arm = (0x0200 & calc) == 0x0200;
                            window.DeviceInfo.F_C_Degree = (0x0400 & calc) == 0x0400;
                            window.DeviceInfo.Appr_Speech = (0x0800 & calc) == 0x0800;
                            window.DeviceInfo.Res_Speech = (0x1000 & calc) == 0x1000;
                        }
                        state = steps.NAME;
                        break;
                    case (int)steps.NAME:
                        if (readList.Count == 2)
                        {
                            window.DeviceInfo.SystemName = readList[1];
                        }
                        state = steps.TWRN;
                        break;
                    case (int)steps.TWRN:
                        if (readList.Count == 2)
                        {
                            // Separators are adjusted to the current culture before parsing. The
                            // integer fields below are parsed as they come, with no adjustment.
                            readList[1] = checkCommand(readList[1]);
                            window.DeviceInfo.Twarn = Decimal.Parse(readList[1]);
                        }
                        state = steps.TALR;
                        break;
                    case (int)steps.TALR:
                        if (readList.Count == 2)
                        {
                            readList[1] = checkCommand(readList[1]);
                            window.DeviceInfo.Talarm = Decimal.Parse(readList[1]);
                        }
                        state = steps.TVAL;
                        break;
                    case (int)steps.TVAL:
                        if (readList.Count == 3)
                        {
                            readList[1] = checkCommand(readList[1]);
                            readList[2] = checkCommand(readList[2]);
                            window.DeviceInfo.Tmin = Decimal.Parse(readList[1]);
                            window.DeviceInfo.Tmax = Decimal.Parse(readList[2]);
                        }
                        state = steps.RNUM;
                        break;
                    case (int)steps.RNUM:
                        if (readList.Count == 3)
                        {
                            // Int32.Parse throws on text that is not an integer, such as a decimal
                            // value.
                            window.DeviceInfo.Nmeas = Int32.Parse(readList[1]);
                            window.DeviceInfo.Mperiod = Int32.Parse(readList[2]);
                        }
                        state = steps.RPOS;
                        break;
                    case (int)steps.RPOS:
                        if (readList.Count == 2)
                        {
                            window.DeviceInfo.Mposition = Int32.Parse(readList[1]);
                        }
                        state = steps.AVOL;
                        break;
                    case (int)steps.AVOL:
                        if (readList.Count == 2)
                        {
                            window.DeviceInfo.Vaudio = Int32.Parse(readList[1]);
                        }
                        state = steps.LANG;
                        break;
                    case (int)steps.LANG:
                        if (readList.Count == 2)
                        {
                            window.DeviceInfo.Lang = Int32.Parse(readList[1]);
                        }
                        state = steps.DIST;
                        break;
                    case (int)steps.DIST:
                        if (readList.Count == 4)
                        {
                            window.DeviceInfo.Distance = Int32.Parse(readList[1]);
                            window.DeviceInfo.StartDistance = Int32.Parse(readList[2]);
                            window.DeviceInfo.DistanceAlarm = Int32.Parse(readList[3]);
                        }
                        state = steps.VREL;
                        break;
                    case (int)steps.VREL:
                        if (readList.Count == 4)
                        {
                            window.DeviceInfo.MinDelay = Int32.Parse(readList[1]);
                            window.DeviceInfo.MaxDelay = Int32.Parse(readList[2]);
                            window.DeviceInfo.Dmeas = Int32.Parse(readList[3]);
                        }
                        state = steps.RELM;
                        break;
                    case (int)steps.RELM:
                        if (readList.Count == 3)
                        {
                            window.DeviceInfo.Rconf = Int32.Parse(readList[1]);
                            window.DeviceInfo.Rtime = Int32.Parse(readList[2]);
                        }
                        state = steps.CALIB;
                        break;
                    case (int)steps.CALIB:
                        if (readList.Count == 3)
                        {
                            window.DeviceInfo.Mcalib = Int32.Parse(readList[1]);
                            readList[2] = checkCommand(readList[2]);
                            window.DeviceInfo.Qcalib = Decimal.Parse(readList[2]);
                        }
                        state = steps.DELTA;
                        break;
                    case (int)steps.DELTA:
                        if (readList.Count == 2)
                        {
                            readList[1] = checkCommand(readList[1]);
                            window.DeviceInfo.Delta = Decimal.Parse(readList[1]);
                        }
                        state = steps.WIFISSID;
                        break;
                    case (int)steps.WIFISSID:
                        if (readList.Count == 2)
                        {
                            window.DeviceInfo.Ssid = readList[1];
                        }
                        state = steps.WIFIPASS;
                        break;
                    case (int)steps.WIFIPASS:
                        if (readList.Count == 2)
                        {
                            window.DeviceInfo.WPassword = readList[1];
                        }
                        state = steps.TWRK;
                        break;
                    case (int)steps.TWRK:
                        if (readList.Count == 3)
                        {
                            readList[1] = checkCommand(readList[1]);
                            readList[2] = checkCommand(readList[2]);
                            window.DeviceInfo.MinWrkTemp = decimal.Parse(readList[1]);
                            window.DeviceInfo.MaxWrkTemp = decimal.Parse(readList[2]);
                        }
                        state = steps.IPADDR;
                        break;
                    case (int)steps.IPADDR:
                        // Each address arrives as four separate octet pieces and is joined with
                        // dots. A reply with fewer or more pieces leaves the stored address
                        // unchanged.
                        if (readList.Count == 5)
                        {
                            window.DeviceInfo.IpAddress = readList[1] + "." + readList[2] + "." + readList[3] + "." + readList[4];

                        }
                        state = steps.SUBNET;
                        break;
                    case (int)steps.SUBNET:
                        if (readList.Count == 5)
                        {
                            window.DeviceInfo.SubnetMsk = readList[1] + "." + readList[2] + "." + readList[3] + "." + readList[4];

                        }
                        state = steps.IPGTWY;
                        break;
                    case (int)steps.IPGTWY:
                        if (readList.Count == 5)
                        {
                            window.DeviceInfo.IpGateway = readList[1] + "." + readList[2] + "." + readList[3] + "." + readList[4];

                        }
                        state = steps.UDPPORT;
                        break;
                    case (int)steps.UDPPORT:
                        if (readList.Count == 2)
                        {
                            window.DeviceInfo.UdpPort = Int32.Parse(readList[1]);
                        }
                        state = steps.UDPDIP;
                        break;
                    case (int)steps.UDPDIP:
                        if (readList.Count == 5)
                        {
                            window.DeviceInfo.UdpServerAddress = readList[1] + "." + readList[2] + "." + readList[3] + "." + readList[4];

                        }
                        state = steps.STATMASK;
                        break;
                    case (int)steps.STATMASK:
                        if (readList.Count == 2)
                        {
                            // The status is stored as raw text, unlike the configuration mask,
                            // which is decoded into separate flags.
                            window.DeviceInfo.Status = readList[1];

                        }
                        // This is the last step. The next tick sees the change, and SendCommands
                        // stops the timer.
                        state = steps.STOP;
                        break;

                }


        }
        /// <summary>
        /// Packs the configuration flags into four bytes: bits 0 to 7 in byte 0, bits 8 to 12 in
        /// byte 1, and bytes 2 and 3 always zero. It returns them as eight uppercase hex digits,
        /// most significant byte first.
        /// </summary>
        private string createStringfromBooleans()
        {
            byte[] hexVal = { 0x00, 0x00, 0x00, 0x00 };
            if (window.DeviceInfo.Bluetooth)
                hexVal[0] |= 0x01;
            if (window.DeviceInfo.Wi_Fi)
                hexVal[0] |= 0x02;
            if (window.DeviceInfo.Dhcp)
                hexVal[0] |= 0x04;
            if (window.DeviceInfo.Immuni)
                hexVal[0] |= 0x08;
            if (window.DeviceInfo.Lcd)
                hexVal[0] |= 0x10;
            if (window.DeviceInfo.Dip_Switch_Hide)
                hexVal[0] |= 0x20;
            if (window.DeviceInfo.Alarm)
                hexVal[0] |= 0x40;
            if (window.DeviceInfo.Warning)
                hexVal[0] |= 0x80;
            if (window.DeviceInfo.Dip_Switch_Warn)
                hexVal[1] |= 0x01;
            if (window.DeviceInfo.Dip_Switch_Head_Arm)
                hexVal[1] |= 0x02;
            if (window.DeviceInfo.F_C_Degree)
                hexVal[1] |= 0x04;
            if (window.DeviceInfo.Appr_Speech)
                hexVal[1] |= 0x08;
            if (window.DeviceInfo.Res_Speech)
                hexVal[1] |= 0x10;
            System.Text.StringBuilder hex = new System.Text.StringBuilder(hexVal.Length * 2);
            for (int i = 0; i < hexVal.Length; i++)
                hex.AppendFormat("{0:X2}", hexVal[hexVal.Length - 1 -i]);
            return hex.ToString();
        }
        /// <summary>
        /// Builds the command for the current step in the current mode and sends it. At STOP, or
        /// any step without a command, it stops the timer and resets the button instead of sending.
        /// </summary>
        private void SendCommands()
        {
            string sending = string.Empty;
            // Assumes the control at index 2 of the window is the DHCP switch; the cast throws if
            // it is any other kind of control.
            BoolControl dhcpControl = (BoolControl)window.Controls[2].UserControl;
            
            if (isInit)
            {
                switch (state)
                {
                    case (steps.AVOL):
                        sending = "AT+AVOL?";
                        break;
                    case (steps.CALIB):
                        sending = "AT+CALIB?";
                        break;
                    case (steps.CONFMASK):
                        sending = "AT+CONFMASK?";
                        break;
                    case (steps.DELTA):
                        sending = "AT+DELTA?";
                        break;
                    case (steps.DIST):
                        sending = "AT+DIST?";
                        break;
                    case (steps.IPADDR):
                        sending = "AT+IPADDR?";
                        break;
                    case (steps.IPGTWY):
                        sending = "AT+IPGTWY?";
                        break;
                    case (steps.SUBNET):
                        sending = "AT+SUBNET?";
                        break;
                    case (steps.LANG):
                        sending = "AT+LANG?";
                        break;
                    case (steps.NAME):
                        sending = "AT+NAME?";
                        break;
                    case (steps.RELM):
                        sending = "AT+RELM?";
                        break;
                    case (steps.RNUM):
                        sending = "AT+RNUM?";
                        break;
                    case (steps.RPOS):
                        sending = "AT+RPOS?";
                        break;
                    case (steps.SERIAL):
                        sending = "AT+SERIAL?";
                        break;
                    case (steps.STATMASK):
                        sending = "AT+STATMASK?";
                        break;
                    case (steps.TALR):
                        sending = "AT+TALR?";
                        break;
                    case (steps.TVAL):
                        sending = "AT+TVAL?";
                        break;
                    case (steps.TWRK):
                        sending = "AT+TWRK?";
                        break;
                    case (steps.TWRN):
                        sending = "AT+TWRN?";
                        break;
                    case (steps.UDPDIP):
                        sending = "AT+UDPDIP?";
                        break;
                    case (steps.UDPPORT):
                        sending = "AT+UDPPORT?";
                        break;
                    case (steps.VREL):
                        sending = "AT+VREL?";
                        break;
                    case (steps.WHOAMI):
                        sending = "AT+WHOAMI?";
                        break;
                    case (steps.WIFIPASS):
                        sending = "AT+WIFIPASS?";
                        break;
                    case (steps.WIFISSID):
                        sending = "AT+WIFISSID?";
                        break;
                    case (steps.STOP):
                        // Once stopped, the timer ticks no more until ReadConfig or Upload starts
                        // it again.
                        dispatcherTimerConfig.Stop();
                        window.UploadButton.Background = window.Resources["Normal2"] as Brush;
                        break;
                    default:
                        dispatcherTimerConfig.Stop();
                        window.UploadButton.Background = window.Resources["Normal2"] as Brush;
                        break;
                }
            }
            else
            {
                switch (state)
                {
                    // In write mode every value is sent in quotes. The device's reply then runs
                    // through SetProperty as in query mode, so it moves the chain on and also
                    // writes the returned values into window.DeviceInfo.
                    case (steps.AVOL):
                        sending= "AT+AVOL=\"" + window.DeviceInfo.Vaudio .ToString() + "\"";
                        break;
                    case (steps.CALIB):
                        // "000000" pads the integer to six digits (42 becomes "000042"). The
                        // "+00.0;-00.0" pattern always writes a sign and two integer digits (1.5
                        // becomes "+01.5", -2.4 becomes "-02.4"). Replacing commas with dots keeps
                        // the device format the same under any culture.
                        sending = "AT+CALIB=\"" + window.DeviceInfo.Mcalib.ToString("000000")  
                                            + "\",\"" + window.DeviceInfo.Qcalib.ToString("+00.0;-00.0").Replace(',', '.')+"\"";
                        break;
                    case (steps.CONFMASK):
                        // Sends the flags as the same eight-digit hex string that SetProperty
                        // decodes for this keyword.
                        sending = "AT+CONFMASK=\"" + createStringfromBooleans() + "\"";
                        break;
                    case (steps.DELTA):
                        sending = "AT+DELTA=\"" + window.DeviceInfo.Delta.ToString("+00.0;-00.0").Replace(',', '.') + "\"";
                        break;
                    case (steps.DIST):
                        // Each distance is padded to three digits, so 5 is sent as "005".
                        sending = "AT+DIST=\"" + window.DeviceInfo.Distance.ToString("000") +
                                       "\",\"" + window.DeviceInfo.StartDistance.ToString("000") +
                                       "\",\"" + window.DeviceInfo.DistanceAlarm.ToString("000") + "\"";
                        break;
                    case (steps.IPADDR):
                        // With DHCP switched on, the address is only queried, not set, so the
                        // device's own value is read back into window.DeviceInfo.
                        if (dhcpControl.Switch.IsControlEnabled)
                            sending = "AT+IPADDR?";
                        else
                            sending = "AT+IPADDR=\"" + window.DeviceInfo.IpAddressF + "\",\"" + window.DeviceInfo.IpAddressS + "\",\"" + window.DeviceInfo.IpAddressT + "\",\"" + window.DeviceInfo.IpAddressIV + "\"";
                        break;
                    case (steps.IPGTWY):
                        if (dhcpControl.Switch.IsControlEnabled)
                            sending = "AT+IPGTWY?";
                        else
                            sending = "AT+IPGTWY=\"" + window.DeviceInfo.IpGatewayF + "\",\"" + window.DeviceInfo.IpGatewayS + "\",\"" + window.DeviceInfo.IpGatewayT + "\",\"" + window.DeviceInfo.IpGatewayIV + "\"";
                        break;
                    case (steps.SUBNET):
                        if (dhcpControl.Switch.IsControlEnabled)
                            sending = "AT+SUBNET?";
                        else
                            sending = "AT+SUBNET=\"" + window.DeviceInfo.SubnetMskF + "\",\"" + window.DeviceInfo.SubnetMskS + "\",\"" + window.DeviceInfo.SubnetMskT + "\",\"" + window.DeviceInfo.SubnetMskIV + "\"";
                        break;
                    case (steps.LANG):
                        sending = "AT+LANG=\"" + window.DeviceInfo.Lang.ToString() + "\"";
                        break;
                    case (steps.NAME):
                        sending = "AT+NAME=\"" + window.DeviceInfo.SystemName + "\"";
                        break;
                    case (steps.RELM):
                        // Rtime is padded to four digits (30 becomes "0030"); Rconf is sent
                        // unpadded.
                        sending = "AT+RELM=\"" + window.DeviceInfo.Rconf.ToString() + "\",\"" + window.DeviceInfo.Rtime.ToString("0000") + "\"";
                        break;
                    case (steps.RNUM):
                        sending = "AT+RNUM=\"" + window.DeviceInfo.Nmeas.ToString() + "\",\"" + window.DeviceInfo.Mperiod.ToString() + "\"";
                        break;
                    case (steps.RPOS):
                        sending = "AT+RPOS=\"" + window.DeviceInfo.Mposition.ToString() + "\"";
                        break;
                    // The serial number is written in write mode as well, and is the first command
                    // of every upload.
                    case (steps.SERIAL):
                        sending = "AT+SERIAL=\"" + window.DeviceInfo.SerialNumber + "\"";
                        break;
                    case (steps.STATMASK):
                        // Status, like WHOAMI below, has no set form here, so it is queried in
                        // both modes.
                        sending = "AT+STATMASK?";
                        break;
                    case (steps.TALR):
                        // "00.0" gives two integer digits and one decimal (7.5 becomes "07.5"),
                        // with the separator forced to a dot.
                        sending = "AT+TALR=\"" + window.DeviceInfo.Talarm.ToString("00.0").Replace(',', '.') + "\"";
                        break;
                    case (steps.TVAL):
                        sending = "AT+TVAL=\"" + window.DeviceInfo.Tmin.ToString("00.0").Replace(',', '.') + "\",\"" + window.DeviceInfo.Tmax.ToString("00.0").Replace(',', '.') + "\"";
                        break;
                    case (steps.TWRK):
                        sending = "AT+TWRK=\"" + window.DeviceInfo.MinWrkTemp.ToString("00.0").Replace(',', '.') + "\",\"" + window.DeviceInfo.MaxWrkTemp.ToString("00.0").Replace(',','.') + "\"";
                        break;
                    case (steps.TWRN):
                        sending = "AT+TWRN=\"" + window.DeviceInfo.Twarn.ToString("00.0").Replace(',','.') + "\"";
                        break;
                    case (steps.UDPDIP):
                        sending = "AT+UDPDIP=\"" + window.DeviceInfo.UdpServerAddressF + "\",\"" + window.DeviceInfo.UdpServerAddressS + "\",\"" + window.DeviceInfo.UdpServerAddressT + "\",\"" + window.DeviceInfo.UdpServerAddressIV +"\"";
                        break;
                    case (steps.UDPPORT):
                        // Sends SUdpPort, a separate field from the integer UdpPort that
                        // SetProperty fills when reading.
                        sending = "AT+UDPPORT=\"" + window.DeviceInfo.SUdpPort + "\"";
                        break;
                    case (steps.VREL):
                        sending = "AT+VREL=\"" + window.DeviceInfo.MinDelay.ToString("0000") + "\",\"" + window.DeviceInfo.MaxDelay.ToString("0000") + "\",\"" + window.DeviceInfo.Dmeas.ToString("000") + "\"";
                        break;
                    case (steps.WHOAMI):
                        sending = "AT+WHOAMI?";
                        break;
                    case (steps.WIFIPASS):
                        sending = "AT+WIFIPASS=\"" + window.DeviceInfo.WPassword + "\"";
                        break;
                    case (steps.WIFISSID):
                        sending = "AT+WIFISSID=\"" + window.DeviceInfo.Ssid + "\"";
                        break;
                    case (steps.STOP):
                        dispatcherTimerConfig.Stop();
                        window.UploadButton.Background = window.Resources["Normal2"] as Brush;
                        break;
                    default:
                        dispatcherTimerConfig.Stop();
                        window.UploadButton.Background = window.Resources["Normal2"] as Brush;
                        break;
                }
            }
            // Nothing is sent for STOP or for steps without a command.
            if (sending != string.Empty)
                SendPort(sending);
        }
        /// <summary>
        /// Only wires things up: the timer runs at Background priority with a one-second interval,
        /// and nothing is sent until ReadConfig or Upload is called.
        /// </summary>
        public Config_Server(DeviceInfo deviceInfo, DeviceConfig window, Wi_Fi_Server server)
        {
            this.deviceInfo = deviceInfo;
            this.window = window;
            this.server = server;
            dispatcherTimerConfig = new DispatcherTimer(DispatcherPriority.Background);
            // The first Tick comes one interval after Start, so each sequence begins about a
            // second after it is requested.
            dispatcherTimerConfig.Tick += new EventHandler(dispatcherTimerConfig_Tick);
            dispatcherTimerConfig.Interval = TimeSpan.FromMilliseconds(1000);
        }
        
        /// <summary>
        /// Restarts the chain from SERIAL in query mode. Calling it while a sequence is running
        /// switches that sequence's mode and position, because both are shared static fields.
        /// </summary>
        public void ReadConfig()
        {
            isInit = true;
            state = steps.SERIAL;
            dispatcherTimerConfig.Start();
        }
        /// <summary>
        /// Restarts the chain from SERIAL in write mode, sending window.DeviceInfo values step by
        /// step.
        /// </summary>
        public void Upload()
        {
            isInit = false;
            state = steps.SERIAL;
            dispatcherTimerConfig.Start();
        }

        /// <summary>
        /// Sends through the Wi-Fi server, passing this instance along with the message. With no
        /// device info nothing is sent, and the step times out through the retry limit.
        /// </summary>
        private void SendPort(string send)
        {
            if (deviceInfo != null)
                server.sendAMessage(send, deviceInfo,this);
        }
    }

}
