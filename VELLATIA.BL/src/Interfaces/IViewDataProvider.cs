/*
 * Declares the view-facing checks and data: field-to-OBD and field-to-kind correspondence, average
 * keys, custom field data and driver stats.
 */
using VELLATIA.Models;
using System.Collections.ObjectModel;

namespace VELLATIA.BL.Interfaces
{
    public interface IViewDataProvider
    {
        bool CheckCustomFieldToObdDataCorrespondence(CustomFieldType customField, ObdDataType obdData);

        ObservableCollection<CustomFieldDataModel> CustomFieldsData { get; }

        ObservableCollection<DriverStatisticsModel> GetDataForDriverStats(RouteDataModel from = null);

        /// <summary>
        /// The kind is an int here, whereas IInsightsManager.FieldSelection takes a
        /// CustomFieldKind.
        /// </summary>
        bool CheckCustomFieldTypeToFieldKindCorrespondence(CustomFieldType fieldType, int kindNumber);

        string GetCorrespondingAverageKey(CustomFieldType type);
    }
}
