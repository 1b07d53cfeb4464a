/*
 * Checks the byte ring buffer. Peek copies without removing and Skip removes. Data placed past the
 * end of the storage reads back whole and in order, and Overflow reports a full buffer once.
 */
namespace Flash_Loader.Tests
{
    public class CycleBufTests
    {
        [Fact]
        public void PeekKeepsTheDataAndSkipConsumesIt()
        {
            var buf = new CycleBuf(8);
            buf.Add(new byte[] { 1, 2, 3 }, 3);
            var data = new byte[8];
            Assert.Equal(3, buf.Peek(data, 8));
            Assert.Equal(new byte[] { 1, 2, 3 }, data[..3]);
            Assert.Equal(3, buf.DataCount);
            Assert.Equal(2, buf.Skip(2));
            Assert.Equal(1, buf.Peek(data, 8));
            Assert.Equal(3, data[0]);
        }

        [Fact]
        public void DataWrappingPastTheEndComesBackWhole()
        {
            var buf = new CycleBuf(4);
            buf.Add(new byte[] { 1, 2, 3 }, 3);
            // Three bytes are added and skipped in a four-byte buffer, so the next three cannot
            // sit in one run up to the end.
            buf.Skip(3);
            buf.Add(new byte[] { 4, 5, 6 }, 3);
            var data = new byte[3];
            Assert.Equal(3, buf.Peek(data, 3));
            Assert.Equal(new byte[] { 4, 5, 6 }, data);
            buf.Clear();
            Assert.Equal(0, buf.DataCount);
            Assert.Equal(0, buf.Peek(data, 3));
        }

        [Fact]
        public void FillingSetsOverflowOnce()
        {
            var buf = new CycleBuf(4);
            buf.Add(new byte[] { 1, 2, 3 }, 3);
            Assert.False(buf.Overflow);
            // The fourth byte fills the four-byte buffer, and filling is what raises the flag.
            buf.Add(new byte[] { 4 }, 1);
            Assert.True(buf.Overflow);
            // Reading Overflow clears it, so the second read returns false.
            Assert.False(buf.Overflow);
        }
    }
}
