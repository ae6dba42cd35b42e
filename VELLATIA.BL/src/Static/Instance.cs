/*
 * Instance variants with explicit numbers; an unassigned value is ROOT, the zero member.
 */
namespace VELLATIA.BL.Static
{
    public enum Instance
    {
        ROOT = 0,
        B2B = 1,
        B2C = 2,
        B2C_MP = 3,
        B2B_MP = 4,
        B2C_SM = 5,
        B2C_JIVR = 6,
        B2C_GARSALOR = 7
    }
}
