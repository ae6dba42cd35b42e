/*
 * Android screen that lets the user pick one chart field from a list of row layouts, keeping the
 * rows in step with a shared view model. OnCreate loads the layout, maps each view-model item to
 * the row that shows it, then installs bindings. The bindings push the view model's selection,
 * per-item disabled and hidden flags, and application mode onto the rows, while row taps write the
 * choice back. InitializeDictionary must run before InitializeBindings, because the binding
 * callbacks and click handlers look rows up in that map.
 */
using Android.App;
using Android.Widget;
using Android.OS;
using System.Collections.Generic;
using VELLATIA.VM;
using VELLATIA.Models;
using GalaSoft.MvvmLight.Ioc;
using VELLATIA.Adapters;
using static VELLATIA.Adapters.Android.NavigationService;
using VELLATIA.BL.Static;
using GalaSoft.MvvmLight.Helpers;
using VELLATIA.Android;
using VELLATIA.BL.Classes;
using Android.Views;
using System.Linq;

namespace VELLATIA.Android.Activities
{
    [Activity]
    public class ChartPickerActivity : ActivityBaseEx
    {
        /// <summary>
        /// Wraps one row layout and the radio button inside it so that a row can be checked,
        /// enabled or shown as a unit.
        /// </summary>
        private class CustomField
        {
            public CustomField(LinearLayout layout)
            {
                _layout = layout;
                _radioButton = layout.FindViewById<RadioButton>(Resource.Id.radioChecked);
            }

            public bool Checked
            {
                get => _layout.Activated;
                // Sets the row's Activated state and the radio button together; the getter reads
                // only Activated, so both stay equal only while changes go through this setter.
                set => _layout.Activated = _radioButton.Checked = value;
            }

            public bool Enabled
            {
                set => _layout.Enabled = value;
            }

            public ViewStates Visibility
            {
                set => _layout.Visibility = value;
            }

            public LinearLayout Layout => _layout;

            private readonly LinearLayout _layout;

            private readonly RadioButton _radioButton;
        }

        private List<Binding> _bindings;

        /// <summary>
        /// Keys are the model instances taken from Vm.ItemDictionary, so a later lookup succeeds
        /// only with those same objects, such as Vm.SelectedItem.
        /// </summary>
        private Dictionary<CustomFieldDataModel, CustomField> _customFields;

        private Button _buttonActionBarClose;

        private FrameLayout _gpsModeHelperText;

        private LinearLayout _speedFieldPickerButton;
        private LinearLayout _speedGpsFieldPickerButton;
        private LinearLayout _RPMFieldPickerButton;
        private LinearLayout _fuelConsumptionFieldPickerButton;
        private LinearLayout _throttlePositionFieldPickerButton;
        private LinearLayout _engineLoadFieldPickerButton;
        private LinearLayout _acceleratorPedalPositionFieldPickerButton;
        private LinearLayout _airflowFieldPickerButton;
        private LinearLayout _coolantTemperatureFieldPickerButton;
        private LinearLayout _voltageFieldPickerButton;
        private LinearLayout _shortTermFuelTrimFieldPickerButton;
        private LinearLayout _longTermFuelTrimFieldPickerButton;

        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);
            
            // The list is cleared rather than replaced when it already exists, and it keeps every
            // Binding referenced for as long as the activity lives.
            if (_bindings == null) _bindings = new List<Binding>();
            else _bindings.Clear();

            SetContentView(Resource.Layout.ChartPicker);

            InitializeDictionary();
            InitializeBindings();

