/*
 * Holds the three OBD adapter instances and tracks the active application mode. The constructor
 * builds the allowed modes for the platform: None plus OBD_BT2 on Android and WP8, and None plus
 * OBD_BT4 and OBD_WiFi on iPhone. Any other platform throws. GetInstance returns the adapter for
 * the current mode, or for the last OBD mode when the current one is not OBD, so an adapter stays
 * reachable in non-OBD modes. SetAdapterType closes that adapter's connection before switching to
 * a different mode.
 */
using VELLATIA.Adapters;
using VELLATIA.BL.Interfaces;
using VELLATIA.BL.Static;
using static VELLATIA.BL.Static.StaticClasses;
using VELLATIA.Models;
using System;
using System.Collections.Generic;

namespace VELLATIA.BL.Classes
{
    public class OBDAdapterManager : IOBDAdapterManager
    {
        private readonly IBluetoothAdapter _bluetooth2Adapter;
        private readonly IBluetoothAdapter _bluetooth4Adapter;
        private readonly IBluetoothAdapter _wifiAdapter;
        /// <summary>
        /// Only ever holds an OBD mode: it starts from the first allowed entry after None and is
        /// updated only with OBD types.
        /// </summary>
        private ApplicationMode _lastOBDType;

        private List<ApplicationMode> _allowedAdapterTypes;

        public ApplicationMode CurrentType
        {
            get;
            private set;
        }

        /// <summary>
        /// Because _lastOBDType is always an OBD mode, this maps to one of the three injected
        /// adapters even when CurrentType is not OBD.
        /// </summary>
        public IBluetoothAdapter GetInstance()
        {
            if (CurrentType.IsOBD())
            {
                return GetAdapterOfType(CurrentType);
            }
            else
            {
                return GetAdapterOfType(_lastOBDType);
            }
        }

        private IBluetoothAdapter GetAdapterOfType(ApplicationMode type)
        {
            if (type == ApplicationMode.OBD_BT2)
            {
                return _bluetooth2Adapter;
            }
            else if (type == ApplicationMode.OBD_BT4)
            {
                return _bluetooth4Adapter;
            }
            else if (type == ApplicationMode.OBD_WiFi)
            {
                return _wifiAdapter;
            }
            // Reached only for non-OBD modes.
            return null;
        }

        public List<ApplicationMode> AllowedAdapterTypes
        {
            get
            {
                return _allowedAdapterTypes;
            }
            private set
            {
                _allowedAdapterTypes = value;
            }
        }

        public OBDAdapterManager(IBluetoothAdapter bluetooth2Adapter, IBluetoothAdapter bluetooth4Adapter, IBluetoothAdapter wifiAdapter)
        {
            _bluetooth2Adapter = bluetooth2Adapter;
            _bluetooth4Adapter = bluetooth4Adapter;
            _wifiAdapter = wifiAdapter;

            AllowedAdapterTypes = new List<ApplicationMode>();

            AllowedAdapterTypes.Add(ApplicationMode.None);
            if (GlobalVariables.CurrentPlatform == MobilePlatform.Android)
            {
                AllowedAdapterTypes.Add(ApplicationMode.OBD_BT2);
            }
            else if (GlobalVariables.CurrentPlatform == MobilePlatform.IPhone)
            {
                AllowedAdapterTypes.Add(ApplicationMode.OBD_BT4);
                AllowedAdapterTypes.Add(ApplicationMode.OBD_WiFi);
            }
            else if (GlobalVariables.CurrentPlatform == MobilePlatform.WP8)
            {
                AllowedAdapterTypes.Add(ApplicationMode.OBD_BT2);
            }
            else
            {
                throw new Exception("OBDAdapterManager constructor failed, no platform set.");
            }

            // Index 1 is the first OBD mode for the platform, because None is always added first.
            _lastOBDType = AllowedAdapterTypes[1];
        }

        /// <summary>
        /// The adapter is closed only when the type changes. For example, switching from OBD_BT4 to
        /// None closes the BT4 adapter, yet GetInstance still returns it. The type is not checked
        /// against AllowedAdapterTypes.
        /// </summary>
        public void SetAdapterType(ApplicationMode type)
        {
            if (GetInstance() != null)
            {
                if (type != CurrentType)
                {
                    GetInstance().CloseConnection();
                }
            }

            CurrentType = type;
            if (type.IsOBD())
            {
                _lastOBDType = type;
            }
        }
    }
}
