/*
 * Two driver-statistics styles; an unassigned value is Unified, the zero member.
 */
namespace VELLATIA.BL.Static
{
    public enum DriverStatsModel
    {
        Unified = 0,
        Classic = 1
    }
}
