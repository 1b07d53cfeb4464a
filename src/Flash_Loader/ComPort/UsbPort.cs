/*
 * Wraps the FTDI D2XX library (FTD2XX.DLL) as a ComPort, so the loader can drive a USB serial
 * adapter with the same open, read, write and configure calls it uses for other ports. Static
 * methods list attached devices by first asking the driver for a count and then fetching each
 * device's serial number or description by index. An instance holds one native handle in ftHandle:
 * the Open variants fill it, Close releases it, and the other instance methods pass it to the
 * matching native function. Any native status other than FT_OK becomes an Exception carrying a
 * localized message from GetStatusString. Most calls made with no open handle return quietly
 * without touching the driver.
 */
using System;
using System.Text;
using System.Runtime.InteropServices;

namespace Flash_Loader
{
    /// <summary>
    /// Call Open, OpenBySerialNo or OpenByDescription before the I/O and settings methods, which
    /// otherwise return 0 or do nothing. Opening again closes the current device first, and Close
    /// may be called when nothing is open.
    /// </summary>
    public class UsbPort : ComPort
    {
        #region Constants
        /// <summary>
        /// Named rates for SetBaudRate; the number is passed to the driver unchanged as bits per
        /// second.
        /// </summary>
        public const UInt32 FT_BAUD_300 = 300;
        public const UInt32 FT_BAUD_600 = 600;
        public const UInt32 FT_BAUD_1200 = 1200;
        public const UInt32 FT_BAUD_2400 = 2400;
        public const UInt32 FT_BAUD_4800 = 4800;
        public const UInt32 FT_BAUD_9600 = 9600;
        public const UInt32 FT_BAUD_14400 = 14400;
        public const UInt32 FT_BAUD_19200 = 19200;
        public const UInt32 FT_BAUD_38400 = 38400;
        public const UInt32 FT_BAUD_57600 = 57600;
        public const UInt32 FT_BAUD_115200 = 115200;
        public const UInt32 FT_BAUD_230400 = 230400;
        public const UInt32 FT_BAUD_460800 = 460800;
        public const UInt32 FT_BAUD_921600 = 921600;

        /// <summary>
        /// Flags for FT_ListDevices. GetNumberOfDevices uses FT_LIST_NUMBER_ONLY, and GetDevice
        /// combines FT_LIST_BY_INDEX with one of the FT_OPEN_BY_* values below, e.g. 0x40000000 | 2
        /// = 0x40000002 to ask for a description.
        /// </summary>
        public const UInt32 FT_LIST_NUMBER_ONLY = 0x80000000;
        public const UInt32 FT_LIST_BY_INDEX = 0x40000000;
        public const UInt32 FT_LIST_ALL = 0x20000000;

        /// <summary>
        /// Chooses which string FT_OpenEx matches and the by-index listing returns: 1 for the
        /// serial number, 2 for the description.
        /// </summary>
        public const UInt32 FT_OPEN_BY_SERIAL_NUMBER = 1;
        public const UInt32 FT_OPEN_BY_DESCRIPTION = 2;

        /// <summary>
        /// Word length, stop-bit and parity codes in the byte form FT_SetDataCharacteristics takes;
        /// the stop-bit values are codes, not counts, so 1.5 stop bits is 1 and 2 stop bits is 2.
        /// </summary>
        public const byte FT_BITS_8 = 8;
        public const byte FT_BITS_7 = 7;
        public const byte FT_BITS_6 = 6;
        public const byte FT_BITS_5 = 5;
        public const byte FT_STOP_BITS_1 = 0;
        public const byte FT_STOP_BITS_1_5 = 1;
        public const byte FT_STOP_BITS_2 = 2;
        public const byte FT_PARITY_NONE = 0;
        public const byte FT_PARITY_ODD = 1;
        public const byte FT_PARITY_EVEN = 2;
        public const byte FT_PARITY_MARK = 3;
        public const byte FT_PARITY_SPACE = 4;

