// Stand-in for Android.Widget, Android.Webkit and Android.Support.V4.Widget of Xamarin's Mono.Android: widgets
// that keep their state and raise their events (TextChanged, CheckedChange, item clicks), ListView filled through
// its adapter, TabHost, DrawerLayout and a WebView that keeps its page and the scripts run on it (no engine).
using System;
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.Content;
using Android.Graphics.Drawables;
using Android.Runtime;
using Android.Text;
using Android.Util;
using Android.Views;

namespace Android.Widget
{
    public class FrameLayout : ViewGroup
    {
        public FrameLayout(Context context, IAttributeSet attrs = null) : base(context, attrs) { }
    }

    public class ScrollView : FrameLayout
    {
        public ScrollView(Context context, IAttributeSet attrs = null) : base(context, attrs) { }
    }

    public class LinearLayout : ViewGroup
    {
        public LinearLayout(Context context, IAttributeSet attrs = null) : base(context, attrs) { }

        public LinearLayout(Context context, IAttributeSet attrs, int defStyleAttr, int defStyleRes = 0) : base(context, attrs) { }

        protected LinearLayout(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

        internal override ViewGroup.LayoutParams NewLayoutParams(int width, int height) => new LayoutParams(width, height);

        public new class LayoutParams : ViewGroup.LayoutParams
        {
            public LayoutParams(int width, int height) : base(width, height) { }

            public float Weight { get; set; }
        }
    }

    public class TableLayout : LinearLayout
    {
        public TableLayout(Context context, IAttributeSet attrs = null) : base(context, attrs) { }
    }

    public class RelativeLayout : ViewGroup
    {
        public RelativeLayout(Context context, IAttributeSet attrs = null) : base(context, attrs) { }

        public RelativeLayout(Context context, IAttributeSet attrs, int defStyleAttr, int defStyleRes = 0) : base(context, attrs) { }

        protected RelativeLayout(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }
    }

    public class TextView : View
    {
        private string _text = "";

        public TextView(Context context, IAttributeSet attrs = null) : base(context, attrs) { }

        /// <summary>Setting a new text raises TextChanged.</summary>
        public string Text
        {
            get => _text;
            set
            {
                value = value ?? "";
                // Setting the same text again raises no TextChanged in this stub, unlike Android,
                // whose setText notifies its text watchers even when the text is unchanged.
                if (value == _text) return;
                _text = value;
                TextChanged?.Invoke(this, new TextChangedEventArgs(value));
            }
        }

        public event EventHandler<TextChangedEventArgs> TextChanged;
    }

    public class EditText : TextView
    {
        public EditText(Context context, IAttributeSet attrs = null) : base(context, attrs) { }
    }

    public class Button : TextView
    {
        public Button(Context context, IAttributeSet attrs = null) : base(context, attrs) { }
    }

    public class ImageView : View
    {
        public ImageView(Context context, IAttributeSet attrs = null) : base(context, attrs) { }

        /// <summary>
        /// This is always null in this stub, unlike Android, which gives the drawable the view
        /// shows.
        /// </summary>
        public Drawable Drawable => null;
    }

    public class ImageButton : ImageView
    {
        public ImageButton(Context context, IAttributeSet attrs = null) : base(context, attrs) { }
    }

    public class ProgressBar : View
    {
        public ProgressBar(Context context, IAttributeSet attrs = null) : base(context, attrs) { }
    }

    public class CompoundButton : Button
    {
        private bool _checked;
        private IOnCheckedChangeListener _listener;

        public CompoundButton(Context context, IAttributeSet attrs = null) : base(context, attrs) { }

        /// <summary>A change raises CheckedChange and calls the listener.</summary>
        public bool Checked
        {
            get => _checked;
            set
            {
                if (value == _checked) return;
                _checked = value;
                CheckedChange?.Invoke(this, new CheckedChangeEventArgs(value));
                _listener?.OnCheckedChanged(this, value);
            }
        }

        public event EventHandler<CheckedChangeEventArgs> CheckedChange;

        public void SetOnCheckedChangeListener(IOnCheckedChangeListener listener) => _listener = listener;

        internal override bool Clickable => true;

        /// <summary>A tap toggles the button, then clicks it.</summary>
        internal override void PerformTap()
        {
            Checked = !Checked;
            base.PerformTap();
        }

        public class CheckedChangeEventArgs : EventArgs
        {
            internal CheckedChangeEventArgs(bool isChecked) { IsChecked = isChecked; }

            public bool IsChecked { get; }
        }

        public interface IOnCheckedChangeListener
        {
            void OnCheckedChanged(CompoundButton buttonView, bool isChecked);
        }
    }

    public class CheckBox : CompoundButton
    {
        public CheckBox(Context context, IAttributeSet attrs = null) : base(context, attrs) { }
    }

    public class RadioButton : CompoundButton
    {
        public RadioButton(Context context, IAttributeSet attrs = null) : base(context, attrs) { }
    }

