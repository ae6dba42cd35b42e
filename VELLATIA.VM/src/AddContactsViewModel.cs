/*
 * Backs a page for picking phone contacts to add. On arrival it shows an overlay, clears the
 * selection, asks the view to re-read AddedContacts, and reads the phone manager's phone-book
 * contacts on a worker thread before hiding the overlay. PhoneBookContacts and AddedContacts each
 * build a fresh collection from the phone manager on every read, and the view fills
 * SelectedContacts. AddContactsCmd hands the selection to the manager and navigates back.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using VELLATIA.BL.Interfaces;
using static VELLATIA.BL.Static.StaticClasses;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using VELLATIA.Models.ApiModels;
using System.Collections.ObjectModel;
using VELLATIA.BL.Classes;

namespace VELLATIA.VM
{
	public class AddContactsViewModel: ViewModelBase
	{
		public AddContactsViewModel (IPhoneManager phoneManager)
		{
			_phoneManager = phoneManager;
			_selectedContacts = new ObservableCollection<PhoneNumber> ();
		}


		private readonly IPhoneManager _phoneManager;

		private ObservableCollection<PhoneNumber> _selectedContacts;
		private bool _overlayVisibility;

		public async Task NavigatedTo()
		{
			OverlayVisibility = true;

			SelectedContacts.Clear ();
			RaisePropertyChanged (() => AddedContacts);

			// The value read here is discarded; awaiting the read keeps the overlay up until it
			// returns and keeps the read off the calling thread.
			await Task.Run (() => {
				var loadingContacts = _phoneManager.PhoneBookContacts;
			});

			OverlayVisibility = false;
		}

		public bool OverlayVisibility
		{
			get{ return _overlayVisibility; }
			set {
				_overlayVisibility = value;
				RaisePropertyChanged (() => OverlayVisibility);
			}
		}

		public ObservableCollection<PhoneNumber> SelectedContacts
		{
			get{ return _selectedContacts;}
			set
			{
				_selectedContacts = value;
				RaisePropertyChanged (()=> SelectedContacts);
			}
		}

		public ObservableCollection<PhoneNumber> PhoneBookContacts
		{
			get{ return new ObservableCollection<PhoneNumber> (_phoneManager.PhoneBookContacts); }
		}

		public ObservableCollection<PhoneNumber> AddedContacts
		{
            get { return new ObservableCollection<PhoneNumber>(_phoneManager.QuickCallContacts); }
		}

		public RelayCommand AddContactsCmd
		{
			get{
				return new RelayCommand (() => 
				{
					// A new list is passed, so later edits to the observable selection do not
					// reach the list the manager received.
					_phoneManager.AddContacts(new List<PhoneNumber>(_selectedContacts));
					Navigation.GoBack ();
				});
			}
		}
        
        public RelayCommand GoBackCmd
        {
            get
            {
                return new RelayCommand(() =>
                {
                    Navigation.GoBack();
                });
            }
        }
	}
}