        /// <summary>
        /// Flow-control modes are single bits above the low byte: 0x100, 0x200 and 0x400.
        /// </summary>
        public const UInt16 FT_FLOW_NONE = 0;
        public const UInt16 FT_FLOW_RTS_CTS = 256;
        public const UInt16 FT_FLOW_DTR_DSR = 512;
        public const UInt16 FT_FLOW_XON_XOFF = 1024;

        /// <summary>
        /// Masks for Purge; OR them (1 | 2 = 3) to clear the receive and transmit buffers in one
        /// call.
        /// </summary>
        public const byte FT_PURGE_RX = 1;
        public const byte FT_PURGE_TX = 2;

        public const UInt32 FT_EVENT_RXCHAR = 1;
        public const UInt32 FT_EVENT_MODEM_STATUS = 2;

        #endregion

        #region FTDI Types
        /// <summary>
        /// Status code returned by every native call. Members take consecutive values from 0, so
        /// their order must match the driver's numbering: inserting or reordering a member shifts
        /// every later code, and GetStatusString would then report the wrong error.
        /// </summary>
        enum FT_STATUS
        {
            FT_OK = 0,
            FT_INVALID_HANDLE,
            FT_DEVICE_NOT_FOUND,
            FT_DEVICE_NOT_OPENED,
            FT_IO_ERROR,
            FT_INSUFFICIENT_RESOURCES,
            FT_INVALID_PARAMETER,
            FT_INVALID_BAUD_RATE,
            FT_DEVICE_NOT_OPENED_FOR_ERASE,
            FT_DEVICE_NOT_OPENED_FOR_WRITE,
            FT_FAILED_TO_WRITE_DEVICE,
            FT_EEPROM_READ_FAILED,
            FT_EEPROM_WRITE_FAILED,
            FT_EEPROM_ERASE_FAILED,
            FT_EEPROM_NOT_PRESENT,
            FT_EEPROM_NOT_PROGRAMMED,
            FT_INVALID_ARGS,
            FT_OTHER_ERROR
        };

        #endregion

        #region DLL Wrappers

        /// <summary>
        /// Overload whose first argument is a pointer; GetNumberOfDevices passes the address of a
        /// local so the driver can write the device count into it.
        /// </summary>
        [DllImport("FTD2XX.DLL")]
        unsafe static extern FT_STATUS FT_ListDevices
        (
            void* pvArg1,
            void* pvArg2,
            UInt32 dwFlags
        );
        
        /// <summary>
        /// Same entry point with the first argument passed by value. With FT_LIST_BY_INDEX the
        /// driver reads it as the device index and writes the string into the buffer at pvArg2.
        /// </summary>
        [DllImport("FTD2XX.DLL")]
        unsafe static extern FT_STATUS FT_ListDevices
        (
            UInt32 pvArg1,
            void* pvArg2,
            UInt32 dwFlags
        );

        [DllImport("FTD2XX.DLL")]
        static extern FT_STATUS FT_Open
        (
            UInt32 uiPort,
            ref UInt32 ftHandle
        );

        /// <summary>
        /// pvArg1 must point to a NUL-terminated ASCII string, read as a serial number or a
        /// description according to dwFlags.
        /// </summary>
        [DllImport("FTD2XX.DLL")]
        unsafe static extern FT_STATUS FT_OpenEx
        (
            void* pvArg1,
            UInt32 dwFlags,
            ref UInt32 ftHandle
        );

        [DllImport("FTD2XX.DLL")]
        static extern FT_STATUS FT_Close
        (
            UInt32 ftHandle
        );

        [DllImport("FTD2XX.DLL")]
        unsafe static extern FT_STATUS FT_Read
        (
            UInt32 ftHandle,
            void* lpBuffer,
            UInt32 dwBytesToRead,
            ref UInt32 lpdwBytesReturned
        );

