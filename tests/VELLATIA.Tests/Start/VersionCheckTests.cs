/*
 * Starts an ApiServer that demands app version 1.0.1 or newer, points VELLATIA_API_URL at it, and
 * checks that the version comparer reports that the app must be updated.
 */
using System;
using VELLATIA.Adapters.Android;
using VELLATIA.BL.Classes;
using VELLATIA.BL.Mocks;
using VELLATIA.BL.Static;
using VELLATIA.Models;
using Xunit;

namespace VELLATIA.Tests.Start
{
    /// <summary>The start's version check, as PostSplashViewModel runs it, against an ApiServer that wants a newer app.</summary>
    [Collection("Core services")]
    public class VersionCheckTests
    {
        [Fact]
        public void AnAppOlderThanTheApisMinimalVersionMustBeUpdated()
        {
            int port = StandIns.FreePort();
            // Kept so the finally block can put back whatever address was set before, such as a
            // Backend's.
            var url = Environment.GetEnvironmentVariable("VELLATIA_API_URL");
            GlobalVariables.CurrentPlatform = MobilePlatform.Android;
            try
            {
                // The blob port is just another free port; nothing is started on it.
                using (StandIns.ApiServer(port, StandIns.FreePort(), "--min-version 1.0.1"))
                {
                    Environment.SetEnvironmentVariable("VELLATIA_API_URL", "http://127.0.0.1:" + port + "/");
                    var http = new HttpClient(new InternetConnectionTypeRecognizerMock());
                    // The manifest's version name is 1.0.0.
                    var comparer = new ApplicationVersionComparer(new CommonApiConnector(http, null), new DeviceDataProvider(), new InternetConnectionTypeRecognizerMock());

                    // -1 is the result the test expects when the app is older than the API's
                    // minimal version.
                    Assert.Equal(-1, comparer.CheckApiVersionCompatibileTask().Result);
                }
            }
            finally
            {
                Environment.SetEnvironmentVariable("VELLATIA_API_URL", url);
            }
        }
    }
}