    public class ToggleButton : CompoundButton
    {
        public ToggleButton(Context context, IAttributeSet attrs = null) : base(context, attrs) { }
    }

    public class SeekBar : ProgressBar
    {
        private IOnSeekBarChangeListener _listener;

        public SeekBar(Context context, IAttributeSet attrs = null) : base(context, attrs) { }

        public void SetOnSeekBarChangeListener(IOnSeekBarChangeListener listener) => _listener = listener;

        /// <summary>The user drags the thumb to the value.</summary>
        internal void Drag(int progress)
        {
            _listener?.OnStartTrackingTouch(this);
            _listener?.OnProgressChanged(this, progress, true);
            _listener?.OnStopTrackingTouch(this);
        }

        public interface IOnSeekBarChangeListener
        {
            void OnProgressChanged(SeekBar seekBar, int progress, bool fromUser);
            void OnStartTrackingTouch(SeekBar seekBar);
            void OnStopTrackingTouch(SeekBar seekBar);
        }
    }

    public abstract class BaseAdapter : Java.Lang.Object
    {
        internal event Action DataSetChanged;

        public abstract int Count { get; }

        public abstract long GetItemId(int position);

        public abstract View GetView(int position, View convertView, ViewGroup parent);

        public void NotifyDataSetChanged() => DataSetChanged?.Invoke();
    }

    public abstract class BaseAdapter<T> : BaseAdapter
    {
        public abstract T this[int position] { get; }
    }

    public abstract class AdapterView : ViewGroup
    {
        protected AdapterView(Context context, IAttributeSet attrs) : base(context, attrs) { }

        public IOnItemClickListener OnItemClickListener { get; set; }

        public virtual bool PerformItemClick(View view, int position, long id)
        {
            if (OnItemClickListener == null) return false;
            OnItemClickListener.OnItemClick(this, view, position, id);
            return true;
        }

        public interface IOnItemClickListener
        {
            void OnItemClick(AdapterView parent, View view, int position, long id);
        }
    }

    public enum ChoiceMode
    {
        None = 0,
        Single = 1,
        Multiple = 2
    }

    /// <summary>Holds one row view per adapter item, rebuilt (on the UI thread) whenever the adapter's data changes.</summary>
    public class ListView : AdapterView
    {
        private BaseAdapter _adapter;

        public ListView(Context context, IAttributeSet attrs = null) : base(context, attrs) { }

        public BaseAdapter Adapter
        {
            get => _adapter;
            set
            {
                if (_adapter != null) _adapter.DataSetChanged -= Refill;
                _adapter = value;
                CheckedItemPositions.Clear();
                if (_adapter != null) _adapter.DataSetChanged += Refill;
                Refill();
            }
        }

        public ChoiceMode ChoiceMode { get; set; }

        /// <summary>
        /// This is never null here, even when ChoiceMode is None, unlike Android, which returns
        /// null in that mode.
        /// </summary>
        public SparseBooleanArray CheckedItemPositions { get; } = new SparseBooleanArray();

        private void Refill() => ActivityThread.RunOnUiThread(() =>
        {
            RemoveAllViews();
            for (var i = 0; _adapter != null && i < _adapter.Count; i++)
            {
                // convertView is always null here, so every row is built anew for every item.
                // Android passes recycled rows and builds only the rows on screen.
                var row = _adapter.GetView(i, null, this);
                if (row != null) AddView(row);
            }
        });

        /// <summary>In multiple choice mode a click toggles the row's checked state first.</summary>
        public override bool PerformItemClick(View view, int position, long id)
        {
            // Only multiple choice mode records a check in this stub. In single choice mode,
            // Android also checks the clicked row and unchecks the others.
            if (ChoiceMode == ChoiceMode.Multiple) CheckedItemPositions.Put(position, !CheckedItemPositions.Get(position));
            return base.PerformItemClick(view, position, id);
        }
    }

    public class TabHost : FrameLayout
    {
        private readonly List<TabSpec> _tabs = new List<TabSpec>();

        public TabHost(Context context, IAttributeSet attrs = null) : base(context, attrs) { }

        public TabWidget TabWidget { get; private set; }

        /// <summary>Finds the layout's TabWidget, or adds one.</summary>
        public void Setup()
        {
            if (TabWidget != null) return;
            // This stub takes any TabWidget in the tree and adds one when none is found. Android
            // looks only for the view with id android.R.id.tabs and throws when it is missing.
            TabWidget = Find(this);
            if (TabWidget == null) AddView(TabWidget = new TabWidget(Context));
        }

        private static TabWidget Find(View view) =>
            view as TabWidget ?? (view as ViewGroup)?.Children.Select(Find).FirstOrDefault(w => w != null);

        public TabSpec NewTabSpec(string tag) => new TabSpec(tag);