        [DllImport("FTD2XX.DLL")]
        unsafe static extern FT_STATUS FT_Write
        (
            UInt32 ftHandle,
            void* lpBuffer,
            UInt32 dwBytesToWrite,
            ref UInt32 lpdwBytesWritten
        );

        [DllImport("FTD2XX.DLL")]
        static extern FT_STATUS FT_SetBaudRate
        (
            UInt32 ftHandle,
            UInt32 dwBaudRate
        );

        [DllImport("FTD2XX.DLL")]
        static extern FT_STATUS FT_SetDataCharacteristics
        (
            UInt32 ftHandle,
            byte uWordLength,
            byte uStopBits,
            byte uParity
        );

        [DllImport("FTD2XX.DLL")]
        static extern FT_STATUS FT_SetFlowControl
        (
            UInt32 ftHandle,
            char usFlowControl,
            byte uXon,
            byte uXoff
        );

        [DllImport("FTD2XX.DLL")]
        static extern FT_STATUS FT_SetDtr
        (
            UInt32 ftHandle
        );

        [DllImport("FTD2XX.DLL")]
        static extern FT_STATUS FT_ClrDtr
        (
            UInt32 ftHandle
        );

        [DllImport("FTD2XX.DLL")]
        static extern FT_STATUS FT_SetRts
        (
            UInt32 ftHandle
        );

        [DllImport("FTD2XX.DLL")]
        static extern FT_STATUS FT_ClrRts
        (
            UInt32 ftHandle
        );

        [DllImport("FTD2XX.DLL")]
        static extern FT_STATUS FT_GetModemStatus
        (
            UInt32 ftHandle,
            ref UInt32 lpdwModemStatus
        );

        [DllImport("FTD2XX.DLL")]
        static extern FT_STATUS FT_SetChars
        (
            UInt32 ftHandle,
            byte uEventCh,
            byte uEventChEn,
            byte uErrorCh,
            byte uErrorChEn
        );

        [DllImport("FTD2XX.DLL")]
        static extern FT_STATUS FT_Purge
        (
            UInt32 ftHandle,
            UInt32 dwMask
        );

        [DllImport("FTD2XX.DLL")]
        static extern FT_STATUS FT_SetTimeouts
        (
            UInt32 ftHandle,
            UInt32 dwReadTimeout,
            UInt32 dwWriteTimeout
        );

        [DllImport("FTD2XX.DLL")]
        static extern FT_STATUS FT_GetQueueStatus
        (
            UInt32 ftHandle,
            ref UInt32 lpdwAmountInRxQueue
        );

        [DllImport("FTD2XX.DLL")]
        static extern FT_STATUS FT_SetBreakOn
        (
            UInt32 ftHandle
        );

        [DllImport("FTD2XX.DLL")]
        static extern FT_STATUS FT_SetBreakOff
        (
            UInt32 ftHandle
        );

        [DllImport("FTD2XX.DLL")]
        static extern FT_STATUS FT_GetStatus
        (
            UInt32 ftHandle,
            ref UInt32 lpdwAmountInRxQueue,
            ref UInt32 lpdwAmountInTxQueue,
            ref UInt32 lpdwEventStatus
        );

        [DllImport("FTD2XX.DLL")]
        unsafe static extern FT_STATUS FT_SetEventNotification
        (
            UInt32 ftHandle,
            UInt32 dwEventMask,
            void* pvArg
        );

        [DllImport("FTD2XX.DLL")]
        static extern FT_STATUS FT_ResetDevice
        (
            UInt32 ftHandle
        );

        [DllImport("FTD2XX.DLL")]
        static extern FT_STATUS FT_SetDivisor
        (
            UInt32 ftHandle,
            char usDivisor
        );

        [DllImport("FTD2XX.DLL")]
        static extern FT_STATUS FT_GetLatencyTimer
        (
            UInt32 ftHandle,
            ref byte pucTimer
        );

