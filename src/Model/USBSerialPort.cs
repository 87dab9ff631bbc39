/*
 * Wraps a SerialPort together with the list of port names the system reports. It raises
 * PropertyChanged whenever that list is replaced, so bound views can refresh. getPortsNames
 * refreshes the list, and the port object itself is exposed for direct use.
 */
using System;
using System.ComponentModel;
using System.IO.Ports;

namespace TSCAN_Manager.Model
{
    public class USBSerialPort : INotifyPropertyChanged
    {
        private SerialPort usbserialPort = new SerialPort();
        private String[] arrayComPortsNames;

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Replacing the port through this setter raises no change notification.
        /// </summary>
        public SerialPort IOSerialPort
        {
            get { return usbserialPort; }
            set
            {
                usbserialPort = value;
            }
        }

        public string[] ArrayComPortsNames
        {
            get
            {
                return arrayComPortsNames;
            }
            set
            {
                arrayComPortsNames = value;
                this.NotifyPropertyChanged("ArrayComPortsNames");
            }
        }

        /// <summary>
        /// Reads the current names through SerialPort.GetPortNames and stores them via the
        /// ArrayComPortsNames property, so each assignment notifies listeners. An empty array
        /// results when no ports exist.
        /// </summary>
        public string[] getPortsNames()
        {
            string[] arrayComPort = SerialPort.GetPortNames();
            ArrayComPortsNames = new String[arrayComPort.Length];
            ArrayComPortsNames = arrayComPort;
            
            return arrayComPortsNames;
        }

        private void NotifyPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] String propertyName = "")
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
