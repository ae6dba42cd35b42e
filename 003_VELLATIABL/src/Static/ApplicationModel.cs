namespace VELLATIA.BL.Static
{
    /// <summary>
    /// Business model of the app; Unset is 0 and means not chosen.
    /// </summary>
    public enum ApplicationModel
    {
        Unset = 0,
        B2B = 1,
        B2C = 2
    }
}