        [DllImport("FTD2XX.DLL")]
        static extern FT_STATUS FT_SetLatencyTimer
        (
            UInt32 ftHandle,
            byte ucTimer
        );

        [DllImport("FTD2XX.DLL")]
        static extern FT_STATUS FT_GetBitMode
        (
            UInt32 ftHandle,
            ref byte pucMode
        );

        [DllImport("FTD2XX.DLL")]
        static extern FT_STATUS FT_SetBitMode
        (
            UInt32 ftHandle,
            byte ucMask,
            byte ucEnable
        );

        [DllImport("FTD2XX.DLL")]
        static extern FT_STATUS FT_SetUSBParameters
        (
            UInt32 ftHandle,
            UInt32 dwInTransferSize,
            UInt32 dwOutTransferSize
        );

        [DllImport("FTD2XX.DLL")]
        static extern FT_STATUS FT_GetComPortNumber
        (
            UInt32 ftHandle,
            ref UInt32 lplComPortNumber
        );

        #endregion

        #region Private Data Members

        /// <summary>
        /// Native device handle; 0 means no device is open. It is unsigned, so the "&gt; 0" and
        /// "&lt;= 0" tests below are simply non-zero and zero checks, and Active reports the same
        /// condition.
        /// </summary>
        private UInt32 ftHandle = 0;

        #endregion

        #region Private Methods

        /// <summary>
        /// Turns a status into a localized message for exception text; FT_OTHER_ERROR and any value
        /// outside the enum fall to UnknownError.
        /// </summary>
        private static string GetStatusString(FT_STATUS status)
        {
            switch (status)
            {
                case FT_STATUS.FT_OK:
                    return StringsRes.Strings.OK;
                case FT_STATUS.FT_INVALID_HANDLE:
                    return StringsRes.Strings.InvalidHandle;
                case FT_STATUS.FT_DEVICE_NOT_FOUND:
                    return StringsRes.Strings.DeviceNotFound;
                case FT_STATUS.FT_DEVICE_NOT_OPENED:
                    return StringsRes.Strings.DeviceNotOpened;
                case FT_STATUS.FT_IO_ERROR:
                    return StringsRes.Strings.IOerror;
                case FT_STATUS.FT_INSUFFICIENT_RESOURCES:
                    return StringsRes.Strings.InsufficientResources;
                case FT_STATUS.FT_INVALID_PARAMETER:
                    return StringsRes.Strings.InvalidParameter;
                case FT_STATUS.FT_INVALID_BAUD_RATE:
                    return StringsRes.Strings.InvalidBaudRate;
                case FT_STATUS.FT_DEVICE_NOT_OPENED_FOR_ERASE:
                    return StringsRes.Strings.DeviceNotOpenedForErase;
                case FT_STATUS.FT_DEVICE_NOT_OPENED_FOR_WRITE:
                    return StringsRes.Strings.DeviceNotOpenedForWrite;
                case FT_STATUS.FT_FAILED_TO_WRITE_DEVICE:
                    return StringsRes.Strings.FailedToWriteDevice;
                case FT_STATUS.FT_EEPROM_READ_FAILED:
                    return StringsRes.Strings.EEPROMReadFailed;
                case FT_STATUS.FT_EEPROM_WRITE_FAILED:
                    return StringsRes.Strings.EEPROMWriteFailed;
                case FT_STATUS.FT_EEPROM_ERASE_FAILED:
                    return StringsRes.Strings.EEPROMEraseFailed;
                case FT_STATUS.FT_EEPROM_NOT_PRESENT:
                    return StringsRes.Strings.EEPROMNotPresent;
                case FT_STATUS.FT_EEPROM_NOT_PROGRAMMED:
                    return StringsRes.Strings.EEPROMNotProgrammed;
                case FT_STATUS.FT_INVALID_ARGS:
                    return StringsRes.Strings.InvalidArguments;
                default:
                    return StringsRes.Strings.UnknownError;
            }
        }

