namespace VELLATIA.BL.Interfaces
{
    /// <summary>
    /// Sends the driver's live position over SignalR; it works through its constructor.
    /// </summary>
    public interface ISignalRLocationProvider
    {
    }
}
