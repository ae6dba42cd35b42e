/*
 * Declares custom-field data as an observable list or as a dictionary keyed by CustomFieldType,
 * both with optional headers, and looks up the Setting keys for a field index's type and value.
 */
using VELLATIA.Models;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace VELLATIA.BL.Interfaces
{
    public interface IViewDataCustomFields
    {
        ObservableCollection<CustomFieldDataModel> GetList(bool withHeaders);
        Dictionary<CustomFieldType, CustomFieldDataModel> GetDictionary(bool withHeaders);

        void UpdateFuelType(FuelTypes fuelType);

        Setting GetCurrentFieldType(int fieldIndex);
        Setting GetCurrentFieldValue(int fieldIndex);
    }
}
