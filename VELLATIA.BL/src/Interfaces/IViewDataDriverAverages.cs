/*
 * Declares lookups and formatting for driver averages kept in a dictionary of DriverAverageModel
 * keyed by a type string. GetValueForTypeWithUnits and GetForType default the dictionary to null,
 * while GetValueForType requires one.
 */
using VELLATIA.Models;
using VELLATIA.Models.ApiModels;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace VELLATIA.BL.Interfaces
{
    public interface IViewDataDriverAverages
    {
        string GetValueForTypeWithUnits(string type, Dictionary<string, DriverAverageModel> dict = null);

        string FormatDistance(double value);

        string FormatDuration(TimeSpan value);

        /// <summary>
        /// Takes a raw long tick count, next to the TimeSpan overload.
        /// </summary>
        string FormatDuration(long ticks);

        DriverStatisticsModel GetForType(string type, Dictionary<string, DriverAverageModel> dict = null);

        string GetValueForType(string type, Dictionary<string, DriverAverageModel> dict);

        /// <summary>
        /// from defaults to null; IViewDataProvider declares the same method.
        /// </summary>
        ObservableCollection<DriverStatisticsModel> GetDataForDriverStats(RouteDataModel from = null);
    }
}
