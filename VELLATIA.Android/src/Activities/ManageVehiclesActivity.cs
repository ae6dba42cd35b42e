/*
 * Shows the vehicles from the SelectVehicle view model in a list, with back and add buttons, and
 * an empty-state panel and a progress panel driven by view-model flags. OnCreate sets the layout,
 * wires the bindings and registers the activity with the navigation service. OnNavigatedTo hands
 * loading to the view model. The list adapter is rebuilt on each resume and whenever the view
 * model swaps in a new Vehicles collection. Tapping a row sends the vehicle at that position to
 * the edit command.
 */
using Android.App;
using Android.OS;
using Android.Views;
using Android.Widget;
using VELLATIA.Adapters.Android;
using static VELLATIA.Adapters.Android.NavigationService;
using VELLATIA.LocalizedResources.Resources;
using VELLATIA.VM;
using GalaSoft.MvvmLight.Helpers;
using GalaSoft.MvvmLight.Ioc;
using System.Collections.Generic;
using AdapterView = Android.Widget.AdapterView;
using VELLATIA.Adapters;
using VELLATIA.Models.ApiModels;

namespace VELLATIA.Android.Activities
{
    [Activity]
    public class ManageVehiclesActivity : ActivityBaseEx, AdapterView.IOnItemClickListener
    {
        private Button _buttonActionBarUpButton;
        private ListView _listView;
        private Button _addVehicleButton;
        private LinearLayout _emptyStateLinearLayout;
        private LinearLayout _progressBarFrameLayout;
        /// <summary>
        /// Keeps the created bindings referenced for the life of the activity.
        /// </summary>
        private List<Binding> _bindings;
        
        public SelectVehicleViewModel Vm => App.Locator.SelectVehicle;
        /// <summary>
        /// Each view property looks up its view once on first use and caches it, so it only works
        /// after SetContentView has run.
        /// </summary>
        public Button ButtonActionBarUpButton => _buttonActionBarUpButton ?? (_buttonActionBarUpButton = FindViewById<Button>(Resource.Id.ButtonActionBarUpButton));
        public ListView VehicleListView => _listView ?? (_listView = FindViewById<ListView>(Resource.Id.VehicleListView));
        public Button AddVehicleButton => _addVehicleButton ?? (_addVehicleButton = FindViewById<Button>(Resource.Id.AddVehicleButton));
        public LinearLayout EmptyStateLinearLayout => _emptyStateLinearLayout ?? (_emptyStateLinearLayout = FindViewById<LinearLayout>(Resource.Id.EmptyStateLinearLayout));
        public LinearLayout ProgressBarFrameLayout => _progressBarFrameLayout ?? (_progressBarFrameLayout = FindViewById<LinearLayout>(Resource.Id.ProgressBarFrameLayout));

        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);

            // Reuses an existing list and clears it, so a repeated OnCreate on the same instance
            // does not pile up old bindings.
            _bindings = _bindings == null ? new List<Binding>() : _bindings;
            _bindings.Clear();

            SetContentView(Resource.Layout.ManageVehicles);

            InitializeBindings();

            // Registers this live instance so the navigation service can map the page type to it.
            SimpleIoc.Default.GetInstance<INavigationService>().SetPageActivity(typeof(ManageVehiclesActivity), this);
        }

        /// <summary>
        /// Only starts the view model's load here; the list itself is filled by the Vehicles
        /// binding or by OnResume.
        /// </summary>
        protected override async void OnNavigatedTo()
        {
            await Vm.NavigatedTo();
        }

        protected override void OnResume()
        {
            base.OnResume();
            // Rebuilding on every resume keeps the list in step with Vm.Vehicles even if it
            // changed while the activity was paused.
            VehicleListView.Adapter = Vm.Vehicles.GetAdapter(GetVehiclesAdapter);
            VehicleListView.OnItemClickListener = this;
        }

        private void InitializeBindings()
        {
            ButtonActionBarUpButton.SetCommand(nameof(ButtonActionBarUpButton.Click), Vm.GoBackCommand);

            AddVehicleButton.SetCommand(nameof(AddVehicleButton.Click), Vm.AddVehicle);
            // The add button is enabled or disabled to follow AddCarEnabled.
            _bindings.Add(SetBinding(() => Vm.AddCarEnabled, () => AddVehicleButton.Enabled));


            // Maps true to Visible and false to Gone, so a hidden panel takes no layout space.
            _bindings.Add(SetBinding(() => Vm.NoCarsVisibility, () => EmptyStateLinearLayout.Visibility).ConvertSourceToTarget(b => b ? ViewStates.Visible : ViewStates.Gone));
            _bindings.Add(SetBinding(() => Vm.RefreshingVisibility, () => ProgressBarFrameLayout.Visibility).ConvertSourceToTarget(b => b ? ViewStates.Visible : ViewStates.Gone));

            // The view model replaces Vehicles with a new collection when it reloads, so the list is
            // rebuilt from the new one.
            _bindings.Add(this.SetBinding(() => Vm.Vehicles).WhenSourceChanges(() => VehicleListView.Adapter = Vm.Vehicles.GetAdapter(GetVehiclesAdapter)));
        }

        /// <summary>
        /// Inflates a fresh row on every call instead of reusing the passed view, then fills in
        /// manufacturer, model, the default-car marker and the plate text.
        /// </summary>
        private View GetVehiclesAdapter(int position, VehicleModel vehicle, View convertView)
        {
            convertView = LayoutInflater.Inflate(Resource.Layout.ManageVehiclesRow, null);
            convertView.FindViewById<TextView>(Resource.Id.MRFirstLetter).Text = vehicle.Manufacturer;
            convertView.FindViewById<TextView>(Resource.Id.MRLetter).Text = vehicle.Model;
            convertView.FindViewById<TextView>(Resource.Id.MRDefaultCar).Visibility = vehicle.IsDefault ? ViewStates.Visible : ViewStates.Gone;
            // An empty or null registration, for example "", shows the localized no-plate text
            // instead.
            convertView.FindViewById<TextView>(Resource.Id.MRPlateNumber).Text = string.IsNullOrEmpty(vehicle.RegistrationNumber) ? AppResources.ManageVehiclesPageNoPlateNumbers : vehicle.RegistrationNumber;
            return convertView;
        }

        public void OnItemClick(AdapterView parent, View view, int position, long id)
        {
            // Indexes Vm.Vehicles directly by position, which relies on the adapter having been
            // built from that same collection.
            Vm.EditVehicle.Execute(Vm.Vehicles[position]);
        }
    }
}
