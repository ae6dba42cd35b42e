/*
 * Lets the user pick which custom field a chart shows, with a separate stored choice for GPS mode
 * and for OBD mode. The constructor loads the field models into a dictionary and copies the same
 * objects into a collection, so flag changes made through one are seen through the other.
 * NavigatedTo must run on each arrival: it refreshes the hidden and disabled flags for the current
 * mode, picks the settings key and restores the saved selection. SelectField then saves the chosen
 * field's index under that key, records the choice and navigates back.
 */
using GalaSoft.MvvmLight;
using System;
using GalaSoft.MvvmLight.Command;
using VELLATIA.BL.Static;
using VELLATIA.BL.Classes;
using VELLATIA.Models;
using System.Collections.ObjectModel;
using System.Collections.Generic;
using System.Linq;
using static VELLATIA.BL.Static.StaticClasses;

namespace VELLATIA.VM
{
    public class ChartPickerViewModel : ViewModelBase
    {
        /// <summary>
        /// Settings key for the current mode's saved chart selection; NavigatedTo assigns it and
        /// SelectField writes through it, so SelectField relies on NavigatedTo having run first.
        /// </summary>
        private Setting _relatedField;
        private CustomFieldDataModel _selectedItem;
        private ObservableCollection<CustomFieldDataModel> _chartValues = new ObservableCollection<CustomFieldDataModel>();
        private Dictionary<CustomFieldType, CustomFieldDataModel> _customFieldsDictionary = new Dictionary<CustomFieldType, CustomFieldDataModel>();
        private bool _obdModeItemsEnabled;        

        public ChartPickerViewModel()
        {
            _customFieldsDictionary = UiHelpers.ViewDataCustomFields.GetDictionary(false);
            _chartValues = new ObservableCollection<CustomFieldDataModel>();
            // The collection follows the dictionary's enumeration order and holds the same model
            // objects, not copies.
            foreach (var item in _customFieldsDictionary)
            {
                _chartValues.Add(item.Value);
            }

            ObdModeItemsEnabled = ApplicationModeExtensions.IsOBD(GlobalVariables.ApplicationMode);
        }

        public void NavigatedTo()
        {
            ObdModeItemsEnabled = ApplicationModeExtensions.IsOBD(GlobalVariables.ApplicationMode);

            // In GPS mode a field is hidden when charts are not allowed for it and disabled when
            // it is disabled in GPS mode; otherwise only the hiding rule applies and IsDisabled is
            // reset to false, so a previous GPS visit does not leave items disabled.
            if (GlobalVariables.ApplicationMode == ApplicationMode.GPS)
            {
                foreach (var item in _customFieldsDictionary)
                {
                    item.Value.IsHidden = !item.Value.IsChartAllowed;
                    item.Value.IsDisabled = item.Value.IsDisabledInGpsMode;
                }
            }
            else
            {
                foreach (var item in _customFieldsDictionary)
                {
                    item.Value.IsHidden = !item.Value.IsChartAllowed;
                    item.Value.IsDisabled = false;
                }
            }
            RaisePropertyChanged(() => ItemDictionary);

            // If the mode is neither GPS nor OBD, _relatedField keeps whatever value it had
            // before.
            if (GlobalVariables.ApplicationMode == ApplicationMode.GPS)
            {
                _relatedField = Resources.SettingsKeys.ChartSelectedValueGpsMode;
            }
            else if (GlobalVariables.ApplicationMode.IsOBD())
            {
                _relatedField = Resources.SettingsKeys.ChartSelectedValueObdMode;
            }

            int selection = Settings.Read<int>(_relatedField);

            // Matches on the model's stored Index, not on its position; if no item has that index,
            // Find returns null and the selection is cleared.
            SelectedItem = _chartValues.ToList().Find(p => p.Index == selection);
        }

        public CustomFieldDataModel SelectedItem
        {
            get { return _selectedItem; }

            set
            {
                _selectedItem = value;
                RaisePropertyChanged(() => SelectedItem);
            }
        }

        /// <summary>
        /// True if the application runs in OBD mode
        /// </summary>
        public bool ObdModeItemsEnabled
        {
            get { return _obdModeItemsEnabled; }
            set
            {
                _obdModeItemsEnabled = value;
                RaisePropertyChanged(() => ObdModeItemsEnabled);
            }
        }

        /// <summary>
        /// Items filtered by Obd, or Gps mode (hidden / disabled properties)
        /// </summary>
        public Dictionary<CustomFieldType, CustomFieldDataModel> ItemDictionary
        {
            get { return _customFieldsDictionary; }
        }
        
        public ObservableCollection<CustomFieldDataModel> ItemCollection
        {
            get { return _chartValues; }
        }
        
        public ApplicationMode ApplicationMode
        {
            get { return GlobalVariables.ApplicationMode; }
        }

        /// <summary>
        /// Each read of this property builds a new command instance.
        /// </summary>
        public RelayCommand FullMenuCmd
        {
            get
            {
                return new RelayCommand(() =>
                {
                    Navigation.Navigate(Resources.PageNames.FullMenuPage);
                });
            }
        }

        public RelayCommand GoBackCommand
        {
            get
            {
                return new RelayCommand(() =>
                {
                    Navigation.GoBack();
                });
            }
        }

        public void SelectField(CustomFieldType field)
        {            
            // The indexer throws KeyNotFoundException when the field is not in the dictionary.
            CustomFieldDataModel customFieldDataModel = _customFieldsDictionary[field];
            
            // The model's Index is stored rather than the enum value, so NavigatedTo can find it
            // again by Index.
            Settings.Write(_relatedField, customFieldDataModel.Index);

            Insights.ChartSelection(field);

            Navigation.GoBack();                                
        }
    }
}
