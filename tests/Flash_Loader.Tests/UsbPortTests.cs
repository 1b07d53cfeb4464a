/*
 * Exercises UsbPort against a driver holding two known devices. It covers listing, opening by
 * index, serial number and description, and reading back written bytes. It also covers line
 * settings, error messages, and calls made while closed. xUnit builds a fresh class instance for
 * each test and calls Dispose after it. Closing both ports there keeps one test's open device from
 * blocking the next.
 */
using System;
using System.Collections.Generic;

namespace Flash_Loader.Tests
{
    // The stand-in driver holds FT0001A=Pressure loader and FT0002B=Flow loader (test.runsettings);
    // its state is shared, so these tests stay in one class and run one after another.
    public class UsbPortTests : IDisposable
    {
        readonly UsbPort port = new UsbPort();
        readonly UsbPort other = new UsbPort();

        public void Dispose()
        {
            port.Close();
            other.Close();
        }

        [Fact]
        public void ListsTheAttachedDevices()
        {
            Assert.Equal(2, UsbPort.GetNumberOfDevices());
            Assert.Equal(new[] { "FT0001A", "FT0002B" }, UsbPort.ListDevicesBySerialNo());
            Assert.Equal(new[] { "Pressure loader", "Flow loader" }, UsbPort.ListDevicesByDescription());
        }

        [Fact]
        public void OpensAndClosesByIndexSerialNumberAndDescription()
        {
            ComPort com = port;
            var events = new List<string>();
            com.OnOpen += (sender, e) => events.Add("open");
            com.OnClose += (sender, e) => events.Add("close");
            com.Open(1);
            Assert.True(com.Active);
            com.OpenBySerialNo("FT0001A");
            Assert.True(port.GetComPortNumber(out uint comPort));
            // In this driver setup FT0001A reports COM port 1 and FT0002B reports 2.
            Assert.Equal(1u, comPort);
            com.OpenByDescription("Flow loader");
            Assert.True(port.GetComPortNumber(out comPort));
            Assert.Equal(2u, comPort);
            com.Close();
            Assert.False(com.Active);
            // Only one explicit Close is made, so each reopen of an open port raises a close
            // before its open.
            Assert.Equal(new[] { "open", "close", "open", "close", "open", "close" }, events);
        }

        [Fact]
        public void ReadsBackWhatIsWritten()
        {
            ComPort com = port;
            com.Open(0);
            // Writes 7, 8 and 9 from offset 1, and the driver loops them into the receive queue,
            // so three bytes wait.
            Assert.Equal(3, com.Write(new byte[] { 0, 7, 8, 9 }, 1, 3));
            Assert.Equal(3u, com.GetQueueStatus());
            uint rx = 0, tx = 0, events = 0;
            com.GetStatus(ref rx, ref tx, ref events);
            Assert.Equal(3u, rx);
            var buffer = new byte[5];
            // Read asks for 5 bytes stored from index 2 but gets the 3 queued, leaving the first
            // two slots zero.
            Assert.Equal(3, com.Read(buffer, 2, 5));
            Assert.Equal(new byte[] { 0, 0, 7, 8, 9 }, buffer);
            Assert.Equal(0u, com.GetQueueStatus());
        }

        [Fact]
        public void ConfiguresTheLine()
        {
            port.OpenBySerialNo("FT0002B");
            port.SetBaudRate(115200);
            port.SetTimeouts(500, 500);
            port.FT_SetUSBParameters(4096, 4096);
            port.Write(new byte[] { 1, 2 }, 0, 2);
            // Purging only the receive side drops the two looped-back bytes.
            port.Purge(UsbPort.FT_PURGE_RX);
            Assert.Equal(0u, port.GetQueueStatus());
            port.SetLatencyTimer(5);
            Assert.Equal(5, port.GetLatencyTimer());
            port.Write(new byte[] { 1, 2 }, 0, 2);
            // ResetDevice empties the queue and sets the latency timer back to 16 ms, undoing the
            // earlier 5.
            port.ResetDevice();
            Assert.Equal(0u, port.GetQueueStatus());
            Assert.Equal(16, port.GetLatencyTimer());
            Assert.True(port.GetComPortNumber(out uint comPort));
            Assert.Equal(2u, comPort);
            port.Close();
            // A closed port has no COM port number to report.
            Assert.False(port.GetComPortNumber(out comPort));
        }

        [Fact]
        public void ReportsDriverFailuresAsMessages()
        {
            // Driver status codes reach callers as a plain Exception carrying a text message, and
            // a failed open leaves the port inactive.
            Assert.Equal("Device not found", Assert.Throws<Exception>(() => port.OpenBySerialNo("NOPE")).Message);
            Assert.False(port.Active);
            port.Open(0);
            // A second UsbPort cannot open device 0 while port holds it.
            Assert.Equal("Device not opened", Assert.Throws<Exception>(() => other.Open(0)).Message);
            Assert.Equal("Invalid baud rate", Assert.Throws<Exception>(() => port.SetBaudRate(0)).Message);
            // A latency of 1 ms is rejected, while 5 is accepted in ConfiguresTheLine.
            Assert.Equal("Invalid parameter", Assert.Throws<Exception>(() => port.SetLatencyTimer(1)).Message);
        }

        [Fact]
        public void DoesNothingWhenNotOpen()
        {
            // Write, Read and GetQueueStatus return zero instead of throwing on a port that was
            // never opened.
            Assert.Equal(0, port.Write(new byte[] { 1 }, 0, 1));
            Assert.Equal(0, port.Read(new byte[1], 0, 1));
            Assert.Equal(0u, port.GetQueueStatus());
        }
    }
}
