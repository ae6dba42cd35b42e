// Stand-in for the Localytics (LocalyticsXamarin.Android) and Xamarin Insights (Xamarin) analytics and crash
// reporting SDKs: services that cannot be had here. Nothing is sent; reported exceptions go to standard error.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace LocalyticsXamarin.Android
{
    public static class Localytics
    {
        public static string CustomerId { get; set; }

        public static void SetCustomerEmail(string email) { }

        public static void TagScreen(string screen) { }

        public static void TagEvent(string eventName) { }

        public static void TagEvent(string eventName, IDictionary<string, string> attributes) { }
    }

    public class LocalyticsActivityLifecycleCallbacks : Java.Lang.Object, global::Android.App.Application.IActivityLifecycleCallbacks
    {
        public LocalyticsActivityLifecycleCallbacks(global::Android.App.Application application) { }
    }
}

namespace Xamarin
{
    public static class Insights
    {
        public enum Severity
        {
            Warning,
            Critical
        }

        /// <summary>There are never pending crash reports here.</summary>
        public static event EventHandler<bool> HasPendingCrashReport { add { } remove { } }

        public static bool DisableExceptionCatching { get; set; }

        public static void Initialize(string apiKey, global::Android.Content.Context context, bool startCrashReporting) { }

        public static Task PurgePendingCrashReports() => Task.CompletedTask;

        public static void Identify(string uid, IDictionary<string, string> table) { }

        public static void Report(Exception exception, Severity warningLevel) => Console.Error.WriteLine("[Insights " + warningLevel + "] " + exception);

        public static void Report(Exception exception, IDictionary<string, string> extraData, Severity warningLevel) => Report(exception, warningLevel);
    }
}
