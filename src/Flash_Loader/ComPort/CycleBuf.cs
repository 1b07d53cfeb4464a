/*
 * Keeps bytes in a fixed-size ring. Add writes and wraps writeIndex, and Peek copies from
 * readIndex without consuming. Skip then advances readIndex past what the caller handled, so peek
 * first and skip after parsing.
 */
using System;

namespace Flash_Loader
{
    class CycleBuf
    {
        private byte[] buf;
        private int readIndex = 0;
        private int writeIndex = 0;
        private int dataCount = 0;
        private bool overflow = false;

        public CycleBuf(int size)
        {
            buf = new byte[size];
        }

        public unsafe void Add(byte[] data, int size)
        {
            fixed (byte* bufP = buf)
            {
                for (int i=0 ; i<size ; i++)
                {
                    bufP[writeIndex++] = data[i];
                    writeIndex %= buf.Length;
                    dataCount++;
                    // A write that lands on the read position means the ring has wrapped over
                    // unread bytes; the flag stays set until Overflow is read.
                    if (writeIndex == readIndex)
                    {
                        overflow = true;
                    }
                }
            }
        }

        public unsafe int Peek(byte[] data, int size)
        {
            int peekCount = 0;
            int tempReadIdx = readIndex;
            // Clamps to the caller's array and to unread bytes, so asking for 10 with 4 stored
            // copies 4.
            size = Math.Min(size, data.Length);
            size = Math.Min(size, dataCount);
            fixed (byte* bufP = buf)
            {
                for (int i=0 ; i<size ; i++)
                {
                    data[i] = bufP[tempReadIdx++];
                    tempReadIdx %= buf.Length;
                    peekCount++;
                }
            }
            return peekCount;
        }

        public int Skip(int size)
        {
            int skipCount = Math.Min(size, dataCount);
            readIndex += skipCount;
            readIndex %= buf.Length;
            dataCount -= skipCount;
            return skipCount;
        }

        public void Clear()
        {
            // Discards unread bytes by moving the read position to the write position; the array
            // itself is untouched.
            readIndex = writeIndex;
            readIndex %= buf.Length;
            dataCount = 0;
        }

        public bool Overflow
        {
            get
            {
                // Reading clears the flag, so each overflow is reported once.
                if (overflow)
                {
                    overflow = false;
                    return true;
                }
                return false;
            }
        }

        public int DataCount
        {
            get {return dataCount;}
        }
    }
}
