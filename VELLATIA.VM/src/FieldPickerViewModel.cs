/*
 * Drives a picker where the user assigns a statistic to a custom display slot given by
 * GlobalVariables.CustomFieldToUpdate. NavigatedTo resolves that slot's setting, recomputes each
 * field's disabled, hidden and gasoline-only label flags, and reselects the field whose index is
 * stored for the slot. SelectField stores the chosen field's index, then either finishes at once
 * when only one kind is allowed or opens a sub-list of the allowed kinds. SelectFieldType writes
 * the kind to a second setting, reports the choice to Insights and navigates back. NavigatedTo has
 * to run before SelectField because both settings derive from _relatedField.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using GalaSoft.MvvmLight;
using VELLATIA.Models;
using static VELLATIA.BL.Static.StaticClasses;
using GalaSoft.MvvmLight.Command;
using VELLATIA.BL.Static;
using static VELLATIA.BL.Static.Resources;
using VELLATIA.BL.Classes;

namespace VELLATIA.VM
{
	public class FieldPickerViewModel : ViewModelBase
	{
		public FieldPickerViewModel ()
		{
			// The dictionary serves lookups and flag updates, the list built with true is exposed
			// through ItemCollection, and the list built with false is used only to find the
			// stored selection.
			_customFieldsDictionary = UiHelpers.ViewDataCustomFields.GetDictionary(true);
			_customFieldsCollection = UiHelpers.ViewDataCustomFields.GetList(true);
			_customFieldsCollectionHeaderLess = UiHelpers.ViewDataCustomFields.GetList(false);
		}

		public void BackKeyPressed()
		{
			// Back first closes an open kind sub-list and navigates away only when none is shown.
			if (SubListVisibility) {
				SubListVisibility = false;
			} else {
				Navigation.GoBack ();
			}
		}

		public void NavigatedTo()
		{
			_relatedField = UiHelpers.ViewDataCustomFields.GetCurrentFieldValue(GlobalVariables.CustomFieldToUpdate);
			foreach (var i in _customFieldsDictionary) {
				// A field is disabled on non-gasoline vehicles when marked IsDisabledOnDiesels, or
				// in GPS mode when marked IsDisabledInGpsMode.
				i.Value.IsDisabled = (VehicleDataProvider.CurrentFuelType != FuelTypes.Gasoline && i.Value.IsDisabledOnDiesels)
				|| (GlobalVariables.ApplicationMode == ApplicationMode.GPS && i.Value.IsDisabledInGpsMode);
				// Fields marked IsHiddenOnSmallField are hidden only while slot 0 is being edited.
				i.Value.IsHidden = (i.Value.IsHiddenOnSmallField && GlobalVariables.CustomFieldToUpdate == 0);
				// The gasoline-only label shows for fields disabled by fuel type, and never in GPS
				// mode.
				i.Value.OnlyGasolineEnginesLabelVisible = i.Value.IsDisabled && i.Value.IsDisabledOnDiesels && 
					GlobalVariables.ApplicationMode != ApplicationMode.GPS;
			}
			// Only ItemDictionary is re-announced, since the flags were changed on the model
			// objects it already holds.
			RaisePropertyChanged(()=> ItemDictionary);

			int selection = Settings.Read<int> (_relatedField);
			// Find returns null when no field has the stored index, which leaves nothing selected.
			SelectedItem = new List<CustomFieldDataModel> (_customFieldsCollectionHeaderLess).Find (p => p.Index == selection);
		}

		public CustomFieldDataModel SelectedItem
		{
			get{ return _selectedItem; }
			set
			{
				_selectedItem = value;
				RaisePropertyChanged (()=> SelectedItem);
			}
		}

		public ObservableCollection<CustomFieldDataModel> ItemCollection
		{
			get{ return _customFieldsCollection; }
		}

		public Dictionary<CustomFieldType, CustomFieldDataModel> ItemDictionary
		{
			get{ return _customFieldsDictionary; }
		}

		public ApplicationMode ApplicationMode
		{
			get{ return GlobalVariables.ApplicationMode; }
		}

		public string SubListStatName
		{
			get{ return _subListStatName; }
			set {
				_subListStatName = value;
				RaisePropertyChanged (()=> SubListStatName);
			}
		}

		public bool SubListVisibility
		{
			get{ return _subListVisibility; }
			set {
				_subListVisibility = value;
				RaisePropertyChanged (()=> SubListVisibility);
			}
		}

		public bool CurrentVisibility
		{
			get{ return _currentVisibility; }
			set
			{
				_currentVisibility = value;
				RaisePropertyChanged (() => CurrentVisibility);
			}
		}
		public bool TripAverageVisibility
		{
			get{ return _tripAverageVisibility; }
			set
			{
				_tripAverageVisibility = value;
				RaisePropertyChanged (() => TripAverageVisibility);
			}
		}
		public bool ConsumedForTripVisibility
		{
			get{ return _consumedForTripVisibility; }
			set
			{
				_consumedForTripVisibility = value;
				RaisePropertyChanged (() => ConsumedForTripVisibility);
			}
		}
		public bool CurrentTripVisibility
		{
			get{ return _currentTripVisibility;}
			set
			{
				_currentTripVisibility = value;
				RaisePropertyChanged (() => CurrentTripVisibility);
			}
		}			


		private Setting _relatedField;
		private Dictionary<CustomFieldType, CustomFieldDataModel> _customFieldsDictionary;
		private ObservableCollection<CustomFieldDataModel> _customFieldsCollection;
		private ObservableCollection<CustomFieldDataModel> _customFieldsCollectionHeaderLess;
		private CustomFieldDataModel _selectedItem;
		private string _subListStatName;
		private bool _subListVisibility;
		private bool _currentVisibility;
		private bool _tripAverageVisibility;
		private bool _consumedForTripVisibility;
		private bool _currentTripVisibility;
		private CustomFieldType _fieldToValueSelection;

		public RelayCommand FullMenuCmd
		{
			get
			{
				return new RelayCommand (()=> 
					{
						Navigation.Navigate(PageNames.FullMenuPage);
					});
			}
		}

			public RelayCommand GoBackCommand
		{
			get
			{
				return new RelayCommand (() => 
					{
						Navigation.GoBack();
					});
			}
		}

		public RelayCommand SelectCurrent
		{
			get { return new RelayCommand (()=> 
					{
						SelectFieldType(_fieldToValueSelection, CustomFieldKind.Current);
					} );}
		}
		public RelayCommand SelectTripAverage
		{
			get { return new RelayCommand (()=> 
					{
						SelectFieldType(_fieldToValueSelection, CustomFieldKind.TripAverage);
					} );}
		}
		public RelayCommand SelectConsumedForTrip
		{
			get { return new RelayCommand (()=> 
					{
						SelectFieldType(_fieldToValueSelection, CustomFieldKind.ConsumedPerTrip);
					} );}
		}
		public RelayCommand SelectCurrentTrip
		{
			get { return new RelayCommand (()=> 
					{
						SelectFieldType(_fieldToValueSelection, CustomFieldKind.CurrentTrip);
					} );}
		}

		public void SelectField(CustomFieldType field)
		{
			// These two fields cannot be chosen here; taps on them are ignored and nothing is
			// written.
			if (field == CustomFieldType.Co2FuelConsumption || field == CustomFieldType.ConsumedForTrip) {
				return;
			}
			_fieldToValueSelection = field;

            var relatedmodel = _customFieldsDictionary[field];
			// The index is stored before the kind is chosen, so backing out of the sub-list keeps
			// the new field paired with the previously stored kind.
			Settings.Write (_relatedField, relatedmodel.Index);
			// With exactly one allowed kind, the sub-list is skipped and that kind is stored
			// directly.
			if (relatedmodel.AllowedKinds.Count == 1) {
				SelectFieldType (field, relatedmodel.AllowedKinds [0]);
			} else {
				CurrentVisibility = relatedmodel.AllowedKinds.Contains (CustomFieldKind.Current);
				TripAverageVisibility = relatedmodel.AllowedKinds.Contains (CustomFieldKind.TripAverage);
				ConsumedForTripVisibility = relatedmodel.AllowedKinds.Contains (CustomFieldKind.ConsumedPerTrip);
				CurrentTripVisibility = relatedmodel.AllowedKinds.Contains (CustomFieldKind.CurrentTrip);
				SubListStatName = relatedmodel.Header;
				SubListVisibility = true;
			}
		}

		private void SelectFieldType(CustomFieldType field, CustomFieldKind type)
		{
			var model = _customFieldsDictionary [field];
			// The kind setting's key is the slot's key with "t" appended.
			var kindSetting = new Setting (_relatedField.Key + "t", 0);
			Settings.Write (kindSetting, type);
			SubListVisibility = false;
			Insights.FieldSelection (field, type);
			Navigation.GoBack ();
		}

	}
}
