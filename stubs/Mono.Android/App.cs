// Stand-in for Android.App of Xamarin's Mono.Android: Activity (its lifecycle is driven by ActivityThread in
// Android's order), Application, AlertDialog (pressed by the host), ActivityManager and the [Activity] attribute.
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Content.PM;
using Android.Database;
using Android.OS;
using Android.Views;
using Android.Widget;

namespace Android.App
{
    public class Activity : Context
    {
        internal enum State { New, Created, Started, Resumed, Stopped, Destroyed }

        internal State LifeState;
        internal bool HasFocus;
        internal bool Finishing;
        internal bool NoHistory;
        internal readonly FrameLayout Content;

        public Activity() { Content = new FrameLayout(this); }

        public Application Application => (Application)Application.Context;

        public LayoutInflater LayoutInflater => LayoutInflater.From(this);

        /// <summary>No configuration change (rotation) ever recreates an activity here.</summary>
        public int ChangingConfigurations => 0;

        protected virtual void OnCreate(Bundle savedInstanceState) { }

        protected virtual void OnStart() { }

        protected virtual void OnResume() { }

        protected virtual void OnStop() { }

        protected virtual void OnDestroy() { }

        public virtual void OnBackPressed() => Finish();

        public virtual void OnWindowFocusChanged(bool hasFocus) { }

        public void SetContentView(int layoutResID)
        {
            Content.RemoveAllViews();
            LayoutInflater.Inflate(layoutResID, Content, true);
        }

        public void SetContentView(View view)
        {
            Content.RemoveAllViews();
            Content.AddView(view);
        }

        public T FindViewById<T>(int id) where T : View => Content.FindViewById<T>(id);

        public void StartActivity(Type type) => StartActivity(new Intent(this, type));

        /// <summary>The result is never delivered: no caller reads it.</summary>
        public void StartActivityForResult(Intent intent, int requestCode) => StartActivity(intent);

        public void Finish() => ActivityThread.Post(() => ActivityThread.Finish(this));

        /// <summary>Runs the action at once on the UI thread, else posts it there.</summary>
        public void RunOnUiThread(Action action) => ActivityThread.RunOnUiThread(action);

        /// <summary>Queries the contacts provider (the only provider here).</summary>
        public ICursor ManagedQuery(Android.Net.Uri uri, string[] projection, string selection, string[] selectionArgs, string sortOrder) =>
            Android.Provider.ContactsContract.Query(uri, projection, selection, selectionArgs);

        /// <summary>ManagedQuery keeps no list of cursors here, so there is nothing to stop.</summary>
        public void StopManagingCursor(ICursor cursor) { }

        internal void Create()
        {
            LifeState = State.Created;
            // Always passes null. Activities are never recreated here, so no saved state exists.
            // On Android the bundle is non-null when an activity is rebuilt after its process was
            // killed.
            OnCreate(null);
        }

        internal void Start()
        {
            if (LifeState != State.Created && LifeState != State.Stopped) return;
            LifeState = State.Started;
            OnStart();
        }

        internal void Resume()
        {
            if (LifeState != State.Started) return;
            LifeState = State.Resumed;
            OnResume();
        }

        internal void Focus(bool hasFocus)
        {
            if (HasFocus == hasFocus || (hasFocus && LifeState != State.Resumed)) return;
            HasFocus = hasFocus;
            OnWindowFocusChanged(hasFocus);
        }

        internal void Stop()
        {
            Focus(false);
            if (LifeState != State.Started && LifeState != State.Resumed) return;
            LifeState = State.Stopped;
            OnStop();
        }

        internal void Destroy()
        {
            Stop();
            if (LifeState == State.Destroyed) return;
            LifeState = State.Destroyed;
            OnDestroy();
        }
    }

    public class Application : Context
    {
        private static Application _instance;

        public static Context Context
        {
            get
            {
                lock (typeof(Application)) return _instance ?? (_instance = new Application());
            }
        }

