/*
 * Checks whether the running app version meets the minimum version stored for the current
 * platform. It returns 1 when the version is high enough, -1 when it is too old and 0 when no
 * minimum is known for the platform. When a connection is detected, it fetches the per-platform
 * minimums, saves them to settings and then compares against that saved copy. When there is no
 * connection, or the fetch fails, it compares against whatever was saved earlier. A 404 reply
 * instead stores a fixed high minimum for all three platforms and returns -1.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Threading.Tasks;
using VELLATIA.BL.Interfaces;
using VELLATIA.BL.Static;
using static VELLATIA.BL.Static.StaticClasses;
using VELLATIA.Models;
using VELLATIA.Models.CustomExceptions;
using VELLATIA.Adapters;
using VELLATIA.Models.ApiModels;

namespace VELLATIA.BL.Classes
{
    public class ApplicationVersionComparer : IApplicationVersionComparer
    {
        private readonly ICommonApiConnector _commonApiConnector;
        private readonly IDeviceDataProvider _deviceDataProvider;
        private readonly IInternetConnectionTypeRecognizer _internetConnectionTypeRecognizer;

        public ApplicationVersionComparer(ICommonApiConnector commonApiConnector, IDeviceDataProvider deviceDataProvider, IInternetConnectionTypeRecognizer internetConnectionTypeRecognizer)
        {
            _commonApiConnector = commonApiConnector;
            _deviceDataProvider = deviceDataProvider;
            _internetConnectionTypeRecognizer = internetConnectionTypeRecognizer;
        }

        /// <summary>
        /// Result codes come from CheckStoredVersion, except on the 404 path, which returns -1
        /// directly.
        /// </summary>
        public async Task<int> CheckApiVersionCompatibileTask()
        {
            if (_internetConnectionTypeRecognizer.ConnectionType == InternetConnectionType.NoneDetected)
            {
                return CheckStoredVersion();
            }
            Dictionary<MobilePlatform, string> minimal;
            try
            {
                minimal = await _commonApiConnector.GetMinimalSupportedMobileVersion();
            }
            catch (NoInternetConnectionException ex)
            {
                WebResponse response = ((System.Net.WebException)ex.InnerException).Response;
                // A null response means no HTTP reply arrived, so the previously stored minimums
                // decide.
                if (response == null)
                {
                    return CheckStoredVersion();
                }
                if (((System.Net.HttpWebResponse)response).StatusCode == HttpStatusCode.NotFound)
                {
                    StaticClasses.Settings.Write(Resources.SettingsKeys.AllowedApplicationVersions,
                        new Dictionary<MobilePlatform, string>()
                        {
                            { MobilePlatform.Android, "9.9.9.9" },
                            { MobilePlatform.IPhone, "9.9.9.9" },
                            { MobilePlatform.WP8, "9.9.9.9" }
                        }
                    );
                    return -1;
                }
                // Any other HTTP status keeps the stored minimums unchanged.
                return CheckStoredVersion();
            }
            catch (Exception)
            {
                return this.CheckStoredVersion();
            }
            // A successful reply that lacks the current platform throws before anything is stored,
            // so the old settings survive.
            if (!minimal.ContainsKey(GlobalVariables.CurrentPlatform))
            {
                throw new Exception("Unnown platform or minimal version is not defined");
            }
            // The result is saved before comparing, so a later offline start reuses these
            // minimums.
            StaticClasses.Settings.Write(VELLATIA.BL.Static.Resources.SettingsKeys.AllowedApplicationVersions, minimal);
            return this.CheckStoredVersion();
        }

        private int CheckStoredVersion()
        {
            // The settings key must already hold a dictionary; the fetch or the 404 branch is what
            // writes it.
            Dictionary<MobilePlatform, string> minimal = StaticClasses.Settings.Read<Dictionary<MobilePlatform, string>>(Resources.SettingsKeys.AllowedApplicationVersions);
            if (!minimal.ContainsKey(GlobalVariables.CurrentPlatform))
            {
                // A platform missing from the stored minimums is reported as 0, meaning undecided.
                return 0;
            }
            Version minimalVersion = new Version(minimal[GlobalVariables.CurrentPlatform]);

            string fullString = _deviceDataProvider.GetApplicationVersion();
            Version currentVersion = new Version(fullString.Substring(0, fullString.IndexOf(" ")));

            if (currentVersion >= minimalVersion)
            {
                return 1;
            }
            return -1;
        }
    }
}
