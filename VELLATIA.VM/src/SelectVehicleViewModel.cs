/*
 * Holds the state and commands behind a vehicle-selection page. It loads the user's vehicles from
 * a vehicle data provider and exposes them as a bindable collection, with commands to refresh,
 * add, edit, delete, mark as default and navigate. NavigatedTo must run each time the page is
 * shown. It decides from the platform and the navigation parameter whether selection is allowed,
 * then calls Refresh, which asks the API only when forced or until a first fetch succeeds.
 * Otherwise Refresh rebuilds the list from the provider. While selection is enabled, setting
 * SelectedVehicle hands the vehicle to the provider and, except on WP8, navigates back.
 */
using System;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using VELLATIA.BL.Interfaces;
using VELLATIA.BL.Static;
using static VELLATIA.BL.Static.Resources;
using VELLATIA.LocalizedResources.Resources;
using VELLATIA.Models.ApiModels;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;

namespace VELLATIA.VM
{
    public class SelectVehicleViewModel : ViewModelBase
    {
        /// <summary>
        /// Set only after a successful API fetch, so a failed first load is tried against the API
        /// again on the next NavigatedTo instead of reading the provider's list.
        /// </summary>
        private bool _alreadyRefreshedOnce ;

        #region Servis Variables

        private readonly IAutomaticConnectionProvider _automaticConnectionProvider;
        private readonly IVehicleDataProvider _vehicleDataProvider;
        private readonly IInstanceApiConnector _apiConnector;

        #endregion

        #region Private Fields

        private ObservableCollection<VehicleModel> _vehicles;
        private VehicleModel _selectedVehicle;
        private bool _refreshingVisibility;
        private bool _carSelectionEnabled;
        private bool _noCarsVisibility;
        /// <summary>
        /// True only for the Mcit application model; it has no setter, so NavigatedTo raises its
        /// change by hand.
        /// </summary>
        public bool CarOptionsVisibility { get{ return ApplicationConfiguration.ApplicationModel == ApplicationModel.Mcit;}}
        /// <summary>
        /// Starts true, so adding is allowed until a vehicle count has been checked.
        /// </summary>
        private bool _addCarEnabled = true;
        #endregion

        #region Constructor

        public SelectVehicleViewModel(IAutomaticConnectionProvider automaticConnectionProvider, IVehicleDataProvider veh, IInstanceApiConnector apiConnector)
        {
            _vehicleDataProvider = veh;
            _apiConnector = apiConnector;
            _automaticConnectionProvider = automaticConnectionProvider;
            _selectedVehicle = GlobalVariables.Vehicle;
            // Fills the list from the provider's current data without calling the API; the API
            // fetch waits for NavigatedTo.
            Vehicles = new ObservableCollection<VehicleModel>(_vehicleDataProvider.Vehicles);
        }
        #endregion

        #region Public Work Methods

        public async Task NavigatedTo()
        {
            // On WP8 selection is off regardless of the navigation parameter; elsewhere only
            // SelectVehiclePageSelectionDisabled turns it off.
            if (GlobalVariables.CurrentPlatform == MobilePlatform.WP8)
                CarSelectionEnabled = false;
            else
                CarSelectionEnabled = StaticClasses.Navigation.NavigationParameter != NavigationParameters.SelectVehiclePageSelectionDisabled;
            // Passing false means the server is only asked on the first visit; later visits take
            // the provider's list, which the add/edit page reloads after a change.
            await Refresh(false);
            // Writes the field, not the property, so restoring the selection does not run Connect
            // and navigate straight back; with selection disabled the selection is cleared.
            _selectedVehicle = CarSelectionEnabled ? GlobalVariables.Vehicle : null;
            RaisePropertyChanged(() => CarSelectionEnabled);
            RaisePropertyChanged(() => CarOptionsVisibility);
            RaisePropertyChanged(() => SelectedVehicle);
            RaisePropertyChanged(() => Vehicles);
            // Recomputed here because the non-forced Refresh path only rebuilds the list; for
            // example, three vehicles give NoCarsVisibility false and AddCarEnabled false.
            NoCarsVisibility = Vehicles.Count == 0;
            AddCarEnabled = Vehicles.Count < 3;
        }

        #region CSommands

        public RelayCommand RefreshVehicleList
        {
            // Each read builds a new command; passing true makes the provider fetch from the API
            // even after a successful first load.
            get { return new RelayCommand(async () => await Refresh(true)); }
        }

        private async Task Refresh(bool force)
        {
            if (force || !_alreadyRefreshedOnce)
            {
                try
                {
                    RefreshingVisibility = true;
                    await _vehicleDataProvider.GetVehicleDataFromApi(force);
                    GetVehiclesFromProvider();
                    NoCarsVisibility = Vehicles.Count == 0;
                    AddCarEnabled = Vehicles.Count < 3;
                    _alreadyRefreshedOnce = true;
                }
                catch
                {
                    RefreshingVisibility = false;
                    // When fetching throws, Vehicles and the two flags keep their previous values,
                    // and the loading indicator is cleared before the message is shown.
                    StaticClasses.MessageBox.Show(AppResources.FailedToGetVehiclesMessageBoxContent);
                }
                finally
                {
                    RefreshingVisibility = false;
                }
            }
            else
                GetVehiclesFromProvider();
        }

