/*
 * Shows two contact lists taken from the injected phone manager, quick-call contacts and
 * phone-book contacts, along with a selection used to add or delete numbers in bulk. Neither list
 * is stored here: each getter builds a new collection from the manager. After any change, Refresh
 * raises change notifications so the view reads the lists again. NavigatedTo shows an overlay
 * while the phone-book contacts are read on a background task, then hides it. The commands switch
 * edit mode, navigate between pages, or call manager operations and then refresh.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using VELLATIA.BL.Interfaces;
using VELLATIA.BL.Static;
using static VELLATIA.BL.Static.Resources;
using VELLATIA.Models.ApiModels;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;

namespace VELLATIA.VM
{
    public class CallViewModel : ViewModelBase
    {
        private readonly IPhoneManager _phoneManager;
        /// <summary>
        /// One collection serves as the removal selection in edit mode and the selection to add.
        /// The commands clear it after use instead of replacing it, so bindings keep the same
        /// instance.
        /// </summary>
        private ObservableCollection<PhoneNumber> _selectedContacts = new ObservableCollection<PhoneNumber>();
        private bool _editContactsMode;
        private bool _overlayVisibility;

        public CallViewModel(IPhoneManager phoneManager)
        {
            _phoneManager = phoneManager;
        }

        public async Task NavigatedTo()
        {
            OverlayVisibility = true;
            EditContactsMode = false;
            Refresh();

            // The result is thrown away. Only the getter's own work is wanted, and it runs off the
            // calling thread while the overlay is still showing.
            await Task.Run(() => { var dummy = _phoneManager.PhoneBookContacts; });
            OverlayVisibility = false;
        }

        public bool OverlayVisibility
        {
            get { return _overlayVisibility; }
            set
            {
                _overlayVisibility = value;
                RaisePropertyChanged(() => OverlayVisibility);
            }
        }


        public void Call(PhoneNumber phoneNumber)
        {
            _phoneManager.CallToContact(phoneNumber);
        }

        public void RemoveNumber(PhoneNumber obj)
        {
            // DeleteContacts takes a list, so the single number is wrapped in a one-element list.
            _phoneManager.DeleteContacts(new[] {obj}.ToList());
            Refresh();
        }

        public async void AddContact()
        {
            await _phoneManager.AddContactFromPhoneBook();
            Refresh();
        }

        /// <summary>
        /// The list getters rebuild from the manager on each read, so raising these notifications
        /// is how changes made through the manager reach the view, empty-state flags included.
        /// </summary>
        private void Refresh()
        {
            RaisePropertyChanged(() => Contacts);
            RaisePropertyChanged(() => NoContactsVisibility);
            RaisePropertyChanged(() => PhoneBookContacts);
            RaisePropertyChanged(() => NoPhoneBookContactsVisibility);
        }

        public ObservableCollection<PhoneNumber> Contacts
        {
            get { return new ObservableCollection<PhoneNumber>(_phoneManager.QuickCallContacts); }
            // The setter is empty, so a binding that writes back has no effect. The list changes
            // only through the manager.
            set { }
        }

        public ObservableCollection<PhoneNumber> PhoneBookContacts
        {
            get { return new ObservableCollection<PhoneNumber>(_phoneManager.PhoneBookContacts); }
            set { }
        }

        public ObservableCollection<PhoneNumber> SelectedContacts
        {
            get { return _selectedContacts; }
            set
            {
                _selectedContacts = value;
                RaisePropertyChanged(() => SelectedContacts);
            }
        }

        public bool NoContactsVisibility
        {
            // This reads the Contacts getter, which builds a new collection just to count it.
            get { return Contacts.Count == 0; }
        }

        public bool NoPhoneBookContactsVisibility
        {
            get { return PhoneBookContacts.Count == 0; }
        }

        public bool EditContactsMode
        {
            get { return _editContactsMode; }
            set
            {
                _editContactsMode = value;
                RaisePropertyChanged(() => EditContactsMode);
            }
        }

        public RelayCommand EnableEditContacts
        {
            get
            {
                // Each read of this property returns a new command. Entering edit mode clears any
                // earlier selection, so a removal starts from an empty set.
                return new RelayCommand(() =>
                {
                    EditContactsMode = true;
                    SelectedContacts.Clear();
                });
            }
        }

        public RelayCommand DisableEditContacts
        {
            get { return new RelayCommand(() => { EditContactsMode = false; }); }
        }

        public RelayCommand AddContactCmd
        {
            get
            {
                return new RelayCommand(async () =>
                {
                    // On every platform except WP8 the user picks numbers on a separate page. On
                    // WP8 the phone-book picker is called directly, and the lists refresh after it
                    // returns.
                    if (GlobalVariables.CurrentPlatform != MobilePlatform.WP8)
                    {
                        StaticClasses.Navigation.Navigate(PageNames.AddContactsPage);
                    }
                    else
                    {
                        await _phoneManager.AddContactFromPhoneBook();
                        Refresh();
                    }
                });
            }
        }

        public RelayCommand ChooseContactCmd
        {
            get
            {
                return new RelayCommand(async () =>
                {
                    await _phoneManager.CallFromPhoneBook();
                });
            }
        }

        public RelayCommand FullMenuCmd
        {
            get { return new RelayCommand(() => { StaticClasses.Navigation.Navigate(PageNames.FullMenuPage); }); }
        }

        public RelayCommand GoBackCmd
        {
            get { return new RelayCommand(() => { StaticClasses.Navigation.GoBack(); }); }
        }

        public RelayCommand RemoveSelectedNumbers
        {
            get
            {
                return new RelayCommand(() =>
                {
                    // ToList copies the selection before Clear empties it, so the manager is given
                    // the chosen numbers rather than the collection that is about to be cleared.
                    _phoneManager.DeleteContacts(SelectedContacts.ToList());
                    SelectedContacts.Clear();
                    EditContactsMode = false;
                    Refresh();
                });
            }
        }

        public RelayCommand AddSelectedNumbers
        {
            get
            {
                return new RelayCommand(() =>
                {
                    _phoneManager.AddContacts(SelectedContacts.ToList());
                    SelectedContacts.Clear();

                    Refresh();

                    // Navigation goes back only after the manager has the numbers and change
                    // notifications have been raised.
                    StaticClasses.Navigation.GoBack();
                });
            }
        }
    }
}
