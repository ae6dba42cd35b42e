/*
 * Implements MVVM Light navigation on Android by mapping page names to activity types and keeping
 * a back stack of page entries. Navigate pushes the entry whose Activity is the current activity,
 * then starts the target page's activity by intent. GoBack pops an entry and runs the current
 * activity's OnBack, or finishes the activity when the stack is empty. Activities derive from
 * ActivityBaseEx, which forwards lifecycle events to a static events provider set by the
 * constructor. Pages must register their live activity through SetPageActivity, because Navigate
 * and GetCurrentPage locate the current entry by that reference.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Provider;
using VELLATIA.Adapters.Android.Interfaces;
using VELLATIA.BL.Static;
using VELLATIA.Models;
using GalaSoft.MvvmLight.Ioc;
using GalaSoft.MvvmLight.Views;


namespace VELLATIA.Adapters.Android
{
    public class NavigationService : INavigationService
    {
        /// <summary>
        /// Static so every ActivityBaseEx instance can reach it; constructing another
        /// NavigationService replaces it for all activities.
        /// </summary>
        private static IApplicationEventsProvider _applicationEventsProvider;
        readonly List<TypeActivityName> _definedPages;
        readonly Stack<TypeActivityName> _backStack;

        /// <summary>
        /// Name is the key Navigate matches against uri, Type is the activity class put in the
        /// intent, and Activity is the running instance set by SetPageActivity.
        /// </summary>
        public class TypeActivityName
        {
            public string Name { get; set; }
            public Type Type { get; set; }
            public Activity Activity { get; set; }
        }

        public class ActivityBaseEx : ActivityBase
        {
            /// <summary>
            /// Defaults to the base back behaviour; GoBack calls it after popping the back stack.
            /// </summary>
            public Action OnBack;
            private Setting configSetting;

            public ActivityBaseEx()
            {
                // Setting key used to carry ChangingConfigurations from OnDestroy to the next
                // OnResume.
                configSetting = new Setting("OldChangingConfigurations", 0);
                OnBack = () => base.OnBackPressed();
            }

            protected override void OnStart()
            {
                _applicationEventsProvider.HandleOnStart();
                base.OnStart();
            }

            protected override void OnStop()
            {
                _applicationEventsProvider.HandleOnStop();
                base.OnStop();
            }

            public override void OnBackPressed()
            {
                // Sends the hardware back button through the registered navigation service so the
                // back stack stays in step with the activities.
                SimpleIoc.Default.GetInstance<INavigationService>().GoBack();
            }

            public override void OnWindowFocusChanged(bool hasFocus)
            {
                _applicationEventsProvider.HandleOnWindowFocusChanged(hasFocus);
                base.OnWindowFocusChanged(hasFocus);
            }

            protected override void OnDestroy()
            {
                base.OnDestroy();

                // Stores the configuration changes that caused this destroy, so the recreated
                // activity can tell a rotation from a real navigation.
                StaticClasses.Settings.Write(configSetting, ChangingConfigurations);
            }

            protected override async void OnResume()
            {
                base.OnResume();


                // If the stored flags include Orientation, the resume follows a rotation: the flag
                // is cleared and OnNavigatedTo is skipped. Any other stored value lets
                // OnNavigatedTo run.
                if ((StaticClasses.Settings.Read<ConfigChanges>(configSetting) & ConfigChanges.Orientation) ==
                    ConfigChanges.Orientation)
                {
                    StaticClasses.Settings.Write(configSetting, 0);
                    return;
                }
                OnNavigatedTo();
            }

            protected virtual async void OnNavigatedTo()
            {
            }
        }

        public NavigationService(List<TypeActivityName> definedPages, IApplicationEventsProvider applicationEventsProvider)
        {
            _applicationEventsProvider = applicationEventsProvider;
            _definedPages = definedPages;
            _backStack = new Stack<TypeActivityName>();
        }        

        public string BackstackTopItem()
        {
            return _backStack.Count > 0 ? _backStack.Peek().Name : string.Empty;
        }

        public bool CanGoBack => _backStack.Count > 0;

        public void GoBack()
        {
            _applicationEventsProvider.HandleGoBack();

            // With no recorded earlier page, the current activity is finished instead.
            if (_backStack.Count == 0)
            {
                ActivityBase.CurrentActivity.Finish();
            }
            else
            {
                // The entry is popped before OnBack runs; by default OnBack calls
                // base.OnBackPressed, which closes the current activity.
                _backStack.Pop();
                ((ActivityBaseEx)ActivityBase.CurrentActivity).OnBack();
            }
        }

        public void Navigate(string uri)
        {
            _applicationEventsProvider.HandleOnNavigate();

            // First throws InvalidOperationException if the current activity was never registered
            // through SetPageActivity, or if no page has the given name.
            _backStack.Push(_definedPages.First(i => i.Activity == ActivityBase.CurrentActivity));
            var intent = new Intent(global::Android.App.Application.Context, _definedPages.First(i => i.Name == uri).Type);
            ActivityBase.CurrentActivity.StartActivity(intent);

            // A pop queued by QueuePopFromBackstackAfterNextNavigation runs after the target has
            // started. It removes the page just pushed and finishes its activity, so the new page
            // takes its place in history.
            if (_popFromBackstackQueued)
            {
                _popFromBackstackQueued = false;
                PopFromBackstack();
            }
        }

        public void Navigate(string uri, string argument)
        {
            _applicationEventsProvider.HandleOnNavigate();

            _backStack.Push(_definedPages.First(i => i.Activity == ActivityBase.CurrentActivity));
            var intent = new Intent(global::Android.App.Application.Context, _definedPages.First(i => i.Name == uri).Type);
            ActivityBase.CurrentActivity.StartActivity(intent);

            if (_popFromBackstackQueued)
            {
                _popFromBackstackQueued = false;
                PopFromBackstack();
            }
        }

        public void PopAllFromBackstack()
        {
            // Each pass pops one entry and finishes its activity until the stack is empty.
            while (_backStack.Count > 0)
            {
                PopFromBackstack();
            }
        }

        public bool BackstackEmpty()
        {
            return !CanGoBack;
        }

        public void PopFromBackstack()
        {
            if (_backStack.Count > 0)
            {
                _backStack.Pop().Activity.Finish();
            }
        }

        /// <summary>
        /// Opens the matching system settings screen; any other SystemPages value does nothing.
        /// </summary>
        public void NavigateToSettings(SystemPages item)
        {
            if (item == SystemPages.BluetoothSettings)
            {
                var intent = new Intent(Settings.ActionBluetoothSettings);
                ActivityBase.CurrentActivity.StartActivity(intent);
            }
            else if (item == SystemPages.LocationSettigs)
            {
                var intent = new Intent(Settings.ActionLocationSourceSettings);
                ActivityBase.CurrentActivity.StartActivity(intent);
            }
            else if (item == SystemPages.OverallSettings)
            {
                var intent = new Intent(Settings.ActionSettings);
                ActivityBase.CurrentActivity.StartActivity(intent);
            }
        }

        public string GetCurrentPage()
        {
            // Throws InvalidOperationException when the current activity is not registered for any
            // page.
            return _definedPages.First(i => i.Activity == ActivityBase.CurrentActivity).Name;
        }

        public void DisableAnimationForNextNavigation()
        {
        }

        public void SetNavigationController(object navigationController)
        {
            // nothing here
        }

        /// <summary>
        /// Static, so a queued pop is shared across instances and consumed by whichever Navigate
        /// call runs next.
        /// </summary>
        private static bool _popFromBackstackQueued;
        /// <summary>
        /// Returns the same value as BackstackTopItem: the name of the page most recently pushed,
        /// or an empty string when the stack is empty.
        /// </summary>
        public string BackstackPreviousItem()
        {
            return _backStack.Count > 0 ? _backStack.Peek().Name : string.Empty;
        }

        public void QueuePopFromBackstackAfterNextNavigation()
        {
            _popFromBackstackQueued = true;
        }

        public void GoBackToController(string controller)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// A later call for the same page type overwrites the stored activity; First throws if the
        /// type is not among the defined pages.
        /// </summary>
        public void SetPageActivity(Type pageType, object activity)
        {
            var page = _definedPages.First(x => x.Type == pageType);
            page.Activity = (Activity) activity;
        }
    }
}
