/*
 * On is zero, so an unassigned FunctionalityState reads as On, not Off.
 */
namespace VELLATIA.BL.Static
{
    public enum FunctionalityState
    {
        On = 0,
        Off = 1
    }
}
