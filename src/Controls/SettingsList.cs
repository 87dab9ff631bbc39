/*
 * Builds the list of editing controls that a settings window shows, each one bound two-way to a
 * property of one DeviceInfo. Build relies on small local helpers. Bind makes each binding with
 * deviceInfo as its source, and BindIndex fills a combo box and binds its selected index. Add
 * captions a control, appends it to the returned list and places it in the panel. Every entry,
 * group headers included, goes through Add, so the list and the panel's children hold the same
 * controls in the same order.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using TSCAN_Manager.Model;

namespace TSCAN_Manager.Controls
{
    /// <summary>
    /// One entry of a settings window's list: the user control that edits one setting.
    /// </summary>
    public class SettingControl
    {
        public SettingControl(UserControl userControl)
        {
            UserControl = userControl;
        }

        public UserControl UserControl { get; }
    }

    /// <summary>
    /// Builds the settings list that USBConfig and DeviceConfig show, each input bound two-way to
    /// one DeviceInfo. USB_Server and Config_Server read entry 2 as the DHCP switch, so the order
    /// is fixed: the thirteen CONFMASK flags in bit order come first.
    /// </summary>
    public static class SettingsList
    {
        /// <summary>
        /// These are DeviceInfo property paths, one per switch, and flagCaptions holds the label
        /// for the same index. The two arrays must keep the same length and order: a missing
        /// caption makes the loop in Build throw IndexOutOfRangeException.
        /// </summary>
        private static readonly string[] flags = { "Bluetooth", "Wi_Fi", "Dhcp", "Immuni", "Lcd", "Dip_Switch_Hide", "Alarm", "Warning",
            "Dip_Switch_Warn", "Dip_Switch_Head_Arm", "F_C_Degree", "Appr_Speech", "Res_Speech" };
        private static readonly string[] flagCaptions = { "Bluetooth", "Wi-Fi", "DHCP", "Immuni", "LCD", "Dip switch hide", "Alarm", "Warning",
            "Dip switch warn", "Dip switch head/arm", "Degrees F", "Approach speech", "Result speech" };

        /// <summary>
        /// Creates the controls, adds each one to panel and returns them in list order.
        /// </summary>
        public static List<SettingControl> Build(DeviceInfo deviceInfo, Panel panel)
        {
            List<SettingControl> controls = new List<SettingControl>();
            // Items 0 to 9, shared by every combo box that picks one digit; since the selected
            // index is what gets bound, the bound value equals the digit shown.
            IEnumerable<int> digits = Enumerable.Range(0, 10);
            // Index 0 is plus and 1 is minus, so a sign property of 1 makes the setting negative,
            // as DeviceInfoTests checks for Qcalib and Delta.
            string[] signs = { "+", "-" };

            // The source is deviceInfo itself, so bindings do not depend on the window's
            // DataContext. Paths are plain strings, so a misspelt name fails only as a WPF binding
            // trace at run time.
            void Bind(FrameworkElement element, DependencyProperty property, string path)
            {
                BindingOperations.SetBinding(element, property, new Binding(path) { Source = deviceInfo, Mode = BindingMode.TwoWay });
            }
            // The property holds the position in items, not the item itself: with the list 1 to 9,
            // a value of 4 shows 5.
            void BindIndex(ComboBox comboBox, IEnumerable items, string path)
            {
                comboBox.ItemsSource = items;
                Bind(comboBox, Selector.SelectedIndexProperty, path);
            }
            void Add(UserControl control, Label propertyName, string caption)
            {
                propertyName.Content = caption;
                controls.Add(new SettingControl(control));
                panel.Children.Add(control);
            }
            void AddText(UserControl control, Label propertyName, TextBox text, string caption, string path)
            {
                Bind(text, TextBox.TextProperty, path);
                Add(control, propertyName, caption);
            }
            void AddGroup(string caption)
            {
                GroupControl group = new GroupControl();
                Add(group, group.PropertyName, caption);
            }

            // The thirteen flags fill entries 0 to 12.
            for (int i = 0; i < flags.Length; i++)
            {
                BoolControl flag = new BoolControl();
                Bind(flag.Switch, ToggleControl.ControlEnabledProperty, flags[i]);
                Add(flag, flag.PropertyName, flagCaptions[i]);
            }

            // Group headers take entries of their own: this one is entry 13, so serial number is
            // 14 and system name 15.
            AddGroup("Device");
            StringControl serialNumber = new StringControl();
            AddText(serialNumber, serialNumber.PropertyName, serialNumber.Text, "Serial number", nameof(DeviceInfo.SerialNumber));
            StringControl systemName = new StringControl();
            AddText(systemName, systemName.PropertyName, systemName.Text, "System name", nameof(DeviceInfo.SystemName));

            AddGroup("Temperature settings");
            // Each name builds two paths, for example Twarn gives STwarnInt and STwarnFrac.
            foreach ((string caption, string name) in new[] { ("Warning", "Twarn"), ("Alarm", "Talarm"), ("Minimum", "Tmin"), ("Maximum", "Tmax") })
            {
                TemperatureControl temperature = new TemperatureControl();
                // Range(34, 9) lists 34 to 42, so index 0 shows 34 and index 2 shows 36; with the
                // tenths box at index 6 the control reads 36.6.
                BindIndex(temperature.Degrees, Enumerable.Range(34, 9), "S" + name + "Int");
                BindIndex(temperature.Degrees_Decimal, digits, "S" + name + "Frac");
                Add(temperature, temperature.PropertyName, caption);
            }

            AddGroup("Temperature measurement settings");
            SelectControl1_9 nmeas = new SelectControl1_9();
            BindIndex(nmeas.Selection, Enumerable.Range(1, 9), nameof(DeviceInfo.SNmeas));
            Add(nmeas, nmeas.PropertyName, "Measurements");
            IntegerControl3Dig mperiod = new IntegerControl3Dig();
            AddText(mperiod, mperiod.PropertyName, mperiod.Text, "Measure period", nameof(DeviceInfo.SMperiod));
            PositionControl mposition = new PositionControl();
            BindIndex(mposition.Selection, digits, nameof(DeviceInfo.SMposition));
            Add(mposition, mposition.PropertyName, "Position");
            SlideControl vaudio = new SlideControl();
            // The range is set before the binding, so the value from SVaudio is placed within 1 to
            // 5 from the start; RangeBase coerces values outside it to the nearest end.
            vaudio.Slider.Minimum = 1;
            vaudio.Slider.Maximum = 5;
            Bind(vaudio.Slider, RangeBase.ValueProperty, nameof(DeviceInfo.SVaudio));
            Add(vaudio, vaudio.PropertyName, "Audio volume");
            LangControl lang = new LangControl();
            BindIndex(lang.SystemLanguage, digits, nameof(DeviceInfo.SLang));
            Add(lang, lang.PropertyName, "Language");
            // DeviceInfo refuses text outside 0 to 999, keeps the old value and reports the reason
            // in Error, as DeviceInfoTests shows for SDistance.
            foreach ((string caption, string path) in new[] { ("Distance", nameof(DeviceInfo.SDistance)), ("Start distance", nameof(DeviceInfo.SStartDistance)),
                ("Alarm distance", nameof(DeviceInfo.SDistanceAlarm)) })
            {
                IntegerControl3Dig distance = new IntegerControl3Dig();
                AddText(distance, distance.PropertyName, distance.Text, caption, path);
            }
            foreach ((string caption, string path) in new[] { ("Minimum delay", nameof(DeviceInfo.SMinDelay)), ("Maximum delay", nameof(DeviceInfo.SMaxDelay)) })
            {
                IntegerControl4Dig delay = new IntegerControl4Dig();
                AddText(delay, delay.PropertyName, delay.Text, caption, path);
            }
            IntegerControl3Dig dmeas = new IntegerControl3Dig();
            AddText(dmeas, dmeas.PropertyName, dmeas.Text, "Measure distance", nameof(DeviceInfo.SDmeas));
            RelayControl rconf = new RelayControl();
            BindIndex(rconf.Selection, Enumerable.Range(0, 6), nameof(DeviceInfo.SRconf));
            Add(rconf, rconf.PropertyName, "Relay mode");
            IntegerControl4Dig rtime = new IntegerControl4Dig();
            AddText(rtime, rtime.PropertyName, rtime.Text, "Relay time", nameof(DeviceInfo.SRtime));
            IntegerControl6Dig mcalib = new IntegerControl6Dig();
            AddText(mcalib, mcalib.PropertyName, mcalib.Text, "Calibration factor", nameof(DeviceInfo.SMcalib));

            AddGroup("Temperature adjustments");
            foreach ((string caption, string name) in new[] { ("Calibration offset", "Qcalib"), ("Delta", "Delta") })
            {
                // Sign, whole degrees and tenths: Qcalib binds SQcalibSign, SQcalibInt and
                // SQcalibFrac, and DeviceInfo rebuilds the value from them, 2.3 with a sign of 1
                // giving -2.3.
                SignedTemperatureControl adjustment = new SignedTemperatureControl();
                BindIndex(adjustment.Sign, signs, "S" + name + "Sign");
                BindIndex(adjustment.Degrees, digits, "S" + name + "Int");
                BindIndex(adjustment.Degrees_Decimal, digits, "S" + name + "Frac");
                Add(adjustment, adjustment.PropertyName, caption);
            }
            foreach ((string caption, string name) in new[] { ("Minimum working temperature", "MinWrkTemp"), ("Maximum working temperature", "MaxWrkTemp") })
            {
                // Here the second digit is Unit, not Frac: the boxes are the tens and ones of a
                // whole number, so -10 with a Unit of 5 becomes -15.
                SignedTemperatureControl2 working = new SignedTemperatureControl2();
                BindIndex(working.Sign, signs, "S" + name + "Sign");
                BindIndex(working.Degrees, digits, "S" + name + "Int");
                BindIndex(working.Degrees_Units, digits, "S" + name + "Unit");
                Add(working, working.PropertyName, caption);
            }

            AddGroup("Wi-Fi settings");
            StringControl ssid = new StringControl();
            AddText(ssid, ssid.PropertyName, ssid.Text, "SSID", nameof(DeviceInfo.SSsid));
            StringControl password = new StringControl();
            AddText(password, password.PropertyName, password.Text, "Password", nameof(DeviceInfo.SWPassword));
            // Each address binds four boxes, one per octet; DeviceInfo writes an edited octet back
            // into the dotted string, padding every octet to three digits.
            foreach ((string caption, string name) in new[] { ("IP address", "IpAddress"), ("Subnet mask", "SubnetMsk"), ("Gateway", "IpGateway"),
                ("UDP server address", "UdpServerAddress") })
            {
                IPAddressPanel address = new IPAddressPanel();
                Bind(address.First, TextBox.TextProperty, name + "F");
                Bind(address.Second, TextBox.TextProperty, name + "S");
                Bind(address.Third, TextBox.TextProperty, name + "T");
                Bind(address.Fourth, TextBox.TextProperty, name + "IV");
                Add(address, address.PropertyName, caption);
            }
            IntegerControl5Dig udpPort = new IntegerControl5Dig();
            AddText(udpPort, udpPort.PropertyName, udpPort.Text, "UDP port", nameof(DeviceInfo.SUdpPort));

            return controls;
        }
    }
}
