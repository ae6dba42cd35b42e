/*
 * Shows the about screen: the application name and version come from the settings-account view
 * model, and a row of links opens external pages. OnCreate sets the layout first, then builds the
 * bindings and click commands, then registers this instance with the navigation service. The view
 * properties look up their widgets lazily, so they only work once the layout is set. The review
 * row is shown and clickable only when the view model reports IsB2C, and each link row goes
 * through NavigateToUrl.
 */
using System;
using System.Collections.Generic;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.Net;
using Android.OS;
using Android.Views;
using Android.Widget;
using VELLATIA.Adapters;
using static VELLATIA.Adapters.Android.NavigationService;
using VELLATIA.VM;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Helpers;
using GalaSoft.MvvmLight.Ioc;

namespace VELLATIA.Android.Activities
{
    [Activity]
    public class AboutActivity : ActivityBaseEx
    {
        /// <summary>
        /// Holds every binding made in InitializeBindings in a field, so the bindings live as long
        /// as the activity.
        /// </summary>
        List<Binding> _bindings;

        public SettingsAccountViewModel Vm => App.Locator.SettingsAccount;
        
        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);

            // When OnCreate runs again on this instance, the list is cleared rather than replaced,
            // so bindings from the earlier pass are not kept next to the new ones.
            if (_bindings == null)
            {
                _bindings = new List<Binding>();
            }
            else
            {
                _bindings.Clear();
            }

            // Must come before InitializeBindings, because the view properties call FindViewById,
            // which finds nothing until a layout is set.
            SetContentView(Resource.Layout.screen_about);

            InitializeBindings();

            // Registers this instance under the AboutActivity type, so the navigation service can
            // reach the screen that is now showing.
            SimpleIoc.Default.GetInstance<INavigationService>().SetPageActivity(typeof(AboutActivity), this);
        }

        void InitializeBindings()
        {
            ButtonActionBarUpButton.SetCommand("Click", Vm.GoBackCommand);

            _bindings.Add(this.SetBinding(() => Vm.ApplicationName, () => ApplicationNameTextView.Text));
            _bindings.Add(this.SetBinding(() => Vm.ApplicationVersion, () => ApplicationVersionTextView.Text));
            // True shows the review row and false collapses it to Gone, so it takes up no space in
            // the list.
            _bindings.Add(
                this.SetBinding(() => Vm.IsB2C, () => AboutListItemReviewLinearLayout.Visibility)
                    .ConvertSourceToTarget(b => b ? ViewStates.Visible : ViewStates.Gone));

            // These addresses come from the localized resources, so each language can point to its
            // own pages.
            AboutListItemTermsOfUseLinearLayout.SetCommand("Click", new RelayCommand(() => NavigateToUrl(VELLATIA.LocalizedResources.Resources.AppResources.TermsOfUseAddress)));
            AboutListItemPrivacyPolicyLinearLayout.SetCommand("Click", new RelayCommand(() => NavigateToUrl(VELLATIA.LocalizedResources.Resources.AppResources.PrivacyPolicyAddress)));
            AboutListItemThirdPartyNoticeLinearLayout.SetCommand("Click", new RelayCommand(() => NavigateToUrl(VELLATIA.LocalizedResources.Resources.AppResources.ThirdPartyNotesAddress)));
            AboutListitemSupportLinearLayout.SetCommand("Click", new RelayCommand(() => NavigateToUrl(VELLATIA.LocalizedResources.Resources.AppResources.SupportPortalAddress)));
            // The store address is built from this app's package name at click time, so it follows
            // the installed package.
            AboutListItemReviewLinearLayout.SetCommand("Click", new RelayCommand(() => NavigateToUrl($"http://play.google.com/store/apps/details?id={ApplicationContext.PackageName}")));
        }

        /// <summary>
        /// Parses the text into an Android Uri and starts an ACTION_VIEW intent, which lets the
        /// system pick an app such as a browser. If no app can handle the Uri, StartActivity throws
        /// ActivityNotFoundException.
        /// </summary>
        void NavigateToUrl(string url)
        {
            var uri = global::Android.Net.Uri.Parse(url);
            var intent = new Intent(Intent.ActionView, uri);
            StartActivity(intent);
        }

        /// <summary>
        /// Each view property runs FindViewById once, keeps the result in its backing field, and
        /// returns the cached widget on later reads.
        /// </summary>
        Button _buttonActionBarUpButton;
        public Button ButtonActionBarUpButton => _buttonActionBarUpButton ?? (_buttonActionBarUpButton = FindViewById<Button>(Resource.Id.buttonActionBarUpButton));

        TextView _applicationVersionTextView;
        public TextView ApplicationNameTextView => _applicationNameTextView ?? (_applicationNameTextView = FindViewById<TextView>(Resource.Id.textViewAboutApplicationName));

        TextView _applicationNameTextView;
        public TextView ApplicationVersionTextView => _applicationVersionTextView ?? (_applicationVersionTextView = FindViewById<TextView>(Resource.Id.textViewAboutApplicationVersion));

        LinearLayout _aboutListItemReviewLinearLayout;
        public LinearLayout AboutListItemReviewLinearLayout => _aboutListItemReviewLinearLayout ?? (_aboutListItemReviewLinearLayout = FindViewById<LinearLayout>(Resource.Id.linearLayoutReview));
        
        LinearLayout _aboutListItemHelpLinearLayout;
        LinearLayout _aboutListItemTermsOfUseLinearLayout;
        public LinearLayout AboutListItemTermsOfUseLinearLayout => _aboutListItemTermsOfUseLinearLayout ?? (_aboutListItemTermsOfUseLinearLayout = FindViewById<LinearLayout>(Resource.Id.linearLayoutAboutTermsOfUse));

        LinearLayout _aboutListItemPrivacyPolicyLinearLayout;
        public LinearLayout AboutListItemPrivacyPolicyLinearLayout => _aboutListItemPrivacyPolicyLinearLayout ?? (_aboutListItemPrivacyPolicyLinearLayout = FindViewById<LinearLayout>(Resource.Id.linearLayoutAboutPrivacyPolicy));

        LinearLayout _aboutListItemThirdPartyNoticeLinearLayout;
        public LinearLayout AboutListItemThirdPartyNoticeLinearLayout => _aboutListItemThirdPartyNoticeLinearLayout ?? (_aboutListItemThirdPartyNoticeLinearLayout = FindViewById<LinearLayout>(Resource.Id.linearLayoutAboutThirdPartyNotice));

        LinearLayout _aboutListitemSupportLinearLayout;
        public LinearLayout AboutListitemSupportLinearLayout => _aboutListitemSupportLinearLayout ?? (_aboutListitemSupportLinearLayout = FindViewById<LinearLayout>(Resource.Id.linearLayoutSupportPortal));
    }
}
