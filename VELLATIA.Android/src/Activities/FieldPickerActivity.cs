/*
 * Drives a screen where the user picks one data field out of a list of rows, each row a
 * LinearLayout holding a title, a description, a field-type label and a radio button. OnCreate
 * sets the layout, pairs each non-header view-model item with its row, and then wires MvvmLight
 * bindings and click handlers over those pairs. The SelectedItem binding keeps exactly one row
 * checked, and the ItemDictionary binding copies each item's header, disabled and hidden flags
 * onto its row. Tapping a row selects it in the view model and may open a dialog whose choices run
 * view-model commands.
 */
using Android.App;
using static VELLATIA.Adapters.Android.NavigationService;
using System.Collections.Generic;
using VELLATIA.VM;
using VELLATIA.Models;
using VELLATIA.LocalizedResources.Resources;
using GalaSoft.MvvmLight.Helpers;
using VELLATIA.BL.Static;
using VELLATIA.BL.Classes;
using System;
using Android.Widget;
using System.Linq;
using VELLATIA.Adapters;
using Android.Views;
using VELLATIA.Android.UILogic;
using GalaSoft.MvvmLight.Ioc;

namespace VELLATIA.Android.Activities
{
    /// <summary>
    /// The view-model item objects themselves are the link between bindings, click handlers and
    /// rows, so the same instances must stay in ItemDictionary and be assigned to SelectedItem.
    /// </summary>
    [Activity]
    public class FieldPickerActivity : ActivityBaseEx
    {
        #region Class members

        /// <summary>
        /// Holding the Binding objects here keeps them referenced while the activity lives; if
        /// OnCreate runs again on the same instance the list is cleared rather than replaced.
        /// </summary>
        private List<Binding> _bindings;
        /// <summary>
        /// Keyed by view-model item, not by field type, so Vm.SelectedItem can index it directly;
        /// list group headers never get an entry.
        /// </summary>
        private Dictionary<CustomFieldDataModel, CustomField> _customFields;

        private Button  _buttonActionBarClose;

        /// <summary>
        /// Backing field for GpsModeHelperText; like the row fields below it stays null until its
        /// property is first read.
        /// </summary>
        private FrameLayout _gpsModeHelperText;

        private LinearLayout _dateTimeFieldPickerButton;
        private LinearLayout _drivingTimeFieldPickerButton;
        private LinearLayout _distanceFieldPickerButton;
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

        #endregion

        #region Load and activity methods

        /// <summary>
        /// The order matters: the layout must be set before InitializeDictionary reads the row
        /// properties, and _customFields must exist before InitializeBindings iterates it.
        /// </summary>
        protected override void OnCreate(global::Android.OS.Bundle bundle)
        {
            base.OnCreate(bundle);

            if (_bindings == null)
            {
                _bindings = new List<Binding>();
            }
            else
            {
                _bindings.Clear();
            }

            // Before this call FindViewById would find nothing, and the CustomField constructor
            // would then fail calling FindViewById on a null layout.
            SetContentView(Resource.Layout.FieldPicker);

            InitializeDictionary();
            InitializeBindings();

            // Registers this instance as the live page for its type with the navigation service
            // taken from the IoC container.
            SimpleIoc.Default.GetInstance<INavigationService>().SetPageActivity(typeof(FieldPickerActivity), this);
        }

        protected override void OnNavigatedTo()
        {
            Vm.NavigatedTo();
        }

        /// <summary>
        /// Builds a type-to-row table, then gives every non-header view-model item the row for its
        /// type; a non-header item whose type is not among the fourteen listed makes the indexer
        /// throw, and the same item under two keys makes Add throw.
        /// </summary>
        private void InitializeDictionary()
        {
            // The Speed type is tied to one row, chosen once by the global mode: in OBD mode the
            // plain speed row, otherwise the GPS speed row, so the other speed row never becomes a
            // CustomField.
            var activityCustomFields = new Dictionary<CustomFieldType, CustomField>
            {
                { CustomFieldType.Accelerator, new CustomField(AcceleratorPedalPositionFieldPickerButton) },
                { CustomFieldType.MAF, new CustomField(AirflowFieldPickerButton) },
                { CustomFieldType.Coolant, new CustomField(CoolantTemperatureFieldPickerButton) },
                { CustomFieldType.Clock, new CustomField(DateTimeFieldPickerButton) },
                { CustomFieldType.TraveledDistance, new CustomField(DistanceFieldPickerButton) },
                { CustomFieldType.TripTime, new CustomField(DrivingTimeFieldPickerButton) },
                { CustomFieldType.Load, new CustomField(EngineLoadFieldPickerButton) },
                { CustomFieldType.FuelBurnt, new CustomField(FuelConsumptionFieldPickerButton) },
                { CustomFieldType.LongTrim, new CustomField(LongTermFuelTrimFieldPickerButton) },
                { CustomFieldType.RPM, new CustomField(RPMFieldPickerButton) },
                { CustomFieldType.ShortTrim, new CustomField(ShortTermFuelTrimFieldPickerButton) },
                { CustomFieldType.Speed, new CustomField(GlobalVariables.ApplicationMode.IsOBD() ? SpeedFieldPickerButton : SpeedGpsFieldPickerButton) },
                { CustomFieldType.Throttle, new CustomField(ThrottlePositionFieldPickerButton) },
                { CustomFieldType.Voltage, new CustomField(VoltageFieldPickerButton) }
            };

            // A new dictionary on each call, so rows from an earlier OnCreate are not kept.
            _customFields = new Dictionary<CustomFieldDataModel, CustomField>();

            foreach (var item in Vm.ItemDictionary)
            {
                if (!item.Value.IsListGroupHeader)
                {
                    _customFields.Add(item.Value, activityCustomFields[item.Key]);
                }
            }
        }

