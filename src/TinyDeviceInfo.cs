/*
 * Holds the state of one device as plain properties, each a direct get and set over a private
 * field with no checks or conversion. Identity and release fields start as empty strings, the
 * endpoint starts null, and the numeric readings start at fixed defaults that callers can compare
 * against.
 */
using System.Net;

namespace TSCAN_Manager
{
    public class TinyDeviceInfo
    {
        private string serialNumber = string.Empty;
        /// <summary>
        /// This is the only reference field with no initializer, so EndPoint returns null until it
        /// is assigned.
        /// </summary>
        private EndPoint endpoint;
        /// <summary>
        /// operative and timeoutCount start at false and 0, and this class never changes them by
        /// itself.
        /// </summary>
        private bool operative = false;
        private int timeoutCount = 0;
        private string model = string.Empty;
        private string hwRelease = string.Empty;
        private string fwRelease = string.Empty;
        private string systemName = string.Empty;
        private string status = string.Empty;
        private string environmentT = string.Empty;
        /// <summary>
        /// batteryLvl starts at 0, while temperature and tempstatus start at -1, so an unset
        /// temperature reads -1, not 0.
        /// </summary>
        private decimal batteryLvl;
        private decimal temperature = -1;
        private int tempstatus = -1;
        public string SerialNumber
        {
            set { serialNumber = value; }
            get { return serialNumber; }
        }
        public EndPoint EndPoint
        {
            set { endpoint = value; }
            get { return endpoint; }
        }
        public bool Operative
        {
            set { operative = value; }
            get { return operative; }
        }
        public int TimeoutCount
        {
            set { timeoutCount = value; }
            get { return timeoutCount; }
        }
        public string Model
        {
            set { model = value; }
            get { return model; }
        }
        public string HwRelease
        {
            set { hwRelease = value; }
            get { return hwRelease; }
        }
        public string FwRelease
        {
            set { fwRelease = value; }
            get { return fwRelease; }
        }
        public string SystemName
        {
            set { systemName = value; }
            get { return systemName; }
        }
        public string Status
        {
            set { status = value; }
            get { return status; }
        }
        public string EnvironmentT
        {
            set { environmentT = value; }
            get { return environmentT; }
        }
        public decimal BatteryLvl
        {
            set { batteryLvl = value; }
            get { return batteryLvl; }
        }
        public decimal Temperature
        {
            set { temperature = value; }
            get { return temperature; }
        }
        public int TempStatus
        {
            set { tempstatus = value; }
            get { return tempstatus; }
        }
    }
}
