/*
 * Target platforms with NotSet as zero, so an unassigned value reads as not set.
 */
namespace VELLATIA.BL.Static
{
    public enum MobilePlatform
    {
        NotSet = 0,
        WP8 = 1,
        IPhone = 2,
        Android = 3
    }
}
