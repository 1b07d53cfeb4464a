/*
 * Lists the attached devices by serial number and description, then opens one, chosen by the
 * serial number in the first argument or else by index 0. It sets the baud rate, timeouts and
 * latency timer, and purges both queues. It then sends the remaining arguments as hex bytes and
 * prints the reply. The port is opened, configured and read through its ComPort view. The latency
 * and COM number calls use the UsbPort reference. Any exception prints its message and makes the
 * exit code 1.
 */
using System;
using System.Linq;
using Flash_Loader;

namespace UsbPortExample
{
    // Usage: UsbPortExample [serial number [request bytes in hex ...]]
    static class Program
    {
        static int Main(string[] args)
        {
            var usb = new UsbPort();
            ComPort port = usb;
            try
            {
                string[] serials = UsbPort.ListDevicesBySerialNo();
                string[] descriptions = UsbPort.ListDevicesByDescription();
                Console.WriteLine(UsbPort.GetNumberOfDevices() + " device(s) attached");
                // Index i pairs a serial number with a description, so both lists are taken to be
                // in the same device order.
                for (int i = 0; i < serials.Length; i++)
                    Console.WriteLine("  " + serials[i] + ": " + descriptions[i]);

                port.OnOpen += (sender, e) => Console.WriteLine("Port opened");
                port.OnClose += (sender, e) => Console.WriteLine("Port closed");
                if (args.Length > 0)
                    port.OpenBySerialNo(args[0]);
                else
                    port.Open(0);

                port.SetBaudRate(115200);
                port.SetTimeouts(500, 500);
                port.Purge(UsbPort.FT_PURGE_RX | UsbPort.FT_PURGE_TX);
                usb.SetLatencyTimer(2);
                Console.WriteLine("Latency timer: " + usb.GetLatencyTimer() + " ms");
                if (usb.GetComPortNumber(out uint comPort))
                    Console.WriteLine("COM port: " + comPort);

                // Example: arguments FT0001A 01 ff give the request {0x01, 0xFF}. With only a
                // serial number, an empty request is written.
                byte[] request = args.Skip(1).Select(s => Convert.ToByte(s, 16)).ToArray();
                port.Write(request, 0, request.Length);
                var reply = new byte[64];
                int count = port.Read(reply, 0, reply.Length);
                Console.WriteLine("Reply: " + BitConverter.ToString(reply, 0, count).Replace('-', ' '));
                // Four bytes are what the tests' reply holds: a type and major byte, a minor byte
                // and two language characters.
                if (count >= 4)
                    Console.WriteLine("Firmware revision: " + new FirmwareRevision(reply));

                port.Close();
                return 0;
            }
            catch (Exception ex)
            {
                Console.Error.WriteLine(ex.Message);
                return 1;
            }
        }
    }
}
