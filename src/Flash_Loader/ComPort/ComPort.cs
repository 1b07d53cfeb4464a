/*
 * Declares the abstract port that a concrete device driver implements: opening by index, serial
 * number or description, byte reads and writes, and control of baud rate, timeouts, purging and
 * queue status, with open and close events.
 */
using System;

namespace Flash_Loader

{
    public abstract class ComPort
    {
        public virtual event EventHandler OnOpen;
        public virtual event EventHandler OnClose;

        public abstract void Open(int iDevice);
        public abstract void OpenBySerialNo(string devSerial);
        public abstract void OpenByDescription(string devDescription);
        public abstract void Close();
        public abstract int Read(Byte[] buffer, int offset, int count);
        public abstract int Write(Byte[] buffer, int offset, int count);
        public abstract void ResetDevice();
        public abstract void SetBaudRate(int baudRate);
        public abstract void Purge(UInt32 mask);
        public abstract void SetTimeouts(uint readTimeout, uint writeTimeout);
        /// <summary>
        /// Returns three counts through ref arguments, so callers supply the variables that receive
        /// them.
        /// </summary>
        public abstract void GetStatus(ref uint amountInRxQueue, ref uint amountInTxQueue, ref uint eventStatus);
        public abstract uint GetQueueStatus();
        public abstract bool Active { get; }
    }
}
