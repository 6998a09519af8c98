/*
 * Device families a connected device can be classed as, including Unknown.
 */
namespace ZenvaRio
{
    public enum DeviceCategory
    {
        WeDo,
        Duplo,
        System,
        Technic,
        Mindstorms,
        Unknown,
    }
}