        private void InitializeBindings()
        {
            // Unchecks every checked row and clears its type label, then checks the selected row
            // and shows its KindString; SelectedItem must be null or an item that has a row, or
            // the indexer throws.
            _bindings.Add(this.SetBinding(() => Vm.SelectedItem).WhenSourceChanges(
                () =>
                {
                    // Only layout and radio-button state change inside the loop, not the
                    // dictionary itself, so enumerating it lazily while writing Checked stays
                    // valid.
                    foreach (var pair in _customFields.Where((pair) => pair.Value.Checked))
                    {
                        pair.Value.Checked = false;
                        pair.Value.ControlType = string.Empty;
                    }

                    if (Vm.SelectedItem != null)
                    {
                        _customFields[Vm.SelectedItem].Checked = true;
                        _customFields[Vm.SelectedItem].ControlType = Vm.SelectedItem.KindString;
                    }
                }));
            // Refreshes title, enabled state and visibility for every item that has a row; header
            // items are filtered out by ContainsKey.
            _bindings.Add(this.SetBinding(() => Vm.ItemDictionary).WhenSourceChanges(
                () =>
                {
                    foreach (var pair in Vm.ItemDictionary.Where((customFieldItem) => _customFields.ContainsKey(customFieldItem.Value)))
                    {
                        _customFields[pair.Value].Title = pair.Value.Header;
                        _customFields[pair.Value].Enabled = !pair.Value.IsDisabled;
                        _customFields[pair.Value].Visibility = pair.Value.IsHidden ? ViewStates.Gone : ViewStates.Visible;

                        // Only the fuel-consumption row's description visibility follows the view
                        // model; the other rows keep the description visibility their layout gives
                        // them.
                        if (pair.Key == CustomFieldType.FuelBurnt)
                        {
                            _customFields[pair.Value].DescriptionVisibility = pair.Value.OnlyGasolineEnginesLabelVisible;
                        }
                    }
                }));

            // One handler is attached per row on each OnCreate; the foreach variable is fresh per
            // iteration, so each closure keeps its own item.
            foreach (var customField in _customFields)
            {
                customField.Value.Layout.Click += (object sender, EventArgs args) =>
                {
                    // Setting SelectedItem first fires the binding that checks this row;
                    // SelectField then sets the flags read below.
                    Vm.SelectedItem = customField.Key;

                    Vm.SelectField(customField.Key.Type);

                    // Fields with no sub-options end the tap here, selected but without a dialog.
                    if (!Vm.SubListVisibility)
                    {
                        return;
                    }

                    // The options list is built in a fixed order and the callback maps the chosen
                    // index back through this same list by string; for example, with only trip
                    // average and consumed visible the list is [average, consumed] and index 0
                    // runs SelectTripAverage.
                    var options = new List<string>();

                    if (Vm.CurrentVisibility)
                    {
                        options.Add(AppResources.CustomFieldTypeCurrent);
                    }

                    if (Vm.TripAverageVisibility)
                    {
                        options.Add(AppResources.CustomFieldTypeAverageForTrip);
                    }

                    if (Vm.ConsumedForTripVisibility)
                    {
                        options.Add(AppResources.CustomFieldTypeConsumedForTrip);
                    }

                    // The dialog is titled with Vm.SubListStatName and shows only the options
                    // collected above.
                    new DialogListAction(this, Vm.SubListStatName, options,
                        (int i) =>
                        {
                            if (options[i] == AppResources.CustomFieldTypeCurrent)
                            {
                                Vm.SelectCurrent.Execute(null);
                            }
                            else if (options[i] == AppResources.CustomFieldTypeAverageForTrip)
                            {
                                Vm.SelectTripAverage.Execute(null);
                            }
                            else if (options[i] == AppResources.CustomFieldTypeConsumedForTrip)
                            {
                                Vm.SelectConsumedForTrip.Execute(null);
                            }
                        }).Action();
                };
            }
            // The helper text is shown only in GPS mode; the two speed bindings below show the
            // plain speed row when the mode is OBD and the GPS speed row in GPS mode.
            _bindings.Add(this.SetBinding(() => Vm.ApplicationMode, () => GpsModeHelperText.Visibility, BindingMode.Default).ConvertSourceToTarget(
                mode =>
                {
                    return mode == ApplicationMode.GPS
                        ? ViewStates.Visible
                        : ViewStates.Gone;
                }));
            // The row tied to the Speed item also has its Visibility written by the ItemDictionary
            // binding, so for that row the binding that fires last decides.
            _bindings.Add(this.SetBinding(() => Vm.ApplicationMode, () => SpeedFieldPickerButton.Visibility, BindingMode.Default).ConvertSourceToTarget(
                mode =>
                {
                    return mode.IsOBD()
                        ? ViewStates.Visible
                        : ViewStates.Gone;
                }));
            _bindings.Add(this.SetBinding(() => Vm.ApplicationMode, () => SpeedGpsFieldPickerButton.Visibility, BindingMode.Default).ConvertSourceToTarget(
                mode =>
                {
                    return mode == ApplicationMode.GPS
                        ? ViewStates.Visible
                        : ViewStates.Gone;
                }));

            // Binds the close button's Click event to GoBackCommand, which also follows the
            // command's CanExecute.
            ButtonActionBarClose.SetCommand("Click", Vm.GoBackCommand);
        }

