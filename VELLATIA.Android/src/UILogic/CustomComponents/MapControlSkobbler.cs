/*
 * Hosts a WebView-based map inside a LinearLayout and relays events between the page script and
 * the shared MainViewModel. InitializeMapControllSkobbler must run first: it resolves the view
 * model and thread adapter, inflates the layout and finds the views, enables JavaScript and
 * attaches a page client and a script bridge. Page completion, script messages and size changes
 * are forwarded to the view model. In the other direction, InvokeScript calls a named script
 * function with string arguments, and the visibility properties show or hide the overlay, center
 * button and no-signal layer.
 */
using System;
using System.Threading.Tasks;
using Android.Content;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Webkit;
using Android.Widget;
using VELLATIA.Adapters;
using static VELLATIA.BL.Static.StaticClasses;
using VELLATIA.VM;
using GalaSoft.MvvmLight.Ioc;
using Java.Interop;

namespace VELLATIA.Android.UILogic.CustomComponents
{
    public class MapControlSkobbler : LinearLayout, IMapControlSkobblerAdapter
    {
        private WebView _skobblerWebView;
        private Button _overlayButton;
        private ImageButton _centerButton;
        private FrameLayout _noGpsSignalFrameLayout;

        /// <summary>
        /// Static so the nested client and script bridge, which hold no reference to the control,
        /// can reach the same view model.
        /// </summary>
        private static MainViewModel _vm;

        private IThreadAdapter _threadAdapter;

        private Context _context;

        /// <summary>
        /// Constructor the Xamarin runtime uses to wrap an existing Java instance; _context is not
        /// set on this path.
        /// </summary>
        protected MapControlSkobbler(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        /// <summary>
        /// Each size change, including the first layout, reports the browser control as loaded to
        /// the view model again.
        /// </summary>
        protected override async void OnSizeChanged(int w, int h, int oldw, int oldh)
        {
            await _vm.WebBrowserControlLoadCompleted();
        }

        public MapControlSkobbler(Context context) : base(context)
        {
            _context = context;
        }

        public MapControlSkobbler(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            _context = context;
        }

        public MapControlSkobbler(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr)
        {
            _context = context;
        }

        public MapControlSkobbler(Context context, IAttributeSet attrs, int defStyleAttr, int defStyleRes) : base(context, attrs, defStyleAttr, defStyleRes)
        {
            _context = context;
        }

        private class SkobblerWebViewClient : WebViewClient
        {
            public override async void OnPageFinished(WebView view, string url)
            {
                base.OnPageFinished(view, url);
                await _vm.WebBrowserPageLoadCompleted();
            }
        }

        private class WebAppInterface : Java.Lang.Object
        {
            private readonly Context _context;

            public WebAppInterface(Context context)
            {
                _context = context;
            }

            /// <summary>
            /// JavascriptInterface exposes the method to page script and Export gives it the Java
            /// name "call", so the page reaches it as android.call(message).
            /// </summary>
            [JavascriptInterface]
            [Export("call")]
            public async void Call(string message)
            {
                await _vm.NotificationFromScriptOccured(message);
            }
        }

        private bool _isLarge;
        private bool _noSignalOverlayVisible;

        private bool _centerVisible;

        public bool IsLarge
        {
            get { return _isLarge; }
            set
            {
                _isLarge = value;
                // The small-map overlay button is visible only while the map is not large.
                _overlayButton.Visibility = value ? ViewStates.Gone : ViewStates.Visible;
            }
        }

        public bool NoSignalOverlayVisible
        {
            get { return _noSignalOverlayVisible; }
            set
            {
                // The equality check makes repeated sets cheap and skips touching the view when
                // nothing changes.
                if (_noSignalOverlayVisible == value)
                {
                    return;
                }
                _noSignalOverlayVisible = value;
                _noGpsSignalFrameLayout.Visibility = value ? ViewStates.Visible : ViewStates.Gone;
            }
        }

        public bool CenterButtonVisible
        {
            get { return _centerVisible; }
            set
            {
                _centerVisible = value;
                // The flag changes at once, but the view update is sent to the UI thread.
                _threadAdapter.RunInUIThread(() =>
                {
                    _centerButton.Visibility = value ? ViewStates.Visible : ViewStates.Gone;
                });
            }
        }

        public void InvokeScript(string name, string[] parameters)
        {
            try
            {
                // For name "setPos" and parameters ["1", "2"], the loop builds
                // "javascript:setPos('1', '2')"; an empty array gives "javascript:setPos()".
                var url = "javascript:" + name + "(";
                for (var i = 0; i < parameters.Length; i++)
                {
                    url += "\'" + parameters[i] + "\'";
                    if (i < parameters.Length - 1)
                    {
                        url += ", ";
                    }
                }
                url += ")";
                _threadAdapter.RunInUIThread(() =>
                {
                    // WebView methods have to be called on the UI thread, hence the dispatch
                    // through the thread adapter.
                    _skobblerWebView.LoadUrl(url);
                });
            }
            catch (Exception e)
            {
                Logger.Append("[MapControlSkobbler.InvokeScript] thrown", e);
                throw;
            }
        }

        public async Task InitializeMapControllSkobbler()
        {
            _vm = SimpleIoc.Default.GetInstance<MainViewModel>();
            _threadAdapter = SimpleIoc.Default.GetInstance<IInstanceFactory>().GetThread();
            LayoutInflater.From(_context).Inflate(Resource.Layout.MapControlNative, this, true);

            _overlayButton = FindViewById<Button>(Resource.Id.mapIsSmallButton);
            _centerButton = FindViewById<ImageButton>(Resource.Id.centerMapReserveButton);
            _skobblerWebView = FindViewById<WebView>(Resource.Id.webview);
            _noGpsSignalFrameLayout = FindViewById<FrameLayout>(Resource.Id.frameLayout_noGpsSignal);
      
            // Only the backing field is set, not the view, so a later NoSignalOverlayVisible =
            // true is skipped by the equality check and the first change that reaches the view is
            // to false.
            _noSignalOverlayVisible = true;

            _centerButton.Visibility = ViewStates.Gone;
            _skobblerWebView.SetWebViewClient(new SkobblerWebViewClient());
            _skobblerWebView.Settings.JavaScriptEnabled = true;
            // Registered under the name "android", which is the object page script calls into.
            _skobblerWebView.AddJavascriptInterface(new WebAppInterface(_context),"android");

            _overlayButton.Click += (sender, args) => { _vm.SmallMapTapped(); };
            _centerButton.Click += (sender, args) => { _vm.CenterButtonTapped(true); };

            await _vm.WebBrowserControlLoadCompleted();
        }

        public bool HasHtmlLoaded { get; private set; }

        public void NavigateToHtml(string htmlCode)
        {
            _skobblerWebView.LoadDataWithBaseURL(null, htmlCode, "text/html", "utf-8", null);
            // Set as soon as loading starts; the finished page is reported separately through
            // SkobblerWebViewClient.OnPageFinished.
            HasHtmlLoaded = true;
        }

        /// <summary>
        /// Part of IMapControlSkobblerAdapter; this control does nothing on orientation changes.
        /// </summary>
        public void NotifyOrientationChanged()
        {
        }
    }
}
