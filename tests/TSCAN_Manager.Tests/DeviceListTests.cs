using System.Collections.Generic;
using TSCAN_Manager.Model;
using Xunit;

// DeviceInfo keeps its validate and coerce switches in static fields, shared by every instance.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace TSCAN_Manager.Tests
{
    public class DeviceListTests
    {
        private readonly DeviceList deviceList = new DeviceList();
        private readonly List<string> notifications = new List<string>();

        public DeviceListTests()
        {
            deviceList.PropertyChanged += (sender, e) => notifications.Add(e.PropertyName);
        }

        /// <summary>
        /// A device as Wi_Fi_Server.addDeviceToList lists it after its first datagram.
        /// </summary>
        private void AddOperative(string serialNumber)
        {
            deviceList.addDeviceToList(new DeviceInfo { SerialNumber = serialNumber, Operative = true, TimeoutCount = 2 });
        }

        [Fact]
        public void AddingAListedSerialReplacesItWithRemovedAndAddedNotifications()
        {
            AddOperative("SN0001");
            AddOperative("SN0002");
            DeviceInfo again = new DeviceInfo { SerialNumber = "SN0001" };
            deviceList.addDeviceToList(again);

            Assert.Equal(new[] { "Added:SN0001", "Added:SN0002", "Removed:SN0001", "Added:SN0001" }, notifications);
            Assert.Equal(2, deviceList.Count);
            Assert.Same(again, deviceList[deviceList.isPresent("SN0001")]);
        }

        [Fact]
        public void SilentDeviceIsDroppedAfterItsTimeoutTicksWhileOneKeptAliveStays()
        {
            AddOperative("SN0001");
            AddOperative("SN0002");
            notifications.Clear();

            // The first tick only marks both not operative; from then on each silent tick takes
            // one count, and SN0002 is marked Operative again between ticks, as setKeepAlive does.
            for (int tick = 1; tick <= 3; tick++)
            {
                bool removed = deviceList.removeNotOperatives();
                Assert.Equal(tick == 3, removed);
                int index = deviceList.isPresent("SN0002");
                deviceList.assignList(index, "TimeoutCount", 2);
                deviceList.assignList(index, "Operative", true);
                deviceList.assignList(index, "EnvironmentT", "24.5");
            }

            Assert.Equal(-1, deviceList.isPresent("SN0001"));
            Assert.Single(deviceList);
            Assert.Equal("24.5", deviceList[0].EnvironmentT);
            Assert.Equal(new[] { "Removed:SN0001" }, notifications);
        }
    }
}