        /// <summary>The first tab added becomes the current one; tapping a tab's indicator selects it.</summary>
        public void AddTab(TabSpec spec)
        {
            // Android throws when a spec has no indicator or content, but this stub has no such
            // check. It also raises no tab-changed callback when the current tab changes.
            var index = _tabs.Count;
            _tabs.Add(spec);
            spec.Indicator.TabTag = spec.Tag;
            spec.Indicator.Click += (s, e) => SetCurrentTab(index);
            TabWidget.AddView(spec.Indicator);
            var content = FindViewById(spec.Content);
            if (content != null) content.Visibility = ViewStates.Gone;
            if (index == 0) SetCurrentTab(0);
        }

        public void SetCurrentTabByTag(string tag)
        {
            var index = _tabs.FindIndex(t => t.Tag == tag);
            if (index >= 0) SetCurrentTab(index);
        }

        private void SetCurrentTab(int index)
        {
            for (var i = 0; i < _tabs.Count; i++)
            {
                var content = FindViewById(_tabs[i].Content);
                if (content != null) content.Visibility = i == index ? ViewStates.Visible : ViewStates.Gone;
            }
        }

        public class TabSpec : Java.Lang.Object
        {
            internal TabSpec(string tag) { Tag = tag; }

            internal string Tag { get; }

            internal int Content { get; private set; }

            internal View Indicator { get; private set; }

            public TabSpec SetContent(int viewId)
            {
                Content = viewId;
                return this;
            }

            public TabSpec SetIndicator(View view)
            {
                Indicator = view;
                return this;
            }
        }
    }

    public class TabWidget : LinearLayout
    {
        public TabWidget(Context context, IAttributeSet attrs = null) : base(context, attrs) { }

        public View GetChildTabViewAt(int index) => Children[index];
    }
}

namespace Android.Support.V4.Widget
{
    /// <summary>Its first child is the content; the others are drawers, on screen only while open.</summary>
    public class DrawerLayout : ViewGroup
    {
        private readonly HashSet<View> _open = new HashSet<View>();
        private IDrawerListener _listener;

        public DrawerLayout(Context context, IAttributeSet attrs = null) : base(context, attrs) { }

        public void SetDrawerListener(IDrawerListener listener) => _listener = listener;

        public bool IsDrawerOpen(View drawerView) => _open.Contains(drawerView);

        /// <summary>
        /// This stub accepts any view and opens it at once. Android throws for a view that is not a
        /// drawer, reports OnDrawerOpened after the slide animation and calls OnDrawerSlide and
        /// OnDrawerStateChanged along the way. This stub never calls those two.
        /// </summary>
        public void OpenDrawer(View drawerView)
        {
            if (_open.Add(drawerView)) _listener?.OnDrawerOpened(drawerView);
        }

        public void CloseDrawer(View drawerView)
        {
            if (_open.Remove(drawerView)) _listener?.OnDrawerClosed(drawerView);
        }

        public interface IDrawerListener
        {
            void OnDrawerOpened(View drawerView);
            void OnDrawerClosed(View drawerView);
            void OnDrawerSlide(View drawerView, float slideOffset);
            void OnDrawerStateChanged(int newState);
        }
    }
}

namespace Android.Webkit
{
    [AttributeUsage(AttributeTargets.Method)]
    public class JavascriptInterfaceAttribute : Attribute { }

    public class WebSettings : Java.Lang.Object
    {
        /// <summary>
        /// Nothing reads this flag, so LoadUrl keeps javascript: scripts even when it is false.
        /// Android runs them only when JavaScript is enabled.
        /// </summary>
        public bool JavaScriptEnabled { get; set; }
    }

    public class WebViewClient : Java.Lang.Object
    {
        public virtual void OnPageFinished(WebView view, string url) { }
    }

    /// <summary>There is no browser engine here: it keeps the page it was given and the scripts run on it.</summary>
    public class WebView : View
    {
        private WebViewClient _client;
        internal string Page;
        internal readonly List<string> Scripts = new List<string>();

        public WebView(Context context, IAttributeSet attrs = null) : base(context, attrs) { }

        public WebSettings Settings { get; } = new WebSettings();

        internal string Shown => Scripts.Count > 0 ? Scripts.Last() : Page == null ? null : "page of " + Page.Length + " chars";

        public void SetWebViewClient(WebViewClient client) => _client = client;

        /// <summary>Nothing runs the page's scripts, so nothing calls the object.</summary>
        public void AddJavascriptInterface(Java.Lang.Object obj, string interfaceName) { }

        /// <summary>A "javascript:" URL runs a script on the page; no other URL can be fetched here.</summary>
        public void LoadUrl(string url)
        {
            if (url.StartsWith("javascript:")) Scripts.Add(url.Substring("javascript:".Length));
            else Load(null, url);
        }

        /// <summary>
        /// Android uses mimeType and encoding to read the data and records historyUrl in the
        /// history, but this stub ignores all three.
        /// </summary>
        public void LoadDataWithBaseURL(string baseUrl, string data, string mimeType, string encoding, string historyUrl) => Load(data, baseUrl ?? "about:blank");

        private void Load(string page, string url)
        {
            Page = page;
            Scripts.Clear();
            ActivityThread.Post(() => _client?.OnPageFinished(this, url));
        }
    }
}
