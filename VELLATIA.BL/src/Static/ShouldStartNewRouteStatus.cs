/*
 * Three-state answer where NotSet is zero and the default, so unlike a bool it is distinct from
 * Yes and No.
 */
namespace VELLATIA.BL.Static
{
    public enum ShouldStartNewRouteStatus
    {
        NotSet = 0,
        Yes = 1,
        No = 2
    }
}