        #endregion

        #region Properties

        /// <summary>
        /// Resolved from App.Locator on every read rather than cached here.
        /// </summary>
        public FieldPickerViewModel Vm
        {
            get
            {
                return App.Locator.FieldPicker;
            }
        }

        /// <summary>
        /// Each view property looks up its view on first read and caches it; reading one before
        /// SetContentView returns null, and that null is not cached, so it is looked up again on
        /// the next read.
        /// </summary>
        public Button ButtonActionBarClose
        {
            get
            {
                return _buttonActionBarClose ?? (_buttonActionBarClose = FindViewById<Button>(Resource.Id.ButtonActionBarClose));
            }
        }

        public FrameLayout GpsModeHelperText
        {
            get
            {
                return _gpsModeHelperText ?? (_gpsModeHelperText = FindViewById<FrameLayout>(Resource.Id.GpsModeHelperText));
            }
        }

        public LinearLayout DateTimeFieldPickerButton
        {
            get
            {
                return _dateTimeFieldPickerButton ?? (_dateTimeFieldPickerButton = FindViewById<LinearLayout>(Resource.Id.DateTimeFieldPickerButton));
            }
        }

        public LinearLayout DrivingTimeFieldPickerButton
        {
            get
            {
                return _drivingTimeFieldPickerButton ?? (_drivingTimeFieldPickerButton = FindViewById<LinearLayout>(Resource.Id.DrivingTimeFieldPickerButton));
            }
        }

        public LinearLayout DistanceFieldPickerButton
        {
            get
            {
                return _distanceFieldPickerButton ?? (_distanceFieldPickerButton = FindViewById<LinearLayout>(Resource.Id.DistanceFieldPickerButton));
            }
        }

        /// <summary>
        /// Shown only in OBD mode by the ApplicationMode binding.
        /// </summary>
        public LinearLayout SpeedFieldPickerButton
        {
            get
            {
                return _speedFieldPickerButton ?? (_speedFieldPickerButton = FindViewById<LinearLayout>(Resource.Id.SpeedFieldPickerButton));
            }
        }

        /// <summary>
        /// Shown only in GPS mode by the ApplicationMode binding.
        /// </summary>
        public LinearLayout SpeedGpsFieldPickerButton
        {
            get
            {
                return _speedGpsFieldPickerButton ?? (_speedGpsFieldPickerButton = FindViewById<LinearLayout>(Resource.Id.SpeedGpsFieldPickerButton));
            }
        }

        public LinearLayout RPMFieldPickerButton
        {
            get
            {
                return _RPMFieldPickerButton ?? (_RPMFieldPickerButton = FindViewById<LinearLayout>(Resource.Id.RPMFieldPickerButton));
            }
        }

        public LinearLayout FuelConsumptionFieldPickerButton
        {
            get
            {
                return _fuelConsumptionFieldPickerButton ?? (_fuelConsumptionFieldPickerButton = FindViewById<LinearLayout>(Resource.Id.FuelConsumptionFieldPickerButton));
            }
        }

