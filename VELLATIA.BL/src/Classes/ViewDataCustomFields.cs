/*
 * Builds a fixed catalogue of selectable dashboard fields once, in the constructor. The catalogue
 * holds trip values, engine sensor readings and group-header rows, and is served either as a list
 * or as dictionaries keyed by field type. Unit labels from the injected converter are read only
 * while the catalogue is built. GetList and UpdateFuelType set IsDisabled on the shared model
 * objects, so that flag shows through every list and dictionary this instance has handed out. The
 * two GetCurrentField methods map a slot position to a settings key for the current application
 * mode.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using VELLATIA.BL.Classes;
using VELLATIA.BL.Static;
using static VELLATIA.BL.Static.Resources;
using VELLATIA.LocalizedResources.Resources;
using VELLATIA.Models;

namespace VELLATIA.BL.Services
{
    public class ViewDataCustomFields : Interfaces.IViewDataCustomFields
    {
        #region Variables

        /// <summary>
        /// Read only by the constructor; later unit changes do not reach labels that have already
        /// been built.
        /// </summary>
        private Interfaces.IApplicationUnitsConverter _units;
        /// <summary>
        /// Master catalogue whose order is the display order; each header row sits directly before
        /// the fields of its group.
        /// </summary>
        private ObservableCollection<CustomFieldDataModel> _customFieldsData = new ObservableCollection<CustomFieldDataModel>();
        /// <summary>
        /// Maps every entry, headers included, to its model; filled from the master list at the end
        /// of the constructor.
        /// </summary>
        private Dictionary<CustomFieldType, CustomFieldDataModel> _customFieldsDictionary = new Dictionary<CustomFieldType, CustomFieldDataModel>();
        /// <summary>
        /// Same lookup with the group-header entries left out.
        /// </summary>
        private Dictionary<CustomFieldType, CustomFieldDataModel> _customFieldsDictionaryHeaderless = new Dictionary<CustomFieldType, CustomFieldDataModel>();

        #endregion

        public ViewDataCustomFields(Interfaces.IApplicationUnitsConverter units)
        {
            _units = units;
            // Only real fields take an index; headers skip it. This gives Clock 0, TripTime 1,
            // TraveledDistance 2, Speed 3, FuelBurnt 5, MAF 9 and LongTrim 13.
            int index = 0;

            // The three trip entries that open the list turn charts off and allow only the
            // CurrentTrip kind.
            _customFieldsData.Add(new CustomFieldDataModel
            {
                Type = CustomFieldType.Clock,
                Header = AppResources.SelectItemListItemDateAndTimeTitle,
                Units = "czas",
                Index = index++,
                IsChartAllowed = false,
                KindString = AppResources.CustomFieldKindCurrent,
                FieldType = FieldType.Number,
                AllowedKinds = new List<CustomFieldKind>
                {
                    CustomFieldKind.CurrentTrip
                }
            });

            _customFieldsData.Add(new CustomFieldDataModel
            {
                Type = CustomFieldType.TripTime,
                Header = AppResources.SelectItemListItemRouteTimeTitle,
                Units = "czas",
                NumberFormat = "0.00",
                Index = index++,
                IsChartAllowed = false,
                KindString = AppResources.CustomFieldKindCurrent,
                FieldType = FieldType.Number,
                AllowedKinds = new List<CustomFieldKind>
                {
                    CustomFieldKind.CurrentTrip
                }
            });

            // The distance label is taken from the converter now, so it keeps the unit that was in
            // effect at construction.
            _customFieldsData.Add(new CustomFieldDataModel
            {
                Type = CustomFieldType.TraveledDistance,
                Header = AppResources.SelectItemListItemRouteDistanceTitle,
                ShortHeader = "dystans",
                Units = _units.GetDistance(),
                NumberFormat = "0.0",
                Index = index++,
                IsChartAllowed = false,
                KindString = AppResources.CustomFieldKindCurrent,
                FieldType = FieldType.Number,
                AllowedKinds = new List<CustomFieldKind>
                {
                    CustomFieldKind.CurrentTrip
                }
            });

            // A header row sets only its type, title and IsListGroupHeader; it has no Index, units
            // or number format.
            _customFieldsData.Add(new CustomFieldDataModel
            {
                IsListGroupHeader = true,
                Type = CustomFieldType.ListHeaderRoute,
                Header = AppResources.SelectItemListHeaderRouteOptimized
            });

            // Speed sets neither IsChartAllowed nor AllowedKinds, so it keeps the model's
            // defaults. Unlike the fields below, it has no IsDisabledInGpsMode.
            _customFieldsData.Add(new CustomFieldDataModel
            {
                Type = CustomFieldType.Speed,
                Header = AppResources.SelectItemListItemSpeedTitle,
                Units = _units.GetSpeed(),
                NumberFormat = "0",
                Index = index++,
                ChartMaxValue = 200,
                KindString = AppResources.CustomFieldKindCurrent,
                FieldType = FieldType.Obd
            });

            _customFieldsData.Add(new CustomFieldDataModel
            {
                Type = CustomFieldType.RPM,
                Header = AppResources.SelectItemListItemRpmTitle,
                Units = "r/min",
                NumberFormat = "0",
                Index = index++,
                ChartMaxValue = 7000,
                KindString = AppResources.CustomFieldKindCurrent,
                FieldType = FieldType.Obd,
                IsDisabledInGpsMode = true
            });

            // Marked with IsDisabledOnDiesels and turned off for a diesel in UpdateFuelType. Its
            // field type is Map rather than Obd.
            _customFieldsData.Add(new CustomFieldDataModel
            {
                Type = CustomFieldType.FuelBurnt,
                Header = AppResources.SelectItemListItemFuelBurntTitle,
                ShortHeader = AppResources.SelectItemListItemFuelBurntTitleShort,
                Units = _units.GetVolume(),
                NumberFormat = "0.00",
                Index = index++,
                ChartMaxValue = 30,
                KindString = AppResources.CustomFieldKindCurrent,
                FieldType = FieldType.Map,
                IsDisabledInGpsMode = true,
                IsChartAllowed = false,
                IsDisabledOnDiesels = true,
                IsHidden = true, // <- This custom field is hidden.
                AllowedKinds = new List<CustomFieldKind>
                {
                    CustomFieldKind.ConsumedPerTrip
                }
            });

            // Also disabled for a diesel in UpdateFuelType.
            _customFieldsData.Add(new CustomFieldDataModel
            {
                Type = CustomFieldType.Throttle,
                Header = AppResources.SelectItemListItemThrottlePositionTitle,
                ShortHeader = AppResources.SelectItemListItemThrottlePositionTitleShort,
                Units = "%",
                NumberFormat = "0",
                Index = index++,
                ChartMaxValue = 100,
                KindString = AppResources.CustomFieldKindCurrent,
                FieldType = FieldType.Obd,
                IsDisabledInGpsMode = true
            });

            _customFieldsData.Add(new CustomFieldDataModel
            {
                Type = CustomFieldType.Load,
                Header = AppResources.SelectItemListItemEngineLoadTitle,
                Units = "%",
                NumberFormat = "0",
                Index = index++,
                ChartMaxValue = 100,
                KindString = AppResources.CustomFieldKindCurrent,
                FieldType = FieldType.Obd,
                IsDisabledInGpsMode = true
            });

            _customFieldsData.Add(new CustomFieldDataModel
            {
                Type = CustomFieldType.Accelerator,
                Header = AppResources.SelectItemListItemAcceleratorPedalPositionTitle,
                ShortHeader = AppResources.SelectItemListItemAcceleratorPedalPositionTitleShort,
                Units = "%",
                NumberFormat = "0",
                Index = index++,
                ChartMaxValue = 100,
                KindString = AppResources.CustomFieldKindCurrent,
                FieldType = FieldType.Obd,
                IsDisabledInGpsMode = true
            });

            // Opens the advanced group that follows.
            _customFieldsData.Add(new CustomFieldDataModel
            {
                IsListGroupHeader = true,
                Type = CustomFieldType.ListHeaderAdvanced,
                Header = AppResources.SelectItemListHeaderAdvanced,
            });

            _customFieldsData.Add(new CustomFieldDataModel
            {
                Type = CustomFieldType.MAF,
                Header = AppResources.SelectItemListItemAirflowTitle,
                Units = "g/s",
                NumberFormat = "0.00",
                Index = index++,
                ChartMaxValue = 30,
                KindString = AppResources.CustomFieldKindCurrent,
                FieldType = FieldType.Obd,
                IsDisabledInGpsMode = true
            });

            _customFieldsData.Add(new CustomFieldDataModel
            {
                Type = CustomFieldType.Coolant,
                Header = AppResources.SelectItemListItemCoolantTemperatureTitle,
                ShortHeader = AppResources.SelectItemListItemCoolantTemperatureTitleShort,
                Units = _units.GetTemperature(),
                NumberFormat = "0.0",
                Index = index++,
                ChartMaxValue = 120,
                KindString = AppResources.CustomFieldKindCurrent,
                FieldType = FieldType.Obd,
                IsDisabledInGpsMode = true
            });

            _customFieldsData.Add(new CustomFieldDataModel
            {
                Type = CustomFieldType.Voltage,
                Header = AppResources.SelectItemListItemVoltageTitle,
                Units = "V",
                NumberFormat = "0.0",
                Index = index++,
                ChartMaxValue = 20,
                KindString = AppResources.CustomFieldKindCurrent,
                FieldType = FieldType.Obd,
                IsDisabledInGpsMode = true
            });

            // The two fuel trims are the only entries that set ChartMinValue, which gives a
            // symmetric chart range of -30 to 30.
            _customFieldsData.Add(new CustomFieldDataModel
            {
                Type = CustomFieldType.ShortTrim,
                Header = AppResources.SelectItemListItemShortTermFuelTrimTitle,
                ShortHeader = AppResources.SelectItemListItemShortTermFuelTrimTitleShort,
                Units = "%",
                NumberFormat = "0.00",
                Index = index++,
                ChartMaxValue = 30,
                ChartMinValue = -30,
                KindString = AppResources.CustomFieldKindCurrent,
                FieldType = FieldType.Obd,
                IsDisabledInGpsMode = true
            });

            _customFieldsData.Add(new CustomFieldDataModel
            {
                Type = CustomFieldType.LongTrim,
                Header = AppResources.SelectItemListItemLongTermFuelTrimTitle,
                ShortHeader = AppResources.SelectItemListItemLongTermFuelTrimTitleShort,
                Units = "%",
                NumberFormat = "0.00",
                Index = index++,
                ChartMaxValue = 30,
                ChartMinValue = -30,
                KindString = AppResources.CustomFieldKindCurrent,
                FieldType = FieldType.Obd,
                IsDisabledInGpsMode = true
            });
            
            // The indexer assignment means a repeated Type would overwrite the earlier entry
            // instead of throwing.
            foreach (CustomFieldDataModel data in _customFieldsData)
            {
                if (!data.IsListGroupHeader)
                    _customFieldsDictionaryHeaderless[data.Type] = data;
                _customFieldsDictionary[data.Type] = data;
            }
        }

        #region ViewDataCustomFields Members

        /// <summary>
        /// Returns a new collection on each call, but its items are the same model objects held by
        /// the catalogue.
        /// </summary>
        public ObservableCollection<CustomFieldDataModel> GetList(bool withHeaders)
        {
            // Copies the list so that removing headers does not shrink the master catalogue.
            List<CustomFieldDataModel> list = _customFieldsData.ToList();
            for (int i = 0; i < list.Count; i++)
            {
                if (!withHeaders && list[i].IsListGroupHeader)
                {
                    // Decrementing i makes the loop look next at the item that shifted into this
                    // position. For example, removing the header at 3 moves Speed from 4 to 3, and
                    // Speed is then checked.
                    list.RemoveAt(i--);
                    continue;
                }

                // The global mode is read on every call, so the result depends on the mode at call
                // time.
                if (Static.GlobalVariables.ApplicationMode == ApplicationMode.GPS)
                {
                    // In GPS mode only distance, trip time, speed and clock are left as they are.
                    if (list[i].Type != CustomFieldType.TraveledDistance &&
                        list[i].Type != CustomFieldType.TripTime &&
                        list[i].Type != CustomFieldType.Speed &&
                        list[i].Type != CustomFieldType.Clock
                        )
                    {
                        // This sets the flag on the shared object, so it shows in the dictionaries
                        // too. This class never sets IsDisabled back to false, so a later call in
                        // OBD mode does not re-enable the field.
                        list[i].IsDisabled = true;
                    }
                }
            }

            // Wrapping the list gives the caller its own collection to bind to.
            return new ObservableCollection<CustomFieldDataModel>(list);
        }

        /// <summary>
        /// Returns the live dictionaries themselves, not copies; changes made by the caller affect
        /// this service.
        /// </summary>
        public Dictionary<CustomFieldType, CustomFieldDataModel> GetDictionary(bool withHeaders)
        {
            return withHeaders ? _customFieldsDictionary : _customFieldsDictionaryHeaderless;
        }

        /// <summary>
        /// A diesel disables throttle position and fuel burnt; any other fuel leaves them
        /// untouched.
        /// </summary>
        public void UpdateFuelType(FuelTypes fuelType)
        {
            // Fuel types other than Diesel do nothing here, so fields disabled earlier stay
            // disabled.
            if (fuelType == FuelTypes.Diesel)
            {
                // The copy is only used for Find; the models it returns are the catalogue's own
                // objects.
                List<CustomFieldDataModel> list = _customFieldsData.ToList();

                // Find returns the first match, or null if no entry has that type.
                CustomFieldDataModel model = list.Find(p => p.Type == CustomFieldType.Throttle);

                if (model != null)
                    model.IsDisabled = true;

                model = list.Find(p => p.Type == CustomFieldType.FuelBurnt);

                if (model != null)
                    model.IsDisabled = true;
            }
        }

        

        /// <summary>
        /// Picks the settings key that stores the value of a dashboard slot. 0 is the large slot, 1
        /// is the first small slot, and any other number, including negatives, falls through to the
        /// second small slot. Each slot has separate OBD and GPS keys, chosen by the global mode
        /// when the method is called.
        /// </summary>
        public Setting GetCurrentFieldValue(int fieldIndex)
        {
            // For example, fieldIndex 0 while IsOBD() is true gives CustomFieldLargeValueObdMode;
            // otherwise it gives the GPS-mode key.
            if (fieldIndex == 0)
                return GlobalVariables.ApplicationMode.IsOBD() ? SettingsKeys.CustomFieldLargeValueObdMode : SettingsKeys.CustomFieldLargeValueGpsMode;

            if (fieldIndex == 1)
                return GlobalVariables.ApplicationMode.IsOBD() ? SettingsKeys.CustomFieldSmall1ValueObdMode : SettingsKeys.CustomFieldSmall1ValueGpsMode;

            // For example, fieldIndex 2 or -1 lands here.
            return GlobalVariables.ApplicationMode.IsOBD() ? SettingsKeys.CustomFieldSmall2ValueObdMode : SettingsKeys.CustomFieldSmall2ValueGpsMode;
        }

        /// <summary>
        /// Works like GetCurrentFieldValue, but returns the key that stores which field type a slot
        /// shows. Slot 0 is large, slot 1 is first small, and any other number is second small,
        /// each split by OBD or GPS mode.
        /// </summary>
        public Setting GetCurrentFieldType(int fieldIndex)
        {
            if (fieldIndex == 0)
                return GlobalVariables.ApplicationMode.IsOBD() ? SettingsKeys.CustomFieldLargeTypeObdMode : SettingsKeys.CustomFieldLargeTypeGpsMode;

            if (fieldIndex == 1)
                return GlobalVariables.ApplicationMode.IsOBD() ? SettingsKeys.CustomFieldSmall1TypeObdMode : SettingsKeys.CustomFieldSmall1TypeGpsMode;

            // For example, fieldIndex 5 in GPS mode returns CustomFieldSmall2TypeGpsMode.
            return GlobalVariables.ApplicationMode.IsOBD() ? SettingsKeys.CustomFieldSmall2TypeObdMode : SettingsKeys.CustomFieldSmall2TypeGpsMode;
        }

        #endregion
    }
}
