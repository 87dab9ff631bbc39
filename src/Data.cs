using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace TSCAN_Manager
{
    public class Data
    {
        //The data structure by which the server and the client interact.
        //The client sends info in the form of a Data object

        //The action that the client wants to execute (can be login, logout, or simple text message)
        public Command cmdCommand;
        //The message text
        public string strMessage;
        //The modelName of the message sender
        public string modelName;
        //The serial number of the medical unit that send the message
        public string serialNumber;
        //The HW release of the medical unit that sent the message
        public string hwRelease;
        //The FW release of the medical unit that sent the message
        public string fwRelease;
        //The device_Part_Number of the medical unit that send the message
        public string device_p_n;
        //The device status
        public string status;
        //The environment temperature
        public string environmentT;
        //The battery level
        public string batteryLvl;
        //The body temperature
        public string temperature;
        //The battery temperature status
        public string tempstatus;

        //Default constructor
            public Data()
        {
            this.cmdCommand = Command.Null;
            this.strMessage = null;
            this.serialNumber = null;
        }

        //Converts the bytes into an object
        public Data(byte[] data)
        {
            // A message is split on ';' and its kind is chosen by field count first, then by the
            // leading tag.
            string[] arstringData = Encoding.UTF8.GetString(data, 0, data.Length).Split(';');
            // Ten fields tagged ALIVE is the keep-alive layout. A trailing ';' gives one more empty
            // field, so "ALIVE;m;s;h;f;p;st;e;b;" splits into ten.
            if (arstringData.Length == 10 && String.Equals(arstringData[0], "ALIVE"))  // check is this a keepalive message
            {
                // Index 9 is never read in this layout.
                this.cmdCommand = Command.KeepAlive;
                this.modelName = arstringData[1];
                this.serialNumber = arstringData[2];
                this.hwRelease = arstringData[3];
                this.fwRelease = arstringData[4];
                this.device_p_n = arstringData[5];
                this.status = arstringData[6];
                this.environmentT = arstringData[7];
                this.batteryLvl = arstringData[8];
            }
            else if (arstringData.Length == 13 && String.Equals(arstringData[0], "MEASURE"))  // check is this a measurement message
            {
                // Thirteen fields tagged MEASURE is the measurement layout. Indexes 11 and 12 are
                // never read. Measurements are also tagged KeepAlive, so a reader can tell the two
                // layouts apart only by temperature and tempstatus being non-null.
                this.cmdCommand = Command.KeepAlive;
                this.modelName = arstringData[1];
                this.serialNumber = arstringData[2];
                this.hwRelease = arstringData[3];
                this.fwRelease = arstringData[4];
                this.device_p_n = arstringData[5];
                this.status = arstringData[6];
                this.environmentT = arstringData[7];
                this.batteryLvl = arstringData[8];
                this.temperature = arstringData[9];
                this.tempstatus = arstringData[10];
            }
            else
            {
                //Extract the message
                if(data.Length != 0)
                {
                    // Any other text is kept as raw text, whatever its field count. This includes a
                    // plain message with no ';', which splits into one field.
                    this.cmdCommand = Command.Message;
                    this.strMessage = Encoding.UTF8.GetString(data, 0, data.Length);
                    // Non-empty input always decodes to at least one character, so index 0 exists
                    // here. A buffer starting with a zero byte, such as the zeroed buffer from
                    // ToByte, is read as an empty message.
                    if (this.strMessage[0] == 0x00)
                        this.strMessage = string.Empty;
                }
                else this.strMessage = string.Empty;
            }
        }

        //Converts the Data structure into an array of bytes
        public byte[] ToByte()
        {
            // Only strMessage is encoded. The command and the unit fields are not sent.
            List<byte> result = new List<byte>();
            
            //Add the rest of the data
            if (strMessage != null)
                result.AddRange(Encoding.UTF8.GetBytes(strMessage));
            else
                return new byte[1024];

            // With no message, a zero-filled buffer of 1024 bytes is returned, which the byte
            // constructor reads back as an empty message.
            return result.ToArray();
        }
        //Enumeration that identifies the command that the user has sent.
        public enum Command
        {
            Login,      //Log into the server
            Logout,     //Logout of the server
            Message,    //Send a text message
            List,       //Get a list
            KeepAlive,  //Check whether the client is connected or not
            Null        //No command
        }
    }
}
