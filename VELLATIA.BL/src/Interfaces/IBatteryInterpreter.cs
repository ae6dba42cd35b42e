/*
 * Declares start and stop calls for collecting battery data.
 */
namespace VELLATIA.BL.Interfaces
{
    public interface IBatteryInterpreter
    {
        void StartCollecting();
        void StopCollecting();
    }
}
