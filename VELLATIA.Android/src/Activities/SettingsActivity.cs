/*
 * Runs the settings screen by wiring views in the SettingsPage layout to the settings-account view
 * model that the app locator supplies. OnCreate resets the binding list, inflates the layout,
 * creates the bindings and click commands, and then registers the activity with the navigation
 * service. Bindings turn view-model flags and the units enum into visibility, enabled state,
 * checkbox state and subtitle text, and row clicks run view-model commands. Navigation and destroy
 * callbacks are passed on to the view model, and view references are looked up on first use and
 * cached in fields.
 */
using System;
using System.Collections.Generic;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Widget;
using GalaSoft.MvvmLight.Helpers;
using GalaSoft.MvvmLight.Ioc;
using VELLATIA.VM;
using VELLATIA.Adapters;
using VELLATIA.Models;
using VELLATIA.Android.UILogic;
using Binding = GalaSoft.MvvmLight.Helpers.Binding;
using GalaSoft.MvvmLight.Command;
using static VELLATIA.Adapters.Android.NavigationService;
using Android.Views;
using VELLATIA.LocalizedResources.Resources;

namespace VELLATIA.Android.Activities
{
	[Activity]
	public class SettingsActivity : ActivityBaseEx 
	{
		/// <summary>
		/// Keeps a reference to each Binding created for this activity; OnCreate empties it so
		/// bindings made by an earlier OnCreate on this instance are not kept.
		/// </summary>
		List<Binding> _bindings;

		protected override void OnCreate (Bundle bundle)
		{
			base.OnCreate (bundle);

			if (_bindings == null) {
				_bindings = new List<Binding>();
			} else {
				_bindings.Clear();
			}

			// The layout has to be inflated before InitializeBindings, because the view properties
			// call FindViewById, which finds nothing until a content view is set.
			SetContentView (Resource.Layout.SettingsPage);

			InitializeBindings ();

			SimpleIoc.Default.GetInstance<INavigationService> ().SetPageActivity (typeof(SettingsActivity), this);
		}

		/// <summary>
		/// Waits for the view model's NavigatedTo; as an async void override, the caller does not
		/// wait for it to finish.
		/// </summary>
		protected override async void OnNavigatedTo()
		{
			await Vm.NavigatedTo();
		}

		protected override void OnDestroy()
		{
			base.OnDestroy();
			Vm.NavigatedFrom();
		}

		public SettingsAccountViewModel Vm {
			// Reads the locator on every access rather than caching a view-model reference in this
			// activity.
			get { return App.Locator.SettingsAccount; }
		}

		void InitializeBindings()
		{
			// These two rows are disabled unconditionally and get no binding or command below.
			SettingsListitemVideoRecording.Enabled = false;
			SettingsListItemAlerts.Enabled = false;

			// Metric and Imperial map to their localized labels; any other units value leaves the
			// subtitle empty.
			_bindings.Add(this.SetBinding(() => Vm.Units, () => SettingsListItemUnitsSubtitle.Text).ConvertSourceToTarget (units => {
				switch (units){
				case ApplicationUnits.Metric:
					return AppResources.SettingsPageUnitsSettingMetric;


				case ApplicationUnits.Imperial:
					return AppResources.SettingsPageUnitsSettingImperial;
				}
				return string.Empty;
			}));

			// ConnectedState drives both sign-in and sign-out rows with opposite results: true
			// shows sign-out and hides sign-in, false does the reverse.
			_bindings.Add(this.SetBinding(() => Vm.ConnectedState, () => SettingsListitemSignIn.Visibility).ConvertSourceToTarget(b => b ? ViewStates.Gone : ViewStates.Visible));

			_bindings.Add(this.SetBinding(() => Vm.ConnectedState, () => SettingsListItemSignOut.Visibility).ConvertSourceToTarget(b => b ? ViewStates.Visible : ViewStates.Gone));

			_bindings.Add(this.SetBinding(() => Vm.EmailAddress, () => SettingsListItemSignOutSubtitle.Text));

			_bindings.Add(this.SetBinding(() => Vm.ManageCarsVisibility, () => SettingsListItemManageCars.Visibility).ConvertSourceToTarget(b => b ? ViewStates.Visible : ViewStates.Gone));

			// Visibility of the manage-cars row comes from ManageCarsVisibility, but it is
			// clickable only while ConnectedState is true.
			_bindings.Add(this.SetBinding(() => Vm.ConnectedState, () => SettingsListItemManageCars.Enabled));

			// Two-way, so ticking the checkbox writes LimitToWifiOnly back, and view-model changes
			// update the checkbox.
			_bindings.Add(this.SetBinding(() => Vm.LimitToWifiOnly, () => SettingsListItemLimitToWifiCheckBox.Checked, BindingMode.TwoWay));

			_bindings.Add (this.SetBinding (() => Vm.RestartAppVisibility, () => BadgeRestart.Visibility).ConvertSourceToTarget (b => b ? ViewStates.Visible : ViewStates.Gone));


			ButtonActionBarUpButton.SetCommand ("Click", Vm.GoBackCommand);
			ButtonActionBarAbout.SetCommand ("Click", Vm.AboutCommand);

			SettingsListItemManageCars.SetCommand ("Click", Vm.ManageCarsCommand);
			SettingsListitemSignIn.SetCommand ("Click", Vm.ConnectCommand);
			SettingsListItemSignOut.SetCommand ("Click", Vm.DisconnectAccountCommand);
			SettingsListItemLimitToWifi.SetCommand ("Click", Vm.LimitToWiFiCommand);
            
            // The dialog's selected index is cast to ApplicationUnits and then incremented, so
            // index 0 stores the units value numbered 1 and index 1 stores the value numbered 2;
            // the order of UnitsPossibilities therefore decides which unit each choice sets.
            SettingsListItemUnits.SetCommand ("Click", new RelayCommand (
				new DialogListAction (this, SettingsListItemUnitsTitle.Text, Vm.UnitsPossibilities,i => Vm.Units = (ApplicationUnits)i+1).Action
			));
		}