        public RelayCommand AddVehicle
        {
            get
            {
                return new RelayCommand(() =>
                                            {
                                                // Checks the collection itself, so with three or
                                                // more vehicles the command shows the limit message
                                                // even if the bound button was not disabled.
                                                if (_vehicles.Count >= 3)
                                                    StaticClasses.MessageBox.Show(AppResources.MessageBoxOnly3CarsAllowed);
                                                else
                                                    StaticClasses.Navigation.Navigate(PageNames.AddEditCarPage);
                                            });
            }
        }

        public RelayCommand<VehicleModel> SelectVehicleAsDefault
        {
            get
            {
                return new RelayCommand<VehicleModel>((obj) =>
                                                          {
                                                              // The provider marks the vehicle by Id; rebuilding
                                                              // the list then asks the provider for IsDefault on
                                                              // every item, so the display follows the provider's
                                                              // answer.
                                                              _vehicleDataProvider.SetVehicleAsDefault(obj.Id);
                                                              GetVehiclesFromProvider();
                                                          });
            }
        }

        public RelayCommand<VehicleModel> UncheckVehicleAsDefault
        {
            get
            {
                return new RelayCommand<VehicleModel>((obj) =>
                {
                    // The command parameter is not used; the provider clears the default without
                    // being told which vehicle.
                    _vehicleDataProvider.UncheckVehicleAsDefault();
                    GetVehiclesFromProvider();
                });
            }
        }

        public RelayCommand<VehicleModel> EditVehicle
        {
            get
            {
                return new RelayCommand<VehicleModel>((obj) =>
                    {
                        // The vehicle reaches the add/edit page through this global rather than a
                        // navigation parameter; AddVehicle opens the same page without setting it.
                        GlobalVariables.VehicleToEdit = obj;
                        StaticClasses.Navigation.Navigate(PageNames.AddEditCarPage);
                    });
            }
        }

        public RelayCommand<VehicleModel> DeleteVehicle
        {
            get { return new RelayCommand<VehicleModel>(async (obj) =>
                        {
                            RefreshingVisibility = true;
                            // The list reloads only when the provider reports a successful
                            // removal; a failed removal leaves the list unchanged and just hides
                            // the indicator.
                            if (await _vehicleDataProvider.RemoveVehicle(obj))
                            {
                                await Refresh(true);
                                // Replaces the list Refresh just built with a plain copy of the
                                // provider's vehicles, so IsDefault is not recomputed by this
                                // step.
                                Vehicles = new ObservableCollection<VehicleModel>(_vehicleDataProvider.Vehicles);
                            }
                            RefreshingVisibility = false;
                        }); 
            }
        }

        public RelayCommand SettingsCmd
        {
            get { return new RelayCommand(() => { StaticClasses.Navigation.Navigate(PageNames.SettingsPage); }); }
        }

        public RelayCommand GoBackCommand
        {
            get { return new RelayCommand(() => { StaticClasses.Navigation.GoBack() ; }); }
        }

        #endregion
        #endregion
        #region Public Properties

        public ObservableCollection<VehicleModel> Vehicles
        {
            get { return _vehicles; }
            set
            {
                _vehicles = value;
                RaisePropertyChanged(() => Vehicles);
            }
        }

        public VehicleModel SelectedVehicle
        {
            get { return _selectedVehicle; }
            set
            {
                _selectedVehicle = value;
                RaisePropertyChanged(() => SelectedVehicle);
                // Connect runs only while selection is enabled, so a tap while selection is
                // disabled only updates SelectedVehicle and does not hand the vehicle to the
                // provider.
                if (CarSelectionEnabled)
                    Connect();
            }
        }

        public bool RefreshingVisibility
        {
            get { return _refreshingVisibility; }
            set
            {
                _refreshingVisibility = value;
                RaisePropertyChanged(() => RefreshingVisibility);
            }
        }

        public bool CarSelectionEnabled 
        {
            get { return _carSelectionEnabled; }
            set
            {
                _carSelectionEnabled = value; 
                RaisePropertyChanged(() => CarSelectionEnabled);
            }
        }

        public bool NoCarsVisibility
        {
            get { return _noCarsVisibility; }
            set
            {
                _noCarsVisibility = value; 
                RaisePropertyChanged(() => NoCarsVisibility);
            }
        }

        public bool AddCarEnabled
        {
            get { return _addCarEnabled; }
            set
            {
                _addCarEnabled = value; 
                RaisePropertyChanged(() => AddCarEnabled);
            }
        }
        #endregion

        #region Private Work Methods

        private void Connect()
        {
            // A null selection, for example one cleared by NavigatedTo, is ignored.
            if (SelectedVehicle == null) return;

            _vehicleDataProvider.SetVehicle(SelectedVehicle);
            // On WP8 the page stays open after a vehicle is chosen; on other platforms it returns
            // to the previous page.
            if(GlobalVariables.CurrentPlatform != MobilePlatform.WP8)
                StaticClasses.Navigation.GoBack();
        }

        private void GetVehiclesFromProvider()
        {
            // A new collection is built and assigned instead of changing the old one in place, so
            // the Vehicles setter raises a change for the whole list.
            var veh = new ObservableCollection<VehicleModel>(_vehicleDataProvider.Vehicles);
            foreach (var item in veh)
                item.IsDefault = _vehicleDataProvider.IsDefault(item);

            Vehicles = veh;
        }
        #endregion
    }
}
