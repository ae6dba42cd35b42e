/*
 * Declares a scorer with the same route start pair as IDriverAveragesProvider, fed ObdData,
 * exposing a per-route DriverAverageModel and an overall double.
 */
using VELLATIA.Models;
using VELLATIA.Models.ApiModels;

namespace VELLATIA.BL.Interfaces
{
    public interface IEcoDrivingProvider
    {
        DriverAverageModel CurrentRouteScore { get; }

        double OverallScore { get; }

        void ContinueForRoute(RouteDataModel route);

        void StartForNewRoute();

        void Update(ObdData obdData);

        void SaveStatus();
    }
}
