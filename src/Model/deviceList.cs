/*
 * Keeps the list of known devices, keyed by serial number, and reports each change through
 * PropertyChanged. The event's property name carries a log text, such as "Added:" or "Removed:"
 * followed by serials, rather than a real property name. Devices are added or replaced by serial,
 * looked up by index or serial, and edited field by field through assignList. removeNotOperatives
 * is a periodic sweep: it ages devices not marked Operative since the previous sweep, drops those
 * whose TimeoutCount has reached zero, then clears Operative on all survivors, so the next sweep
 * ages them unless they are marked again.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Net;


namespace TSCAN_Manager.Model
{
    public class DeviceList : List<DeviceInfo>, INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Generated once when the list is constructed; ID returns the same value for the lifetime
        /// of this instance.
        /// </summary>
        private Guid idValue = Guid.NewGuid();
        private void NotifyPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] String propertyName = "")
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        public Guid ID
        {
            get { return idValue; }
        }
        /// <summary>
        /// A device whose serial already exists is removed first and the new one is appended at the
        /// end. A refresh therefore moves the device to the last position and raises both a Removed
        /// and an Added notification.
        /// </summary>
        public void addDeviceToList(DeviceInfo deviceInfo)
        {
            int index = 0;
            string strToLog = String.Empty;

            foreach (DeviceInfo devInfo in this)
            {
                if (deviceInfo.SerialNumber.Equals(devInfo.SerialNumber))
                {
                    this.RemoveAt(index);
                    strToLog = "Removed:" + deviceInfo.SerialNumber;
                    NotifyPropertyChanged(strToLog);
                    // Leaving the loop right after RemoveAt is required, because continuing to
                    // enumerate a List after it has been modified throws
                    // InvalidOperationException.
                    break;
                }
                index++;
                
            }
            strToLog = "Added:" + deviceInfo.SerialNumber;
            this.Add(deviceInfo);
            NotifyPropertyChanged(strToLog);
        }
        public DeviceInfo getDeviceAtIndex(int index)
        {
            return this[index];
        }

        /// <summary>
        /// Field names not listed leave the item unchanged. The value must box exactly the field's
        /// type; for example, an int passed for BatteryLvl fails the decimal unboxing cast.
        /// </summary>
        public void assignList(int index, string fld,object value)
        {
            DeviceInfo di = this[index];
            if (fld.Equals("EndPoint"))
            {
                di.EndPoint=(EndPoint)value;
            }
            if (fld.Equals("Operative"))
            {
                di.Operative = (bool)value;
            }
            if (fld.Equals("SerialNumber"))
            {
                di.SerialNumber=(string)value;
            }
            
            if (fld.Equals("TimeoutCount"))
            {
                di.TimeoutCount=(int)value;
            }
            if (fld.Equals("Status"))
            {
                di.Status=(string)value;
            }
            if (fld.Equals("EnvironmentT"))
            {
                di.EnvironmentT=(string)value;
            }
            if (fld.Equals("BatteryLvl"))
            {
                di.BatteryLvl=(decimal)value;
            }
            if (fld.Equals("Temperature"))
            {
                di.Temperature = (decimal)value;
            }
            if (fld.Equals("TempStatus"))
            {
                di.TempStatus = (int)value;
            }
           
            this[index] = di;
        }


        public bool removeNotOperatives()
        {
            bool removed = false;
            string strToLog=String.Empty;

            int timeoutcount = 0;
            List<int> indicestoremove=new List<int>();
            List<int> indicestoModify = new List<int>();
            List<int> timeoutsToModify = new List<int>();
            int index = 0;

            foreach (DeviceInfo devInfo in this)
            {
                // Example: a device with TimeoutCount 2 that is not operative is stored with 1 and
                // kept on the first sweep, then stored with 0 and removed on the second. A device
                // whose count is already 0 is removed even if it is operative.
                timeoutcount = devInfo.TimeoutCount;
                if (!devInfo.Operative)
                {
                    if (timeoutcount > 0)
                        timeoutcount--;
                    indicestoModify.Add(index);
                    timeoutsToModify.Add(timeoutcount);
                }
                if (timeoutcount == 0)
                    indicestoremove.Add(index);
                
                index++;
            }

            for (int k = 0; k < indicestoModify.Count; k++)
            {
                assignList(indicestoModify[k], "TimeoutCount", timeoutsToModify[k]);
            }
            
            // Removing from the highest index down keeps the remaining recorded indices valid; for
            // example, [1,3] removes index 3 and then index 1. The new counts are written before
            // any removal for the same reason.
            indicestoremove.Reverse();
            foreach (int i in indicestoremove)
            {
                removed = true;
                strToLog = strToLog + ":" + this[i].SerialNumber;
                this.RemoveAt(i);
            }
            
            if (this.Count != 0)
            {
                index = 0;
                while(index<this.Count)
                {
                    assignList(index, "Operative", false);
                    index++;
                }
            }
            if (!strToLog.Equals(string.Empty))
            {
                strToLog = "Removed" + strToLog;
                // The name is "Removed" followed by ":serial" for each removed device, in
                // descending index order.
                NotifyPropertyChanged(strToLog);
            }
            return removed;
        }

        public void removeSenderFromList(TinyDeviceInfo tinydeviceInfo)
        {
            string strToLog;
            int index = 0;
            foreach (DeviceInfo devInfo in this)
            {
                if (tinydeviceInfo.SerialNumber.Equals(devInfo.SerialNumber))
                {
                    strToLog = "Removed:" + this[index].SerialNumber;
                    this.RemoveAt(index);
                    NotifyPropertyChanged(strToLog);
                    break;
                }
                index++;
            }
        }

        /// <summary>
        /// Returns the index of the first matching device, or -1 when none matches or the serial is
        /// empty.
        /// </summary>
        public int isPresent(string serialNumber)
        {
            int result=-1;
            if (serialNumber != String.Empty)
            {
                int index = 0;
                foreach (DeviceInfo devInfo in this)
                {
                    if (serialNumber.Equals(devInfo.SerialNumber))
                    {
                        result = index;
                        break;
                    }
                    index++;
                }
            }
            return result;
        }

        /// <summary>
        /// Overwrites an existing slot only. An index outside 0..Count-1 is ignored and raises no
        /// notification.
        /// </summary>
        public void addDeviceAtIndex(int nIndex, DeviceInfo deviceInfo)
        {
            string strToLog;
            if (nIndex >= 0 && nIndex < Count)
            {
                this[nIndex] = deviceInfo;
                strToLog = "Added:" + deviceInfo.SerialNumber;
                NotifyPropertyChanged(strToLog);
            }
        }

    }
}
