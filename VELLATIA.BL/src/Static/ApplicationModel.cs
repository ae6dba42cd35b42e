/*
 * Application modes with explicit values; default(ApplicationModel) is Unset, the zero member, so
 * an unassigned value reads as unset.
 */
namespace VELLATIA.BL.Static
{
    public enum ApplicationModel
    {
        Unset = 0,
        B2B = 1,
        B2C = 2,
        MCM = 3,
        Mcit = 4,
        Research = 5,
        Delivery = 6,
        OnlineEngineerTool = 7,
        Stand_Alone = 8,
        TalteRo = 9
    }
}
