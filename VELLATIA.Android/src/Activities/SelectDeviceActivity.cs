/*
 * Shows a list of Bluetooth devices from the multiple-devices view model and connects to the one
 * the user taps. OnCreate inflates the layout, binds the view model's empty-state flag so that
 * either the empty panel or the list is visible, wires the close button to the go-back command,
 * and registers the activity with the navigation service. OnResume rebuilds the list adapter, and
 * item clicks look up the tapped device in that same Devices collection.
 */
using System.Collections.Generic;
using Android.App;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using static VELLATIA.Adapters.Android.NavigationService;
using VELLATIA.VM;
using GalaSoft.MvvmLight.Helpers;
using GalaSoft.MvvmLight.Ioc;
using VELLATIA.Adapters;

namespace VELLATIA.Android.Activities
{
    [Activity ]
    public class SelectDeviceActivity : ActivityBaseEx, AdapterView.IOnItemClickListener
    {
        /// <summary>
        /// Keeps the bindings referenced for the activity's lifetime; OnCreate empties an existing
        /// list rather than stacking duplicate bindings.
        /// </summary>
        private List<Binding> _bindings;

        public static MultipleDevicesViewModel Vm => App.Locator.MultipleDevices;



        /// <summary>
        /// These lazy lookups cache each view on first access, so they must not be read before
        /// SetContentView has inflated the layout.
        /// </summary>
        public ListView DeviceList => _deviceList ?? ( _deviceList = FindViewById<ListView>( Resource.Id.devices ) );


        public Button ButtonActionBarClose => _buttonActionBarClose ?? ( _buttonActionBarClose = FindViewById<Button>( Resource.Id.buttonClose ) );
        private Button _buttonActionBarClose;

        public LinearLayout EmptyState => _emptyState ?? ( _emptyState = FindViewById<LinearLayout>( Resource.Id.empty ) );
        private LinearLayout _emptyState;

        private ListView _deviceList;



        private Button _buttonActionBarRefresh;
        private FrameLayout _progressBar;

        protected override void OnCreate( Bundle bundle )
        {
            base.OnCreate( bundle );

            if ( _bindings == null )
            {
                _bindings = new List<Binding>();
            }
            else
            {
                _bindings.Clear();
            }

            SetContentView( Resource.Layout.SelectDevice );

            InitializeBindings();

            // Registers this instance so the navigation service can reach the live activity for
            // this page type.
            SimpleIoc.Default.GetInstance<INavigationService>().SetPageActivity( typeof(SelectDeviceActivity), this );
        }



        protected override void OnNavigatedTo()
        {
            Vm.NavigatedTo();
        }


        protected override void OnResume()
        {
            base.OnResume();
            InitializeLists();
        }


        private void InitializeBindings()
        {
            //data binding
            _bindings.Add( this.SetBinding( () => Vm.EmptyStateVisibility, () => EmptyState.Visibility ).ConvertSourceToTarget( b => b ? ViewStates.Visible : ViewStates.Gone ) );
            // Inverse of the mapping above: when the flag is true the list is hidden, so exactly
            // one of the two views is shown.
            _bindings.Add( this.SetBinding( () => Vm.EmptyStateVisibility, () => DeviceList.Visibility ).ConvertSourceToTarget( b => b ? ViewStates.Gone : ViewStates.Visible ) );

            //commands
            ButtonActionBarClose.SetCommand( "Click", Vm.GoBackCommand );
        }


        private void InitializeLists()
        {
            // The adapter is rebuilt on every resume.
            DeviceList.Adapter = Vm.Devices.GetAdapter( GetDevicesAdapter );
            DeviceList.OnItemClickListener = this;
        }


        private View GetDevicesAdapter( int position, VELLATIA.Models.BluetoothDeviceInfo device, View convertView )
        {
            // A fresh row is inflated on every call and the recycled convertView is discarded.
            convertView = LayoutInflater.Inflate( Resource.Layout.DeviceItem, null );
            convertView.FindViewById<TextView>( Resource.Id.name ).Text = device.DisplayName;

            return convertView;
        }


        public void OnItemClick( AdapterView parent, View view, int position, long id )
        {
            // The position indexes Vm.Devices directly because the adapter was built from that
            // collection.
            Vm.Connect( Vm.Devices[position] );
        }
    }
}