        public LinearLayout ThrottlePositionFieldPickerButton
        {
            get
            {
                return _throttlePositionFieldPickerButton ?? (_throttlePositionFieldPickerButton = FindViewById<LinearLayout>(Resource.Id.ThrottlePositionFieldPickerButton));
            }
        }

        public LinearLayout EngineLoadFieldPickerButton
        {
            get
            {
                return _engineLoadFieldPickerButton ?? (_engineLoadFieldPickerButton = FindViewById<LinearLayout>(Resource.Id.EngineLoadFieldPickerButton));
            }
        }

        public LinearLayout AcceleratorPedalPositionFieldPickerButton
        {
            get
            {
                return _acceleratorPedalPositionFieldPickerButton ?? (_acceleratorPedalPositionFieldPickerButton = FindViewById<LinearLayout>(Resource.Id.AcceleratorPedalPositionFieldPickerButton));
            }
        }

        public LinearLayout AirflowFieldPickerButton
        {
            get
            {
                return _airflowFieldPickerButton ?? (_airflowFieldPickerButton = FindViewById<LinearLayout>(Resource.Id.AirflowFieldPickerButton));
            }
        }

        public LinearLayout CoolantTemperatureFieldPickerButton
        {
            get
            {
                return _coolantTemperatureFieldPickerButton ?? (_coolantTemperatureFieldPickerButton = FindViewById<LinearLayout>(Resource.Id.CoolantTemperatureFieldPickerButton));
            }
        }

        public LinearLayout VoltageFieldPickerButton
        {
            get
            {
                return _voltageFieldPickerButton ?? (_voltageFieldPickerButton = FindViewById<LinearLayout>(Resource.Id.VoltageFieldPickerButton));
            }
        }

        public LinearLayout ShortTermFuelTrimFieldPickerButton
        {
            get
            {
                return _shortTermFuelTrimFieldPickerButton ?? (_shortTermFuelTrimFieldPickerButton = FindViewById<LinearLayout>(Resource.Id.ShortTermFuelTrimFieldPickerButton));
            }
        }

        public LinearLayout LongTermFuelTrimFieldPickerButton
        {
            get
            {
                return _longTermFuelTrimFieldPickerButton ?? (_longTermFuelTrimFieldPickerButton = FindViewById<LinearLayout>(Resource.Id.LongTermFuelTrimFieldPickerButton));
            }
        }

        #endregion
        #region Nested types
        /// <summary>
        /// Wraps one row and finds its child views by IDs that every row layout shares; most
        /// members are write-only setters that push values straight into those views.
        /// </summary>
        private class CustomField
        {
            public CustomField(LinearLayout layout)
            {
                _layout = layout;
                _title = layout.FindViewById<TextView>(Resource.Id.CustomFieldSelection_Title);
                _description = layout.FindViewById<TextView>(Resource.Id.CustomFieldSelection_Description);
                _fieldType = layout.FindViewById<TextView>(Resource.Id.CustomFieldSelection_FieldType);
                _radioButton = layout.FindViewById<RadioButton>(Resource.Id.CustomFieldSelection_SelectedRadioButton);
            }

            /// <summary>
            /// Fills the field-type label; the SelectedItem binding sets it to the item's
            /// KindString or to an empty string.
            /// </summary>
            public string ControlType
            {
                set
                {
                    _fieldType.Text = value;
                }
            }

            /// <summary>
            /// Unlike DescriptionVisibility, Title and Description do not check for a missing
            /// TextView.
            /// </summary>
            public string Title { set { _title.Text = value; } }
            public string Description { set { _description.Text = value; } }
            /// <summary>
            /// Skipped silently when the row layout has no description view.
            /// </summary>
            public bool DescriptionVisibility
            {
                set
                {
                    if (_description != null)
                    {
                        _description.Visibility = value
                            ? ViewStates.Visible
                            : ViewStates.Gone;
                    }
                }
            }
            /// <summary>
            /// Activated on the row is the state read back, and the setter writes the radio button
            /// and Activated together, so the two always agree when changed through this property.
            /// </summary>
            public bool Checked
            {
                get
                {
                    return _layout.Activated;
                }
                set
                {
                    _layout.Activated = _radioButton.Checked = value;
                }
            }
            /// <summary>
            /// Only the row layout's Enabled flag changes; its child views are not touched here.
            /// </summary>
            public bool Enabled { set { _layout.Enabled = value; } }
            public ViewStates Visibility { set { _layout.Visibility = value; } }
            public LinearLayout Layout { get { return _layout; } }

            private readonly LinearLayout _layout;
            private readonly TextView _title;
            private readonly TextView _description;
            private readonly TextView _fieldType;
            private readonly RadioButton _radioButton;
        }
        #endregion
    }
}
