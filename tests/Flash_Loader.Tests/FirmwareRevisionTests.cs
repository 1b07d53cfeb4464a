/*
 * Checks how FirmwareRevision is built from reply bytes, from bytes at an offset, or from dotted
 * text. It also checks how a revision formats, tests equality and sorts.
 */
using System;
using System.Collections.Generic;

namespace Flash_Loader.Tests
{
    public class FirmwareRevisionTests
    {
        /// <summary>
        /// Expected to read as Temperature, major 2, minor 05 and language EN, printed as T2.05
        /// 'EN'.
        /// </summary>
        static readonly byte[] Reply = { 0x12, 0x05, (byte)'E', (byte)'N' };

        [Fact]
        public void ReadsTypeVersionAndLanguageFromBytesAndText()
        {
            var fw = new FirmwareRevision(Reply);
            Assert.Equal("T2.05 'EN'", fw.ToString());
            Assert.Equal(DevType.Temperature, fw.Type);
            Assert.Equal("T2.05 'EN'", new FirmwareRevision(new byte[] { 0xFF, 0x12, 0x05, (byte)'E', (byte)'N' }, 1).ToString());
            // Text gives no language, so none is printed; "33.7" is expected as F1.07.
            Assert.Equal("F1.07", new FirmwareRevision("33.7").ToString());
        }

        [Fact]
        public void EqualityTakesTheLanguageIntoAccount()
        {
            Assert.True(new FirmwareRevision(Reply).Equals(new FirmwareRevision(Reply)));
            Assert.Equal(new FirmwareRevision(Reply).GetHashCode(), new FirmwareRevision(Reply).GetHashCode());
            Assert.False(new FirmwareRevision(Reply).Equals(new FirmwareRevision(new byte[] { 0x12, 0x05, (byte)'D', (byte)'E' })));
        }

        [Fact]
        public void SortsByMajorThenMinor()
        {
            // Plain version strings come out with the P prefix of Pressure, the zero type value.
            var list = new List<FirmwareRevision> { new FirmwareRevision("2.1"), new FirmwareRevision("1.9"), new FirmwareRevision("2.0") };
            list.Sort();
            Assert.Equal(new[] { "P1.09", "P2.00", "P2.01" }, list.ConvertAll(f => f.ToString()));
            // CompareTo rejects an argument that is not a FirmwareRevision with ArgumentException.
            Assert.Throws<ArgumentException>(() => new FirmwareRevision().CompareTo("1.0"));
        }
    }
}
