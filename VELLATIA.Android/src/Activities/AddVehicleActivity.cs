/*
 * Runs the screen for entering or editing a vehicle, binding its widgets to the AddEditVehicle
 * view model taken from App.Locator. OnCreate sets the layout, then wires text fields, button
 * states and commands to the view model, and registers this instance with the navigation service.
 * OnNavigatedTo hands control to the view model once the page is shown. Widgets are found lazily
 * through FindViewById and cached, so they can only be read after SetContentView has run. Fuel
 * type is kept in the view model as an index into FuelTypePossibilities and is picked through a
 * list dialog.
 */
using System.Collections.Generic;
using Android.App;
using Android.OS;
using Android.Views;
using Android.Widget;
using VELLATIA.Adapters;
using static VELLATIA.Adapters.Android.NavigationService;
using VELLATIA.Android.UILogic;
using GalaSoft.MvvmLight.Helpers;
using GalaSoft.MvvmLight.Ioc;

namespace VELLATIA.Android.Activities
{
    [Activity]
    public class AddVehicleActivity : ActivityBaseEx
    {
        /// <summary>
        /// Holds every binding made in InitializeBindings so they stay referenced while the
        /// activity lives.
        /// </summary>
        private List<Binding> _bindings;
        public VM.AddEditVehicleViewModel Vm => App.Locator.AddEditVehicle;

        /// <summary>
        /// Each widget property looks the view up on first read and caches it in its backing field;
        /// before the layout is set the lookup returns null and nothing is cached, so the lookup is
        /// retried on the next read.
        /// </summary>
        public Button ButtonActionBarClose => _buttonActionBarClose ?? (_buttonActionBarClose = FindViewById<Button>(Resource.Id.ButtonActionBarClose));
        private Button _buttonActionBarClose;

        public Button ButtonActionBarDelete => _buttonActionBarDelete ?? (_buttonActionBarDelete = FindViewById<Button>(Resource.Id.ButtonActionBarDelete));
        private Button _buttonActionBarDelete;

        public Button ButtonActionBarCheck => _buttonActionBarCheck ?? (_buttonActionBarCheck = FindViewById<Button>(Resource.Id.ButtonActionBarCheck));
        private Button _buttonActionBarCheck;

        public EditText MakeField => _makeField ?? (_makeField = FindViewById<EditText>(Resource.Id.EditCarListItemMakeField));
        private EditText _makeField;

        public EditText ModelField => _modelField ?? (_modelField = FindViewById<EditText>(Resource.Id.EditCarListItemModelField));
        private EditText _modelField;

        public EditText YearField => _yearField ?? (_yearField = FindViewById<EditText>(Resource.Id.EditCarListItemYearField));
        private EditText _yearField;

        public LinearLayout EditCarListItemFuelType => _editCarListItemFuelType ?? (_editCarListItemFuelType = FindViewById<LinearLayout>(Resource.Id.EditCarListItemFuelType));
        private LinearLayout _editCarListItemFuelType;

        public TextView EditCarListItemFuelTypeTitle => _editCarListItemFuelTypeTitle ?? (_editCarListItemFuelTypeTitle = FindViewById<TextView>(Resource.Id.EditCarListItemFuelTypeTitle));
        private TextView _editCarListItemFuelTypeTitle;

        public TextView EditCarListItemFuelTypeDescription => _editCarListItemFuelTypeDescription ?? (_editCarListItemFuelTypeDescription = FindViewById<TextView>(Resource.Id.EditCarListItemFuelTypeDescription));
        private TextView _editCarListItemFuelTypeDescription;

        private LinearLayout _editCarListItemGearboxType;
        private TextView _editCarListItemGearboxTypeTitle;
        private TextView _editCarListItemGearboxTypeDescription;
        private LinearLayout _editCarListitemNumberOfGears;
        private TextView _editCarListitemNumberOfGearsTitle;
        private TextView _editCarListitemNumberOfGearsDescription;

        public ToggleButton ButtonToogleShowAdvanced => _buttonToogleShowAdvanced ?? (_buttonToogleShowAdvanced = FindViewById<ToggleButton>(Resource.Id.ButtonToogleShowAdvanced));
        private ToggleButton _buttonToogleShowAdvanced;

        public LinearLayout AdvancedItems => _advancedItems ?? (_advancedItems = FindViewById<LinearLayout>(Resource.Id.AdvancedItems));
        private LinearLayout _advancedItems;
        public EditText PlateNumbersField => _plateNumbersField ?? (_plateNumbersField = FindViewById<EditText>(Resource.Id.EditCarListItemPlateNumbersField));
        private EditText _plateNumbersField;

        public EditText VinNumberField => _vinNumberField ?? (_vinNumberField = FindViewById<EditText>(Resource.Id.EditCarListItemVinNumberField));
        private EditText _vinNumberField;

        public EditText EngineCapacityField => _engineCapacityField ?? (_engineCapacityField = FindViewById<EditText>(Resource.Id.EditCarListItemEngineCapacityField));
        private EditText _engineCapacityField;

        public EditText EnginePowerField => _enginePowerField ?? (_enginePowerField = FindViewById<EditText>(Resource.Id.EditCarListItemEnginePowerField));
        private EditText _enginePowerField;

        private EditText _tankCapacityField;

