/*
 * Checks DeviceInfo's split editing properties: octets rebuilding an address, sign and digit boxes
 * rebuilding a signed value, text mirrors of SSID and password, and a refused value.
 */
using TSCAN_Manager.Model;
using Xunit;

namespace TSCAN_Manager.Tests
{
    public class DeviceInfoTests
    {
        [Fact]
        public void EditingAnAddressOctetRewritesOnlyThatOctet()
        {
            DeviceInfo deviceInfo = new DeviceInfo { IpAddress = "192.168.1.10" };

            // Editing one octet rewrites the whole address with three digits per octet, so the
            // untouched 10 becomes 010.
            deviceInfo.IpAddressT = "2";
            Assert.Equal("192.168.002.010", deviceInfo.IpAddress);
            deviceInfo.IpAddressF = "10";
            Assert.Equal("010.168.002.010", deviceInfo.IpAddress);
            Assert.Equal("010", deviceInfo.IpAddressF);
            // An empty octet is written as 000.
            deviceInfo.IpAddressS = "";
            Assert.Equal("010.000.002.010", deviceInfo.IpAddress);
        }

        [Fact]
        public void EditingASignedSettingRebuildsItFromSignMagnitudeAndDigit()
        {
            // Int replaces the whole degrees and keeps the tenths, so 2.3 with 4 gives 4.3. Frac
            // replaces the tenths and keeps the sign, so -2.3 with 5 gives -2.5.
            Assert.Equal(4.3M, new DeviceInfo { Qcalib = 2.3M, SQcalibInt = 4 }.Qcalib);
            Assert.Equal(-2.3M, new DeviceInfo { Qcalib = 2.3M, SQcalibSign = 1 }.Qcalib);
            Assert.Equal(-2.5M, new DeviceInfo { Qcalib = -2.3M, SQcalibFrac = 5 }.Qcalib);
            Assert.Equal(3.5M, new DeviceInfo { Delta = 1.5M, SDeltaInt = 3 }.Delta);
            Assert.Equal(-1.5M, new DeviceInfo { Delta = 1.5M, SDeltaSign = 1 }.Delta);

            // For working temperatures Int is the tens digit and Unit the ones: 80 with Int 7
            // gives 70, and -10 with Unit 5 gives -15. Setting a digit or sign that is already
            // held leaves 85 as it is.
            Assert.Equal(70M, new DeviceInfo { MaxWrkTemp = 80M, SMaxWrkTempInt = 7 }.MaxWrkTemp);
            Assert.Equal(85M, new DeviceInfo { MaxWrkTemp = 85M, SMaxWrkTempSign = 0 }.MaxWrkTemp);
            Assert.Equal(85M, new DeviceInfo { MaxWrkTemp = 85M, SMaxWrkTempUnit = 5 }.MaxWrkTemp);
            Assert.Equal(-20M, new DeviceInfo { MinWrkTemp = -10M, SMinWrkTempInt = 2 }.MinWrkTemp);
            Assert.Equal(-15M, new DeviceInfo { MinWrkTemp = -10M, SMinWrkTempUnit = 5 }.MinWrkTemp);
        }

        [Fact]
        public void ReadSsidAndPasswordWithLettersShowInTheirFields()
        {
            DeviceInfo deviceInfo = new DeviceInfo { Ssid = "lab", WPassword = "s3cret" };

            Assert.Equal("lab", deviceInfo.SSsid);
            Assert.Equal("s3cret", deviceInfo.SWPassword);
        }

        [Fact]
        public void RefusedValueLeavesTheSettingAndSaysWhy()
        {
            DeviceInfo deviceInfo = new DeviceInfo { Distance = 500 };

            // 1200 is outside 0 to 999, so Distance keeps 500 and Error names the range.
            deviceInfo.SDistance = "1200";

            Assert.Equal(500, deviceInfo.Distance);
            Assert.Equal("The value must be between 0 and 999", deviceInfo.Error);
        }
    }
}
