/*
 * Checks how Data decodes a received buffer: ALIVE and MEASURE datagrams split into their
 * semicolon-separated fields, and any other text is kept whole as a message.
 */
using System.Text;
using TSCAN_Manager;
using Xunit;

namespace TSCAN_Manager.Tests
{
    public class DataTests
    {
        /// <summary>
        /// Wi_Fi_Server.OnReceive hands Data its whole zero-filled 1024-byte receive buffer.
        /// </summary>
        private static Data Receive(string datagram)
        {
            byte[] buffer = new byte[1024];
            // The text goes at the start and the rest stays zero; CopyTo throws if the encoded
            // text is longer than 1024 bytes.
            Encoding.UTF8.GetBytes(datagram).CopyTo(buffer, 0);
            return new Data(buffer);
        }

        [Fact]
        public void AliveDatagramDecodesToKeepAliveWithItsFields()
        {
            // After the command come model, serial number, hardware and firmware release,
            // device_p_n, status, environment temperature and battery level.
            Data data = Receive("ALIVE;T-SCAN;SN0001;02;01.05;PN-77;00004000;25.5;7.9;");

            Assert.Equal(Data.Command.KeepAlive, data.cmdCommand);
            Assert.Equal("T-SCAN", data.modelName);
            Assert.Equal("SN0001", data.serialNumber);
            Assert.Equal("02", data.hwRelease);
            Assert.Equal("01.05", data.fwRelease);
            Assert.Equal("PN-77", data.device_p_n);
            Assert.Equal("00004000", data.status);
            Assert.Equal("25.5", data.environmentT);
            Assert.Equal("7.9", data.batteryLvl);
            // ALIVE carries no measurement, so both measurement fields stay null.
            Assert.Null(data.temperature);
            Assert.Null(data.tempstatus);
        }

        [Fact]
        public void MeasureDatagramAlsoCarriesTemperatureAndStatus()
        {
            Data data = Receive("MEASURE;T-SCAN;SN0001;02;01.05;PN-77;00000000;25.5;7.9;36.6;1;0;");

            // MEASURE decodes to the same KeepAlive command, with two more fields after the
            // battery level; the final 0 is not checked.
            Assert.Equal(Data.Command.KeepAlive, data.cmdCommand);
            Assert.Equal("SN0001", data.serialNumber);
            Assert.Equal("7.9", data.batteryLvl);
            Assert.Equal("36.6", data.temperature);
            Assert.Equal("1", data.tempstatus);
        }

        [Fact]
        public void OtherTextIsAMessageAndAnEmptyBufferAnEmptyMessage()
        {
            Data reply = Receive("RESP+SERIAL=\"SN0001\"\r\n");
            Data empty = new Data(new byte[1024]);

            Assert.Equal(Data.Command.Message, reply.cmdCommand);
            // The reply is compared after trimming zero characters, while the all-zero buffer
            // yields an empty message without any trimming.
            Assert.Equal("RESP+SERIAL=\"SN0001\"\r\n", reply.strMessage.TrimEnd('\0'));
            Assert.Equal(Data.Command.Message, empty.cmdCommand);
            Assert.Equal(string.Empty, empty.strMessage);
        }
    }
}
