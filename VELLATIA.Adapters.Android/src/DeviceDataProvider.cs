/*
 * Gathers device and app facts from Android system services, app settings and GlobalVariables, and
 * formats some of them as CRLF-separated text blocks. Memory figures come from
 * ActivityManager.MemoryInfo, which is filled fresh on each call. The Wi-Fi SSID is always empty,
 * and three members throw NotImplementedException, so callers must not reach them on Android.
 */
using VELLATIA.Models;

using Android.Content;
using Java.IO;
using static VELLATIA.BL.Static.StaticClasses;
using static VELLATIA.BL.Static.Resources;
using VELLATIA.BL.Static;
using Java.Interop;
using Android;

using Android.Views;
using Android.Bluetooth;
using Android.OS;
using Android.App;
using Android.Telephony;

namespace VELLATIA.Adapters.Android
{
    public class DeviceDataProvider : IDeviceDataProvider
    {
        /// <summary>
        /// Reports MemoryInfo.AvailMem, the memory currently available to the system in bytes, read
        /// fresh on every get.
        /// </summary>
        public long DeviceTotalMemory
        {
            get
            {
                ActivityManager activityManager = (ActivityManager)Application.Context.GetSystemService(Context.ActivityService);
                ActivityManager.MemoryInfo memInfo = new ActivityManager.MemoryInfo();
                activityManager.GetMemoryInfo(memInfo);
                return memInfo.AvailMem;
            }

        }


        /// <summary>
        /// Runs the same query as DeviceTotalMemory, exposed statically for callers that hold no
        /// instance.
        /// </summary>
        public static long DeviceTotalMemoryStatic
        {
            get
            {
                ActivityManager activityManager = (ActivityManager)Application.Context.GetSystemService(Context.ActivityService);
                ActivityManager.MemoryInfo memInfo = new ActivityManager.MemoryInfo();
                activityManager.GetMemoryInfo(memInfo);
                return memInfo.AvailMem;
            }

        }

        /// <summary>
        /// Builds one "label: value" line per fact, each ending in CRLF. When
        /// GlobalVariables.Vehicle is null, the vehicle line becomes a plain no-vehicle line.
        /// </summary>
        public string GetDeviceDataBatch()
        {
            string toReturn = "platform: ANDROID\r\n";
            toReturn += "driver code: " + Settings.Read<string>(SettingsKeys.PersonalCode) + "\r\n";
            toReturn += "driver id: " + Settings.Read<System.Guid>(SettingsKeys.DriverId) + "\r\n";
            if (GlobalVariables.Vehicle != null)
            {
                toReturn += "vehicle id: " + GlobalVariables.Vehicle.Id + "\r\n";
            }
            else
            {
                toReturn += "no vehicle " + "\r\n";
            }
            toReturn += "route id: " + Settings.Read<System.Guid>(SettingsKeys.RouteId) + "\r\n";
            // These two lines come from the .NET runtime's view of the platform, while the line
            // below reads the Android build constants.
            toReturn += "os version: " + System.Environment.OSVersion.Platform + " " + System.Environment.OSVersion.Version + "\r\n";
            toReturn += "machine name: " + System.Environment.MachineName + "\r\n";
            toReturn += "manufacturer and model: " + global::Android.OS.Build.Manufacturer + " " + global::Android.OS.Build.Model + "\r\n";
            return toReturn;
        }

        public string GetMemoryUsageDataBatch()
        {
            string toReturn = "";
            ActivityManager activityManager = (ActivityManager)Application.Context.GetSystemService(Context.ActivityService);
            ActivityManager.MemoryInfo memInfo = new ActivityManager.MemoryInfo();
            activityManager.GetMemoryInfo(memInfo);
            // The usage line carries MemoryInfo.Threshold, the available-memory level at which the
            // system considers memory low, and the limit line carries AvailMem; the peak line is
            // fixed text.
            toReturn += "memory usage: " + memInfo.Threshold + "\r\n";
            toReturn += "memory limit: " + memInfo.AvailMem + "\r\n";
            toReturn += "memory peak: Android???\r\n";
            return toReturn;
        }

        public string GetApplicationVersion()
        {
            // Flags 0 requests the package info without extras; only VersionName is used, followed
            // by a space and Android.
            return Application.Context.PackageManager.GetPackageInfo(Application.Context.PackageName, 0).VersionName + " Android";
        }

        public string GetUniqueDeviceId()
        {
            TelephonyManager telManager = (TelephonyManager)Application.Context.GetSystemService(Context.TelephonyService);
            // TelephonyManager.DeviceId needs the phone-state permission and may be null on
            // devices without telephony.
            return telManager.DeviceId;
        }

        public string GetWiFiSSID()
        {
            return "";
        }

        public void SetAppVersion(string version)
        {
            throw new System.NotImplementedException();
        }

        public string GetUniqueDeviceIdForSignalR()
        {
            throw new System.NotImplementedException();
        }

        public string GetCurrentIpAddress()
        {
            throw new System.NotImplementedException();
        }
    }
}
