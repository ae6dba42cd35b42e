/*
 * Declares a per-route averages feed: StartForNewRoute or ContinueForRoute opens a route, and the
 * Update overloads take OBD, fuel-consumption and GPS readings.
 */
using VELLATIA.Models;
using System.Threading.Tasks;

namespace VELLATIA.BL.Interfaces
{
    public interface IDriverAveragesProvider
    {
        void StartForNewRoute();

        void ContinueForRoute(RouteDataModel route);

        void Update(OBDInterpretedResponse response);

        void Update(FuelConsumptionData response);

        void Update(GpsData response);

        Task DownloadFromApi(bool mustGetFromApi);
    }
}
