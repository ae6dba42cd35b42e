using Android.App;
using Xunit;

namespace VELLATIA.JobTests
{
    public partial class Jobs
    {
        /// <summary>Job 1: the splash, the version check against the API, then the setup screen with sign-in and register.</summary>
        [Fact, Order(10)]
        public void TheStartReachesTheSetupScreen()
        {
            Phone.WaitForActivity("SetupActivity");

            Assert.True(Phone.WaitForView("signInButton").Enabled);
            Assert.True(Phone.WaitForView("registerButton").Enabled);
            Phone.WaitForRequest("GET /API/Version/Supported/Mobile 200");
            Assert.Empty(ActivityThread.Errors);
        }
    }
}
