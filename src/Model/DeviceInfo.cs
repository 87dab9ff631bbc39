/*
 * Holds the settings and live readings of one temperature sensor device as bindable properties,
 * and keeps two views of each setting in step: a typed value (Twarn, IpAddress, Mperiod) and one
 * or more edit fields (STwarnInt with STwarnFrac, four octet strings, digit text). Setting a typed
 * value stores it, runs Validate, which corrects some values and writes the matching edit fields,
 * and then raises PropertyChanged. Setting an edit field runs its Coerce method, which
 * range-checks the input, then either writes the typed value back or resets the field, and sets
 * Error to a message or to a single space. The two static flags canValidate and canCoerce stop
 * each direction from re-entering the other: Validate clears canCoerce while it writes edit
 * fields, and each Coerce method clears canValidate while it writes the typed value.
 * CopyValuesFrom and PropertiesEqual work over the same set of typed properties.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Windows.Media;

namespace TSCAN_Manager.Model
{
    /// <summary>
    /// Concrete class describing the Sensor Device features.
    /// Implmements interface INotifyPropertyChanged for updates send
    /// </summary>
    public class DeviceInfo : INotifyPropertyChanged
    {
        // statics Properties
        private static bool canValidate = true;
        /// <summary>
        /// Static and shared in the same way. Validate sets it false on entry and true on exit.
        /// Edit-field setters reached from inside Validate therefore take their value as given,
        /// instead of range-checking it and writing the typed property a second time.
        /// </summary>
        private static bool canCoerce = true;

        /// <summary>
        /// Raised by the notifying setters after the new value is stored. For validated properties
        /// this happens after Validate has had its chance to correct the value, so subscribers read
        /// the corrected one.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Starts as Guid.Empty until a caller assigns an identity through Id.
        /// </summary>
        private Guid id = Guid.Empty;
        /// <summary>
        /// Send notifications to the publisher (subscriber = observable),
        /// when a property is changed
        /// </summary>
        private void NotifyPropertyChanged([CallerMemberName] string propertyName = "")
        {
            // The null-conditional call makes notification a no-op while nothing is subscribed, as
            // during the constructor. Callers in this class pass nameof explicitly, so the
            // CallerMemberName default is not relied on.
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Unlike the other setters, this one raises PropertyChanged only when the Guid actually
        /// changes. Assigning the same Id again is silent.
        /// </summary>
        public Guid Id
        {
            get { return this.id; }
            set
            {
                if (this.id != value)
                {
                    this.id = value;
                    this.NotifyPropertyChanged(nameof(Id));
                }
            }
        }

        /// <summary>
        /// Backing fields for EndPoint, SerialNumber, Operative and TimeoutCount, whose public
        /// properties are declared in the Properties region further down.
        /// </summary>
        private EndPoint endpoint;
        private string serialNumber = string.Empty;
        private bool operative = false;
        private int timeoutCount = 0;
        /// <summary>
        /// Holds the last coercion result. Successful coercions store a single space, and rejected
        /// ones store a message naming the accepted range.
        /// </summary>
        private string error;

        /// <summary>
        /// Plain notifying property with no Validate call, so writing it from inside a Coerce
        /// method does not touch the canValidate or canCoerce flags.
        /// </summary>
        public string Error
        {
            get { return error; }
            set { error = value; this.NotifyPropertyChanged(nameof(Error)); }
        }

        /// <summary>
        /// Adapts a decimal string to the current culture before it is parsed. If the current
        /// culture reads "3.3" as 3.3, commas are changed to dots. Otherwise, and also when the
        /// probe fails to parse, dots are changed to commas. Example under a dot culture: "36,6"
        /// becomes "36.6". Only CoerceSTemperature calls it.
        /// </summary>
        private string checkCommand(string strcmd)
        {
            // The probe uses decimal.TryParse with the current culture, the same culture the later
            // decimal.Parse calls in CoerceSTemperature use.
            if (decimal.TryParse("3.3", out decimal c))
            {
                if (c == 3.3M)
                {
                    strcmd = strcmd.Replace(",", ".");
                }
                else
                {
                    strcmd = strcmd.Replace(".", ",");
                }
            }
            else
                strcmd = strcmd.Replace(".", ",");
            return strcmd;

        }

        /// <summary>
        /// Constructor 
        /// </summary>
        public DeviceInfo()
        {
            // Defaults are assigned through the public setters, not the fields, so each one runs
            // Validate and fills the matching edit fields. For example, Twarn = 37.0 gives
            // STwarnInt 3 and STwarnFrac 0. No handler can be attached before construction ends,
            // so these notifications reach no one. Model passes through CoerceModel, and "T-SCAN"
            // is within its 32-character limit.
            Model = "T-SCAN";
            Bluetooth = false;
            Res_Speech = false;
            Appr_Speech = false;
            Wi_Fi = true;
            Dhcp = false;
            Immuni = false;
            Lcd = true;
            Alarm = true;
            Dip_Switch_Hide = true;
            Warning = true;
            Dip_Switch_Warn = true;
            Dip_Switch_Head_Arm = true;
            F_C_Degree = false;
            SerialNumber = "000000000";
            Operative = true;
            TimeoutCount = 2;
            SystemName = "<none>";
            // Talarm 37.5 splits into STalarmInt 3 and STalarmFrac 5, Tmin 35.0 into 1 and 0, and
            // Tmax 42.5 into 8 and 5.
            Twarn = 37.0m;
            Talarm = 37.5m;
            Tmin = 35.0m;
            Tmax = 42.5m;
            // Nmeas 1 is shown as SNmeas 0, since the edit field holds the count minus one.
            Nmeas = 1;
            Mperiod = 500;
            Mposition = 1;
            Vaudio = 3;
            Lang = 1;
            // Distance 500 and StartDistance 700 are mirrored as text. MinDelay 5000 and MaxDelay
            // 9999 are mirrored too, because Validate copies delays from 0 to 9999.
            Distance = 500;
            StartDistance = 700;
            DistanceAlarm = 100;
            MinDelay = 5000;
            MaxDelay = 9999;
            Dmeas = 500;
            Rconf = 0;
            Rtime = 200;
            Mcalib = 1;
            // A zero Qcalib or Delta splits into whole part 0, tenths 0 and sign code 1, because
            // Validate gives sign code 0 only to values above zero.
            Qcalib = 0.0M;
            Delta = 0.0M;
            Ssid = "<none>";
            WPassword = "<none>";
            // These zero-padded address strings are split into the four octet edit fields when
            // IPAddress.TryParse accepts them.
            IpAddress = "000.000.000.000";
            SubnetMsk = "255.255.255.255";
            IpGateway = "000.000.000.000";
            UdpPort = 1000;
            UdpServerAddress = "000.000.000.000";
            // MaxWrkTemp 80.0 splits into tens 8, unit 0, sign 0. MinWrkTemp -10.0 splits into
            // tens 1, unit 0, sign 1.
            MaxWrkTemp = 80.0m;
            MinWrkTemp = -10.0m;
            // Temperature -1.00 is at or below 34, so Validate shows it as "34.0", with the
            // culture's separator applied by checkCommand. The stored value stays -1.00.
            Temperature = -1.00m;
            // TempStatus 0 gives STempStatus "0" and a transparent BrushColor.
            TempStatus = 0;
        }

        /// <summary>
        /// Backing fields for the on/off options below. Their setters store and notify without
        /// calling Validate.
        /// </summary>
        private bool bluetooth;
        private bool res_speech;
        private bool appr_speech;
        private bool wi_fi;
        private bool dhcp;
        private bool immuni;
        private bool lcd;
        private bool alarm;
        private bool dip_switch_hide;
        private bool dip_switch_warn;
        private bool dip_switch_head_arm;
        private bool F_C_degree;
        private bool warning;
        private bool onCharge;

        public bool Bluetooth
        {
            get { return bluetooth; }
            set
            {
                bluetooth = value;
                this.NotifyPropertyChanged(nameof(Bluetooth));
            }
        }
        public bool Res_Speech
        {
            get { return res_speech; }
            set
            {
                res_speech = value;
                this.NotifyPropertyChanged(nameof(Res_Speech));
            }
        }
        public bool Appr_Speech
        {
            get { return appr_speech; }
            set
            {
                appr_speech = value;
                this.NotifyPropertyChanged(nameof(Appr_Speech));
            }
        }

        /// <summary>
        /// Set by Validate from bit 14 of the Status word as well as directly by callers. It has no
        /// check of its own.
        /// </summary>
        public bool OnCharge
        {
            get { return this.onCharge; }
            set
            {
                this.onCharge = value;
                this.NotifyPropertyChanged(nameof(OnCharge));
            }
        }
        #region Min and Max Working temperature
        /// <summary>
        /// Working temperature limits in degrees. Validate splits each into a sign code, a tens
        /// digit and a unit digit and drops any fraction, so only whole degrees can be edited back.
        /// </summary>
        private decimal minWrkTemp;
        /// <summary>
        /// Validate runs before the notification, so the sign, tens and unit fields are already
        /// updated when listeners hear of the change.
        /// </summary>
        public decimal MinWrkTemp
        {
            get => minWrkTemp;
            set
            {
                this.minWrkTemp = value;
                Validate(nameof(MinWrkTemp));
                this.NotifyPropertyChanged(nameof(MinWrkTemp));
            }
        }
        #endregion

        #region Wi_Fi Communication
        public bool Wi_Fi
        {
            get { return this.wi_fi; }
            set
            {
                this.wi_fi = value;
                this.NotifyPropertyChanged(nameof(Wi_Fi));
            }
        }
        public bool Dhcp
        {
            get { return this.dhcp; }
            set
            {
                this.dhcp = value;
                this.NotifyPropertyChanged(nameof(Dhcp));
            }
        }

        public bool Immuni
        {
            get { return this.immuni; }
            set
            {
                this.immuni = value;
                this.NotifyPropertyChanged(nameof(Immuni));
            }
        }
        public bool Lcd
        {
            get { return this.lcd; }
            set
            {
                this.lcd = value;
                this.NotifyPropertyChanged(nameof(Lcd));
            }
        }
        /// <summary>
        /// Dotted address text. The IpAddress setter stores it as given. Validate then copies each
        /// dot-separated part into IpAddressF, IpAddressS, IpAddressT and IpAddressIV.
        /// </summary>
        private string ipAddress;

        public string IpAddress
        {
            get => ipAddress;
            set
            {
                this.ipAddress = value;
                Validate(nameof(IpAddress));
                this.NotifyPropertyChanged(nameof(IpAddress));
            }
        }
        /// <summary>
        /// Dotted subnet mask text, which Validate mirrors into SubnetMskF to SubnetMskIV.
        /// </summary>
        private string subnetMsk;

        public string SubnetMsk
        {
            get => subnetMsk;
            set
            {
                this.subnetMsk = value;
                Validate(nameof(SubnetMsk));
                this.NotifyPropertyChanged(nameof(SubnetMsk));
            }
        }
        /// <summary>
        /// Dotted gateway text, which Validate mirrors into IpGatewayF to IpGatewayIV.
        /// </summary>
        private string ipGateway;

        public string IpGateway
        {
            get => ipGateway;
            set
            {
                this.ipGateway = value;
                Validate(nameof(IpGateway));
                this.NotifyPropertyChanged(nameof(IpGateway));
            }
        }
        /// <summary>
        /// Dotted UDP server address, which Validate mirrors into UdpServerAddressF to
        /// UdpServerAddressIV.
        /// </summary>
        private string udpServerAddress;

        public string UdpServerAddress
        {
            get => udpServerAddress;
            set
            {
                this.udpServerAddress = value;
                Validate(nameof(UdpServerAddress));
                this.NotifyPropertyChanged(nameof(UdpServerAddress));
            }
        }
        /// <summary>
        /// UDP port number. Validate mirrors values from 0 to 65534 into the SUdpPort text.
        /// </summary>
        private int udpPort;

        public int UdpPort
        {
            get => udpPort;
            set
            {
                this.udpPort = value;
                Validate(nameof(UdpPort));
                this.NotifyPropertyChanged(nameof(UdpPort));
            }
        }
        private decimal maxWrkTemp;

        public decimal MaxWrkTemp
        {
            get => maxWrkTemp;
            set
            {
                this.maxWrkTemp = value;
                Validate(nameof(MaxWrkTemp));
                this.NotifyPropertyChanged(nameof(MaxWrkTemp));
            }
        }

        #endregion

        #region User Interface
        public bool Alarm
        {
            get { return this.alarm; }
            set
            {
                this.alarm = value;
                this.NotifyPropertyChanged(nameof(Alarm));
            }
        }
        public bool Dip_Switch_Hide
        {
            get { return this.dip_switch_hide; }
            set
            {
                this.dip_switch_hide = value;
                this.NotifyPropertyChanged(nameof(Dip_Switch_Hide));
            }
        }
        public bool Warning
        {
            get { return this.warning; }
            set
            {
                this.warning = value;
                this.NotifyPropertyChanged(nameof(Warning));
            }
        }
        public bool Dip_Switch_Warn
        {
            get { return this.dip_switch_warn; }
            set
            {
                this.dip_switch_warn = value;
                this.NotifyPropertyChanged(nameof(Dip_Switch_Warn));
            }
        }
        public bool Dip_Switch_Head_Arm
        {
            get { return this.dip_switch_head_arm; }
            set
            {
                this.dip_switch_head_arm = value;
                this.NotifyPropertyChanged(nameof(Dip_Switch_Head_Arm));
            }
        }
        public bool F_C_Degree
        {
            get { return this.F_C_degree; }
            set
            {
                this.F_C_degree = value;
                this.NotifyPropertyChanged(nameof(F_C_Degree));
            }
        }
        /// <summary>
        /// Unit label derived from F_C_Degree: "F" when true, "°C" when false. It has no backing
        /// field and is computed on each read.
        /// </summary>
        public string SF_C
        {
            get
            {
                if (this.F_C_Degree)
                    return "F";
                else
                    return "°C";
            }
        }

        #endregion

        #region Device Features
        private string systemName;
        private string ssid;

        /// <summary>
        /// Unlike most typed properties, this setter coerces instead of validating. The value is
        /// length-checked by CoerceSystemName before it is stored, and Validate is not called.
        /// </summary>
        public string SystemName
        {
            get { return systemName; }
            set
            {
                systemName = CoerceSystemName(value);
                this.NotifyPropertyChanged(nameof(SystemName));
            }
        }

        private string CoerceSystemName(object value)
        {
            var strValue = (string)value;
            //check the system name length
            if (canCoerce)
            {
                if ((strValue.Length <= 32) && (strValue.Length >= 6))
                {
                    canValidate = false;
                    Error = " ";
                    canValidate = true;
                    return strValue;
                }
                else
                {
                    canValidate = false;
                    Error = "The length of the string must be minimum 6 and maximum of 32 characters";
                    canValidate = true;
                    return "<none>";
                }
            }
            return strValue;
        }

        /// <summary>
        /// Release, status and environment text plus battery level as reported by the device. Each
        /// has its own Validate case that corrects or clamps it.
        /// </summary>
        private string hwRelease;
        private string fwRelease;
        private string status;
        private string environmentT;
        private decimal batteryLvl;
        /// <summary>
        /// Validate replaces anything that is not exactly two digits with "00" before listeners are
        /// notified.
        /// </summary>
        public string HwRelease
        {
            get { return hwRelease; }
            set
            {
                hwRelease = value;
                Validate(nameof(HwRelease));
                this.NotifyPropertyChanged(nameof(HwRelease));
            }
        }

        /// <summary>
        /// Handles the SHwRelease edit field. Up to two digits are written to HwRelease with
        /// canValidate false, so the Validate check is skipped for that write and a single digit
        /// such as "5" is stored as typed. Anything else writes "00" to both HwRelease and the edit
        /// field and sets the error text.
        /// </summary>
        private string CoerceHwRelease(object value)
        {
            var strValue = (string)value;
            if (canCoerce)
            { //Character allowed are 0 to 9
                if ((strValue.Length <= 2) && strValue.All(char.IsDigit))
                {
                    canValidate = false;
                    this.HwRelease = strValue;
                    Error = " ";
                    canValidate = true;
                    return strValue;
                }
                else
                {
                    canValidate = false;
                    HwRelease = "00";
                    Error = "The length of the string must be a maximum of 2 digits";
                    canValidate = true;
                    return "00";

                }
            }
            return strValue;
        }


        /// <summary>
        /// Validate keeps the value only when it has five characters with two all-digit parts
        /// around one dot, such as "01.23". Anything else becomes "00.00".
        /// </summary>
        public string FwRelease
        {
            get { return fwRelease; }
            set
            {
                fwRelease = value;
                Validate(nameof(FwRelease));
                this.NotifyPropertyChanged(nameof(FwRelease));
            }
        }
        /// <summary>
        /// Handles the SFwRelease edit field. It accepts text of at most five characters, or text
        /// with exactly one dot, and writes it to FwRelease with canValidate false, so the
        /// five-character check in Validate is skipped for that write. Other input sets FwRelease
        /// and the edit field to "00.00".
        /// </summary>
        private string CoerceFwRelease(object value)
        {
            var strValue = (string)value;

            if (canCoerce)
            {
                if ((strValue.Length <= 5) || strValue.Split('.').Length == 2)
                {
                    canValidate = false;
                    Error = " ";
                    this.FwRelease = strValue;
                    canValidate = true;
                    return strValue;
                }
                else
                {
                    canValidate = false;
                    FwRelease = "00.00";
                    Error = "The length of the string must be xx.yy";
                    canValidate = true;
                    return "00.00";
                }
            }
            return strValue;
        }

        /// <summary>
        /// Validate requires eight hex digits and replaces any other text with "FFFFFFFF". It
        /// derives OnCharge from the last four digits.
        /// </summary>
        public string Status
        {
            get { return status; }
            set
            {
                status = value; Validate(nameof(Status));
                this.NotifyPropertyChanged(nameof(Status));
            }
        }

        public string EnvironmentT
        {
            get { return environmentT; }
            set
            {
                environmentT = value; Validate(nameof(EnvironmentT));
                this.NotifyPropertyChanged(nameof(EnvironmentT));
            }
        }

        /// <summary>
        /// Validate clamps the value to the range 6.0 to 8.4 before listeners are told, so 9.1 is
        /// stored as 8.4 and 5.0 as 6.0.
        /// </summary>
        public decimal BatteryLvl
        {
            get { return batteryLvl; }
            set
            {
                this.batteryLvl = value; Validate(nameof(BatteryLvl));
                this.NotifyPropertyChanged(nameof(BatteryLvl));
            }
        }

        private string CoerceModel(object value)
        {
            var strValue = (string)value;
            if (canCoerce)
            {
                if (strValue.Length <= 32)
                {
                    canValidate = false;
                    Error = " ";
                    canValidate = true;
                    return strValue;
                }
                else
                {
                    canValidate = false;
                    Error = "The length of the string must be a maximum of 32 characters";
                    canValidate = true;
                    return "<none>";
                }
            }
            return strValue;
        }

        #endregion

        #region Temperature Settings
        /// <summary>
        /// Typed temperature thresholds in degrees. Validate mirrors each one into a whole-part
        /// field and a tenths-digit field.
        /// </summary>
        private decimal twarn;
        private decimal talarm;
        private decimal tmin;
        private decimal tmax;
        /// <summary>
        /// Edit fields for the thresholds. The Int field holds the whole degrees above 34 and the
        /// Frac field holds the tenths digit, so Int 3 with Frac 5 stands for 37.5.
        /// </summary>
        private int sTwarnInt;
        private int sTwarnFrac;
        private int sTalarmInt;
        private int sTalarmFrac;
        private int sTminInt;
        private int sTminFrac;
        private int sTmaxInt;
        private int sTmaxFrac;
        /// <summary>
        /// Validate splits Twarn, Talarm and Tmax only when they are at most 42.9. Above that,
        /// their edit fields keep their previous values.
        /// </summary>
        public decimal Twarn { get => twarn; set { twarn = value; Validate(nameof(Twarn)); this.NotifyPropertyChanged(nameof(Twarn)); } }

        public decimal Talarm { get => talarm; set { talarm = value; Validate(nameof(Talarm)); this.NotifyPropertyChanged(nameof(Talarm)); } }

        /// <summary>
        /// Tmin is split only when it is at least 34. The other three thresholds are checked
        /// against the 42.9 upper end instead.
        /// </summary>
        public decimal Tmin { get => tmin; set { tmin = value; Validate(nameof(Tmin)); this.NotifyPropertyChanged(nameof(Tmin)); } }

        public decimal Tmax { get => tmax; set { tmax = value; Validate(nameof(Tmax)); this.NotifyPropertyChanged(nameof(Tmax)); } }

        /// <summary>
        /// Takes the whole-degree part from the edit field. Values up to 8 set Twarn to 34 + value
        /// + a tenth of the current STwarnFrac; for example, 3 with STwarnFrac 5 gives 37.5. Larger
        /// values set the error text, reset the field to 0 and leave Twarn as it was. The new part
        /// is not yet in sTwarnInt while this runs, which is why svalue is used directly.
        /// </summary>
        private int CoerceSTwarnInt(object value)
        {
            var svalue = (int)value;
            if (canCoerce)
            {
                if (svalue <= 8)
                {
                    canValidate = false;
                    this.Twarn = svalue + 34 + (0.1M) * this.STwarnFrac;
                    Error = " ";
                    canValidate = true;
                    return svalue;
                }
                else
                {
                    canValidate = false;
                    Error = "The value must be less or equal 42.9 degrees";
                    canValidate = true;
                    return 0;
                }
            }
            return svalue;
        }

        /// <summary>
        /// Takes the tenths digit. Values up to 9 set Twarn to STwarnInt + 34 + value / 10; for
        /// example, STwarnInt 3 with 5 gives 37.5. The digit is converted to decimal before
        /// dividing, because integer division by 10 would turn every digit 0 to 9 into 0.
        /// </summary>
        private int CoerceSTwarnFrac(object value)
        {

            var svalue = (int)value;
            if (canCoerce)
            {
                if (svalue <= 9)
                {
                    canValidate = false;
                    this.Twarn = STwarnInt + 34 + Convert.ToDecimal(svalue) / 10;
                    Error = " ";
                    canValidate = true;
                    return svalue;
                }
                else
                {
                    canValidate = false;
                    Error = "The value must be less or equal 42.9 degrees";
                    canValidate = true;
                    return 0;
                }

            }
            return svalue;
        }

        /// <summary>
        /// Same rule as CoerceSTwarnInt, writing Talarm. Values up to 8 give 34 + value + 0.1 ×
        /// STalarmFrac. Larger values reset the field to 0.
        /// </summary>
        private int CoerceSTalarmInt(object value)
        {
            var svalue = (int)value;
            if (canCoerce)
            {
                if (svalue <= 8)
                {
                    canValidate = false;
                    this.Talarm = svalue + 34 + (0.1M) * this.STalarmFrac;
                    Error = " ";
                    canValidate = true;
                    return svalue;
                }
                else
                {
                    canValidate = false;
                    Error = "The value must be less or equal 42.9 degrees";
                    canValidate = true;
                    return 0;
                }
            }
            return svalue;
        }

        /// <summary>
        /// Same rule as CoerceSTwarnFrac, writing Talarm from STalarmInt and the new tenths digit.
        /// For example, STalarmInt 3 with 5 gives 37.5.
        /// </summary>
        private int CoerceSTalarmFrac(object value)
        {
            var svalue = (int)value;
            if (canCoerce)
            {
                if (svalue <= 9)
                {
                    canValidate = false;
                    this.Talarm = STalarmInt + 34 + Convert.ToDecimal(svalue) / 10;
                    Error = " ";
                    canValidate = true;
                    return svalue;
                }
                else
                {
                    canValidate = false;
                    Error = "The value must be less or equal 42.9 degrees";
                    canValidate = true;
                    return 0;

                }

            }
            return svalue;
        }

        /// <summary>
        /// Same whole-part rule, writing Tmin. For example, 1 with STminFrac 0 gives 35.0.
        /// </summary>
        private int CoerceSTminInt(object value)
        {
            var svalue = (int)value;
            if (canCoerce)
            {
                if (svalue <= 8)
                {
                    canValidate = false;
                    this.Tmin = svalue + 34 + (0.1M) * this.STminFrac;
                    Error = " ";
                    canValidate = true;
                    return svalue;
                }
                else
                {
                    canValidate = false;
                    Error = "The value must be less or equal 42.9 degrees";
                    canValidate = true;
                    return 0;
                }
            }
            return svalue;
        }

        /// <summary>
        /// Same tenths rule, writing Tmin from STminInt and the new digit.
        /// </summary>
        private int CoerceSTminFrac(object value)
        {
            var svalue = (int)value;
            if (canCoerce)
            {
                if (svalue <= 9)
                {
                    canValidate = false;
                    this.Tmin = STminInt + 34 + Convert.ToDecimal(svalue) / 10;
                    Error = " ";
                    canValidate = true;
                    return svalue;
                }
                else
                {
                    canValidate = false;
                    Error = "The value must be less or equal 42.9 degrees";
                    canValidate = true;
                    return 0;
                }
            }
            return svalue;
        }

        /// <summary>
        /// Same whole-part rule, writing Tmax. For example, 8 with STmaxFrac 5 gives 42.5.
        /// </summary>
        private int CoerceSTmaxInt(object value)
        {
            var svalue = (int)value;
            if (canCoerce)
            {
                if (svalue <= 8)
                {
                    canValidate = false;
                    this.Tmax = svalue + 34 + (0.1M) * this.STmaxFrac;
                    Error = " ";
                    canValidate = true;
                    return svalue;
                }
                else
                {
                    canValidate = false;
                    Error = "The value must be less or equal 42.9 degrees";
                    canValidate = true;
                    return 0;
                }
            }
            return svalue;
        }

        /// <summary>
        /// Same tenths rule, writing Tmax from STmaxInt and the new digit.
        /// </summary>
        private int CoerceSTmaxFrac(object value)
        {
            var svalue = (int)value;
            if (canCoerce)
            {
                if (svalue <= 9)
                {
                    canValidate = false;
                    this.Tmax = STmaxInt + 34 + Convert.ToDecimal(svalue) / 10;
                    Error = " ";
                    canValidate = true;
                    return svalue;
                }
                else
                {
                    canValidate = false;
                    Error = "The value must be less or equal 42.9 degrees";
                    canValidate = true;
                    return 0;

                }
            }
            return svalue;
        }


        /// <summary>
        /// Each threshold edit field stores what its Coerce method returns, which is the input when
        /// accepted and 0 when rejected, and then notifies.
        /// </summary>
        public int STwarnInt { get => sTwarnInt; set { sTwarnInt = CoerceSTwarnInt(value); this.NotifyPropertyChanged(nameof(this.STwarnInt)); } }
        public int STwarnFrac { get => sTwarnFrac; set { sTwarnFrac = CoerceSTwarnFrac(value); this.NotifyPropertyChanged(nameof(this.STwarnFrac)); } }

        public int STalarmInt { get => sTalarmInt; set { sTalarmInt = CoerceSTalarmInt(value); this.NotifyPropertyChanged(nameof(this.STalarmInt)); } }
        public int STalarmFrac { get => sTalarmFrac; set { sTalarmFrac = CoerceSTalarmFrac(value); this.NotifyPropertyChanged(nameof(this.STalarmFrac)); } }
        public int STminInt { get => sTminInt; set { sTminInt = CoerceSTminInt(value); this.NotifyPropertyChanged(nameof(this.STminInt)); } }
        public int STminFrac { get => sTminFrac; set { sTminFrac = CoerceSTminFrac(value); this.NotifyPropertyChanged(nameof(this.STminFrac)); } }
        public int STmaxInt { get => sTmaxInt; set { sTmaxInt = CoerceSTmaxInt(value); this.NotifyPropertyChanged(nameof(this.STmaxInt)); } }
        public int STmaxFrac { get => sTmaxFrac; set { sTmaxFrac = CoerceSTmaxFrac(value); this.NotifyPropertyChanged(nameof(this.STmaxFrac)); } }
        #endregion

        #region Temperature measurement settings
        /// <summary>
        /// Typed measurement settings. Validate mirrors each one into its edit field only when it
        /// lies in that field's range.
        /// </summary>
        private int nmeas;
        private int mperiod;
        private int distance;
        private int startDistance;
        private int distanceAlarm;
        private int minDelay;
        private int maxDelay;
        private int dmeas;
        private int rconf;
        private int rtime;
        private int mcalib;
        private int mposition;
        private int vaudio;
        private int lang;

        /// <summary>
        /// Validate shows Nmeas 1 to 9 as SNmeas 0 to 8.
        /// </summary>
        public int Nmeas { get => nmeas; set { nmeas = value; Validate(nameof(Nmeas)); this.NotifyPropertyChanged(nameof(Nmeas)); } }
        public int Mperiod { get => mperiod; set { mperiod = value; Validate(nameof(Mperiod)); this.NotifyPropertyChanged(nameof(Mperiod)); } }
        /// <summary>
        /// Of these, Mposition, Lang and Rconf are mirrored as ints, Vaudio as a decimal, and the
        /// rest as digit strings.
        /// </summary>
        public int Mposition { get => mposition; set { this.mposition = value; Validate(nameof(Mposition)); this.NotifyPropertyChanged(nameof(Mposition)); } }
        public int Vaudio { get => vaudio; set { vaudio = value; Validate(nameof(Vaudio)); this.NotifyPropertyChanged(nameof(Vaudio)); } }
        public int Lang { get => lang; set { lang = value; Validate(nameof(Lang)); this.NotifyPropertyChanged(nameof(Lang)); } }
        public int Distance { get => distance; set { distance = value; Validate(nameof(Distance)); this.NotifyPropertyChanged(nameof(Distance)); } }
        public int StartDistance { get => startDistance; set { startDistance = value; Validate(nameof(StartDistance)); this.NotifyPropertyChanged(nameof(StartDistance)); } }
        public int DistanceAlarm { get => distanceAlarm; set { distanceAlarm = value; Validate(nameof(DistanceAlarm)); this.NotifyPropertyChanged(nameof(DistanceAlarm)); } }
        public int MinDelay { get => minDelay; set { minDelay = value; Validate(nameof(MinDelay)); this.NotifyPropertyChanged(nameof(MinDelay)); } }
        public int MaxDelay { get => maxDelay; set { maxDelay = value; Validate(nameof(MaxDelay)); this.NotifyPropertyChanged(nameof(MaxDelay)); } }
        public int Dmeas { get => dmeas; set { dmeas = value; Validate(nameof(Dmeas)); this.NotifyPropertyChanged(nameof(Dmeas)); } }
        public int Rconf { get => rconf; set { rconf = value; Validate(nameof(Rconf)); this.NotifyPropertyChanged(nameof(Rconf)); } }

        public int Rtime { get => rtime; set { rtime = value; Validate(nameof(Rtime)); this.NotifyPropertyChanged(nameof(Rtime)); } }
        public int Mcalib { get => mcalib; set { mcalib = value; Validate(nameof(Mcalib)); this.NotifyPropertyChanged(nameof(Mcalib)); } }



        /// <summary>
        /// Text edit fields for the numeric settings, which the matching Coerce methods parse back.
        /// </summary>
        private string sMperiod;
        private string sDistance;
        private string sStartDistance;
        private string sDistanceAlarm;
        private string sMinDelay;
        private string sMaxDelay;
        private string sDmeas;
        private string sRtime;
        private string sMcalib;
        /// <summary>
        /// Int edit fields. SNmeas holds Nmeas minus one, while SLang and SRconf hold the value
        /// itself.
        /// </summary>
        private int sNmeas;
        private int sLang;
        private int sRconf;
        public int SNmeas { get => sNmeas; set { sNmeas = CoerceSNmeas(value); this.NotifyPropertyChanged(nameof(SNmeas)); } }

        public string SMperiod { get => sMperiod; set { sMperiod = CoerceSMperiod(value); this.NotifyPropertyChanged(nameof(SMperiod)); } }
        public int SMposition { get => smposition; set { smposition = CoerceSMposition(value); this.NotifyPropertyChanged(nameof(SMposition)); } }
        public decimal SVaudio { get => sVaudio; set { sVaudio = CoerceSVaudio(value); this.NotifyPropertyChanged(nameof(SVaudio)); } }

        public int SLang { get => sLang; set { sLang = CoerceSLang(value); this.NotifyPropertyChanged(nameof(SLang)); } }
        public string SDistance { get => sDistance; set { sDistance = CoerceSDistance(value); this.NotifyPropertyChanged(nameof(SDistance)); } }
        public string SStartDistance { get => sStartDistance; set { sStartDistance = CoerceSStartDistance(value); this.NotifyPropertyChanged(nameof(SStartDistance)); } }
        public string SDistanceAlarm { get => sDistanceAlarm; set { sDistanceAlarm = CoerceSDistanceAlarm(value); this.NotifyPropertyChanged(nameof(SDistanceAlarm)); } }
        public string SMinDelay { get => sMinDelay; set { sMinDelay = CoerceSMinDelay(value); this.NotifyPropertyChanged(nameof(SMinDelay)); } }
        public string SMaxDelay { get => sMaxDelay; set { sMaxDelay = CoerceSMaxDelay(value); this.NotifyPropertyChanged(nameof(SMaxDelay)); } }
        public string SDmeas { get => sDmeas; set { sDmeas = CoerceSDmeas(value); this.NotifyPropertyChanged(nameof(SDmeas)); } }
        public int SRconf { get => sRconf; set { sRconf = CoerceSRconf(value); this.NotifyPropertyChanged(nameof(SRconf)); } }
        public string SRtime { get => sRtime; set { sRtime = CoerceSRtime(value); this.NotifyPropertyChanged(nameof(SRtime)); } }
        public string SMcalib { get => sMcalib; set { sMcalib = CoerceSMcalib(value); this.NotifyPropertyChanged(nameof(SMcalib)); } }



        /// <summary>
        /// Converts the edit value back to a count. Values below 9 set Nmeas to value + 1, so 0
        /// gives 1 and 8 gives 9. A value of 9 or more sets the error text and resets the field to
        /// 0 without touching Nmeas.
        /// </summary>
        private int CoerceSNmeas(object value)
        {
            var svalue = (int)value;
            if (canCoerce)
            {
                if (svalue < 9)
                {
                    canValidate = false;
                    this.Nmeas = svalue + 1;
                    Error = " ";
                    canValidate = true;
                    return svalue;
                }
                else
                {
                    canValidate = false;
                    Error = "The value must be between 1 and 9";
                    canValidate = true;
                    return 0;
                }
            }
            return svalue;
        }

        /// <summary>
        /// Accepts digit-only text whose value is 0 to 999. It writes the parsed number to Mperiod
        /// and keeps the text as typed, so "050" stays "050" while Mperiod becomes 50. Text with a
        /// non-digit character, or a value above 999, shows "000" and leaves Mperiod unchanged.
        /// </summary>
        private string CoerceSMperiod(object value)
        {
            var svalue = (string)value;
            if (canCoerce)
            {
                if ((svalue.All(char.IsDigit)) && (int.Parse(svalue) <= 999) && (int.Parse(svalue) >= 0))
                {
                    canValidate = false;
                    this.Mperiod = int.Parse(svalue);
                    Error = " ";
                    canValidate = true;
                    return svalue;
                }
                else
                {
                    canValidate = false;
                    Error = "The value must be between 0 and 999";
                    canValidate = true;
                    return "000";
                }
            }
            return svalue;
        }

        /// <summary>
        /// Backing fields for SMposition and SVaudio.
        /// </summary>
        private int smposition;
        private decimal sVaudio;

        /// <summary>
        /// Values below 10 go to Mposition. A value of 10 or more shows 0 and leaves Mposition as
        /// it was.
        /// </summary>
        private int CoerceSMposition(object value)
        {
            var svalue = (int)value;
            if (canCoerce)
            {
                if (svalue < 10)
                {
                    canValidate = false;
                    this.Mposition = svalue;
                    Error = " ";
                    canValidate = true;
                    return svalue;
                }
                else
                {
                    canValidate = false;
                    Error = "The value must be between 0 and 9";
                    canValidate = true;
                    return 0;
                }
            }
            return svalue;
        }

        /// <summary>
        /// Accepts 1 to 5. decimal.ToInt32 truncates toward zero, so 2.7 sets Vaudio to 2 while the
        /// field keeps 2.7. Out-of-range input sets Vaudio to 0 and shows 1 in the field. Because
        /// canValidate is false at that point, Vaudio's Validate does not set the field from
        /// Vaudio.
        /// </summary>
        private decimal CoerceSVaudio(object value)
        {
            var svalue = (decimal)value;
            if (canCoerce)
            {
                if ((svalue <= 5) && (svalue >= 1))
                {
                    canValidate = false;
                    Error = " ";
                    this.Vaudio = decimal.ToInt32(svalue);
                    canValidate = true;
                    return svalue;
                }
                else
                {
                    canValidate = false;
                    Error = "The value must be between 0 and 9";
                    this.Vaudio = 0;
                    canValidate = true;
                    return 1;
                }
            }
            return svalue;
        }

        /// <summary>
        /// Values below 10 go to Lang. A value of 10 or more sets both Lang and the field to 0.
        /// </summary>
        private int CoerceSLang(object value)
        {
            var svalue = (int)value;
            if (canCoerce)
            {
                if (svalue < 10)
                {
                    canValidate = false;
                    this.Lang = svalue;
                    Error = " ";
                    canValidate = true;
                    return svalue;
                }
                else
                {
                    canValidate = false;
                    Error = "The value must be between 0 and 9";
                    this.Lang = 0;
                    canValidate = true;
                    return 0;
                }
            }
            return svalue;
        }

        /// <summary>
        /// Same digit-text rule as CoerceSMperiod, writing Distance. Values 0 to 999 are accepted.
        /// Non-digit text or a larger value shows "000".
        /// </summary>
        private string CoerceSDistance(object value)
        {
            var svalue = (string)value;
            if (canCoerce)
            {
                if ((svalue.All(char.IsDigit)) && (int.Parse(svalue) <= 999) && (int.Parse(svalue) >= 0))
                {
                    canValidate = false;
                    Error = " ";
                    this.Distance = int.Parse(svalue);
                    canValidate = true;
                    return svalue;
                }
                else
                {
                    canValidate = false;
                    Error = "The value must be between 0 and 999";
                    canValidate = true;
                    return "000";
                }
            }
            return svalue;
        }

        /// <summary>
        /// Same 0 to 999 digit-text rule, writing StartDistance.
        /// </summary>
        private string CoerceSStartDistance(object value)
        {
            var svalue = (string)value;
            if (canCoerce)
            {
                if ((svalue.All(char.IsDigit)) && (int.Parse(svalue) <= 999) && (int.Parse(svalue) >= 0))
                {
                    canValidate = false;
                    Error = " ";
                    this.StartDistance = int.Parse(svalue);
                    canValidate = true;
                    return svalue;
                }
                else
                {
                    canValidate = false;
                    Error = "The value must be between 0 and 999";
                    canValidate = true;
                    return "000";
                }
            }
            return svalue;
        }

        /// <summary>
        /// Same 0 to 999 digit-text rule, writing DistanceAlarm.
        /// </summary>
        private string CoerceSDistanceAlarm(object value)
        {
            var svalue = (string)value;
            if (canCoerce)
            {
                if ((svalue.All(char.IsDigit)) && (int.Parse(svalue) <= 999) && (int.Parse(svalue) >= 0))
                {
                    canValidate = false;
                    Error = " ";
                    this.DistanceAlarm = int.Parse(svalue);
                    canValidate = true;
                    return svalue;
                }
                else
                {
                    canValidate = false;
                    Error = "The value must be between 0 and 999";
                    canValidate = true;
                    return "000";
                }
            }
            return svalue;
        }

        /// <summary>
        /// Digit text from 500 to 4000 is written to MinDelay. Digit text outside that range shows
        /// "500", and MinDelay is unchanged.
        /// </summary>
        private string CoerceSMinDelay(object value)
        {
            var svalue = (string)value;
            if (canCoerce)
            {
                if ((svalue.All(char.IsDigit)) && (int.Parse(svalue) <= 4000) && (int.Parse(svalue) >= 500))
                {
                    canValidate = false;
                    Error = " ";
                    this.MinDelay = int.Parse(svalue);
                    canValidate = true;
                    return svalue;
                }
                else
                {
                    canValidate = false;
                    Error = "The value must be between 500 and 4000";
                    canValidate = true;
                    return "500";
                }
            }
            return svalue;
        }

        /// <summary>
        /// Same 500 to 4000 check, writing MaxDelay. Rejected text shows "00", and MaxDelay is
        /// unchanged.
        /// </summary>
        private string CoerceSMaxDelay(object value)
        {
            var svalue = (string)value;
            if (canCoerce)
            {
                if ((svalue.All(char.IsDigit)) && (int.Parse(svalue) <= 4000) && (int.Parse(svalue) >= 500))
                {
                    canValidate = false;
                    Error = " ";
                    this.MaxDelay = int.Parse(svalue);
                    canValidate = true;
                    return svalue;
                }
                else
                {
                    canValidate = false;
                    Error = "The value must be between 500 and 4000";
                    canValidate = true;
                    return "00";
                }
            }
            return svalue;
        }

        /// <summary>
        /// Same 0 to 999 digit-text rule, writing Dmeas.
        /// </summary>
        private string CoerceSDmeas(object value)
        {
            var svalue = (string)value;
            if (canCoerce)
            {
                if ((svalue.All(char.IsDigit)) && (int.Parse(svalue) <= 999) && (int.Parse(svalue) >= 0))
                {
                    canValidate = false;
                    Error = " ";
                    this.Dmeas = int.Parse(svalue);
                    canValidate = true;
                    return svalue;
                }
                else
                {
                    canValidate = false;
                    Error = "The value must be between 0 and 999";
                    canValidate = true;
                    return "000";
                }
            }
            return svalue;
        }

        /// <summary>
        /// Values below 6 go to Rconf. A value of 6 or more sets both Rconf and the field to 0.
        /// </summary>
        private int CoerceSRconf(object value)
        {
            var svalue = (int)value;
            if (canCoerce)
            {
                if (svalue < 6)
                {
                    canValidate = false;
                    Rconf = svalue;
                    Error = " ";
                    canValidate = true;
                    return svalue;
                }
                else
                {
                    canValidate = false;
                    Error = "The value must be between 0 and 5";
                    Rconf = 0;
                    canValidate = true;
                    return 0;
                }
            }
            return svalue;
        }

        /// <summary>
        /// Digit text from 200 to 2000 is written to Rtime. Rejected text shows "100", and Rtime is
        /// unchanged.
        /// </summary>
        private string CoerceSRtime(object value)
        {
            var svalue = (string)value;
            if (canCoerce)
            {
                if ((svalue.All(char.IsDigit)) && (int.Parse(svalue) <= 2000) && (int.Parse(svalue) >= 200))
                {
                    canValidate = false;
                    Error = " ";
                    this.Rtime = int.Parse(svalue);
                    canValidate = true;
                    return svalue;
                }
                else
                {
                    canValidate = false;
                    Error = "The value must be between 100 and 2000";
                    canValidate = true;
                    return "100";
                }
            }
            return svalue;
        }

        /// <summary>
        /// Digit text from 0 to 999999 is written to Mcalib. Rejected text shows "0".
        /// </summary>
        private string CoerceSMcalib(object value)
        {
            var svalue = (string)value;
            if (canCoerce)
            {
                if ((svalue.All(char.IsDigit)) && (int.Parse(svalue) <= 999999) && (int.Parse(svalue) >= 0))
                {
                    canValidate = false;
                    this.Mcalib = int.Parse(svalue);
                    Error = " ";
                    canValidate = true;
                    return svalue;
                }
                else
                {
                    canValidate = false;
                    Error = "The value must be between 0 and 999999";
                    canValidate = true;
                    return "0";
                }
            }
            return svalue;
        }
        #endregion

        #region Temperature adjustments
        /// <summary>
        /// Signed corrections. Validate splits values from -9.9 to 9.9 into a whole part, a tenths
        /// digit and a sign code.
        /// </summary>
        private decimal qcalib;
        private decimal delta;
        /// <summary>
        /// Edit fields for the corrections. The sign code is 0 for plus and 1 for minus, as the
        /// Coerce methods below read it.
        /// </summary>
        private int sQcalibInt;
        private int sQcalibSign;
        private int sQcalibFrac;
        private int sDeltaInt;
        private int sDeltaFrac;
        private int sDeltaSign;

        public decimal Qcalib { get => qcalib; set { this.qcalib = value; Validate(nameof(Qcalib)); this.NotifyPropertyChanged(nameof(Qcalib)); } }
        public decimal Delta { get => delta; set { this.delta = value; Validate(nameof(Delta)); this.NotifyPropertyChanged(nameof(Delta)); } }

        /// <summary>
        /// Each split field stores its Coerce result: the input when accepted, otherwise 0.
        /// </summary>
        public int SQcalibInt { get => sQcalibInt; set { sQcalibInt = CoerceSQcalibInt(value); this.NotifyPropertyChanged(nameof(SQcalibInt)); } }
        public int SQcalibSign { get => sQcalibSign; set { sQcalibSign = CoerceSQcalibSign(value); this.NotifyPropertyChanged(nameof(SQcalibSign)); } }
        public int SQcalibFrac { get => sQcalibFrac; set { sQcalibFrac = CoerceSQcalibFrac(value); this.NotifyPropertyChanged(nameof(SQcalibFrac)); } }
        public int SDeltaInt { get => sDeltaInt; set { sDeltaInt = CoerceSDeltaInt(value); this.NotifyPropertyChanged(nameof(SDeltaInt)); } }
        public int SDeltaFrac { get => sDeltaFrac; set { sDeltaFrac = CoerceSDeltaFrac(value); this.NotifyPropertyChanged(nameof(SDeltaFrac)); } }
        public int SDeltaSign { get => sDeltaSign; set { sDeltaSign = CoerceSDeltaSign(value); this.NotifyPropertyChanged(nameof(SDeltaSign)); } }

        /// <summary>
        /// Rebuilds Qcalib from the new whole part together with the stored sign and tenths. For
        /// example, sign 1, whole part 2 and tenths 3 give -2.3. A value of 10 or more shows 0 and
        /// leaves Qcalib unchanged.
        /// </summary>
        private int CoerceSQcalibInt(object value)
        {
            var sValue = (int)value;
            if (canCoerce)
            {
                if (sValue < 10)
                {
                    canValidate = false;
                    Error = " ";
                    Qcalib = (SQcalibSign == 0 ? 1.0M : -1.0M) * (sValue + 0.1M * this.SQcalibFrac);
                    canValidate = true;
                    return sValue;
                }
                else
                {
                    canValidate = false;
                    Error = "The value must be between -9.9 and +9.9";
                    canValidate = true;
                    return 0;
                }
            }
            return sValue;

        }

        /// <summary>
        /// Rebuilds Qcalib from the stored sign and whole part together with the new tenths digit.
        /// The digit is converted to decimal first, so the division keeps the tenth.
        /// </summary>
        private int CoerceSQcalibFrac(object value)
        {
            var sValue = (int)value;
            if (canCoerce)
            {
                if (sValue < 10)
                {
                    canValidate = false;
                    Error = " ";
                    Qcalib = (SQcalibSign == 0 ? 1.0M : -1.0M) * (SQcalibInt + Convert.ToDecimal(sValue) / 10);
                    canValidate = true;
                    return sValue;
                }
                else
                {
                    canValidate = false;
                    Error = "The value must be between -9.9 and +9.9";
                    canValidate = true;
                    return 0;
                }
            }
            return sValue;


        }

        /// <summary>
        /// Sign code 0 makes Qcalib positive and code 1 makes it negative, keeping the magnitude
        /// SQcalibInt + 0.1 × SQcalibFrac; for example, 2 and 3 with code 1 give -2.3. Codes of 2
        /// or more are rejected with "Invalid sign code", and the field shows 0.
        /// </summary>
        private int CoerceSQcalibSign(object value)
        {
            var sValue = (int)value;
            if (canCoerce)
            {
                if (sValue < 2)
                {
                    canValidate = false;
                    if (sValue == 0)
                        Qcalib = 1.0M * (SQcalibInt + 0.1M * SQcalibFrac);
                    else
                        Qcalib = -1.0M * (SQcalibInt + 0.1M * SQcalibFrac);
                    Error = " ";
                    canValidate = true;
                    return sValue;
                }
                else
                {
                    canValidate = false;
                    Error = "Invalid sign code";
                    canValidate = true;
                    return 0;
                }

            }
            return sValue;
        }
        /// <summary>
        /// Rebuilds Delta from the new whole part together with the stored sign and tenths, in the
        /// same way as CoerceSQcalibInt.
        /// </summary>
        private int CoerceSDeltaInt(object value)
        {
            var sValue = (int)value;
            if (canCoerce)
            {
                if (sValue < 10)
                {
                    canValidate = false;
                    Delta = (SDeltaSign == 0 ? 1.0M : -1.0M) * (sValue + 0.1M * this.SDeltaFrac);
                    Error = " ";
                    canValidate = true;
                    return sValue;
                }
                else
                {
                    canValidate = false;
                    Error = "The value must be between -9.9 and +9.9";
                    canValidate = true;
                    return 0;
                }
            }
            return sValue;

        }

        /// <summary>
        /// Rebuilds Delta from the stored sign and whole part together with the new tenths digit,
        /// converted to decimal before dividing.
        /// </summary>
        private int CoerceSDeltaFrac(object value)
        {
            var sValue = (int)value;
            if (canCoerce)
            {
                if (sValue < 10)
                {
                    canValidate = false;
                    Delta = (SDeltaSign == 0 ? 1.0M : -1.0M) * (SDeltaInt + Convert.ToDecimal(sValue) / 10);
                    Error = " ";
                    canValidate = true;
                    return sValue;
                }
                else
                {
                    canValidate = false;
                    Error = "The value must be between -9.9 and +9.9";
                    canValidate = true;
                    return 0;
                }
            }
            return sValue;


        }

        /// <summary>
        /// Applies the sign code to Delta: 0 gives plus and 1 gives minus, keeping the magnitude
        /// SDeltaInt + 0.1 × SDeltaFrac. Other codes are rejected and show 0.
        /// </summary>
        private int CoerceSDeltaSign(object value)
        {
            var sValue = (int)value;
            if (canCoerce)
            {
                if (sValue < 2)
                {
                    canValidate = false;
                    if (sValue == 0)
                        Delta = 1.0M * (SDeltaInt + 0.1M * SDeltaFrac);
                    else
                        Delta = -1.0M * (SDeltaInt + 0.1M * SDeltaFrac);
                    Error = " ";
                    canValidate = true;
                    return sValue;
                }
                else
                {
                    canValidate = false;
                    Error = "Invalid sign code";
                    canValidate = true;
                    return 0;
                }

            }
            return sValue;
        }
        #endregion

        #region Wi-Fi Setting
        /// <summary>
        /// Typed network password and its edit field. CoerceSWPassword limits both to 32
        /// characters.
        /// </summary>
        private string wpassword;
        private string swpassword;

        /// <summary>
        /// Edit fields for the four parts of each address, where F, S, T and IV are the first to
        /// fourth parts. Validate fills them from the typed address, and IpAddressArrange writes a
        /// changed part back into it.
        /// </summary>
        private string ipAddressF;
        private string ipAddressS;
        private string ipAddressT;
        private string ipAddressIV;
        private string subnetMskF;
        private string subnetMskS;
        private string subnetMskT;
        private string subnetMskIV;
        private string ipGatewayF;
        private string ipGatewayS;
        private string ipGatewayT;
        private string ipGatewayIV;
        private string udpServerAddressF;
        private string udpServerAddressS;
        private string udpServerAddressT;
        private string udpServerAddressIV;
        private string sUdpPort;
        private string sssid;

        public string Ssid { get => ssid; set { ssid = value; Validate(nameof(Ssid)); this.NotifyPropertyChanged(nameof(Ssid)); } }
        /// <summary>
        /// Writing here runs CoerceSSsid, which also sets Ssid when the text is short enough.
        /// </summary>
        public string SSsid { get => sssid; set { sssid = CoerceSSsid(value); this.NotifyPropertyChanged(nameof(SSsid)); } }
        public string WPassword { get => wpassword; set { wpassword = value; Validate(nameof(WPassword)); this.NotifyPropertyChanged(nameof(WPassword)); } }
        public string SWPassword { get => swpassword; set { swpassword = CoerceSWPassword(value); this.NotifyPropertyChanged(nameof(SWPassword)); } }

        /// <summary>
        /// Each octet field stores what IpAddressArrange returns. When the part is accepted, that
        /// is the zero-padded part and the whole address is rewritten. When it is rejected, the
        /// field shows "000".
        /// </summary>
        public string IpAddressF { get => ipAddressF; set { ipAddressF = CoerceIpAddressF(value); this.NotifyPropertyChanged(nameof(IpAddressF)); } }
        public string IpAddressS { get => ipAddressS; set { ipAddressS = CoerceIpAddressS(value); this.NotifyPropertyChanged(nameof(IpAddressS)); } }
        public string IpAddressT { get => ipAddressT; set { ipAddressT = CoerceIpAddressT(value); this.NotifyPropertyChanged(nameof(IpAddressT)); } }
        public string IpAddressIV { get => ipAddressIV; set { ipAddressIV = CoerceIpAddressIV(value); this.NotifyPropertyChanged(nameof(IpAddressIV)); } }
        public string SubnetMskF { get => subnetMskF; set { subnetMskF = CoerceSubnetMskF(value); this.NotifyPropertyChanged(nameof(SubnetMskF)); } }
        public string SubnetMskS { get => subnetMskS; set { subnetMskS = CoerceSubnetMskS(value); this.NotifyPropertyChanged(nameof(SubnetMskS)); } }
        public string SubnetMskT { get => subnetMskT; set { subnetMskT = CoerceSubnetMskT(value); this.NotifyPropertyChanged(nameof(SubnetMskT)); } }
        public string SubnetMskIV { get => subnetMskIV; set { subnetMskIV = CoerceSubnetMskIV(value); this.NotifyPropertyChanged(nameof(SubnetMskIV)); } }
        public string IpGatewayF { get => ipGatewayF; set { ipGatewayF = CoerceIpGatewayF(value); this.NotifyPropertyChanged(nameof(IpGatewayF)); } }
        public string IpGatewayS { get => ipGatewayS; set { ipGatewayS = CoerceIpGatewayS(value); this.NotifyPropertyChanged(nameof(IpGatewayS)); } }
        public string IpGatewayT { get => ipGatewayT; set { ipGatewayT = CoerceIpGatewayT(value); this.NotifyPropertyChanged(nameof(IpGatewayT)); } }
        public string IpGatewayIV { get => ipGatewayIV; set { ipGatewayIV = CoerceIpGatewayIV(value); this.NotifyPropertyChanged(nameof(IpGatewayIV)); } }
        public string UdpServerAddressF { get => udpServerAddressF; set { udpServerAddressF = CoerceUdpServerAddressF(value); this.NotifyPropertyChanged(nameof(UdpServerAddressF)); } }
        public string UdpServerAddressS { get => udpServerAddressS; set { udpServerAddressS = CoerceUdpServerAddressS(value); this.NotifyPropertyChanged(nameof(UdpServerAddressS)); } }
        public string UdpServerAddressT { get => udpServerAddressT; set { udpServerAddressT = CoerceUdpServerAddressT(value); this.NotifyPropertyChanged(nameof(UdpServerAddressT)); } }
        public string UdpServerAddressIV { get => udpServerAddressIV; set { udpServerAddressIV = CoerceUdpServerAddressIV(value); this.NotifyPropertyChanged(nameof(UdpServerAddressIV)); } }
        public string SUdpPort { get => sUdpPort; set { sUdpPort = CoerceSUdpPort(value); this.NotifyPropertyChanged(nameof(SUdpPort)); } }

        private string CoerceSSsid(object value)
        {
            var stringValue = (string)value;
            if (canCoerce)
            {
                if (stringValue.Length <= 32)
                {
                    canValidate = false;
                    this.Ssid = stringValue;
                    Error = " ";
                    canValidate = true;
                    return stringValue;
                }

                else
                {
                    canValidate = false;
                    this.Ssid = "<None>";
                    Error = "The length of the string must be a maximum of 32 characters";
                    canValidate = true;
                    return "<none>";
                }
            }
            return stringValue;
        }

        /// <summary>
        /// Same 32-character rule as CoerceSSsid, applied to WPassword.
        /// </summary>
        private string CoerceSWPassword(object value)
        {
            var stringValue = (string)value;
            if (canCoerce)
            {
                if (stringValue.Length <= 32)
                {
                    canValidate = false;
                    this.WPassword = stringValue;
                    Error = " ";
                    canValidate = true;
                    return stringValue;
                }

                else
                {
                    canValidate = false;
                    this.WPassword = "<None>";
                    Error = "The length of the string must be a maximum of 32 characters";
                    canValidate = true;
                    return "<none>";
                }
            }
            return stringValue;
        }

        private string IpAddressArrange(int section, string stringValue, string propertyName)
        {

            string[] octets = null;
            PropertyInfo property = null;

            // GetProperties returns the public properties, so propertyName must name a public
            // property whose value is a string.
            PropertyInfo[] props = typeof(DeviceInfo).GetProperties();
            // canValidate is cleared before the setter is called. The rewritten address therefore
            // does not run Validate's split back into the octet fields while one of them is being
            // set.
            canValidate = false;
            // The lookup is by exact public property name. octets is reset on every miss, so it is
            // non-null only once the named property is found, and the loop stops there.
            foreach (PropertyInfo p in props)
            {
                if (p.Name == propertyName)
                {
                    property = p;
                    var address = (string)p.GetValue(this, null);
                    octets = address.Split('.');
                    break;
                }
                else
                    octets = null;
            }

            // The section must be 0 to 3 and the property must have been found. Otherwise "000" is
            // returned and the address is left alone.
            if ((section >= 0) && (section < 4) && (stringValue != null) && (octets != null))
            {

                var strSection = string.Empty;

                // Pads each part to three digits; a part longer than three becomes "000". The loop
                // reads four parts, so the stored address must split into at least four.
                for (int i = 0; i < 4; i++)
                {
                    switch (octets[i].Length)
                    {
                        case 0:
                            octets[i] = "000";
                            break;
                        case 1:
                            octets[i] = octets[i].Insert(0, "00");
                            break;
                        case 2:
                            octets[i] = octets[i].Insert(0, "0");
                            break;
                        case 3:
                            break;
                        default:
                            octets[i] = "000";
                            break;
                    }
                }

                // Rebuilds the address with the chosen part left out but its dots kept. Every part
                // before the gap then takes four characters, so the new part belongs at index 4 ×
                // section.
                for (int i = 0; i < 4; i++)
                {
                    if (i != section)
                        strSection += octets[i];
                    if (i != 3)
                        strSection += ".";
                }



                // Accepts only up to three digits with a value of at most 255. An empty string,
                // as when the field is cleared, is taken as "000".
                if ((stringValue.Length <= 3) && (stringValue.All(char.IsDigit)) && (stringValue == string.Empty || int.Parse(stringValue) <= 255))
                {
                    // Pads the accepted part the same way, so "7" becomes "007".
                    switch (stringValue.Length)
                    {
                        case 0:
                            stringValue = "000";
                            break;
                        case 1:
                            stringValue = stringValue.Insert(0, "00");
                            break;
                        case 2:
                            stringValue = stringValue.Insert(0, "0");
                            break;
                        case 3:
                            break;
                        default:
                            stringValue = "000";
                            break;
                    }
                    strSection = strSection.Insert(4 * section, stringValue);
                    // SetValue goes through the public setter, which raises PropertyChanged for
                    // the whole address. The setter's Validate call skips the split because
                    // canValidate is false.
                    property.SetValue(this, strSection);
                    Error = " ";
                    canValidate = true;
                    return stringValue;

                }
                else
                {
                    // A rejected part leaves the address unchanged and shows "000" in the edit
                    // field.
                    canValidate = false;
                    Error = "The value is not a valid address";
                    canValidate = true;
                    return "000";
                }
            }
            return "000";
        }

        /// <summary>
        /// Each of the sixteen octet Coerce methods passes its part index and target address name
        /// to IpAddressArrange. While canCoerce is false, as when Validate fills the fields, the
        /// text is stored as given without padding.
        /// </summary>
        private string CoerceIpAddressF(object value)
        {
            var stringValue = (string)value;
            if (canCoerce)
                return IpAddressArrange(0, stringValue, nameof(IpAddress));
            else
                return stringValue;

        }

        private string CoerceIpAddressS(object value)
        {
            var stringValue = (string)value;
            if (canCoerce)
                return IpAddressArrange(1, stringValue, nameof(IpAddress));
            else
                return stringValue;
        }

        private string CoerceIpAddressT(object value)
        {
            var stringValue = (string)value;
            if (canCoerce)
                return IpAddressArrange(2, stringValue, nameof(IpAddress));
            else
                return stringValue;
        }

        private string CoerceIpAddressIV(object value)
        {
            var stringValue = (string)value;
            if (canCoerce)
                return IpAddressArrange(3, stringValue, nameof(IpAddress));
            else
                return stringValue;
        }

        /// <summary>
        /// Subnet mask parts use the same routine against SubnetMsk, with index 0 to 3 for F to IV.
        /// </summary>
        private string CoerceSubnetMskF(object value)
        {
            var stringValue = (string)value;
            if (canCoerce)
                return IpAddressArrange(0, stringValue, nameof(SubnetMsk));
            else
                return stringValue;
        }

        private string CoerceSubnetMskS(object value)
        {
            var stringValue = (string)value;
            if (canCoerce)
                return IpAddressArrange(1, stringValue, nameof(SubnetMsk));
            else
                return stringValue;
        }

        private string CoerceSubnetMskT(object value)
        {
            var stringValue = (string)value;
            if (canCoerce)
                return IpAddressArrange(2, stringValue, nameof(SubnetMsk));
            else
                return stringValue;
        }

        private string CoerceSubnetMskIV(object value)
        {
            var stringValue = (string)value;
            if (canCoerce)
                return IpAddressArrange(3, stringValue, nameof(SubnetMsk));
            else
                return stringValue;
        }

        /// <summary>
        /// Gateway parts use the same routine against IpGateway.
        /// </summary>
        private string CoerceIpGatewayF(object value)
        {
            var stringValue = (string)value;
            if (canCoerce)
                return IpAddressArrange(0, stringValue, nameof(IpGateway));
            else
                return stringValue;
        }

        private string CoerceIpGatewayS(object value)
        {
            var stringValue = (string)value;
            if (canCoerce)
                return IpAddressArrange(1, stringValue, nameof(IpGateway));
            else
                return stringValue;
        }

        private string CoerceIpGatewayT(object value)
        {
            var stringValue = (string)value;
            if (canCoerce)
                return IpAddressArrange(2, stringValue, nameof(IpGateway));
            else
                return stringValue;
        }

        private string CoerceIpGatewayIV(object value)
        {
            var stringValue = (string)value;
            if (canCoerce)
                return IpAddressArrange(3, stringValue, nameof(IpGateway));
            else
                return stringValue;
        }

        /// <summary>
        /// UDP server address parts use the same routine against UdpServerAddress.
        /// </summary>
        private string CoerceUdpServerAddressF(object value)
        {
            var stringValue = (string)value;
            if (canCoerce)
                return IpAddressArrange(0, stringValue, nameof(UdpServerAddress));
            else
                return stringValue;
        }

        private string CoerceUdpServerAddressS(object value)
        {
            var stringValue = (string)value;
            if (canCoerce)
                return IpAddressArrange(1, stringValue, nameof(UdpServerAddress));
            else
                return stringValue;
        }

        private string CoerceUdpServerAddressT(object value)
        {
            var stringValue = (string)value;
            if (canCoerce)
                return IpAddressArrange(2, stringValue, nameof(UdpServerAddress));
            else
                return stringValue;
        }

        private string CoerceUdpServerAddressIV(object value)
        {
            var stringValue = (string)value;
            if (canCoerce)
                return IpAddressArrange(3, stringValue, nameof(UdpServerAddress));
            else
                return stringValue;
        }

        /// <summary>
        /// Digit text from 0 to 65534 is written to UdpPort. Digit text above that shows "0", and
        /// the port is unchanged.
        /// </summary>
        private string CoerceSUdpPort(object value)
        {
            var strValue = (string)value;
            if (canCoerce)
            {
                if ((strValue.All(char.IsDigit)) && (int.Parse(strValue) <= 65534) && (int.Parse(strValue) >= 0))
                {
                    canValidate = false;
                    this.UdpPort = int.Parse(strValue);
                    Error = " ";
                    canValidate = true;
                    return strValue;
                }
                else
                {
                    canValidate = false;
                    Error = "The value must be between 0 and 65534";
                    canValidate = true;
                    return "0";
                }
            }
            return strValue;
        }

        /// <summary>
        /// Takes the tens digit. Values below 10 rebuild MaxWrkTemp as sign × (tens × 10 + unit),
        /// so sign 0, tens 8 and unit 0 give 80. The editable range is therefore -99 to +99 in
        /// whole degrees.
        /// </summary>
        private int CoerceSMaxWrkTempInt(object value)
        {
            var sValue = (int)value;
            if (canCoerce)
            {
                if (sValue < 10)
                {
                    canValidate = false;
                    this.MaxWrkTemp = (SMaxWrkTempSign == 0 ? 1.0M : -1.0M) * (sValue * 10 + SMaxWrkTempUnit);
                    Error = " ";
                    canValidate = true;
                    return sValue;
                }
                else
                {
                    canValidate = false;
                    Error = "The value must be between -99 and +99";
                    canValidate = true;
                    return 0;
                }
            }
            return sValue;
        }

        /// <summary>
        /// Takes the unit digit and rebuilds MaxWrkTemp with the stored tens digit and sign. For
        /// example, tens 3, unit 7 and sign 1 give -37.
        /// </summary>
        private int CoerceSMaxWrkTempUnit(object value)
        {
            var sValue = (int)value;
            if (canCoerce)
            {
                if (sValue < 10)
                {
                    canValidate = false;
                    this.MaxWrkTemp = (SMaxWrkTempSign == 0 ? 1.0M : -1.0M) * (SMaxWrkTempInt * 10 + sValue);
                    Error = " ";
                    canValidate = true;
                    return sValue;
                }
                else
                {
                    canValidate = false;
                    Error = "The value must be between -99 and +99";
                    canValidate = true;
                    return 0;
                }
            }
            return sValue;
        }

        /// <summary>
        /// Sign code 0 makes MaxWrkTemp positive and code 1 makes it negative, keeping the
        /// magnitude tens × 10 + unit. Other codes are rejected with "Invalid sign code".
        /// </summary>
        private int CoerceSMaxWrkTempSign(object value)
        {
            var sValue = (int)value;
            if (canCoerce)
            {
                if (sValue < 2)
                {
                    canValidate = false;
                    if (sValue == 0)
                        MaxWrkTemp = 1.0M * (SMaxWrkTempInt * 10 + SMaxWrkTempUnit);
                    else
                        MaxWrkTemp = -1.0M * (SMaxWrkTempInt * 10 + SMaxWrkTempUnit);
                    Error = " ";
                    canValidate = true;
                    return sValue;
                }
                else
                {
                    canValidate = false;
                    Error = "Invalid sign code";
                    canValidate = true;
                    return 0;
                }

            }
            return sValue;
        }
        /// <summary>
        /// Digit fields for the working limits: tens digit, unit digit and a sign code, which is 0
        /// for plus and 1 for minus.
        /// </summary>
        private int sMaxWrkTempInt;
        private int sMaxWrkTempUnit;
        private int sMaxWrkTempSign;
        private int sMinWrkTempInt;
        private int sMinWrkTempUnit;
        private int sMinWrkTempSign;

        /// <summary>
        /// Same tens-digit rule as CoerceSMaxWrkTempInt, writing MinWrkTemp. For example, sign 1,
        /// tens 1 and unit 0 give -10.
        /// </summary>
        private int CoerceSMinWrkTempInt(object value)
        {
            var sValue = (int)value;
            if (canCoerce)
            {
                if (sValue < 10)
                {
                    canValidate = false;
                    this.MinWrkTemp = (SMinWrkTempSign == 0 ? 1.0M : -1.0M) * (sValue * 10 + this.SMinWrkTempUnit);
                    Error = " ";
                    canValidate = true;
                    return sValue;
                }
                else
                {
                    canValidate = false;
                    Error = "The value must be between -99 and +99";
                    canValidate = true;
                    return 0;
                }
            }
            return sValue;
        }

        /// <summary>
        /// Same unit-digit rule, writing MinWrkTemp from the stored tens digit and sign.
        /// </summary>
        private int CoerceSMinWrkTempUnit(object value)
        {
            var sValue = (int)value;
            if (canCoerce)
            {
                if (sValue < 10)
                {
                    canValidate = false;
                    this.MinWrkTemp = (SMinWrkTempSign == 0 ? 1.0M : -1.0M) * (SMinWrkTempInt * 10 + sValue);
                    Error = " ";
                    canValidate = true;
                    return sValue;
                }
                else
                {
                    canValidate = false;
                    Error = "The value must be between -99 and +99";
                    canValidate = true;
                    return 0;
                }
            }
            return sValue;
        }

        /// <summary>
        /// Applies the sign code to MinWrkTemp in the same way as CoerceSMaxWrkTempSign.
        /// </summary>
        private int CoerceSMinWrkTempSign(object value)
        {
            var sValue = (int)value;
            if (canCoerce)
            {
                if (sValue < 2)
                {
                    canValidate = false;
                    if (sValue == 0)
                        MinWrkTemp = 1.0M * (SMinWrkTempInt * 10 + SMinWrkTempUnit);
                    else
                        MinWrkTemp = -1.0M * (SMinWrkTempInt * 10 + SMinWrkTempUnit);
                    Error = " ";
                    canValidate = true;
                    return sValue;
                }
                else
                {
                    canValidate = false;
                    Error = "Invalid sign code";
                    canValidate = true;
                    return 0;
                }

            }
            return sValue;
        }

        /// <summary>
        /// Each digit field stores its Coerce result: the digit when accepted and 0 otherwise.
        /// </summary>
        public int SMaxWrkTempInt { get => sMaxWrkTempInt; set { sMaxWrkTempInt = CoerceSMaxWrkTempInt(value); this.NotifyPropertyChanged(nameof(this.SMaxWrkTempInt)); } }
        public int SMaxWrkTempUnit { get => sMaxWrkTempUnit; set { sMaxWrkTempUnit = CoerceSMaxWrkTempUnit(value); this.NotifyPropertyChanged(nameof(this.SMaxWrkTempUnit)); } }
        public int SMaxWrkTempSign { get => sMaxWrkTempSign; set { sMaxWrkTempSign = CoerceSMaxWrkTempSign(value); this.NotifyPropertyChanged(nameof(this.SMaxWrkTempSign)); } }
        public int SMinWrkTempInt { get => sMinWrkTempInt; set { sMinWrkTempInt = CoerceSMinWrkTempInt(value); this.NotifyPropertyChanged(nameof(this.SMinWrkTempInt)); } }
        public int SMinWrkTempUnit { get => sMinWrkTempUnit; set { sMinWrkTempUnit = CoerceSMinWrkTempUnit(value); this.NotifyPropertyChanged(nameof(this.SMinWrkTempUnit)); } }
        public int SMinWrkTempSign { get => sMinWrkTempSign; set { sMinWrkTempSign = CoerceSMinWrkTempSign(value); this.NotifyPropertyChanged(nameof(this.SMinWrkTempSign)); } }
        #endregion
        #region Copy object from another one

        /// <summary>
        /// This method copy values from another device info object 
        /// described the same device features
        /// </summary>
        public void CopyValuesFrom(DeviceInfo deviceInfo)
        {
            // Copies through the public setters, not the fields. Each value therefore raises
            // PropertyChanged and runs Validate, which refreshes this object's edit fields.
            // deviceInfo must not be null, because the first read would throw. The copied
            // properties are the same ones PropertiesEqual compares.
            this.Id = deviceInfo.Id;
            this.EndPoint = deviceInfo.EndPoint;
            this.Model = deviceInfo.Model;
            this.Bluetooth = deviceInfo.Bluetooth;
            this.Res_Speech = deviceInfo.Res_Speech;
            this.Appr_Speech = deviceInfo.Appr_Speech;
            this.Wi_Fi = deviceInfo.Wi_Fi;
            this.Dhcp = deviceInfo.Dhcp;
            this.Immuni = deviceInfo.Immuni;
            this.Lcd = deviceInfo.Lcd;
            this.Alarm = deviceInfo.Alarm;
            this.Dip_Switch_Hide = deviceInfo.Dip_Switch_Hide;
            this.Warning = deviceInfo.Warning;
            this.Dip_Switch_Warn = deviceInfo.Dip_Switch_Warn;
            this.Dip_Switch_Head_Arm = deviceInfo.Dip_Switch_Head_Arm;
            this.F_C_Degree = deviceInfo.F_C_Degree;
            this.SerialNumber = deviceInfo.SerialNumber;
            this.Operative = deviceInfo.Operative;
            this.TimeoutCount = deviceInfo.TimeoutCount;
            this.SystemName = deviceInfo.SystemName;
            this.Twarn = deviceInfo.Twarn;
            this.Talarm = deviceInfo.Talarm;
            this.Tmin = deviceInfo.Tmin;
            this.Tmax = deviceInfo.Tmax;
            this.Nmeas = deviceInfo.Nmeas;
            this.Mperiod = deviceInfo.Mperiod;
            this.Mposition = deviceInfo.Mposition;
            this.Vaudio = deviceInfo.Vaudio;
            this.Lang = deviceInfo.Lang;
            this.Distance = deviceInfo.Distance;
            this.StartDistance = deviceInfo.StartDistance;
            this.DistanceAlarm = deviceInfo.DistanceAlarm;
            this.MinDelay = deviceInfo.MinDelay;
            this.MaxDelay = deviceInfo.MaxDelay;
            this.Dmeas = deviceInfo.Dmeas;
            this.Rconf = deviceInfo.Rconf;
            this.Rtime = deviceInfo.Rtime;
            this.Mcalib = deviceInfo.Mcalib;
            this.Qcalib = deviceInfo.Qcalib;
            this.Delta = deviceInfo.Delta;
            this.Ssid = deviceInfo.Ssid;
            this.WPassword = deviceInfo.WPassword;
            this.IpAddress = deviceInfo.IpAddress;
            this.SubnetMsk = deviceInfo.SubnetMsk;
            this.IpGateway = deviceInfo.IpGateway;
            this.UdpPort = deviceInfo.UdpPort;
            this.UdpServerAddress = deviceInfo.UdpServerAddress;
            this.MaxWrkTemp = deviceInfo.MaxWrkTemp;
            this.MinWrkTemp = deviceInfo.MinWrkTemp;
            this.Temperature = deviceInfo.Temperature;
        }

        /// <summary>
        /// This method compares  this object with another one, in all its properties
        /// </summary>
        public bool PropertiesEqual(DeviceInfo deviceInfo)
        {
            // A null argument compares unequal instead of throwing. Strings compare by content and
            // decimals by value, so 37.0 and 37.00 match.
            if (deviceInfo == null)
                return false;
            return this.Id == deviceInfo.Id &&
                this.EndPoint == deviceInfo.EndPoint &&
                this.Model == deviceInfo.Model &&
                this.Bluetooth == deviceInfo.Bluetooth &&
                this.Appr_Speech == deviceInfo.Appr_Speech &&
                this.Res_Speech == deviceInfo.Res_Speech &&
                this.Wi_Fi == deviceInfo.Wi_Fi &&
                this.Wi_Fi == deviceInfo.Wi_Fi &&
                this.Dhcp == deviceInfo.Dhcp &&
                this.Immuni == deviceInfo.Immuni &&
                this.Lcd == deviceInfo.Lcd &&
                this.Alarm == deviceInfo.Alarm &&
                this.Dip_Switch_Hide == deviceInfo.Dip_Switch_Hide &&
                this.Warning == deviceInfo.Warning &&
                this.Dip_Switch_Warn == deviceInfo.Dip_Switch_Warn &&
                this.Dip_Switch_Head_Arm == deviceInfo.Dip_Switch_Head_Arm &&
                this.F_C_Degree == deviceInfo.F_C_Degree &&
                this.SerialNumber == deviceInfo.SerialNumber &&
                this.Operative == deviceInfo.Operative &&
                this.TimeoutCount == deviceInfo.TimeoutCount &&
                this.SystemName == deviceInfo.SystemName &&
                this.Twarn == deviceInfo.Twarn &&
                this.Talarm == deviceInfo.Talarm &&
                this.Tmin == deviceInfo.Tmin &&
                this.Tmax == deviceInfo.Tmax &&
                this.Nmeas == deviceInfo.Nmeas &&
                this.Mperiod == deviceInfo.Mperiod &&
                this.Mposition == deviceInfo.Mposition &&
                this.Vaudio == deviceInfo.Vaudio &&
                this.Lang == deviceInfo.Lang &&
                this.Distance == deviceInfo.Distance &&
                this.StartDistance == deviceInfo.StartDistance &&
                this.DistanceAlarm == deviceInfo.DistanceAlarm &&
                this.MinDelay == deviceInfo.MinDelay &&
                this.MaxDelay == deviceInfo.MaxDelay &&
                this.Dmeas == deviceInfo.Dmeas &&
                this.Rconf == deviceInfo.Rconf &&
                this.Rtime == deviceInfo.Rtime &&
                this.Mcalib == deviceInfo.Mcalib &&
                this.Qcalib == deviceInfo.Qcalib &&
                this.Delta == deviceInfo.Delta &&
                this.Ssid == deviceInfo.Ssid &&
                this.WPassword == deviceInfo.WPassword &&
                this.IpAddress == deviceInfo.IpAddress &&
                this.SubnetMsk == deviceInfo.SubnetMsk &&
                this.IpGateway == deviceInfo.IpGateway &&
                this.UdpPort == deviceInfo.UdpPort &&
                this.UdpServerAddress == deviceInfo.UdpServerAddress &&
                this.MaxWrkTemp == deviceInfo.MaxWrkTemp &&
                this.MinWrkTemp == deviceInfo.MinWrkTemp &&
                this.Temperature == deviceInfo.Temperature;
        }

        #endregion

        #region Properties
        
        /// <summary>
        /// Validate has no case for EndPoint or SerialNumber, so for these two it only toggles
        /// canCoerce.
        /// </summary>
        public EndPoint EndPoint
        {
            get { return endpoint; }
            set { endpoint = value; Validate(nameof(EndPoint)); this.NotifyPropertyChanged(nameof(EndPoint)); }
        }

       
        public string SerialNumber
        {
            get { return serialNumber; }
            set { serialNumber = value; Validate(nameof(SerialNumber)); this.NotifyPropertyChanged(nameof(SerialNumber)); }
        }

      
        /// <summary>
        /// Operative and TimeoutCount are plain stored values, with no Validate call and no change
        /// notification.
        /// </summary>
        public bool Operative
        {
            get { return operative; }
            set { operative = value; }
        }
       
        public int TimeoutCount
        {
            get { return timeoutCount; }
            set { timeoutCount = value; }
        }

        private string model = string.Empty;

       
        public string Model
        {
            get { return model; }
            set { model = CoerceModel(value); this.NotifyPropertyChanged(nameof(Model)); }
        }

        private decimal temperature;
        private int tempStatus;
        private string sTemperature;
        /// <summary>
        /// Validate refreshes STemperature and clamps the display to 34.0 to 42.9. The stored value
        /// keeps whatever was set.
        /// </summary>
        public decimal Temperature
        {
            get => temperature;
            set
            {
                temperature = value;
                Validate(nameof(Temperature));
                this.NotifyPropertyChanged(nameof(Temperature));
            }

        }

        /// <summary>
        /// Writing here runs CoerceSTemperature, which also updates Temperature when the text is in
        /// range.
        /// </summary>
        public string STemperature
        {
            get => sTemperature;
            set { sTemperature = CoerceSTemperature(value); this.NotifyPropertyChanged(nameof(STemperature)); }
        }

        private string sTempStatus;

        public string STempStatus
        {
            get => sTempStatus;
            set { sTempStatus = CoerceSTempStatus(value); this.NotifyPropertyChanged(nameof(STempStatus)); }
        }


        /// <summary>
        /// checkCommand runs before the canCoerce test, so even text set from Validate gets the
        /// culture's separator. With canCoerce true, text that reads as 34.0 to 42.9 sets
        /// Temperature. Any other parsed value sets Temperature to 34.0 and shows "34.0". Example
        /// under a dot culture: "36,6" becomes "36.6", and Temperature becomes 36.6.
        /// </summary>
        private string CoerceSTemperature(object value)
        {
            var strValue = (string)value;
            strValue = checkCommand(strValue);
            if (canCoerce)
            {
                if ((decimal.Parse(strValue) >= 34.0m) && (decimal.Parse(strValue) <= 42.9m))
                {
                    canValidate = false;
                    this.Temperature = decimal.Parse(strValue);
                    Error = " ";
                    canValidate = true;
                    return strValue;
                }
                else
                {
                    canValidate = false;
                    Error = "The value must be between 34.0 and 42.9";
                    Temperature = 34.0m;
                    canValidate = true;
                    return "34.0";
                }
            }
            return strValue;
        }
        /// <summary>
        /// Integer text from 0 to 4 goes to TempStatus. Other values set TempStatus to 0 and show
        /// "0". The TempStatus setter also notifies BrushColor.
        /// </summary>
        private string CoerceSTempStatus(object value)
        {
            var strValue = (string)value;
            if (canCoerce)
            {
                if ((int.Parse(strValue) >= 0) && (int.Parse(strValue) <= 4))
                {
                    canValidate = false;
                    TempStatus = int.Parse(strValue);
                    Error = " ";
                    canValidate = true;
                    return strValue;
                }
                else
                {
                    canValidate = false;
                    Error = "The value must be between 0 and 4";
                    TempStatus = 0;
                    canValidate = true;
                    return "0";
                }
            }
            return strValue;
        }

        
        /// <summary>
        /// Also raises a change for BrushColor, which is computed from TempStatus and has no setter
        /// that could notify on its own.
        /// </summary>
        public int TempStatus
        {
            get => tempStatus;
            set
            {
                this.tempStatus = value;
                Validate(nameof(TempStatus));
                this.NotifyPropertyChanged(nameof(TempStatus));
                this.NotifyPropertyChanged(nameof(BrushColor));
            }
        }

        /// <summary>
        /// This property  determines the color of the rectangle, that show the device temperature status
        /// </summary>
        public Brush BrushColor
        {
            // Maps 1 to lime, 2 to orange and 3 to red. 0, 4 and any other value give a
            // transparent brush.
            get
            {
                switch (TempStatus)
                {
                    case 0:
                        return Brushes.Transparent;
                    case 1:
                        return Brushes.Lime;
                    case 2:
                        return Brushes.Orange;
                    case 3:
                        return Brushes.Red;
                    default:
                        return Brushes.Transparent;
                }
            }
        }
        #endregion

        #region HW and FWRelease properties

        /// <summary>
        /// Edit field for HwRelease. Only its own setter writes it; Validate has no step that sets
        /// it.
        /// </summary>
        private string shwRelease;

        public string SHwRelease
        {
            get { return shwRelease; }
            set { shwRelease = CoerceHwRelease(value); this.NotifyPropertyChanged(nameof(SHwRelease)); }
        }

        /// <summary>
        /// Edit field for FwRelease. Like SHwRelease, only its own setter writes it.
        /// </summary>
        private string sfwRelease;

        public string SFwRelease
        {
            get { return sfwRelease; }
            set { sfwRelease = CoerceFwRelease(value); this.NotifyPropertyChanged(nameof(SFwRelease)); }
        }
        #endregion

        #region Validation

        /// <summary>
        /// Checks the value of a property and keeps the string and split
        /// properties shown by the user interface in step with it
        /// </summary>
        public void Validate(string propertyName)
        {
            // canCoerce is cleared first, so every edit-field setter reached from the switch
            // stores its value as given without writing back.
            canCoerce = false;
            // While a Coerce method writes the typed value, canValidate is false and the switch is
            // skipped. The typed write therefore does not set edit fields again while one of them
            // is being set.
            if (canValidate)
            {
                switch (propertyName)
                {
                    case nameof(FwRelease):
                        {
                            // Example: "01.23" passes, while "1.2" and "01-23" become "00.00".
                            if (FwRelease.Length == 5)
                            {
                                var parts = FwRelease.Split('.');
                                if (parts.Count() == 2)
                                {
                                    if (!parts[0].All(char.IsDigit) || !parts[1].All(char.IsDigit))
                                        fwRelease = "00.00";
                                }
                                else
                                    fwRelease = "00.00";
                            }
                            else
                                fwRelease = "00.00";
                            break;
                        }
                    case nameof(HwRelease):
                        // Example: "07" passes, while "7" and "A7" become "00".
                        if (HwRelease.Length == 2)
                        {
                            if (!HwRelease.All(char.IsDigit))
                                hwRelease = "00";
                        }
                        else
                            hwRelease = "00";
                        break;
                    case nameof(Status):
                        {
                            // Text other than eight hex digits becomes "FFFFFFFF", and OnCharge is
                            // then left as it was.
                            if (status.Length == 8)
                            {
                                if (!Status.All(Uri.IsHexDigit))
                                    status = "FFFFFFFF";
                                else
                                {
                                    const string hexDigits = "0123456789ABCDEF";
                                    // Builds a 16-bit word from characters 4 to 7, four bits per
                                    // hex digit, most significant first. Example: "00004000" gives
                                    // 0x4000, in which bit 14 is set, so OnCharge becomes true.
                                    // "00003FFF" gives false.
                                    ushort statusWord = 0;
                                    for (int i = 0; i < 4; i++)
                                    {
                                        statusWord <<= 4;
                                        statusWord |= (ushort)hexDigits.IndexOf(char.ToUpperInvariant(Status[i + 4]));
                                    }
                                    // The mask leaves either 0 or 16384, so comparing with 2 to
                                    // the 14th is true exactly when bit 14 is set.
                                    OnCharge = (statusWord & 0x4000) == Math.Pow(2, 14);
                                }
                            }
                            else
                                status = "FFFFFFFF";
                            break;
                        }
                    case nameof(EnvironmentT):
                        {
                            // The EnvironmentT text must be four characters, digits, a dot, then
                            // digits, as "00.0", or it becomes "00.0".
                            if (EnvironmentT.Length == 4)
                            {
                                var parts = EnvironmentT.Split('.');
                                if (parts.Count() == 2)
                                {
                                    if (!parts[0].All(char.IsDigit) || !parts[1].All(char.IsDigit))
                                        environmentT = "00.0";
                                }
                                else
                                    environmentT = "00.0";
                            }
                            else
                                environmentT = "00.0";
                            break;
                        }
                    case nameof(BatteryLvl):
                        // Example: 9.1 is stored as 8.4 and 5.5 as 6.0. Values inside the range
                        // are kept unchanged.
                        if (BatteryLvl < 6.0m)
                            batteryLvl = 6.0m;
                        else if (BatteryLvl > 8.4m)
                            batteryLvl = 8.4m;
                        break;
                    case nameof(TempStatus):
                        // Codes are clamped to 0 to 4 and then shown as text. STempStatus's Coerce
                        // leaves that text as given because canCoerce is false here.
                        if (TempStatus < 0)
                            tempStatus = 0;
                        else if (TempStatus > 4)
                            tempStatus = 4;
                        STempStatus = tempStatus.ToString();
                        break;
                    case nameof(Talarm):
                        if (Talarm <= 42.9m)
                        {
                            // The whole part must be set before the tenths, because the tenths are
                            // computed from the new STalarmInt. Example: 37.5 gives 37 - 34 = 3,
                            // then (37.5 - 37) × 10 = 5.
                            STalarmInt = (int)Talarm - 34;
                            STalarmFrac = (int)((Talarm - (STalarmInt + 34)) * 10);
                        }
                        break;
                    case nameof(Tmin):
                        if (Tmin >= 34m)
                        {
                            // Same split for the lower threshold; 35.0 gives 1 and 0.
                            STminInt = (int)Tmin - 34;
                            STminFrac = (int)((Tmin - (STminInt + 34)) * 10);
                        }
                        break;
                    case nameof(Tmax):
                        if (Tmax <= 42.9m)
                        {
                            // Same split; 42.5 gives 8 and 5.
                            STmaxInt = (int)Tmax - 34;
                            STmaxFrac = (int)((Tmax - (STmaxInt + 34)) * 10);
                        }
                        break;
                    case nameof(Twarn):
                        if (Twarn <= 42.9m)
                        {
                            STwarnInt = (int)Twarn - 34;
                            STwarnFrac = (int)((Twarn - (STwarnInt + 34)) * 10);
                        }
                        break;
                    case nameof(Nmeas):
                        // Example: Nmeas 4 shows as SNmeas 3.
                        if ((Nmeas >= 1) && (Nmeas <= 9))
                            SNmeas = Nmeas - 1;
                        break;
                    case nameof(Mperiod):
                        // These cases mirror only in-range values. An out-of-range value is kept
                        // in the typed property, while its edit field keeps its previous content.
                        if ((Mperiod >= 0) && (Mperiod <= 999))
                            SMperiod = Mperiod.ToString();
                        break;
                    case nameof(Mposition):
                        if ((Mposition >= 0) && (Mposition <= 9))
                            SMposition = Mposition;
                        break;
                    case nameof(Vaudio):
                        // Vaudio is an int and converts implicitly to the decimal SVaudio.
                        if ((Vaudio >= 1) && (Vaudio <= 5))
                            SVaudio = Vaudio;
                        break;
                    case nameof(Lang):
                        if ((Lang >= 0) && (Lang <= 9))
                            SLang = Lang;
                        break;
                    case nameof(Distance):
                        if ((Distance >= 0) && (Distance <= 999))
                            SDistance = Distance.ToString();
                        break;
                    case nameof(StartDistance):
                        if ((StartDistance >= 0) && (StartDistance <= 999))
                            SStartDistance = StartDistance.ToString();
                        break;
                    case nameof(DistanceAlarm):
                        if ((DistanceAlarm >= 0) && (DistanceAlarm <= 999))
                            SDistanceAlarm = DistanceAlarm.ToString();
                        break;
                    case nameof(MinDelay):
                        // Delays from 0 to 9999 are mirrored, so the default MaxDelay of 9999
                        // shows as "9999".
                        if ((MinDelay >= 0) && (MinDelay <= 9999))
                            SMinDelay = MinDelay.ToString();
                        break;
                    case nameof(MaxDelay):
                        if ((MaxDelay >= 0) && (MaxDelay <= 9999))
                            SMaxDelay = MaxDelay.ToString();
                        break;
                    case nameof(Dmeas):
                        if ((Dmeas >= 0) && (Dmeas <= 999))
                            SDmeas = Dmeas.ToString();
                        break;
                    case nameof(Rconf):
                        if ((Rconf >= 0) && (Rconf <= 5))
                            SRconf = Rconf;
                        break;
                    case nameof(Rtime):
                        // Only values from 200 to 2000 are mirrored into SRtime.
                        if ((Rtime >= 200) && (Rtime <= 2000))
                            SRtime = Rtime.ToString();
                        break;
                    case nameof(Mcalib):
                        if ((Mcalib >= 0) && (Mcalib <= 999999))
                            SMcalib = Mcalib.ToString();
                        break;
                    case nameof(Qcalib):
                        if ((Qcalib >= -9.9m) && (Qcalib <= 9.9m))
                        {
                            // Math.Abs of the truncated value gives the whole part, and the
                            // remaining tenths go into SQcalibFrac, which is written after the
                            // whole part it depends on. Example: -2.37 gives 2, then (2.37 - 2) ×
                            // 10 = 3.7 truncated to 3, with sign 1. Zero also gets sign 1, because
                            // only values above zero get sign 0.
                            SQcalibInt = Math.Abs((int)Qcalib);
                            SQcalibFrac = (int)((Math.Abs(Qcalib) - SQcalibInt) * 10);
                            if (Qcalib > 0)
                                SQcalibSign = 0;
                            else
                                SQcalibSign = 1;
                        }
                        break;
                    case nameof(Delta):
                        if ((Delta >= -9.9m) && (Delta <= 9.9m))
                        {
                            // Same split for Delta; 1.5 gives whole part 1, tenths 5 and sign 0.
                            SDeltaInt = Math.Abs((int)Delta);
                            SDeltaFrac = (int)((Math.Abs(Delta) - SDeltaInt) * 10);
                            if (Delta > 0)
                                SDeltaSign = 0;
                            else
                                SDeltaSign = 1;
                        }
                        break;
                    case nameof(Ssid):
                        // The SSID and password are mirrored into their edit fields when they are
                        // at most 32 characters. Longer text leaves the edit field as it was.
                        if (Ssid.Length <= 32)
                            SSsid = Ssid;
                        break;
                    case nameof(WPassword):
                        if (WPassword.Length <= 32)
                            SWPassword = WPassword;
                        break;
                    case nameof(IpAddress):
                        {
                            // The four parts are copied only when IPAddress.TryParse accepts the
                            // text. With canCoerce false, the octet setters store each part as
                            // written, without padding.
                            if (IPAddress.TryParse(IpAddress, out IPAddress address))
                            {
                                var parts = IpAddress.Split('.');
                                IpAddressF = parts[0];
                                IpAddressS = parts[1];
                                IpAddressT = parts[2];
                                IpAddressIV = parts[3];
                            }
                            break;
                        }
                    case nameof(SubnetMsk):
                        {
                            // Same split for the subnet mask into its four edit fields.
                            if (IPAddress.TryParse(SubnetMsk, out IPAddress address))
                            {
                                var parts = SubnetMsk.Split('.');
                                SubnetMskF = parts[0];
                                SubnetMskS = parts[1];
                                SubnetMskT = parts[2];
                                SubnetMskIV = parts[3];
                            }
                            break;
                        }
                    case nameof(IpGateway):
                        {
                            // Same split for the gateway into its four edit fields.
                            if (IPAddress.TryParse(IpGateway, out IPAddress address))
                            {
                                var parts = IpGateway.Split('.');
                                IpGatewayF = parts[0];
                                IpGatewayS = parts[1];
                                IpGatewayT = parts[2];
                                IpGatewayIV = parts[3];
                            }
                            break;
                        }
                    case nameof(UdpPort):
                        // Ports from 0 to 65534 are mirrored into SUdpPort.
                        if ((UdpPort >= 0) && (UdpPort <= 65534))
                            SUdpPort = UdpPort.ToString();
                        break;
                    case nameof(UdpServerAddress):
                        {
                            // Same split for the UDP server address into its four edit fields.
                            if (IPAddress.TryParse(UdpServerAddress, out IPAddress address))
                            {
                                var parts = UdpServerAddress.Split('.');
                                UdpServerAddressF = parts[0];
                                UdpServerAddressS = parts[1];
                                UdpServerAddressT = parts[2];
                                UdpServerAddressIV = parts[3];
                            }
                            break;
                        }
                    case nameof(MaxWrkTemp):
                        if (MaxWrkTemp <= 99.9m)
                        {
                            // Integer division of the truncated value gives the tens digit, and
                            // the rest of the absolute value gives the unit. 80.0 gives 8 and 0;
                            // -37.0 gives 3 and 7 with sign 1.
                            SMaxWrkTempInt = Math.Abs((int)MaxWrkTemp / 10);
                            SMaxWrkTempUnit = (int)(Math.Abs(MaxWrkTemp) - SMaxWrkTempInt * 10);
                            if (MaxWrkTemp > 0)
                                SMaxWrkTempSign = 0;
                            else
                                SMaxWrkTempSign = 1;
                        }
                        break;
                    case nameof(MinWrkTemp):
                        if (MinWrkTemp >= -99.9m)
                        {
                            // Same split for the lower limit; -10.0 gives tens 1, unit 0 and sign
                            // 1.
                            SMinWrkTempInt = Math.Abs((int)MinWrkTemp / 10);
                            SMinWrkTempUnit = (int)(Math.Abs(MinWrkTemp) - SMinWrkTempInt * 10);
                            if (MinWrkTemp > 0)
                                SMinWrkTempSign = 0;
                            else
                                SMinWrkTempSign = 1;
                        }
                        break;
                    case nameof(Temperature):
                        // Out-of-range readings are shown at the nearer end, 42.9 or 34.0, while
                        // Temperature itself keeps the reading.
                        if (Temperature >= 42.9m)
                            STemperature = "42.9";
                        else if (Temperature <= 34m)
                            STemperature = "34.0";
                        else
                        {
                            // In range the display text has one decimal place ("##.0") with a
                            // dot. Example: 36.55 shows as "36.6". The STemperature setter still
                            // runs checkCommand, so the stored text ends up with the current
                            // culture's separator.
                            STemperature = Temperature.ToString("##.0");
                            STemperature = STemperature.Replace(",", ".");
                        }
                        break;
                }
            }
            // Restored on every call, even when the switch was skipped.
            canCoerce = true;
        }
        #endregion

        /// <summary>
        /// Shows the serial number, or "" when SerialNumber is null.
        /// </summary>
        public override string ToString()
        {
            return SerialNumber ?? "";
        }
    }
}
