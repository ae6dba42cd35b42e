/*
 * Backs the add-or-edit vehicle form. NavigatedTo picks the mode: if GlobalVariables.VehicleToEdit
 * is set it fills the form from that vehicle, otherwise it clears the form. Edits to make, model,
 * production year and fuel type recompute whether the save button is enabled. Execute turns the
 * form back into a VehicleModel, saves it through PerformAddition or PerformEdition, reloads
 * vehicle data through the data provider and navigates back. DeleteVehicleCommand does the same
 * for removal. The pickers bind to list indices, with index 0 as the placeholder, and NavigatedTo
 * must run first in edit mode because it sets _currentCar.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using VELLATIA.BL.Classes;
using VELLATIA.BL.Interfaces;
using VELLATIA.BL.Static;
using static VELLATIA.BL.Static.Resources;
using VELLATIA.LocalizedResources.Resources;
using VELLATIA.Models.ApiModels;
using VELLATIA.Models.CustomExceptions;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using System.Net;
using VELLATIA.Adapters;
using Debug = System.Diagnostics.Debug;
using CommonServiceLocator;
using VELLATIA.Models;
using TimeoutException = VELLATIA.Models.CustomExceptions.TimeoutException;

namespace VELLATIA.VM
{
    /// <summary>
    /// ViewModel dostrzegający zmiany w AddEditVehiclePage.xml
    /// </summary>
    public class AddEditVehicleViewModel : ViewModelBase
    {
        #region Instances

        private bool _refreshed;
        /// <summary>
        /// Taken from the list provider's Vehicles property once, in the constructor.
        /// </summary>
        private readonly INestedTrie _trie;
        private readonly IInstanceApiConnector _apiConnector;
        private readonly IVehicleDataProvider _vehicleDataProvider;
        private readonly IInternetConnectionTypeRecognizer _internetRecognizer;
        private readonly IAvailableTrieListProvider _availableVehiclesListProvider;
        /// <summary>
        /// Set only by NavigatedTo in edit mode. Execute reads its Id so the update targets the
        /// same record, and DeleteVehicleCommand passes the whole model to RemoveVehicle.
        /// </summary>
        private VehicleModel _currentCar;
        /// <summary>
        /// Localized texts shown in the fuel picker. Index i here matches index i in
        /// _fuelTypeValues, so the picker's selected index picks both the label and the stored
        /// value.
        /// </summary>
        private List<string> _fuelTypePossibilities;
        private List<string> _gearboxTypePossibilities;
        /// <summary>
        /// Stored fuel values, parallel to _fuelTypePossibilities. NavigatedTo matches them without
        /// regard to case, and Execute lowercases them before mapping to FuelTypes.
        /// </summary>
        private List<string> _fuelTypeValues;
        private List<string> _gearboxTypeValues;
        /// <summary>
        /// Both the display list and the value list for gear counts. Execute parses the selected
        /// text as a short, so entries after the placeholder must stay numeric.
        /// </summary>
        private List<string> _gearCountPossibilities;

        #endregion

        #region Constructors

        /// <summary>
        /// Główny konstruktor ViewModel.
        /// </summary>
        /// <param name="apiConnector">Wstrzyknięty przez IoC</param>
        /// <param name="vehicleDataProvider">Wstrzyknięty przez IoC</param>
        /// <param name="internetRecognizer">Wstrzyknięty przez IoC</param>
        /// <param name="availableVehiclesListProvider">Wstrzyknięty przez IoC</param>
        public AddEditVehicleViewModel(
            IInstanceApiConnector apiConnector, 
            IVehicleDataProvider vehicleDataProvider,
            IInternetConnectionTypeRecognizer internetRecognizer,
            IAvailableTrieListProvider availableVehiclesListProvider)
        {
            // Entry 0 is the "select value" placeholder in every picker list. An index of 0 means
            // "not chosen" throughout the class.
            _fuelTypePossibilities = new List<string>
            {
                AppResources.AddCarPageListPickerSelectValue,
                AppResources.AddCarPageFuelTypeGasoline,
                AppResources.AddCarPageFuelTypeDiesel,
                AppResources.AddCarPageFuelTypeLpg,
                AppResources.AddCarPageFuelTypeElectric,
                AppResources.AddCarPageFuelTypeCng
            };

            _gearboxTypePossibilities = new List<string>
            {
                AppResources.AddCarPageListPickerSelectValue,
                AppResources.AddCarPageGearboxAutomatic,
                AppResources.AddCarPageGearboxManual
            };

            // Apart from the placeholder, the entries are FuelTypes names, so a stored type such
            // as "Diesel" maps back to its picker position, here 2.
            _fuelTypeValues = new List<string>
            {
                "SelectValue",
                FuelTypes.Gasoline.ToString(),
                FuelTypes.Diesel.ToString(),
                FuelTypes.LPG.ToString(),
                FuelTypes.Electric.ToString(),
                FuelTypes.CNG.ToString()
            };

            // Saved in lowercase by Execute, for example "manual", and matched without regard to
            // case by NavigatedTo. That way a saved value finds its index again on the next edit.
            _gearboxTypeValues = new List<string>
            {
                "SelectValue", // 0
                "Automatic",
                "Manual"
            };

            // The position equals the count minus 3 for every entry after the placeholder: "4" is
            // at 1 and "7" is at 4.
            _gearCountPossibilities = new List<string>
            {
                AppResources.AddCarPageListPickerSelectValue,
                "4",
                "5",
                "6",
                "7",
            };

            _apiConnector = apiConnector;
            _vehicleDataProvider = vehicleDataProvider;
            _internetRecognizer = internetRecognizer;
            _availableVehiclesListProvider = availableVehiclesListProvider;
            _trie = _availableVehiclesListProvider.Vehicles;

            // Model and year inputs start disabled. The Make and Model setters enable them once
            // non-blank text is entered.
            _isModelInputEnabled = false;
            _isYearInputEnabled = false;
        }

        /// <summary>
        /// Runs each time the page is shown and resets every field, so nothing from the previous
        /// visit carries over except as noted below. It ends by raising ProductionYear and
        /// recomputing the save button, because the year is written straight to its field.
        /// </summary>
        public async Task NavigatedTo()
        {
            await Refresh();

            // Edit mode: a vehicle was handed over through the global slot before navigation.
            if (GlobalVariables.VehicleToEdit != null)
            {
                // Works on a new VehicleModel built from the handed-over one. _currentCar is what
                // the later save and delete use.
                _currentCar = new VehicleModel(GlobalVariables.VehicleToEdit);

                // Clears the slot so the next visit without a new hand-over opens in add mode.
                GlobalVariables.VehicleToEdit = null;

                ProgressBarVisibility = false;

                EditMode = true;
                DeleteVehicleButtonVisible = true;
                // Deletion is allowed unless a collection is running for this same vehicle. If no
                // collection is running, or no current vehicle is set, or the current vehicle is a
                // different one, the button is enabled.
                DeleteVehicleButtonEnabled =
                    !AppFlowProvider.CollectionRunning
                    || GlobalVariables.Vehicle == null
                    || GlobalVariables.Vehicle.Id != _currentCar.Id;

                Make = _currentCar.Manufacturer;
                Model = _currentCar.Model;
                PlateNumbers = _currentCar.RegistrationNumber;
                VinNumber = _currentCar.VIN;
                // Assigned to the backing field, bypassing the setter's parsing. The change is
                // raised once, after both branches. A year below 1900, for example from a default
                // date whose Year is 1, leaves the save button disabled through ValidateYear.
                _productionYear = _currentCar.ProductionDate.Year;
                // The stored engine value is divided by 1000 for display, parsed and formatted
                // with the invariant culture. For example, "1600" shows as "1.6". Execute
                // multiplies by 1000 again when saving.
                Engine = string.IsNullOrEmpty(_currentCar.Engine) ? string.Empty : (double.Parse(_currentCar.Engine, CultureInfo.InvariantCulture) / 1000).ToString(CultureInfo.InvariantCulture);
                // A missing power or tank capacity shows as 0.
                EnginePower = _currentCar.EnginePower.GetValueOrDefault();
                TankCapacity = _currentCar.FuelTankCapacity.GetValueOrDefault();
                // The pickers start at the placeholder, so a value the car lacks does not keep the
                // previous visit's choice.
                GearCount = 0;
                GearboxType = 0;

                if (_currentCar.GearCount.HasValue)
                {
                    // Counts of 3 or less leave the picker on the placeholder.
                    if (_currentCar.GearCount.Value > 3)
                    {
                        // Looks up the count's text in the list. For example, 6 gives index 3, and
                        // 8 is not in the list and gives -1.
                        GearCount = _gearCountPossibilities.FindIndex(p => p == _currentCar.GearCount.ToString());
                    }
                }
                // A count not found in the list falls back to the placeholder.
                if (GearCount == -1)
                    GearCount = 0;

                if (!string.IsNullOrEmpty(_currentCar.GearBoxType))
                {
                    // Compares in lowercase, so "MANUAL" or "manual" gives 2. An unknown text
                    // gives -1 and falls back to the placeholder below.
                    GearboxType = _gearboxTypeValues.FindIndex(p => p.ToLower() == _currentCar.GearBoxType.ToLower());
                }
                if (GearboxType == -1)
                    GearboxType = 0;

                if (!string.IsNullOrEmpty(_currentCar.FuelType))
                {
                    // Ignores case. A fuel type outside the list, such as Unknown, gives the
                    // placeholder, as the picker's binding reads only indices of the list.
                    FuelType = Math.Max(0, _fuelTypeValues.FindIndex(p => p.ToLower() == _currentCar.FuelType.ToLower()));
                }
                if (FuelType == -1)
                    FuelType = 0;
            }
            else
            {
                // Add mode: the delete button is hidden and every field is cleared.
                EditMode = false;
                DeleteVehicleButtonVisible = false;
                ProgressBarVisibility = false;

                // Going through the setters also disables the model and year inputs, since the
                // texts are empty, and recomputes the save button.
                Make = string.Empty;
                Model = string.Empty;
                PlateNumbers = string.Empty;
                VinNumber = string.Empty;
                _productionYear = 0;
                // An empty string fails the setter's parse, and the setter's catch stores an empty
                // string.
                Engine = string.Empty;
                EnginePower = 0;
                TankCapacity = 0;
                GearCount = 0;
                GearboxType = 0;
                FuelType = 0;
            }

            // Needed in both modes, because _productionYear was written without going through the
            // ProductionYear setter.
            RaisePropertyChanged(nameof(ProductionYear));

            RefreshAddVehicleButtonEnabled();
        }

        #endregion

        #region Properties for binding

        /// <summary>
        /// Kontroluje widoczność efektu odświeżania listy dostepnych samochodów
        /// </summary>
        public bool RefreshingVisibility
        {
            // Only stores the value and notifies the binding. Nothing in this class changes it.
            get => _refreshingVisibility;
            set
            {
                _refreshingVisibility = value;
                RaisePropertyChanged(nameof(RefreshingVisibility));
            }
        }
        private bool _refreshingVisibility;

        /// <summary>
        /// Steruje dostępnością pola wprowadzania modelu samochodu, do czasu gdy wprowadzona zostanie marka.
        /// </summary>
        public bool IsModelInputEnabled
        {
            get => _isModelInputEnabled;
            set
            {
                // Set by the Make setter from whether the make is blank.
                _isModelInputEnabled = value;
                RaisePropertyChanged(nameof(IsModelInputEnabled));
            }
        }
        private bool _isModelInputEnabled;

        /// <summary>
        /// Steruje dostępnością pola wprowadzania roku produkcji samochodu, do czasu gdy wprowadzona zostanie marka.
        /// </summary>
        public bool IsYearInputEnabled
        {
            get => _isYearInputEnabled;
            set
            {
                _isYearInputEnabled = value;
                RaisePropertyChanged(nameof(IsYearInputEnabled));
            }
        }
        private bool _isYearInputEnabled;

        /// <summary>
        /// Dostarcza wyboru dla użytkownika
        /// </summary>
        public List<string> FuelTypePossibilities => _fuelTypePossibilities;

        /// <summary>
        /// Wartość wskazująca, jaki typ paliwa został wybrany
        /// </summary>
        public int FuelType
        {
            // Fuel type is part of the save rule, so each change recomputes
            // AddVehicleButtonEnabled before the binding is notified.
            get => _fuelType;
            set
            {
                _fuelType = value;
                RefreshAddVehicleButtonEnabled();
                RaisePropertyChanged(nameof(FuelType));
            }
        }
        private int _fuelType;

        /// <summary>
        /// Dostarcza wyboru dla użytkownika
        /// </summary>
        public List<string> GearboxTypePossibilities => _gearboxTypePossibilities;
        /// <summary>
        /// Wartość wskazująca, jaki typ skrzyni benigów został wybrany
        /// </summary>
        public int GearboxType
        {
            // Unlike fuel type, gearbox and gear count are optional. Their setters don't touch the
            // save button.
            get => _gearboxType;
            set
            {
                _gearboxType = value;
                RaisePropertyChanged(nameof(GearboxType));
            }
        }
        private int _gearboxType;

        /// <summary>
        /// Dostarcza wyboru dla użytkownika
        /// </summary>
        public List<string> GearCountPossibilities => _gearCountPossibilities;
        /// <summary>
        /// Wartość wskazująca, jaki jest docelowo wybrany zakres biegów w samochodzie
        /// </summary>
        public int GearCount
        {
            get => _gearsCount; 
            set
            {
                _gearsCount = value;
                RaisePropertyChanged(nameof(GearCount));
            }
        }
        private int _gearsCount;

        /// <summary>
        /// ViewModel refreszujący źródło "w locie". Parametr, wskazujący marką pojazdu.
        /// </summary>
        public string Make
        {
            get => _make; 
            set
            {
                // Enables the model input only for non-blank text. Then it recomputes the save
                // rule, which also requires a make.
                IsModelInputEnabled = !String.IsNullOrWhiteSpace(value);
                _make = value;
                RefreshAddVehicleButtonEnabled();
                RaisePropertyChanged(nameof(Make));
                // Also tells the view to re-read the make suggestions whenever the typed make
                // changes.
                RaisePropertyChanged(nameof(MakeItemsSource));
            }
        }
        private string _make;

        /// <summary>
        /// ViewModel refreszujący źródło "w locie". Parametr, wskazujący modelem pojazdu.
        /// </summary>
        public string Model
        {
            get {  return _model; }
            set
            {
                // Same pattern as Make: a non-blank model enables the year input.
                IsYearInputEnabled = !String.IsNullOrWhiteSpace(value);
                _model = value;
                RefreshAddVehicleButtonEnabled();
                RaisePropertyChanged(nameof(Model));
                RaisePropertyChanged(nameof(ModelItemsSource));
            }
        }
        private string _model;

        /// <summary>
        /// Parametr wskazujący datę produkcji
        /// </summary>
        public string ProductionYear
        {
            get
            {
                // A year of 0 means "not entered" and shows as an empty box instead of "0".
                return _productionYear == 0 ? "" : _productionYear.ToString();
            }
            set
            {
                try
                {
                    // Blank text gives 0, a number such as "2015" gives 2015, and non-numeric text
                    // such as "12a" throws FormatException, which is caught below and also gives
                    // 0. Any 0 fails ValidateYear.
                    _productionYear = String.IsNullOrWhiteSpace(value) ?  0 : Convert.ToInt32(value);
                }
                catch (FormatException)
                {
                    _productionYear = 0;
                }
                RefreshAddVehicleButtonEnabled();
                RaisePropertyChanged(nameof(ProductionYear));
                RaisePropertyChanged(nameof(ProductionYearItemsSource));
            }
        }
        private int _productionYear;

        /// <summary>
        /// Parametr wskazujący numery rejestracyjne pojazdu
        /// </summary>
        public string PlateNumbers
        {
            get => _plateNumbers;
            set
            {
                _plateNumbers = value;
                RaisePropertyChanged(nameof(PlateNumbers));
            }
        }
        private string _plateNumbers;

        /// <summary>
        /// Parametr wskazujący jednostalny numer identyfikacyjny pojazdu - VIN pojazdu
        /// </summary>
        public string VinNumber
        {
            get => _vinNumber;
            set
            {
                _vinNumber = value;
                RaisePropertyChanged(nameof(VinNumber));
            }
        }
        private string _vinNumber;

        /// <summary>
        /// Parametr wskazujący pojemność silnika pojazdu
        /// </summary>
        public string Engine
        {
            get => _engine;
            set
            {
                try
                {
                    // Parsed only to check the text. The text is kept as typed when it parses with
                    // the invariant culture, for example "1.6". Text that throws FormatException,
                    // including an empty string, is replaced by an empty string.
                    double doubleValue = double.Parse(value, CultureInfo.InvariantCulture);
                    _engine = value;
                }
                catch (FormatException)
                {
                    _engine = string.Empty;
                }

                RaisePropertyChanged(nameof(Engine));
            }
        }
        private string _engine;

        /// <summary>
        /// Parametr wskazujący moc silnika pojazdu zasileniowego tego typu
        /// </summary>
        public int EnginePower
        {
            get => _enginePower;
            set
            {
                _enginePower = value;
                RaisePropertyChanged(nameof(EnginePower));
            }
        }
        private int _enginePower;

        /// <summary>
        /// Parametr wskazujący pojemność zbiornika paliwa pojazdu
        /// </summary>
        public int TankCapacity
        {
            get => _tankCapacity; 
            set
            {
                _tankCapacity = value;
                RaisePropertyChanged(nameof(TankCapacity));
            }
        }
        private int _tankCapacity;

        /// <summary>
        /// Steruje efektem odświeżania źródła kursora wyboru
        /// </summary>
        public bool ProgressBarVisibility
        {
            get { return _progressBarVisibility; }
            set
            {
                // Shown while a save or delete is in progress and hidden when it ends.
                _progressBarVisibility = value;
                RaisePropertyChanged(nameof(ProgressBarVisibility));
            }
        }
        private bool _progressBarVisibility;

        /// <summary>
        /// Steruje dostępnością przycisku AddVehicleButton
        /// </summary>
        public bool AddVehicleButtonEnabled
        {
            // Set only through RefreshAddVehicleButtonEnabled, which also recomputes it. Execute
            // checks it again before saving.
            get { return _addVehicleButtonEnabled; }
            set
            {
                _addVehicleButtonEnabled = value;
                RaisePropertyChanged(nameof(AddVehicleButtonEnabled));
            }
        }
        private bool _addVehicleButtonEnabled;

        /// <summary>
        /// Steruje widocznością przycisku DeleteVehicleButton
        /// </summary>
        public bool DeleteVehicleButtonVisible
        {
            get { return _deleteVehicleButtonVisible; }
            set
            {
                _deleteVehicleButtonVisible = value;
                RaisePropertyChanged(nameof(DeleteVehicleButtonVisible));
            }
        }
        private bool _deleteVehicleButtonVisible;

        /// <summary>
        /// Steruje dostępnością przycisku DeleteVehicleButton
        /// </summary>
        public bool DeleteVehicleButtonEnabled
        {
            get { return _deleteVehicleButtonEnabled; }
            set
            {
                _deleteVehicleButtonEnabled = value;
                RaisePropertyChanged(nameof(DeleteVehicleButtonEnabled));
            }
        }
        private bool _deleteVehicleButtonEnabled;

        /// <summary>
        /// Parametr wskazujący czy została uruchoniona edycja pojazdu.
        /// </summary>
        public bool EditMode
        {
            // Chooses between UpdateVehicle and AddVehicle in Execute, and whether the Id comes
            // from _currentCar.
            get { return _editMode; }
            set
            {
                _editMode = value;
                RaisePropertyChanged(nameof(EditMode));
            }
        }
        private bool _editMode;

        /// <summary>
        /// ViewModel refreszujący źródło "w locie". Zawiera dostępne marki pojazdów.
        /// </summary>
        public object MakeItemsSource
        {
            get => _makeItemsSource;
            set
            {
                // Casts the bound object to List<string>. Another type throws
                // InvalidCastException, and null is stored as null. No change notice is raised
                // here; the Make setter raises it.
                _makeItemsSource = (List<string>) value;
            }
        }
        private List<string> _makeItemsSource;

        /// <summary>
        /// ViewModel refreszujący źródło "w locie". Zawiera dostępne modele pojazdów wybranej marki.
        /// </summary>
        public object ModelItemsSource
        {
            get => _modelItemsSource;
            set
            {
                // Same cast as MakeItemsSource. The Model setter raises its change notice.
                _modelItemsSource = (List<string>) value;
            }
        }
        private List<string> _modelItemsSource;

        /// <summary>
        /// ViewModel refreszujący źródło "w locie". Zawiera dostępne roczniki produkcji na wybrany model pojazdu.
        /// </summary>
        public object ProductionYearItemsSource
        {
            get => _productionYearItemsSource;
            set
            {
                // Same cast as the other sources. The ProductionYear setter raises its change
                // notice.
                _productionYearItemsSource = (List<string>) value;
            }
        }
        private List<string> _productionYearItemsSource;

        #endregion

        #region Instances used for api mutations thread-safety

        // ReSharper disable once InconsistentNaming
        private volatile bool _lock;

        #endregion

        #region Commands

        /// <summary>
        /// Komenda dodania nowego, lub edycji wprowadzonego pojazdu
        /// </summary>
        public RelayCommand AddCarCommand => new RelayCommand(Execute);

        /// <summary>
        /// Handles the save button. It recomputes the save rule and returns quietly if the rule
        /// fails. Otherwise it converts the form into a VehicleModel, saves it, and on success
        /// reloads the vehicle data and navigates back. On a failed save the page stays open with
        /// the message shown by PerformAddition or PerformEdition.
        /// </summary>
        public async void Execute()
        {
            // Recomputes the rule first, so a tap that arrives after a field became invalid does
            // nothing.
            this.RefreshAddVehicleButtonEnabled();

            if (AddVehicleButtonEnabled)
            {
                if (EditMode)
                {
                    StaticClasses.Logger.Append("[AddCarViewModel:AddCar] Trying to edit car: " + _make + " " + _model);
                }
                else
                {
                    StaticClasses.Logger.Append("[AddCarViewModel:AddCar] Trying to add car: " + _make + " " + _model);
                }

                // The volatile flag lets only one save run at a time. It is set before the first
                // await and cleared at the end, so a second tap while the API call is pending is
                // ignored.
                if (!_lock)
                {
                    _lock = true;
                    ProgressBarVisibility = true;

                    // Guards against missing make or model, with separate messages for null and
                    // for empty text.
                    if (_make == null || _model == null)
                        await StaticClasses.MessageBox.Show(AppResources.AddNewCarRequiredFieldsMessageBoxContent);
                    else if (_make.Length == 0 || _model.Length == 0)
                    {
                        await StaticClasses.MessageBox.Show(AppResources.MessageBoxMakeAndModelRequired);
                    }
                    else
                    {
                        // Optional texts are sent as empty strings instead of null.
                        var plateNumbers = string.IsNullOrEmpty(_plateNumbers) ? "" : _plateNumbers;
                        var vinNumber = string.IsNullOrEmpty(_vinNumber) ? "" : _vinNumber;
                        var engine = string.IsNullOrEmpty(_engine) ? "" : _engine;
                        // A year of 0 leaves the default DateTime. Otherwise the date is 1 January
                        // of that year, for example 2015 gives 2015-01-01.
                        var productionYear = new DateTime();
                        if(_productionYear != 0)
                            productionYear = new DateTime(_productionYear, 1, 1);
                        // Index 0 is the placeholder and leaves null. The save rule requires
                        // FuelType != 0, so a value is normally present here.
                        string fuelType = null;
                        if (_fuelType > 0)
                            fuelType = _fuelTypeValues[_fuelType].ToLower();

                        FuelTypes fuelTypeEnum = default(FuelTypes);
                        // Maps the lowercased value by substring: "diesel" contains "dies" and
                        // gives FuelTypes.Diesel, and "lpg" gives LPG. With no match the enum's
                        // default is used.
                        if (fuelType.ToLower().Contains("gaso"))
                        {
                            fuelTypeEnum = FuelTypes.Gasoline;
                        }
                        else if (fuelType.ToLower().Contains("dies"))
                        {
                            fuelTypeEnum = FuelTypes.Diesel;
                        }
                        else if (fuelType.ToLower().Contains("lpg"))
                        {
                            fuelTypeEnum = FuelTypes.LPG;
                        }
                        else if (fuelType.ToLower().Contains("electric"))
                        {
                            fuelTypeEnum = FuelTypes.Electric;
                        }
                        else if (fuelType.ToLower().Contains("cng"))
                        {
                            fuelTypeEnum = FuelTypes.CNG;
                        }

                        // Stored lowercased, for example index 1 gives "automatic". The
                        // placeholder sends null.
                        string gearBoxType = null;
                        if (_gearboxType > 0)
                            gearBoxType = _gearboxTypeValues[_gearboxType].ToLower();
                        // Index 0 sends null. Otherwise the picker text is parsed, for example
                        // index 2 gives 5.
                        short? gearCount = null;
                        if (_gearsCount > 0)
                            gearCount = short.Parse(_gearCountPossibilities[_gearsCount]);

                        // Engine text is multiplied by 1000, the reverse of NavigatedTo, so "1.6"
                        // is sent as 1600. Power and tank capacity are sent as 0 when not entered,
                        // not null. Driver and company ids come from the stored settings.
                        VehicleModel vehicle = new VehicleModel()
                        {
                            Manufacturer = this._make,
                            Model = this._model,
                            RegistrationNumber = plateNumbers,
                            VIN = vinNumber,
                            Engine = string.IsNullOrEmpty(engine) ? string.Empty : (double.Parse(engine, CultureInfo.InvariantCulture) * 1000).ToString(),
                            ProductionDate = productionYear,
                            EnginePower = (short?)_enginePower,
                            GearBoxType = gearBoxType,
                            GearCount = gearCount,
                            FuelTypeEnum = fuelTypeEnum,
                            FuelTankCapacity = (short?)_tankCapacity,
                            DriverProfileId = StaticClasses.Settings.Read<Guid>(SettingsKeys.DriverId),
                            CompanyId = StaticClasses.Settings.Read<Guid>(SettingsKeys.CompanyId),
                            OBDMac = ""
                        };

                        // In edit mode the Id comes from the vehicle loaded in NavigatedTo, so the
                        // API updates that record instead of creating a new one.
                        if (EditMode)
                            vehicle.Id = _currentCar.Id;

                        bool dbMutationSuccess;
                        if (EditMode)
                            dbMutationSuccess = await PerformEdition(vehicle);
                        else
                            dbMutationSuccess = await PerformAddition(vehicle);

                        // True only when the API call returned without an exception. On false the
                        // page stays open for the user to retry.
                        if (dbMutationSuccess)
                        {
                            try
                            {
                                // Reloads vehicle data from the API. A failure here only shows a
                                // message, since the vehicle is already saved, and the page still
                                // navigates back.
                                await _vehicleDataProvider.GetVehicleDataFromApi(true);
                            }
                            catch (WebException ex)
                            {
                                StaticClasses.Logger.Append("[AddCarViewModel:AddCar] failed GetVehicleDataFromApi", ex);
                                StaticClasses.MessageBox.Show(AppResources.MessageBoxRefreshingCarListFailedInternet);
                            }
                            catch (NoInternetConnectionException ex)
                            {
                                StaticClasses.Logger.Append("[AddCarViewModel:AddCar] failed GetVehicleDataFromApi", ex);
                                StaticClasses.MessageBox.Show(AppResources.MessageBoxRefreshingCarListFailedInternet);
                            }
                            catch (TimeoutException ex)
                            {
                                StaticClasses.Logger.Append("[AddCarViewModel:AddCar] failed GetVehicleDataFromApi", ex);
                                StaticClasses.MessageBox.Show(AppResources.MessageBoxRefreshingCarListFailedInternet);
                            }
                            catch (Exception ex)
                            {
                                StaticClasses.Logger.Append("[AddCarViewModel:AddCar] failed GetVehicleDataFromApi", ex);
                                StaticClasses.MessageBox.Show(AppResources.MessageBoxRefreshingCarListFailed);
                            }
                            ProgressBarVisibility = false;
                            StaticClasses.Navigation.GoBack();
                        }
                    }
                    // Reached on every path after the lock was taken, including validation
                    // messages and failed saves, so the next tap can save again.
                    ProgressBarVisibility = false;
                    _lock = false;
                }
            }
        }

        /// <summary>
        /// Komenda przejścia do strony ustawień
        /// </summary>
        public RelayCommand SettingsCmd => new RelayCommand(() => StaticClasses.Navigation.Navigate(PageNames.SettingsPage));

        /// <summary>
        /// Komenda usunięcia edytowanego pojazdu.
        /// </summary>
        public RelayCommand DeleteVehicleCommand => new RelayCommand(async () =>
        {
            var routeStarted = RouteManager.NewRouteStarted;

            // Asks for confirmation with Cancel as the first button and Delete as the second.
            var response = await StaticClasses.MessageBox.Show(AppResources.DeleteVehiclePagePopupHeader, AppResources.DeleteVehiclePagePopupContent, AppResources.DeleteVehiclePagePopupCancel, AppResources.DeleteVehiclePagePopupDelete);
            // Deletion goes ahead only for the second button, Delete.
            if (response.Button == 2)
            {
                ProgressBarVisibility = true;
                // RemoveVehicle is given the vehicle loaded by NavigatedTo. Its bool result
                // decides whether the page stays open or closes.
                var deleteResult = await _vehicleDataProvider.RemoveVehicle(_currentCar);
                // A failed removal (RemoveVehicle has shown why) keeps the page open.
                if (!deleteResult)
                {
                    ProgressBarVisibility = false;
                    return;
                }
                try
                {
                    // As in Execute, a failed reload of vehicle data only shows a message. The
                    // page still goes back, because the vehicle is already removed.
                    await _vehicleDataProvider.GetVehicleDataFromApi(true);
                }
                catch (WebException ex)
                {
                    StaticClasses.Logger.Append("[AddCarViewModel:AddCar] failed GetVehicleDataFromApi", ex);
                    StaticClasses.MessageBox.Show(AppResources.MessageBoxRefreshingCarListFailedInternet);
                }
                catch (NoInternetConnectionException ex)
                {
                    StaticClasses.Logger.Append("[AddCarViewModel:AddCar] failed GetVehicleDataFromApi", ex);
                    StaticClasses.MessageBox.Show(AppResources.MessageBoxRefreshingCarListFailedInternet);
                }
                catch (TimeoutException ex)
                {
                    StaticClasses.Logger.Append("[AddCarViewModel:AddCar] failed GetVehicleDataFromApi", ex);
                    StaticClasses.MessageBox.Show(AppResources.MessageBoxRefreshingCarListFailedInternet);
                }
                catch (Exception ex)
                {
                    StaticClasses.Logger.Append("[AddCarViewModel:AddCar] failed GetVehicleDataFromApi", ex);
                    StaticClasses.MessageBox.Show(AppResources.MessageBoxRefreshingCarListFailed);
                }
                StaticClasses.Navigation.GoBack();
                ProgressBarVisibility = false;
            }
        });

        /// <summary>
        /// Komenda wyjścia do poprzedniej strony w stosie nawigacyjnym.
        /// </summary>
        public RelayCommand GoBackCommand => new RelayCommand(() => StaticClasses.Navigation.GoBack());

        #endregion

        #region Methods

        private async Task Refresh(bool force = false)
        {

        }

        /// <summary>
        /// Metoda wykonująca odświeżenie i ewentualne włączenie przycisku dodawania.
        /// </summary>
        public void RefreshAddVehicleButtonEnabled()
        {
            // Saving needs a non-empty make and model, a year from 1900 to next year, and a chosen
            // fuel type. Plates, VIN, engine, gearbox and gear count are optional.
            AddVehicleButtonEnabled =
            (
                !String.IsNullOrEmpty(Make) &&
                !String.IsNullOrEmpty(Model) &&
                ValidateYear() &&
                FuelType != 0
            );
        }

        /// <summary>
        /// Metoda przeprowadzająca samą mutację API dodającą pojazd
        /// </summary>
        /// <param name="vehicle">Model pojazdu typu <see cref="VehicleModel"></see></param>
        private async Task<bool> PerformAddition(VehicleModel vehicle)
        {
            // Stays false unless AddVehicle completes without throwing, so every catch path
            // reports failure to Execute.
            bool result = false;
            try
            {
                // Any exception from the API call is logged and turned into a user message instead
                // of propagating to Execute.
                await _apiConnector.AddVehicle(vehicle);
                result = true;
            }
            catch (WebException ex)
            {
                StaticClasses.Logger.Append("[AddCarViewModel:AddCar] failed", ex);
                StaticClasses.MessageBox.Show(AppResources.MessageBoxAddingCarFailedInternet);
            }
            catch (NoInternetConnectionException ex)
            {
                StaticClasses.Logger.Append("[AddCarViewModel:AddCar] failed", ex);
                StaticClasses.MessageBox.Show(AppResources.MessageBoxAddingCarFailedInternet);
            }
            catch (TimeoutException ex)
            {
                StaticClasses.Logger.Append("[AddCarViewModel:AddCar] failed", ex);
                StaticClasses.MessageBox.Show(AppResources.MessageBoxAddingCarFailedInternet);
            }
            catch (BadRequestException ex)
            {
                // A BadRequestException gets its own message, MessageBoxOnly3CarsAllowed, instead
                // of the general one. It must stay before the catch-all for Exception.
                StaticClasses.Logger.Append("[AddCarViewModel:AddCar] failed", ex);
                StaticClasses.MessageBox.Show(AppResources.MessageBoxOnly3CarsAllowed);
            }
            catch (Exception ex)
            {
                // Any other error shows the general adding-failed message.
                StaticClasses.Logger.Append("[AddCarViewModel:AddCar] failed", ex);
                StaticClasses.MessageBox.Show(AppResources.MessageBoxAddingCarFailed);
            }

            // Execute uses this result to decide between reloading and going back, or staying on
            // the page.
            return result;
        }

        /// <summary>
        /// Metoda przeprowadzająca samą mutację API aktualizującą informacje o pojeździe
        /// </summary>
        /// <param name="vehicle">Model pojazdu typu <see cref="VehicleModel"></see></param>
        private async Task<bool> PerformEdition(VehicleModel vehicle)
        {
            // Stays false unless UpdateVehicle completes without throwing. Execute then keeps the
            // page open.
            bool result = false;
            try
            {
                // Sends the vehicle with the Id set by Execute in edit mode.
                await _apiConnector.UpdateVehicle(vehicle);
                result = true;
            }
            catch (WebException ex)
            {
                StaticClasses.Logger.Append("[AddCarViewModel:EditCar] failed", ex);
                StaticClasses.MessageBox.Show(AppResources.MessageBoxEditingCarFailedInternet);
            }
            catch (TimeoutException ex)
            {
                StaticClasses.Logger.Append("[AddCarViewModel:EditCar] failed", ex);
                StaticClasses.MessageBox.Show(AppResources.MessageBoxEditingCarFailedInternet);
            }
            catch (NoInternetConnectionException ex)
            {
                StaticClasses.Logger.Append("[AddCarViewModel:EditCar] failed", ex);
                StaticClasses.MessageBox.Show(AppResources.MessageBoxEditingCarFailedInternet);
            }
            catch (Exception ex)
            {
                // For edits, an unexpected error shows the "internet" message when no connection is
                // detected and the general message otherwise. The message is picked by connection
                // type, not by exception type.
                if (_internetRecognizer.ConnectionType == InternetConnectionType.NoneDetected)
                    StaticClasses.MessageBox.Show(AppResources.MessageBoxEditingCarFailedInternet);
                else
                    StaticClasses.MessageBox.Show(AppResources.MessageBoxEditingCarFailed);

                if(ex != null)
                    StaticClasses.Logger.Append("[AddCarViewModel:EditCar] failed", ex);
            }

            // True only after a completed update.
            return result;
        }

        /// <summary>
        /// Metoda walidująca format daty produkcji mówiąca, czy jest poprawna dopuszczalna wartość.
        /// </summary>
        /// <returns></returns>
        private bool ValidateYear()
        {
            // Rejects 0, which means the year was not entered or not parsed, and any year before
            // 1900.
            if (_productionYear < 1900)
                return false;
            // Both bounds are inclusive: 1900 passes, and so does the year after the current one.
            if (_productionYear > (DateTime.Now.Year + 1))
                return false;

            // Any year from 1900 to the year after the current one passes.
            return true;
        }

        #endregion
    }
}
