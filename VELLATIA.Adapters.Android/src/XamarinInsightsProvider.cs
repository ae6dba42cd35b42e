/*
 * Hooks crash reporting into Xamarin Insights and forwards exceptions and user identity to it.
 * Initalize registers a handler for pending crash reports, the Exception overloads report with
 * Critical or Warning severity, and the identity methods tag the user.
 */
using System.Collections.Generic;
using static VELLATIA.BL.Static.Resources;
using static VELLATIA.BL.Static.StaticClasses;
using Xamarin;
using Insights = Xamarin.Insights;

namespace VELLATIA.Adapters.Android
{
    public class XamarinInsightsProvider : IXamarinInsightsProvider
    {
        public void Initalize()
            {
            // When a pending crash report exists, exception catching is turned off. After a
            // startup crash, pending reports are purged synchronously with Wait before the handler
            // returns.
            Insights.HasPendingCrashReport += (sender, isStartupCrash) =>
            {
                Insights.DisableExceptionCatching = true;
                if (isStartupCrash)
                    Insights.PurgePendingCrashReports()
                            .Wait();
            };
        }

        public void Exception(System.Exception e, bool critical = true)
        {
            Xamarin.Insights.Report(e, critical ? Xamarin.Insights.Severity.Critical : Xamarin.Insights.Severity.Warning);
        }

        public void Exception(System.Exception e, Dictionary<string, string> info, bool critical = true)
        {
            Xamarin.Insights.Report(e, info, critical ? Xamarin.Insights.Severity.Critical : Xamarin.Insights.Severity.Warning);
        }

        public void SetIdentity(string id, string mail)
        {
            var info = new Dictionary<string, string> { { "email", mail }, { "PersonalCode", id } };
            // The user is identified by the stored DriverId GUID, not by the id argument; id is
            // sent only as the PersonalCode trait, next to the email.
            Insights.Identify(Settings.Read<System.Guid>(SettingsKeys.DriverId).ToString(), info);
        }

        public void SetGuestIdentity()
        {
            var info = new Dictionary<string, string>();
            // Every guest is identified under the same fixed name, with no traits attached.
            Insights.Identify("X-Xamarin-Identify-Guest", info);
        }
    }
}
