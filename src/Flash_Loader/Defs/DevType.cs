/*
 * Device kinds whose codes step by 0x10, leaving the low four bits clear.
 */
namespace Flash_Loader
{
    public enum DevType
    {
        Pressure = 0x00,
        Temperature = 0x10,
        Flow = 0x20
    }
}
