// Stand-in for the phone: the host's part and no more. It starts the app's process on the Android stand-in
// (Android.App.ActivityThread: the Application and the main-launcher activity, on the stand-in's UI thread) and
// passes a user's commands, read one a line on standard input, to it; it prints what the phone would show
// (the screen on `screen`, dialogs and intents to other apps as they appear, errors that would end the app).
using System;
using System.Linq;
using System.Threading;
using Android.App;

namespace AndroidHost
{
    public static class Program
    {
        private const string Help = "commands: screen | tap ID | type ID TEXT | check ID on|off | item LISTID N | dialog N | back | " +
                                    "gps LAT LON KMH [ACCURACY] | seek ID N | touch ID down|up | start ACTIVITY | wait SECONDS | quit";

        public static int Main()
        {
            ActivityThread.StartApp(typeof(VELLATIA.Android.App).Assembly);
            new Thread(Watch) { IsBackground = true }.Start();
            Console.WriteLine("AndroidHost: app started; " + Help);
            string line;
            while ((line = Console.ReadLine()) != null)
            {
                var words = line.Trim().Split(' ', 3, StringSplitOptions.RemoveEmptyEntries);
                if (words.Length == 0) continue;
                if (words[0] == "quit") break;
                try
                {
                    Run(words);
                }
                catch (Exception e) when (e is InvalidOperationException || e is ArgumentException || e is FormatException ||
                                          e is IndexOutOfRangeException || e is TimeoutException)
                {
                    Console.WriteLine("! " + e.Message);
                }
            }
            return 0;
        }

        private static void Run(string[] w)
        {
            string Arg(int i) => w.Length > i ? w[i] : throw new ArgumentException(Help);
            switch (w[0])
            {
                case "screen": PrintScreen(); break;
                case "tap": ActivityThread.Tap(Arg(1)); break;
                case "type": ActivityThread.Type(Arg(1), w.Length > 2 ? w[2] : ""); break;
                case "check": ActivityThread.Check(Arg(1), Arg(2) == "on"); break;
                case "item": ActivityThread.ItemClick(Arg(1), int.Parse(Arg(2))); break;
                case "dialog": ActivityThread.AnswerDialog(int.Parse(Arg(1))); break;
                case "back": ActivityThread.Back(); break;
                case "seek": ActivityThread.Seek(Arg(1), int.Parse(Arg(2))); break;
                case "touch": ActivityThread.Touch(Arg(1), Arg(2) == "down"); break;
                case "start": ActivityThread.StartActivity(Arg(1)); break;
                case "wait": Thread.Sleep(TimeSpan.FromSeconds(double.Parse(Arg(1), System.Globalization.CultureInfo.InvariantCulture))); break;
                case "gps":
                    var p = string.Join(' ', w.Skip(1)).Split(' ', StringSplitOptions.RemoveEmptyEntries)
                        .Select(s => double.Parse(s, System.Globalization.CultureInfo.InvariantCulture)).ToArray();
                    if (p.Length != 3 && p.Length != 4) throw new ArgumentException(Help);
                    ActivityThread.FeedLocation(p[0], p[1], p[2], p.Length == 4 ? p[3] : 5);
                    break;
                default: throw new ArgumentException(Help);
            }
        }

        private static void PrintScreen()
        {
            Console.WriteLine("activity " + (ActivityThread.CurrentActivity?.GetType().Name ?? "(none: the app has closed)"));
            foreach (var v in ActivityThread.Screen().Where(v => v.Visible && (v.Id != "" || !string.IsNullOrEmpty(v.Text))))
                Console.WriteLine(new string(' ', 2 * v.Depth) + (v.Id == "" ? "-" : v.Id) + " " + v.Type +
                                  (v.Text != null ? " \"" + v.Text + "\"" : "") +
                                  (v.Checked == null ? "" : v.Checked.Value ? " [on]" : " [off]") + (v.Enabled ? "" : " (disabled)"));
            foreach (var d in ActivityThread.Dialogs) PrintDialog(d);
        }

        private static void PrintDialog(ActivityThread.DialogInfo d)
        {
            Console.WriteLine(("dialog \"" + d.Title + "\" \"" + d.Message + "\"" +
                               string.Concat(d.Choices.Select((c, i) => "  [" + i + "] " + c))).Replace("\n", " / "));
        }

        /// <summary>Prints dialogs and outside intents as they appear, and the UI thread's uncaught errors.</summary>
        private static void Watch()
        {
            int intents = 0, errors = 0;
            ActivityThread.DialogInfo shown = null;
            while (true)
            {
                Thread.Sleep(200);
                foreach (var intent in ActivityThread.OutsideIntents.Skip(intents)) Console.WriteLine("intent " + intent);
                intents = ActivityThread.OutsideIntents.Count;
                foreach (var error in ActivityThread.Errors.Skip(errors)) Console.WriteLine("error " + error.GetType().Name + ": " + error.Message);
                errors = ActivityThread.Errors.Count;
                try
                {
                    var newest = ActivityThread.Dialogs.LastOrDefault();
                    if (newest != null && (shown == null || newest.Title != shown.Title || newest.Message != shown.Message)) PrintDialog(newest);
                    shown = newest;
                }
                catch (TimeoutException)
                {
                }
            }
        }
    }
}