            // Registers this activity instance with the navigation service under its own type once
            // the bindings are in place.
            SimpleIoc.Default.GetInstance<INavigationService>().SetPageActivity(typeof(ChartPickerActivity), this);
        }

        private void InitializeDictionary()
        {
            // Eleven entries; a CustomFieldType missing from Vm.ItemDictionary throws
            // KeyNotFoundException, and two types sharing one model instance would throw on the
            // duplicate Add. The Speed item is tied to the OBD or GPS speed row according to
            // GlobalVariables.ApplicationMode at creation time.
            _customFields = new Dictionary<CustomFieldDataModel, CustomField>() {
                { Vm.ItemDictionary[CustomFieldType.Accelerator], new CustomField(AcceleratorPedalPositionFieldPickerButton) },
                { Vm.ItemDictionary[CustomFieldType.MAF], new CustomField(AirflowFieldPickerButton) },
                { Vm.ItemDictionary[CustomFieldType.Coolant], new CustomField(CoolantTemperatureFieldPickerButton) },
                { Vm.ItemDictionary[CustomFieldType.Load], new CustomField(EngineLoadFieldPickerButton) },
                { Vm.ItemDictionary[CustomFieldType.FuelBurnt], new CustomField(FuelConsumptionFieldPickerButton) },
                { Vm.ItemDictionary[CustomFieldType.LongTrim], new CustomField(LongTermFuelTrimFieldPickerButton) },
                { Vm.ItemDictionary[CustomFieldType.RPM], new CustomField(RPMFieldPickerButton) },
                { Vm.ItemDictionary[CustomFieldType.ShortTrim], new CustomField(ShortTermFuelTrimFieldPickerButton) },
                { Vm.ItemDictionary[CustomFieldType.Speed], new CustomField(GlobalVariables.ApplicationMode.IsOBD() ? SpeedFieldPickerButton : SpeedGpsFieldPickerButton) },
                { Vm.ItemDictionary[CustomFieldType.Throttle], new CustomField(ThrottlePositionFieldPickerButton) },
                { Vm.ItemDictionary[CustomFieldType.Voltage], new CustomField(VoltageFieldPickerButton) },
            };
        }

        private void InitializeBindings()
        {
            // Unchecks every row, then checks the selected one. For example, moving from Speed to
            // RPM unchecks the Speed row and checks the RPM row, and a null selection leaves no
            // row checked.
            _bindings.Add(this.SetBinding(() => Vm.SelectedItem).WhenSourceChanges(() =>
            {
                foreach (var customField in _customFields.Where(pair => pair.Value.Checked))
                {
                    customField.Value.Checked = false;
                }

                if (Vm.SelectedItem != null)
                    _customFields[Vm.SelectedItem].Checked = true;
            }));

            _bindings.Add(this.SetBinding(() => Vm.ItemDictionary).WhenSourceChanges(() =>
            {
                // Skips view-model items that have no row, so extra entries in ItemDictionary are
                // ignored.
                foreach (var customField in Vm.ItemDictionary.Where(customFieldItem => _customFields.ContainsKey(customFieldItem.Value)))
                {
                    _customFields[customField.Value].Enabled = !customField.Value.IsDisabled;
                    // A hidden item is set to Gone, so it takes no space in the list, while a
                    // disabled item stays visible but cannot be used.
                    _customFields[customField.Value].Visibility = customField.Value.IsHidden ? ViewStates.Gone : ViewStates.Visible;
                }
            }));

            foreach (var customField in _customFields)
            {
                // Each handler captures its own key-value pair, because a foreach variable is
                // scoped to a single iteration.
                customField.Value.Layout.Click += (sender, args) =>
                {
                    // Setting SelectedItem first fires the selection binding above, which updates
                    // the radio state before SelectField receives the item's type.
                    Vm.SelectedItem = customField.Key;
                    Vm.SelectField(customField.Key.Type);
                };
            }

            // The helper text shows only in GPS mode. The two bindings below swap the OBD and GPS
            // speed rows, and these mode bindings and the ItemDictionary binding both write the
            // speed rows' visibility, so the one that runs last decides it.
            _bindings.Add(this.SetBinding(() => Vm.ApplicationMode, () => GpsModeHelperText.Visibility).ConvertSourceToTarget(mode => mode == ApplicationMode.GPS ? ViewStates.Visible : ViewStates.Gone));
            _bindings.Add(this.SetBinding(() => Vm.ApplicationMode, () => SpeedFieldPickerButton.Visibility).ConvertSourceToTarget(mode => mode.IsOBD() ? ViewStates.Visible : ViewStates.Gone));
            _bindings.Add(this.SetBinding(() => Vm.ApplicationMode, () => SpeedGpsFieldPickerButton.Visibility).ConvertSourceToTarget(mode => mode == ApplicationMode.GPS ? ViewStates.Visible : ViewStates.Gone));

            // The close button's Click event runs GoBackCommand.
            ButtonActionBarClose.SetCommand("Click", Vm.GoBackCommand);
        }

        protected override void OnResume()
        {
            base.OnResume();
            // Runs after the base resume every time the screen returns to the foreground, not only
            // on first creation.
            Vm.NavigatedTo();
        }

        /// <summary>
        /// Resolved from the locator on each access instead of being stored in the activity.
        /// </summary>
        public ChartPickerViewModel Vm => App.Locator.ChartPicker;

        /// <summary>
        /// Each view property looks up its view once and caches it. Lookups only work after
        /// SetContentView; a null result is not cached, so the next access searches again.
        /// </summary>
        public Button ButtonActionBarClose => _buttonActionBarClose ?? (_buttonActionBarClose = FindViewById<Button>(Resource.Id.buttonActionBarClose));

        public FrameLayout GpsModeHelperText => _gpsModeHelperText ?? (_gpsModeHelperText = FindViewById<FrameLayout>(Resource.Id.gpsModeHelperText));

        /// <summary>
        /// The OBD speed row; SpeedGpsFieldPickerButton is the alternative row used in GPS mode.
        /// </summary>
        public LinearLayout SpeedFieldPickerButton => _speedFieldPickerButton ?? (_speedFieldPickerButton = FindViewById<LinearLayout>(Resource.Id.speedFieldPickerButton));

        public LinearLayout SpeedGpsFieldPickerButton => _speedGpsFieldPickerButton ?? (_speedGpsFieldPickerButton = FindViewById<LinearLayout>(Resource.Id.speedGpsFieldPickerButton));

        public LinearLayout RPMFieldPickerButton => _RPMFieldPickerButton ?? (_RPMFieldPickerButton = FindViewById<LinearLayout>(Resource.Id.RPMFieldPickerButton));

        public LinearLayout FuelConsumptionFieldPickerButton => _fuelConsumptionFieldPickerButton ?? (_fuelConsumptionFieldPickerButton = FindViewById<LinearLayout>(Resource.Id.fuelConsumptionFieldPickerButton));

        public LinearLayout ThrottlePositionFieldPickerButton => _throttlePositionFieldPickerButton ?? (_throttlePositionFieldPickerButton = FindViewById<LinearLayout>(Resource.Id.throttlePositionFieldPickerButton));

        public LinearLayout EngineLoadFieldPickerButton => _engineLoadFieldPickerButton ?? (_engineLoadFieldPickerButton = FindViewById<LinearLayout>(Resource.Id.engineLoadFieldPickerButton));

        public LinearLayout AcceleratorPedalPositionFieldPickerButton => _acceleratorPedalPositionFieldPickerButton ?? (_acceleratorPedalPositionFieldPickerButton = FindViewById<LinearLayout>(Resource.Id.acceleratorPedalPositionFieldPickerButton));

        public LinearLayout AirflowFieldPickerButton => _airflowFieldPickerButton ?? (_airflowFieldPickerButton = FindViewById<LinearLayout>(Resource.Id.airflowFieldPickerButton));
        
        public LinearLayout CoolantTemperatureFieldPickerButton => _coolantTemperatureFieldPickerButton ?? (_coolantTemperatureFieldPickerButton = FindViewById<LinearLayout>(Resource.Id.coolantTemperatureFieldPickerButton));
        
        public LinearLayout VoltageFieldPickerButton => _voltageFieldPickerButton ?? (_voltageFieldPickerButton = FindViewById<LinearLayout>(Resource.Id.voltageFieldPickerButton));
        
        public LinearLayout ShortTermFuelTrimFieldPickerButton => _shortTermFuelTrimFieldPickerButton ?? (_shortTermFuelTrimFieldPickerButton = FindViewById<LinearLayout>(Resource.Id.shortTermFuelTrimFieldPickerButton));
        
        /// <summary>
        /// Like the other row properties, this one is first read from InitializeDictionary and is
        /// wrapped there in a CustomField.
        /// </summary>
        public LinearLayout LongTermFuelTrimFieldPickerButton => _longTermFuelTrimFieldPickerButton ?? (_longTermFuelTrimFieldPickerButton = FindViewById<LinearLayout>(Resource.Id.longTermFuelTrimFieldPickerButton));
    }
}
