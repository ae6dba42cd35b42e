/*
 * Defines every persisted setting as a property that builds a new Setting from a string key and a
 * default value on each read. GetPropertyList exposes these properties through reflection, so code
 * can walk all keys without naming them. Because each getter constructs its default anew, mutable
 * defaults such as lists and dictionaries are never shared between reads. Keys are arbitrary
 * strings and must stay unique. Related entries reuse a numeric base with a suffix, for example
 * "11", "11t", "11g" and "11gt".
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Reflection;
using VELLATIA.Models;
using VELLATIA.Models.ApiModels;

namespace VELLATIA.BL.Static.ResourceClasses
{
    public class SettingsKeys
    {
        /// <summary>
        /// DeclaredProperties returns only properties declared on this class, not inherited ones.
        /// Every property here is a Setting, so each returned PropertyInfo can be read from an
        /// instance to obtain a fresh Setting. Reflection does not guarantee an order, and any
        /// non-Setting property added here would also appear in the list.
        /// </summary>
        public IEnumerable<PropertyInfo> GetPropertyList()
        {
            return GetType().GetTypeInfo().DeclaredProperties;
        }

        public Setting SettingsInitalizationCheck { get { return new Setting("0", true); } }
        public Setting DriverId { get { return new Setting("1", Guid.Empty); } }
        public Setting CompanyId { get { return new Setting("2", Guid.Empty); } }
        public Setting DeviceId { get { return new Setting("3", Guid.Empty); } }
        public Setting PersonalCode { get { return new Setting("4", string.Empty); } }
        public Setting PersonId { get { return new Setting("5", Guid.Empty); } }
        public Setting RouteId { get { return new Setting("6", Guid.Empty); } }
        /// <summary>
        /// The integer literal 0 makes the default an int; setting types come from these literals.
        /// </summary>
        public Setting LogIndex { get { return new Setting("7", 0); } }
        public Setting LastAppliactionMode { get { return new Setting("8", ApplicationMode.None); } }
        public Setting PersonalCodeCandidate { get { return new Setting("9", string.Empty); } }
        public Setting AppRunCounter { get { return new Setting("10", 0); } }

        #region OBD custom fields
        /// <summary>
        /// The OBD and GPS custom-field slots share the bases 11 to 13. A "t" suffix marks the type
        /// entry of a slot, "g" marks the GPS-mode value, and "gt" marks the GPS-mode type; the
        /// numeric defaults are codes read elsewhere.
        /// </summary>
        public Setting CustomFieldLargeValueObdMode { get { return new Setting("11", 4); } }
        public Setting CustomFieldSmall1ValueObdMode { get { return new Setting("12", 3); } }
        public Setting CustomFieldSmall2ValueObdMode { get { return new Setting("13", 6); } }
        public Setting CustomFieldLargeTypeObdMode { get { return new Setting("11t", 0); } }
        public Setting CustomFieldSmall1TypeObdMode { get { return new Setting("12t", 0); } }
        public Setting CustomFieldSmall2TypeObdMode { get { return new Setting("13t", 0); } }
        #endregion

        #region GPS custom fields
        public Setting CustomFieldLargeValueGpsMode { get { return new Setting("11g", 3); } }
        public Setting CustomFieldSmall1ValueGpsMode { get { return new Setting("12g", 1); } }
        public Setting CustomFieldSmall2ValueGpsMode { get { return new Setting("13g", 2); } }
        public Setting CustomFieldLargeTypeGpsMode { get { return new Setting("11gt", 0); } }
        public Setting CustomFieldSmall1TypeGpsMode { get { return new Setting("12gt", 5); } }
        public Setting CustomFieldSmall2TypeGpsMode { get { return new Setting("13gt", 5); } }
        #endregion

        /// <summary>
        /// Like the custom fields, the chart selection keeps separate OBD and GPS entries, told
        /// apart by the "g" suffix.
        /// </summary>
        public Setting ChartSelectedValueObdMode { get { return new Setting("14", 8); } }
        public Setting ChartSelectedValueGpsMode { get { return new Setting("14g", 3); } }

        /// <summary>
        /// This setting will contain advanced data about current route
        /// </summary>
        public Setting CurrentRouteData { get { return new Setting("15", new RouteDataModel()); } }

        /// <summary>
        /// This setting contains the last timestamp when the application was closed by the driver.
        /// </summary>
        public Setting ApplicationClosingTimestamp { get { return new Setting("16", DateTime.MinValue); } }
        public Setting CurrentFullDataModelNumber { get { return new Setting("17", 0); } }
        public Setting LimitToWifi { get { return new Setting("18", false); } }
        public Setting NotificationsWhileDriving { get { return new Setting("19", false); } }

        public Setting BluetoothInBackground { get { return new Setting("20", true); } }

        /// <summary>
        /// Keys are not contiguous: no property here uses "22" to "24" or "46" to "47", so a new
        /// key must be checked against every existing string.
        /// </summary>
        public Setting CompanyVehicles { get { return new Setting("21", new List<VehicleModel>()); } }
        public Setting CompanyPhoneNumbers { get { return new Setting("25", new List<PhoneNumber>()); } }

        public Setting CameraRecordingMode { get { return new Setting("26", 0); } }

        /// <summary>
        /// Each read returns a new empty dictionary, so changes made to a default are lost unless
        /// they are written back through the settings store.
        /// </summary>
        public Setting RouteHistoryData { get { return new Setting("27", new Dictionary<Guid, List<RouteDataModel>>()); } }

        public Setting UserEmail { get { return new Setting("28", string.Empty); } }

        public Setting DefaultCar { get { return new Setting("29", Guid.Empty); } }

        public Setting DriverAverages { get { return new Setting("30", new Dictionary<string, DriverAverageModel>()); } }

        public Setting NeverAskIncognito { get { return new Setting("31", false); } }
        public Setting NeverAskGps { get { return new Setting("32", false); } }

        public Setting SavedVideos { get { return new Setting("33", new ObservableCollection<SavedVideoModel>()); } }

        /// <summary>
        /// The default device uses empty strings for five fields and null for the last, so
        /// consumers must tolerate a device with no real identity.
        /// </summary>
        public Setting LastSuccessDevice { get { return new Setting("34", new BluetoothDeviceInfo(string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, null)); } }

        public Setting OBDDevicesNames { get { return new Setting("35", new List<string>()); } }

        public Setting ApplicationDisconnectedTimestamp { get { return new Setting("36", DateTime.MinValue); } }

        public Setting LastUsedIPAddress { get { return new Setting("37", string.Empty); } }

        public Setting LastUsedIPPort { get { return new Setting("38", string.Empty); } }

        public Setting OverallEcoDrivingScore { get { return new Setting("39", new DriverAverageModel()); } }

        public Setting LastSuccessfulManualAdapterAddress { get { return new Setting("40", string.Empty); } }

        public Setting LastSuccessfulManualAdapterPort { get { return new Setting("41", string.Empty); } }

        public Setting DisableMap { get { return new Setting("42", false); } }

        public Setting SkobblerMap { get { return new Setting("43", true); } }

        /// <summary>
        /// 0L makes the default a long rather than an int. The paired "44b" entry below shares the
        /// same numeric base.
        /// </summary>
        public Setting SALastSynchronizedFrame { get { return new Setting("44", 0L); } }
        public Setting SANeedsCurrentFrameSync { get { return new Setting("44b", false); } }

        /// <summary>
        /// Within this class the simple name ApplicationUnits refers to this property, so the enum
        /// must be named with its full namespace.
        /// </summary>
        public Setting ApplicationUnits { get { return new Setting("45", VELLATIA.Models.ApplicationUnits.Metric); } }

        public Setting UniqueDeviceId { get { return new Setting("48", string.Empty); } }

        public Setting PackageFileQueueList { get { return new Setting("49", new List<Guid>()); } }

        /// <summary>
        /// Maps each mobile platform to a version string; the default starts empty.
        /// </summary>
        public Setting AllowedApplicationVersions { get { return new Setting("50", new Dictionary<MobilePlatform, string>()); } }
    }
}