        public FrameLayout ProgressBarFrameLayout => _progressBarFrameLayout ?? (_progressBarFrameLayout = FindViewById<FrameLayout>(Resource.Id.ProgressBarFrameLayout));
        private FrameLayout _progressBarFrameLayout;

        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);

            // Reuses an existing list, cleared, so that bindings from an earlier OnCreate on this
            // instance do not pile up next to the new ones.
            if (_bindings == null)
            {
                _bindings = new List<Binding>();
            }
            else
            {
                _bindings.Clear();
            }

            // Must come before InitializeBindings, because the widget properties find their views
            // in this layout.
            SetContentView(Resource.Layout.AddVehicle);

            InitializeBindings();

            // Tells the navigation service which live activity stands for this page type.
            SimpleIoc.Default
                .GetInstance<INavigationService>()
                .SetPageActivity(typeof(AddVehicleActivity), this);
        }

        /// <summary>
        /// This is async void because it overrides a void method, so the base class cannot await
        /// the view model's NavigatedTo.
        /// </summary>
        protected override async void OnNavigatedTo()
        {
            await Vm.NavigatedTo();
        }

        private void InitializeBindings()
        {
            _bindings.Add(this.SetBinding(() => Vm.Make, () => MakeField.Text, BindingMode.TwoWay));
            _bindings.Add(this.SetBinding(() => Vm.Model, () => ModelField.Text, BindingMode.TwoWay));
            _bindings.Add(this.SetBinding(() => Vm.ProductionYear, () => YearField.Text, BindingMode.TwoWay));
            // FuelType is an int index, and the description shows the matching entry; for example,
            // FuelType 2 shows FuelTypePossibilities[2].
            _bindings.Add(this.SetBinding(() => Vm.FuelType, () => EditCarListItemFuelTypeDescription.Text, BindingMode.TwoWay)
                .ConvertSourceToTarget(i => Vm.FuelTypePossibilities[i]));
            _bindings.Add(this.SetBinding(() => Vm.PlateNumbers, () => PlateNumbersField.Text, BindingMode.TwoWay));
            _bindings.Add(this.SetBinding(() => Vm.VinNumber, () => VinNumberField.Text, BindingMode.TwoWay));
            _bindings.Add(this.SetBinding(() => Vm.Engine, () => EngineCapacityField.Text, BindingMode.TwoWay));
            // A power of 0 shows as an empty field instead of "0"; 150 shows as "150".
            _bindings.Add(this.SetBinding(() => Vm.EnginePower, () => EnginePowerField.Text, BindingMode.TwoWay)
                .ConvertSourceToTarget(i => i == 0 ? string.Empty : i.ToString()));

            // The toggle's checked state alone decides whether the advanced fields are shown, and
            // no binding is involved.
            ButtonToogleShowAdvanced.SetOnCheckedChangeListener(new AdvencedToggleButtonListener(AdvancedItems));


            // The check button can be tapped only while the view model reports
            // AddVehicleButtonEnabled.
            _bindings.Add(this.SetBinding(() => Vm.AddVehicleButtonEnabled, () => ButtonActionBarCheck.Enabled));
            // Gone takes the button out of the layout, so it leaves no empty space when hidden.
            _bindings.Add(this.SetBinding(() => Vm.DeleteVehicleButtonVisible, () => ButtonActionBarDelete.Visibility)
                .ConvertSourceToTarget(b => b ? ViewStates.Visible : ViewStates.Gone));
            _bindings.Add(this.SetBinding(() => Vm.ProgressBarVisibility, () => ProgressBarFrameLayout.Visibility)
                .ConvertSourceToTarget(b => b ? ViewStates.Visible : ViewStates.Gone));


            // SetCommand ties each button's Click event to a view model command, so adding,
            // deleting and going back are handled by the view model.
            ButtonActionBarCheck.SetCommand("Click", Vm.AddCarCommand);
            ButtonActionBarDelete.SetCommand("Click", Vm.DeleteVehicleCommand);
            ButtonActionBarClose.SetCommand("Click", Vm.GoBackCommand);
            EditCarListItemFuelType.Click += (sender, args) =>
            {
                // The dialog leaves out entry 0 of FuelTypePossibilities, so row i stands for
                // index i + 1: choosing the first row (i = 0) sets FuelType to 1. GetRange needs
                // at least one entry, since an empty list would give it a count of -1 and make it
                // throw.
                var action = new DialogListAction(this, EditCarListItemFuelTypeTitle.Text, Vm.FuelTypePossibilities.GetRange(1, Vm.FuelTypePossibilities.Count - 1), i =>
                {
                    Vm.FuelType = i + 1;
                });

                action.Action();
            };
        }

        /// <summary>
        /// Shows or hides the layout passed in when it is built, following the state of the toggle
        /// it listens to.
        /// </summary>
        private class AdvencedToggleButtonListener : Activity, CompoundButton.IOnCheckedChangeListener
        {
            private readonly LinearLayout _advencedLinearLayout;

            public AdvencedToggleButtonListener(LinearLayout advencedLinearLayout)
            {
                _advencedLinearLayout = advencedLinearLayout;
            }

            public void OnCheckedChanged(CompoundButton buttonView, bool isChecked)
            {
                // Gone hides the advanced fields and also frees their space, so the fields below
                // move up.
                _advencedLinearLayout.Visibility = isChecked ? ViewStates.Visible : ViewStates.Gone;
            }
        }


    }
}