		#region Views

		/// <summary>
		/// Each view property calls FindViewById on first access and caches the result; if the id
		/// is not found, null is cached as nothing, so the lookup runs again on the next access.
		/// </summary>
		Button _buttonActionBarUpButton;
		public Button ButtonActionBarUpButton {
			get { return _buttonActionBarUpButton ?? (_buttonActionBarUpButton = FindViewById<Button> (Resource.Id.ButtonActionBarUpButton)); }
		}
		Button _buttonActionBarAbout;
		public Button ButtonActionBarAbout {
			get { return _buttonActionBarAbout ?? (_buttonActionBarAbout = FindViewById<Button> (Resource.Id.ButtonActionBarAbout)); }
		}



		FrameLayout _badgeRestart;
		public FrameLayout BadgeRestart {
			get { return _badgeRestart ?? (_badgeRestart = FindViewById<FrameLayout> (Resource.Id.BadgeRestart)); }
		}

		LinearLayout _settingsListItemUnits;
		public LinearLayout SettingsListItemUnits {
			get { return _settingsListItemUnits ?? (_settingsListItemUnits = FindViewById<LinearLayout> (Resource.Id.SettingsListItemUnits)); }
		}
		TextView _settingsListItemUnitsTitle;

		public TextView SettingsListItemUnitsTitle {
			get { return _settingsListItemUnitsTitle ?? (_settingsListItemUnitsTitle = FindViewById<TextView>(Resource.Id.SettingsListItemUnitsTitle)); }
		}
		TextView _settingsListItemUnitsSubtitle;
		public TextView SettingsListItemUnitsSubtitle {
			get { return _settingsListItemUnitsSubtitle ?? (_settingsListItemUnitsSubtitle = FindViewById<TextView> (Resource.Id.SettingsListItemUnitsSubtitle)); }
		}
		LinearLayout _settingsListitemSignIn;
		public LinearLayout SettingsListitemSignIn {
			get { return _settingsListitemSignIn ?? (_settingsListitemSignIn = FindViewById<LinearLayout> (Resource.Id.SettingsListitemSignIn)); }
		}
		LinearLayout _settingsListItemSignOut;
		public LinearLayout SettingsListItemSignOut {
			get { return _settingsListItemSignOut ?? (_settingsListItemSignOut = FindViewById<LinearLayout> (Resource.Id.SettingsListItemSignOut)); }
		}
		TextView _settingsListItemSignOutSubtitle;
		public TextView SettingsListItemSignOutSubtitle {
			get { return _settingsListItemSignOutSubtitle ?? (_settingsListItemSignOutSubtitle = FindViewById<TextView> (Resource.Id.SettingsListItemSignOutSubtitle)); }
		}
		LinearLayout _settingsListItemManageCars;
		public LinearLayout SettingsListItemManageCars {
			get { return _settingsListItemManageCars ?? (_settingsListItemManageCars = FindViewById<LinearLayout> (Resource.Id.SettingsListItemManageCars)); }
		}
		LinearLayout _settingsListItemLimitToWifi;
		public LinearLayout SettingsListItemLimitToWifi {
			get { return _settingsListItemLimitToWifi ?? (_settingsListItemLimitToWifi = FindViewById<LinearLayout> (Resource.Id.SettingsListItemLimitToWifi)); }
		}
		/// <summary>
		/// The checkbox is bound separately from its row: clicking the row runs LimitToWiFiCommand,
		/// while the checkbox's own state syncs through the two-way binding.
		/// </summary>
		CheckBox _settingsListItemLimitToWifiCheckBox;
		public CheckBox SettingsListItemLimitToWifiCheckBox {
			get { return _settingsListItemLimitToWifiCheckBox ?? (_settingsListItemLimitToWifiCheckBox = FindViewById<CheckBox> (Resource.Id.SettingsListItemLimitToWifiCheckBox)); }
		}
		LinearLayout _settingsListitemVideoRecording;
		public LinearLayout SettingsListitemVideoRecording {
			get { return _settingsListitemVideoRecording ?? (_settingsListitemVideoRecording = FindViewById<LinearLayout> (Resource.Id.SettingsListitemVideoRecording)); }
		}
		LinearLayout _settingsListItemAlerts;
		public LinearLayout SettingsListItemAlerts {
			get { return _settingsListItemAlerts ?? (_settingsListItemAlerts = FindViewById<LinearLayout> (Resource.Id.SettingsListItemAlerts)); }
		}

		#endregion
	}
}
