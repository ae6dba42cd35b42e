/*
 * Shared enumerations for application state, OBD commands and responses, fuel computing,
 * synchronization, UI fields and route events, plus one event handler delegate. Most of these
 * enums number their members implicitly from zero, so each value depends on declaration order. A
 * few assign explicit numbers, which fix each member's value whatever its position.
 */
namespace VELLATIA.Models
{
    /// <summary>
    /// Values are implicit: Launched is 0 and MainPage is 7.
    /// </summary>
    public enum ApplicationState
    {
        Launched, BackToActive, Background, Deactivated, Closing,
        Starting, NewRoutePage, MainPage
    }

    /// <summary>
    /// Correct is 0, so a default OBDResponseStatus reads as Correct.
    /// </summary>
    public enum OBDResponseStatus
    {
        Correct, Reconnect, NotSupported, Pass, Disconnect, Error
    }

    /// <summary>
    /// Unknown comes first, so it is 0 and the default of an unset field. Inserting a member
    /// anywhere shifts every later implicit value.
    /// </summary>
    public enum ObdDataType
    {
        Unknown,
        // System commands
        ResetToDefaults, ResetEvents, SetProtocolAuto,
        GetProtocol, SoftReset, AdapterTagRead, AdapterTagWrite,

        // Cyclic
        VIN, AdapterVoltageRead, RPM, Speed, CoolantTemperature,
        ThrottlePosition, Airflow, FuelRate, FuelType, FuelLevel,
        Lambda, ShortFuelTrim, LongFuelTrim, AcceleratorPedal, EngineLoad, FuelPressure,
        RelativeThrottle, ThrottlePosB, ThrottlePosC, AcceleratorE, AcceleratorF,
        CommandedThrottleAccurator, ShortFuelTrim2, LongFuelTrim2,

        // Trouble codes
        TroubleCodes, AirPressure,

        // Pid avaliability
        PidAvaliability20,	PidAvaliability40,	PidAvaliability60,

        Lat, Lon,

        SAValidate,
        SAGetFrame,
        SAGetFramesRange,
        SAGetFramesFromLast,
        SAGetCurrentFrameId,
        SAGetErrorCodes,
        SAGetFuelType,
        SASequenceId,
        SATimestamp,
        SAGPSLongitude,
        SAGPSLatitude,
        SAGPSHeading,
        SAGPSLastTraveledMeters,
        SAGPSAccuracy,
        SAAccelX,
        SAAccelY,
        SAAccelZ,
        SAGyroX,
        SAGyroY,
        SAGyroZ,
        SAAccelerometerEvent,
        SAResetData,

        // Readings without a request of their own, the smart adapter's other frame fields and the
        // mocks' keys.
        WarmUpsCounter, DistanceWithCCOn, DistanceWithMil, CommandedEvaporativePurge, ClearTroubleCodes, PendingErrorCode,
        Altitude, SAGPSSpeed, RunTime, EngineIntakeAirTemp, AbsThrottle, Consumption, AdvancedTiming, CommandedEgr, GsmStrength,
        Load, Load2, Load3, Load4, Load5, Load6, Load7, Load8, Load9, Load10, Load11, AmbientAirTemperature,
        PressureEthanol, PressureDiesel, PressureDieselBar, PressureDieselBar2, PressureTank, OBDConnected, BluetoothConnected,
        PortOpen, DistanceT10, DistanceT11, DistanceT12, DistanceHwy, DistanceSinceCC, SingleFrameSupported, SupportMetrics,
        FreezeFrameData
    }

    /// <summary>
    /// Success is 0, so an unassigned AutomaticConnectionAction reads as success.
    /// </summary>
    public enum AutomaticConnectionAction
    {
        Success, Failure, Canceled, BluetoothOff, NoDevices, NoProperDevices, WrongBluetooth
    }

    /// <summary>
    /// A default OBDInterpretedStatus is likewise Correct.
    /// </summary>
    public enum OBDInterpretedStatus
    {
        Correct, Unsupported, Error, CorrectButErroneous
    }
    public enum SystemPages
    {
        OverallSettings, BluetoothSettings, LocationSettigs
    }

    public enum CameraRecordingMode
    {
        Disabled, OnExternalPower, Enabled
    }

    public enum InternetConnectionType
    {
        WiFi, DataConnection, NoneDetected
    }

    /// <summary>
    /// None is 0, the value of an unset ApplicationMode.
    /// </summary>
    public enum ApplicationMode
    {
        None, GPS, OBD_BT2, OBD_BT4, OBD_WiFi, DiagnosticMode
    }

    public enum FieldType
    {
        Sum, Average, Fuel, Number, Obd, Map, Measured, MeasuredWithGraph, MeasuredWithProcentBar
    }

    public enum NetworkIconState
    {
        Off, On, Connected
    }