        /// <summary>Nothing reports activity events to these callbacks here.</summary>
        public void RegisterActivityLifecycleCallbacks(IActivityLifecycleCallbacks callback) { }

        public interface IActivityLifecycleCallbacks { }
    }

    public class AlertDialog : Java.Lang.Object
    {
        internal string Title;
        internal string Message;
        /// <summary>The buttons shown: Android hides a button whose text is empty.</summary>
        internal readonly List<(string Text, int Which, EventHandler<DialogClickEventArgs> Handler)> Buttons = new List<(string, int, EventHandler<DialogClickEventArgs>)>();
        internal string[] Items;
        internal EventHandler<DialogClickEventArgs> ItemHandler;

        /// <summary>The dialog has no views of its own here.</summary>
        public View FindViewById(int id) => null;

        public void Show() => ActivityThread.RunOnUiThread(() => ActivityThread.ShowDialog(this));

        public void Dismiss() => ActivityThread.RunOnUiThread(() => ActivityThread.CloseDialog(this));

        /// <summary>Raised when Back closes the dialog with none of its choices pressed.</summary>
        public event EventHandler CancelEvent;

        internal void Cancel()
        {
            ActivityThread.CloseDialog(this);
            CancelEvent?.Invoke(this, EventArgs.Empty);
        }

        public class Builder
        {
            private readonly AlertDialog _dialog = new AlertDialog();

            /// <summary>
            /// The context is ignored in this stub. On Android the builder uses it to theme the
            /// dialog.
            /// </summary>
            public Builder(Context context) { }

            public Builder SetTitle(string title)
            {
                _dialog.Title = title;
                return this;
            }

            public Builder SetMessage(string message)
            {
                _dialog.Message = message;
                return this;
            }

            public Builder SetPositiveButton(string text, EventHandler<DialogClickEventArgs> handler)
            {
                if (!string.IsNullOrEmpty(text)) _dialog.Buttons.Add((text, -1, handler));
                return this;
            }

            public Builder SetNegativeButton(string text, EventHandler<DialogClickEventArgs> handler)
            {
                if (!string.IsNullOrEmpty(text)) _dialog.Buttons.Add((text, -2, handler));
                return this;
            }

            public Builder SetItems(string[] items, EventHandler<DialogClickEventArgs> handler)
            {
                _dialog.Items = items;
                _dialog.ItemHandler = handler;
                return this;
            }

            /// <summary>
            /// Every call returns the same dialog, so later Set calls change one already created.
            /// Android's Builder.Create builds a new dialog on each call.
            /// </summary>
            public AlertDialog Create() => _dialog;

            public AlertDialog Show()
            {
                _dialog.Show();
                return _dialog;
            }
        }
    }

    public class ActivityManager : Java.Lang.Object
    {
        public void GetMemoryInfo(MemoryInfo outInfo)
        {
            // These figures come from this process's .NET garbage collector. Android reports
            // memory for the whole device.
            var info = GC.GetGCMemoryInfo();
            outInfo.AvailMem = info.TotalAvailableMemoryBytes - GC.GetTotalMemory(false);
            outInfo.Threshold = info.HighMemoryLoadThresholdBytes;
        }

        public class MemoryInfo : Java.Lang.Object
        {
            public long AvailMem { get; internal set; }

            public long Threshold { get; internal set; }
        }
    }

    /// <summary>
    /// ActivityThread reads only MainLauncher and NoHistory. The other properties change nothing
    /// here, whereas Xamarin writes them into the app's manifest.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public class ActivityAttribute : Attribute
    {
        public bool MainLauncher { get; set; }
        public string Theme { get; set; }
        /// <summary>The activity is finished once another one covers it.</summary>
        public bool NoHistory { get; set; }
        public ScreenOrientation ScreenOrientation { get; set; }
        public LaunchMode LaunchMode { get; set; }
        public string Name { get; set; }
        public SoftInput WindowSoftInputMode { get; set; }
    }
}
