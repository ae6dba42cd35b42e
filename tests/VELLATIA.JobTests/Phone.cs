using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using Android.App;
using VELLATIA.Tests;
using Xunit;
using Xunit.Abstractions;
using Xunit.Sdk;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace VELLATIA.JobTests
{
    /// <summary>
    /// The phone with the app on it, once for all job tests: azurite, the ApiServer (one seeded account, Backend.Email /
    /// Backend.Password) and the ObdAdapter on free ports, the settings that point the app at them (VELLATIA_API_URL,
    /// ANDROID_BONDED_DEVICES with OBDII and SmartAdapter, ANDROID_DATA_DIR, ANDROID_CONTACTS), then the app started
    /// through ActivityThread as stubs/AndroidHost starts it. The helpers speak AndroidHost's commands; for the others
    /// (check, item, dialog, back, gps, seek, touch, start) call Android.App.ActivityThread directly.
    /// </summary>
    public sealed class Phone : IDisposable
    {
        public static readonly TimeSpan Timeout = TimeSpan.FromSeconds(30);
        public readonly Backend Backend = new Backend();
        public readonly StandInProcess Obd;
        public readonly string DataDir = Path.Combine(Path.GetTempPath(), "vellatia-phone-" + Guid.NewGuid().ToString("N"));

        public Phone()
        {
            int elm = StandIns.FreePort(), sa = StandIns.FreePort();
            Obd = StandIns.ObdAdapter(elm, sa, "--dtc P0133 --start 52.2297,21.0122");
            Environment.SetEnvironmentVariable("ANDROID_BONDED_DEVICES", "OBDII=127.0.0.1:" + elm + ";SmartAdapter=127.0.0.1:" + sa);
            Environment.SetEnvironmentVariable("ANDROID_DATA_DIR", DataDir);
            Environment.SetEnvironmentVariable("ANDROID_CONTACTS", Path.Combine(StandIns.RepositoryRoot, "stubs", "AndroidHost", "contacts.txt"));
            Directory.CreateDirectory(DataDir);
            ActivityThread.StartApp(typeof(VELLATIA.Android.App).Assembly);
        }

        /// <summary>The class name of the activity on top, "" when none.</summary>
        public string Activity => ActivityThread.CurrentActivity?.GetType().Name ?? "";

        /// <summary>The views shown on the current activity (AndroidHost's `screen`).</summary>
        public IReadOnlyList<ActivityThread.ViewNode> Screen() => ActivityThread.Screen().Where(v => v.Visible).ToList();

        /// <summary>The view shown with this layout id, null when none.</summary>
        public ActivityThread.ViewNode View(string id) => Screen().FirstOrDefault(v => v.Id == id);

        public void Tap(string id) => ActivityThread.Tap(WaitForView(id).Id);

        public void Type(string id, string text) => ActivityThread.Type(WaitForView(id).Id, text);

        /// <summary>The ApiServer's request lines so far ("GET /API/Version/Supported/Mobile 200").</summary>
        public string[] Requests => Backend.Api.Lines;

        public ActivityThread.ViewNode WaitForView(string id) => WaitFor("view " + id, () => View(id));

        public void WaitForActivity(string name) => WaitFor("activity " + name, () => Activity == name ? name : null);

        public ActivityThread.DialogInfo WaitForDialog() => WaitFor("a dialog", () => ActivityThread.Dialogs.LastOrDefault());

        /// <summary>Waits for the ApiServer's request line that contains text.</summary>
        public string WaitForRequest(string text) => Backend.Api.WaitForLine(text, Timeout);

        /// <summary>Polls until what() gives non-null; on time-out fails with the screen and the UI thread's errors.</summary>
        public T WaitFor<T>(string what, Func<T> found) where T : class
        {
            var end = DateTime.UtcNow + Timeout;
            while (true)
            {
                var result = found();
                if (result != null) return result;
                if (DateTime.UtcNow > end)
                    throw new XunitException("no " + what + " within " + Timeout.TotalSeconds + " s; activity " + Activity + ":\n" +
                                             string.Join("\n", Screen().Select(v => new string(' ', 2 * v.Depth) + v.Id + " " + v.Type + " " + v.Text)) +
                                             string.Concat(ActivityThread.Errors.Select(e => "\nUI error: " + e)));
                Thread.Sleep(100);
            }
        }

        public void Dispose()
        {
            Obd.Dispose();
            Backend.Dispose();
            try { Directory.Delete(DataDir, true); } catch (IOException) { }
        }
    }

    [CollectionDefinition("Jobs")]
    public class JobsCollection : ICollectionFixture<Phone>
    {
    }

    /// <summary>A job test's place in the user's order (Jobs runs its tests by it).</summary>
    [AttributeUsage(AttributeTargets.Method)]
    public class OrderAttribute : Attribute
    {
        public OrderAttribute(int n) { N = n; }

        public int N { get; }
    }

    public class ByOrder : ITestCaseOrderer
    {
        public IEnumerable<TTestCase> OrderTestCases<TTestCase>(IEnumerable<TTestCase> testCases) where TTestCase : ITestCase =>
            testCases.OrderBy(t => t.TestMethod.Method.GetCustomAttributes(typeof(OrderAttribute).AssemblyQualifiedName)
                .FirstOrDefault()?.GetConstructorArguments().First() as int? ?? int.MaxValue);
    }

    /// <summary>
    /// The jobs, one file each (Jobs.Start.cs, Jobs.SignIn.cs, ...), on one app, in the order of their [Order(n)].
    /// </summary>
    [Collection("Jobs")]
    [TestCaseOrderer("VELLATIA.JobTests.ByOrder", "VELLATIA.JobTests")]
    public partial class Jobs
    {
        private readonly Phone Phone;

        public Jobs(Phone phone)
        {
            Phone = phone;
        }
    }
}