    /// <summary>
    /// Explicit values start at 1, so default(FuelConsumptionComputingMethod), which is 0, matches
    /// no named member. Unset fields read as 0, not UnknownYet.
    /// </summary>
    public enum FuelConsumptionComputingMethod
    {
        Straight = 1,
        FromMassAirflow = 2,
        FromMassAirflowWithLambda = 3,
        FromMassAirflowWithShortFuelTrim = 4,
        FromMassAirflowWithShortAndLongFuelTrim = 5,
        UnknownYet = 6,
        Unavaliable = 7,
        CalculatedByGps = 8
    }

    /// <summary>
    /// Also numbered from 1, so 0 is not a named unit.
    /// </summary>
    public enum FuelConsumptionUnits
    {
        LPer100km = 1,
        LPerHour = 2,
        DoNotShow = 3,
        Unavaliable = 4
    }

    /// <summary>
    /// Synchronized is 0, so an unset status reads as Synchronized.
    /// </summary>
    public enum SynchronizationStatus
    {
        Synchronized, Synchronizing, Unsynchronized, NoInternetConnection, NoWiFiAvalible, UnexpectedError, CollectingData,
        PreparingSynchronization
    }

    public enum SynchronizationAction
    {
        Synchronize
    }

    /// <summary>
    /// Unknown = 0 is the default. VehicleModel.FuelType text parsing reaches only Gasoline, Diesel
    /// and LPG.
    /// </summary>
    public enum FuelTypes
    {
        Unknown = 0, Gasoline = 1, Diesel = 2, LPG = 3, Electric = 4, CNG = 5, Ethanol = 6, Hybrid = 7
    }

    public enum CustomFieldKind
    {
        Current, TripAverage, Average, ConsumedPerTrip, Overall, CurrentTrip, Graph
    }

    /// <summary>
    /// Values are implicit in declaration order: appending a member keeps existing numbers, while
    /// inserting one shifts them.
    /// </summary>
    public enum CustomFieldType
    {
        Load, ShortTrim, LongTrim, Voltage, Accelerator, RPM, Speed, Coolant, Throttle, MAF,
        FuelConsumption, FuelBurnt, TraveledDistance, TripTime, EcoDriving, Clock,
        ListHeaderRoute, ListHeaderAdvanced, Blank, GpsAltitude, GpsDistanceTo, Co2FuelConsumption, ConsumedForTrip,
        TripEstimateTime
    }

    /// <summary>
    /// Uses the standard sender plus event-args signature, so it can serve as the type of an event.
    /// </summary>
    public delegate void FuelConsumptionDataEventHandler(object sender, NewOBDCycleDataEventArgs e);

    public enum OBD2TroubleCodesStatus
    {
        NotReadYet, CannotRead, Read
    }

    /// <summary>
    /// Unset is 0, so units stay Unset until assigned.
    /// </summary>
    public enum ApplicationUnits
    {
        Unset, Metric, Imperial
    }

    public enum CameraStoryboardAction
    {
        Recording, Saving, Saved, ShowDoubleTap, DoubleTap, Hide, Normal, TransferToFullScreen, TransferToSmallScreen, UpdateTimer
    }

    /// <summary>
    /// Values are explicit and 5 is unused. Casting a stored 5 yields an unnamed RouteEvents value
    /// instead of failing.
    /// </summary>
    public enum RouteEvents
    {
        HighRPM = 1,
        HighTemperature = 2,
        HighFuelConsumption = 3,
        SuddenBraking = 4,
        LostOBDConnection = 6,
        LostGPSConnection = 7,
        EmergencyDetected = 8,
        EmergencyCountdown = 9,
        HighRPMVehicleStanding = 10,
        EngineBraking = 11,
        StabilitySystemEngaged = 12,
        TractionSystemEngaged = 13
    }

    public enum OBDDeviceType
    {
        OBD2Adapter, SmartAdapter, JIVR, FakeDevice, NoAdapter, ThirdParty, BitScope
    }

    /// <summary>
    /// Represents the possible message that the local notification sends
    /// </summary>
    public enum MessageType
    {
        /// <summary>
        /// RPM was exceeded
        /// </summary>
        Rpm,
        /// <summary>
        /// Speed was exceeded
        /// </summary>
        Speed,
        /// <summary>
        /// Fuel consumption was exceeded
        /// </summary>
        FuelConsumption,
        /// <summary>
        /// Temperature was exceeded
        /// </summary>
        Temperature,
        /// <summary>
        /// Reckless driving
        /// </summary>
        RecklessDriving,
        /// <summary>
        /// High rpm while standing
        /// </summary>
        HiRpmStanding,
        /// <summary>
        /// Sudden breaking
        /// </summary>
       SuddenBraking,
    }

    /// <summary>
    /// The button a platform dialog was closed with; the values are GlobalMessageBoxResult.Button.
    /// </summary>
    public enum MessageBoxResultEnum
    {
        /// <summary>
        /// The numbers are pinned, so casting a platform button number 0, 1 or 2 gives NotSet, Ok
        /// or Cancel. Other numbers give unnamed values.
        /// </summary>
        NotSet = 0, Ok = 1, Cancel = 2
    }

    /// <summary>
    /// Implicit values 0 to 2 in declaration order.
    /// </summary>
    public enum AutomaticConnectionStatus
    {
        Searching,
        Connecting,
        Success
    }
}