        /// <summary>
        /// Fetches one device's string by index into a zeroed 64-byte buffer that stays pinned
        /// while the driver writes to it. The whole buffer is decoded as ASCII and the trailing
        /// NULs are trimmed, so a driver writing "ABC" and its terminator yields "ABC", not a
        /// 64-character string.
        /// </summary>
        private static unsafe string GetDevice(int index, uint flags)
        {
            var buff = new byte[64];
            FT_STATUS status;
            fixed (byte* ptr = buff)
            {
                if ((status = FT_ListDevices((uint)index, ptr, flags)) != FT_STATUS.FT_OK)
                    throw new Exception(GetStatusString(status));
                return Encoding.ASCII.GetString(buff, 0, buff.Length).TrimEnd('\0');
            }
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Asks only for the count; FT_LIST_NUMBER_ONLY is used with a null second argument.
        /// Returns 0 when no adapters are attached and throws on a driver error.
        /// </summary>
        public static unsafe int GetNumberOfDevices()
        {
            uint res;
            FT_STATUS status;
            if ((status = FT_ListDevices(&res, null, FT_LIST_NUMBER_ONLY)) != FT_STATUS.FT_OK)
                throw new Exception(GetStatusString(status));
            return (int)res;
        }

        /// <summary>
        /// Indices run from 0 to count-1, the zero-based index the driver also takes in FT_Open.
        /// With no devices the result is an empty array and no further native call is made.
        /// </summary>
        public static string[] ListDevicesBySerialNo()
        {
            int count = GetNumberOfDevices();
            var res = new string[count];
            for (int i = 0; i < count; i++)
                res[i] = GetDevice(i, FT_LIST_BY_INDEX | FT_OPEN_BY_SERIAL_NUMBER);
            return res;
        }

        /// <summary>
        /// Same loop as ListDevicesBySerialNo but requests each description; an entry's position is
        /// the index that was passed to GetDevice.
        /// </summary>
        public static string[] ListDevicesByDescription()
        {
            int count = GetNumberOfDevices();
            var res = new string[count];
            for (int i = 0; i < count; i++)
                res[i] = GetDevice(i, FT_LIST_BY_INDEX | FT_OPEN_BY_DESCRIPTION);
            return res;
        }

        #endregion

        #region ComPort Implementation

        /// <summary>
        /// Any open handle is closed first so it is not leaked. On failure ftHandle is reset to 0,
        /// so the port reads as inactive even if the driver wrote into it. OnOpen fires only after
        /// success.
        /// </summary>
        public override void Open(int iDevice)
        {
            if (ftHandle > 0)
                Close();
            FT_STATUS status;
            if ((status = FT_Open((UInt32)iDevice, ref ftHandle)) != FT_STATUS.FT_OK)
            {
                ftHandle = 0;
                throw new Exception(GetStatusString(status));
            }
            if (OnOpen != null)
                OnOpen(this, null);
        }

        public override unsafe void OpenBySerialNo(string devSerial)
        {
            if (ftHandle > 0)
                Close();
            FT_STATUS status;
            // The appended "\0" gives the native side the terminator it needs. Characters outside
            // ASCII are encoded as '?', so such a serial cannot match. The fixed block keeps the
            // array in place while the driver reads it.
            fixed (byte* ptr = Encoding.ASCII.GetBytes(devSerial + "\0"))
            {
                if ((status = FT_OpenEx(ptr, FT_OPEN_BY_SERIAL_NUMBER, ref ftHandle)) != FT_STATUS.FT_OK)
                {
                    ftHandle = 0;
                    throw new Exception(GetStatusString(status));
                }
            }
            if (OnOpen != null)
                OnOpen(this, null);
        }

        /// <summary>
        /// Same sequence as OpenBySerialNo, matching on the device description instead.
        /// </summary>
        public override unsafe void OpenByDescription(string devDescription)
        {
            if (ftHandle > 0)
                Close();
            FT_STATUS status;
            fixed (byte* ptr = Encoding.ASCII.GetBytes(devDescription + "\0"))
            {
                if ((status = FT_OpenEx(ptr, FT_OPEN_BY_DESCRIPTION, ref ftHandle)) != FT_STATUS.FT_OK)
                {
                    ftHandle = 0;
                    throw new Exception(GetStatusString(status));
                }
            }
            if (OnOpen != null)
                OnOpen(this, null);
        }

        /// <summary>
        /// Does nothing when no device is open, so a second call is harmless.
        /// </summary>
        public override void Close()
        {
            if (ftHandle > 0)
            {
                FT_STATUS status = FT_Close(ftHandle);
                // The handle is cleared before the status is checked, so even a failed close
                // leaves the port inactive and a later Open will not try to close it again.
                // OnClose is raised only when the driver reports success.
                ftHandle = 0;
                if (status != FT_STATUS.FT_OK)
                    throw new Exception(GetStatusString(status));
                if (OnClose != null)
                    OnClose(this, null);
            }
        }

        /// <summary>
        /// Returns 0 without reading when no device is open. The pinned pointer is advanced by
        /// offset and the driver writes up to count bytes there, so offset + count must not exceed
        /// buffer.Length. The result is the byte count the driver reports, not count, so callers
        /// must check it.
        /// </summary>
        public override unsafe int Read(byte[] buffer, int offset, int count)
        {
            if (ftHandle <= 0)
                return 0;
            FT_STATUS status;
            uint ret = 0;
            fixed (byte* ptr = buffer)
            {
                if ((status = FT_Read(ftHandle, ptr + offset, (uint) count, ref ret)) != FT_STATUS.FT_OK)
                    throw new Exception(GetStatusString(status));
            }
            return (int)ret;
        }

        /// <summary>
        /// Mirrors Read: it pins buffer, hands the driver count bytes starting at buffer[offset],
        /// and returns the number the driver reports as written rather than count.
        /// </summary>
        public override unsafe int Write(byte[] buffer, int offset, int count)
        {
            if (ftHandle <= 0)
                return 0;
            FT_STATUS status;
            uint ret = 0;
            fixed (byte* ptr = buffer)
            {
                if ((status = FT_Write(ftHandle, ptr + offset, (uint) count, ref ret)) != FT_STATUS.FT_OK)
                    throw new Exception(GetStatusString(status));
            }
            return (int) ret;
        }

        /// <summary>
        /// Quietly skipped with no open device; a driver failure throws like the other calls.
        /// </summary>
        public override void ResetDevice()
        {
            if (ftHandle <= 0)
                return;
            FT_STATUS status;
            if ((status = FT_ResetDevice(ftHandle)) != FT_STATUS.FT_OK)
                throw new Exception(GetStatusString(status));
        }

        /// <summary>
        /// The int is cast straight to uint, so a negative value wraps to a very large unsigned
        /// rate before it reaches the driver.
        /// </summary>
        public override void SetBaudRate(int baudRate)
        {
            if (ftHandle <= 0)
                return;
            FT_STATUS status;
            if ((status = FT_SetBaudRate(ftHandle, (uint) baudRate)) != FT_STATUS.FT_OK)
                throw new Exception(GetStatusString(status));
        }

        /// <summary>
        /// mask takes FT_PURGE_RX, FT_PURGE_TX, or both ORed together.
        /// </summary>
        public override void Purge(UInt32 mask)
        {
            if (ftHandle <= 0)
                return;
            FT_STATUS status;
            if ((status = FT_Purge(ftHandle, mask)) != FT_STATUS.FT_OK)
                throw new Exception(GetStatusString(status));
        }

        /// <summary>
        /// Both values go to the driver in milliseconds and bound how long Read and Write may
        /// block.
        /// </summary>
        public override void SetTimeouts(uint readTimeout, uint writeTimeout)
        {
            if (ftHandle <= 0)
                return;
            FT_STATUS status;
            if ((status = FT_SetTimeouts(ftHandle, readTimeout, writeTimeout)) != FT_STATUS.FT_OK)
                throw new Exception(GetStatusString(status));
        }

        /// <summary>
        /// With no open device the ref arguments are left exactly as the caller passed them, so
        /// callers should initialise them.
        /// </summary>
        public override void GetStatus(ref uint amountInRxQueue, ref uint amountInTxQueue, ref uint eventStatus)
        {
            if (ftHandle <= 0)
                return;
            FT_STATUS status;
            if ((status = FT_GetStatus(ftHandle, ref amountInRxQueue, ref amountInTxQueue, ref eventStatus)) != FT_STATUS.FT_OK)
                throw new Exception(GetStatusString(status));
        }

        /// <summary>
        /// Bytes waiting in the receive queue. The result is 0 both when the queue is empty and
        /// when no device is open, so 0 alone does not show that the port is active.
        /// </summary>
        public override uint GetQueueStatus()
        {
            if (ftHandle <= 0)
                return 0;
            uint actual = 0;
            FT_STATUS status;
            if ((status = FT_GetQueueStatus(ftHandle, ref actual)) != FT_STATUS.FT_OK)
                throw new Exception(GetStatusString(status));
            return actual;
        }

        /// <summary>
        /// A return of 0 with no open device cannot be told apart from a driver value of 0; check
        /// Active first.
        /// </summary>
        public byte GetLatencyTimer()
        {
            if (ftHandle <= 0)
                return 0;
            byte actual = 0;
            FT_STATUS status;
            if ((status = FT_GetLatencyTimer(ftHandle, ref actual)) != FT_STATUS.FT_OK)
                throw new Exception(GetStatusString(status));
            return actual;
        }

        public void SetLatencyTimer(byte value)
        {
            if (ftHandle <= 0)
                return;
            FT_STATUS status;
            if ((status = FT_SetLatencyTimer(ftHandle, value)) != FT_STATUS.FT_OK)
                throw new Exception(GetStatusString(status));
        }

        /// <summary>
        /// Shares its name with the native import, but that import takes three arguments, so the
        /// call inside resolves to the DLL function rather than to this method.
        /// </summary>
        public void FT_SetUSBParameters(uint inTransferSize, uint outTransferSize)
        {
            if (ftHandle <= 0)
                return;
            FT_STATUS status;
            if ((status = FT_SetUSBParameters(ftHandle, inTransferSize, outTransferSize)) != FT_STATUS.FT_OK)
                throw new Exception(GetStatusString(status));
        }

        #endregion

        #region ComPort Properties

        /// <summary>
        /// True while a native handle is held, that is, between a successful Open call and the next
        /// Close.
        /// </summary>
        public override bool Active
        {
            get { return ftHandle > 0; }
        }

        /// <summary>
        /// Unlike the other instance methods, this one does not test ftHandle first. comPort is
        /// preset to uint.MaxValue as a marker: false is returned if the call fails or the value
        /// still equals the marker, so true means the driver supplied a port number.
        /// </summary>
        public bool GetComPortNumber(out uint comPort)
        {
            comPort = uint.MaxValue;
            if (FT_GetComPortNumber(ftHandle, ref comPort) == FT_STATUS.FT_OK)
            {
                if (comPort == uint.MaxValue)
                    return false;
                return true;
            }
            return false;
        }

        #endregion

        #region ComPort Delegates

        /// <summary>
        /// Both are raised with null event args: OnOpen after any Open variant succeeds, OnClose
        /// after a successful Close.
        /// </summary>
        public override event EventHandler OnOpen;
        public override event EventHandler OnClose;

        #endregion
    }
}
