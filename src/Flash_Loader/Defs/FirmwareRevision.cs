/*
 * Holds a firmware revision: a device type and major number packed in one byte, a minor number and
 * a two-byte language tag, built from raw bytes or text such as "19.4". Revisions sort by major
 * then minor, print as a type letter plus version, and are Equal only when all fields match.
 */
using System;
using System.Text;

namespace Flash_Loader
{
    public class FirmwareRevision : IComparable
    {
        DevType type;
        byte major;
        byte minor;
        byte[] LangId = new byte[2];        // Firmware language identification.

        public FirmwareRevision()
        {
            type = DevType.Pressure;
            major = 0;
            minor = 0;
        }

        public FirmwareRevision(byte[] buf)
        {
            // High nibble gives the type and low nibble the major, so 0x13 yields type value 0x10
            // and major 3; bytes 2 and 3 are the tag.
            type  = (DevType)(buf[0] & 0xF0);
            major = (byte)(buf[0] & 0x0F);
            minor = buf[1];
            LangId[0] = buf[2];
            LangId[1] = buf[3];
        }


        public FirmwareRevision(byte[] buf, int offset)
        {
            type = (DevType)(buf[offset] & 0xF0);
            major = (byte)(buf[offset] & 0x0F);
            minor = buf[1+offset];
            LangId[0] = buf[2+offset];
            LangId[1] = buf[3+offset];
        }


        public FirmwareRevision(string text)
        {
            if (text != null)
            {
                char[] seperator = {'.'};
                string[] s = text.Trim().Split(seperator);
                // The first number packs type and major like the first raw byte: "19.4" gives
                // 0x13, so type 0x10, major 3, minor 4. The tag stays zero, and null text leaves
                // every field at its default.
                byte temp = Byte.Parse(s[0]);
                type = (DevType)(temp & 0xF0);
                major = (byte)(temp & 0x0F);
                minor = Byte.Parse(s[1]);
            }
        }


        public override bool Equals(object obj)
        {
            if ((obj == null) || (this.GetType() != obj.GetType()))
            {
                return(false);
            }
            FirmwareRevision temp = (FirmwareRevision)obj;
            return ((type == temp.type) && (major == temp.major) && (minor == temp.minor) && 
                    (LangId[0] == temp.LangId[0]) && (LangId[1] == temp.LangId[1]));
        }


        // For sorting, IComparable
        public int CompareTo(object obj)
        {
            if (obj is FirmwareRevision)
            {
                FirmwareRevision compareFw = (FirmwareRevision)obj;
                // Type and tag are ignored, so two revisions can order as 0 yet not be Equal; with
                // equal majors the minor difference is returned, e.g. 5 against 2 gives 3.
                if (major > compareFw.major)
                    return(1);
                if (major < compareFw.major)
                    return(-1);
                return(minor - compareFw.minor);
            }
            else
            {
                throw new ArgumentException("Object is not FirmwareRevision");
            }
        }


        string DevTypeName()
        {
            switch (type)
            {
                case DevType.Pressure: return "P";
                case DevType.Temperature: return "T";
                case DevType.Flow: return "F";
            }
            return "?";
        }


        public override string ToString()
        {
            // The tag is shown only when both bytes are non-zero; minor is padded to two digits,
            // so Pressure major 3 minor 5 prints "P3.05".
            if ((LangId[0] > 0) && (LangId[1] > 0))
                return (DevTypeName() + major.ToString() + "." + minor.ToString("#00") + " '" + System.Text.Encoding.ASCII.GetString(LangId) + "'");
            else
                return (DevTypeName() + major.ToString() + "." + minor.ToString("#00"));
        }


        public override int GetHashCode()
        {
            // Hashes the five fields that Equals compares, so equal revisions hash alike.
            return type.GetHashCode() + major.GetHashCode() + minor.GetHashCode() + LangId[0].GetHashCode() + (LangId[1].GetHashCode() << 8);
        }

        public DevType Type 
        { 
            get {return type;}
        }

        public Byte Major
        {
            get { return major; }
        }

        public Byte Minor
        {
            get { return minor; }
        }
    }
}
