/*
 * Contract for an overview screen's view model. It has four boolean visibility flags for the load
 * states, five preformatted strings for distance, time and fuel figures, and a bindable statistics
 * collection. It also declares an async NavigatedTo hook for the page to await when it is shown.
 */
using VELLATIA.Models;
using System.Collections.ObjectModel;
using System.Threading.Tasks;

namespace VELLATIA.VM
{
	public interface IOverviewViewModel
	{
		bool CouldNotLoadStatsVisibility { get; set; }

		bool DownloadingStatsVisibility { get; set; }

		bool NoStatsToDisplayVisibility { get; set; }

		bool NotRegisteredVisibility { get; set; }

		string DrivenDistance { get; set; }

		string DrivenTime { get; set; }

		string FuelBurnt { get; set; }

		string FuelConsumptionPerH { get; set; }

		string FuelConsumptionPerKm { get; set; }

		ObservableCollection<DriverStatisticsModel> Statistics { get; set; }

		Task NavigatedTo();
	}
}
