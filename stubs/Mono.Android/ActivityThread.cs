// Stand-in for the phone's side of Android (its main looper, activity manager and window manager): not part of
// Android's public API. It runs the one UI thread with its SynchronizationContext, keeps the activity stack and
// drives the lifecycle in Android's order, and is the hook through which a host program (stubs/AndroidHost, the
// tests) starts the app, reads the screen, passes the user's touches, answers dialogs and feeds location fixes.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using Android.Content;
using Android.Net;
using Android.Support.V4.Widget;
using Android.Views;
using Android.Webkit;
using Android.Widget;

namespace Android.App
{
    public static class ActivityThread
    {
        private static readonly BlockingCollection<Action> Queue = new BlockingCollection<Action>();
        private static readonly List<Activity> Stack = new List<Activity>();
        private static readonly List<(AlertDialog Dialog, Activity Owner)> Shown = new List<(AlertDialog, Activity)>();
        private static readonly List<string> Outside = new List<string>();
        private static readonly List<Exception> Failures = new List<Exception>();
        internal static readonly List<(BroadcastReceiver Receiver, string Action)> Receivers = new List<(BroadcastReceiver, string)>();
        private static Thread _ui;

        /// <summary>A view on the screen: its layout id name, class, text, state and the view itself.</summary>
        public class ViewNode
        {
            public int Depth;
            public string Id;
            public string Type;
            public string Text;
            public bool? Checked;
            public bool Enabled;
            public bool Visible;
            public View View;
        }

        /// <summary>A dialog showing: its title, message and choices (its list items, then its buttons) in order.</summary>
        public class DialogInfo
        {
            public string Title;
            public string Message;
            public string[] Choices;
        }

        // ---- UI thread ----

        public static bool IsUiThread => Thread.CurrentThread == _ui;

        /// <summary>Queues the action on the UI thread.</summary>
        public static void Post(Action action)
        {
            lock (Queue)
            {
                if (_ui == null)
                {
                    _ui = new Thread(Loop) { IsBackground = true, Name = "main" };
                    _ui.Start();
                }
            }
            Queue.Add(action);
        }

        internal static void RunOnUiThread(Action action)
        {
            if (IsUiThread) action();
            else Post(action);
        }

        /// <summary>Runs the function on the UI thread and waits for its result (exceptions are rethrown); a UI thread
        /// still busy after 30 s gives a TimeoutException.</summary>
        public static T Invoke<T>(Func<T> function)
        {
            if (IsUiThread) return function();
            var done = new TaskCompletionSource<T>(TaskCreationOptions.RunContinuationsAsynchronously);
            Post(() =>
            {
                try { done.SetResult(function()); }
                catch (Exception e) { done.SetException(e); }
            });
            if (Task.WaitAny(new Task[] { done.Task }, TimeSpan.FromSeconds(30)) < 0) throw new TimeoutException("the UI thread did not answer within 30 s");
            return done.Task.GetAwaiter().GetResult();
        }

        public static void Invoke(Action action) => Invoke<object>(() => { action(); return null; });

        /// <summary>Exceptions that nothing caught on the UI thread (on a phone each would end the app).</summary>
        public static IReadOnlyList<Exception> Errors { get { lock (Failures) return Failures.ToArray(); } }

        private static void Loop()
        {
            SynchronizationContext.SetSynchronizationContext(new UiContext());
            foreach (var action in Queue.GetConsumingEnumerable())
            {
                try { action(); }
                catch (Exception e)
                {
                    lock (Failures) Failures.Add(e);
                    Console.Error.WriteLine("[UI thread] unhandled: " + e);
                }
            }
        }

        private class UiContext : SynchronizationContext
        {
            public override void Post(SendOrPostCallback d, object state) => ActivityThread.Post(() => d(state));

            public override void Send(SendOrPostCallback d, object state) => Invoke(() => d(state));

            public override SynchronizationContext CreateCopy() => this;
        }

        // ---- the app and its activities ----

        /// <summary>Starts the app's process: its Application and its [Activity(MainLauncher = true)] activity.</summary>
        public static void StartApp(Assembly app)
        {
            var launcher = app.GetTypes().First(t => t.GetCustomAttribute<ActivityAttribute>()?.MainLauncher == true);
            // The process's home is the app's files folder, as on a phone: System.IO.IsolatedStorage keeps its files there.
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", System.IO.Path.Combine(Context.DataDirectory, "files"));
            Post(() =>
            {
                Application.Context.ToString();
                Launch(launcher);
            });
        }

        /// <summary>Opens an activity by its class name (short or full), as a developer's "am start" does.</summary>
        public static void StartActivity(string className)
        {
            var type = AppDomain.CurrentDomain.GetAssemblies().SelectMany(a => { try { return a.GetTypes(); } catch (ReflectionTypeLoadException e) { return e.Types.Where(t => t != null); } })
                .First(t => typeof(Activity).IsAssignableFrom(t) && (t.Name == className || t.FullName == className));
            Post(() => Launch(type));
        }

        /// <summary>The activity on top (the one the user sees), null when none is open.</summary>
        public static Activity CurrentActivity => Invoke(() => Stack.LastOrDefault());

        /// <summary>Intents handed to other apps (browser, dialer, settings, ...), in order: "ACTION DATA".</summary>
        public static IReadOnlyList<string> OutsideIntents { get { lock (Outside) return Outside.ToArray(); } }

        internal static void Start(Intent intent)
        {
            if (intent.Component == null)
            {
                lock (Outside) Outside.Add(intent.ToString());
                return;
            }
            Post(() => Launch(intent.Component));
        }

        private static void Launch(Type type)
        {
            var below = Stack.LastOrDefault();
            var activity = (Activity)Activator.CreateInstance(type);
            activity.NoHistory = type.GetCustomAttribute<ActivityAttribute>()?.NoHistory == true;
            Stack.Add(activity);
            activity.Create();
            activity.Start();
            activity.Resume();
            Post(() =>
            {
                GiveFocus(activity);
                if (below == null || Stack.LastOrDefault() == below) return;
                below.Stop();
                if (below.Finishing || below.NoHistory)
                {
                    Stack.Remove(below);
                    below.Destroy();
                }
            });
        }

        internal static void Finish(Activity activity)
        {
            if (activity.Finishing || !Stack.Contains(activity)) return;
            activity.Finishing = true;
            var wasTop = Stack.LastOrDefault() == activity;
            Stack.Remove(activity);
            if (!wasTop)
            {
                if (activity.LifeState == Activity.State.Stopped) activity.Destroy();
                return;
            }
            var below = Stack.LastOrDefault();
            below?.Start();
            below?.Resume();
            Post(() =>
            {
                if (below != null) GiveFocus(below);
                activity.Destroy();
            });
        }

        private static void GiveFocus(Activity activity)
        {
            if (Stack.LastOrDefault() == activity && !Shown.Any(s => s.Owner == activity)) activity.Focus(true);
        }

        // ---- dialogs ----

        internal static void ShowDialog(AlertDialog dialog)
        {
            var owner = Stack.LastOrDefault();
            Shown.Add((dialog, owner));
            owner?.Focus(false);
        }

        internal static void CloseDialog(AlertDialog dialog)
        {
            var index = Shown.FindIndex(s => s.Dialog == dialog);
            if (index < 0) return;
            var owner = Shown[index].Owner;
            Shown.RemoveAt(index);
            if (owner != null) Post(() => GiveFocus(owner));
        }

        /// <summary>The dialogs showing, the newest last.</summary>
        public static IReadOnlyList<DialogInfo> Dialogs => Invoke(() => Shown.Select(s => new DialogInfo
        {
            Title = s.Dialog.Title,
            Message = s.Dialog.Message,
            Choices = (s.Dialog.Items ?? new string[0]).Concat(s.Dialog.Buttons.Select(b => b.Text)).ToArray()
        }).ToList());

        /// <summary>Presses choice n of the newest dialog (as Dialogs lists them) and closes it.</summary>
        public static void AnswerDialog(int n) => Invoke(() =>
        {
            if (Shown.Count == 0) throw new InvalidOperationException("no dialog is showing");
            var dialog = Shown.Last().Dialog;
            var items = dialog.Items?.Length ?? 0;
            if (n < 0 || n >= items + dialog.Buttons.Count) throw new ArgumentOutOfRangeException(nameof(n), "the dialog has no choice " + n);
            CloseDialog(dialog);
            if (n < items) dialog.ItemHandler?.Invoke(dialog, new DialogClickEventArgs(n));
            else dialog.Buttons[n - items].Handler?.Invoke(dialog, new DialogClickEventArgs(dialog.Buttons[n - items].Which));
        });

        // ---- the user's input ----

        /// <summary>The Back key: closes the dialog showing (pressing none of its choices), else goes to the activity on top.</summary>
        public static void Back() => Invoke(() =>
        {
            if (Shown.Count > 0)
            {
                Shown.Last().Dialog.Cancel();
                return;
            }
            Stack.LastOrDefault()?.OnBackPressed();
        });

        /// <summary>The current activity's views, depth first (Visible: shown on screen, ancestors included).</summary>
        public static IReadOnlyList<ViewNode> Screen() => Invoke(() =>
        {
            var nodes = new List<ViewNode>();
            var top = Stack.LastOrDefault();
            if (top != null)
                foreach (var child in top.Content.Children) Walk(child, 0, true, nodes);
            return nodes;
        });

        private static void Walk(View view, int depth, bool shown, List<ViewNode> nodes)
        {
            shown = shown && view.Visibility == ViewStates.Visible;
            nodes.Add(new ViewNode
            {
                Depth = depth,
                Id = view.TabTag != null ? "tab:" + view.TabTag : ResourceTable.Name("Id", view.Id) ?? "",
                Type = view.GetType().Name,
                Text = view is TextView t ? t.Text : view is WebView w ? w.Shown : null,
                Checked = (view as CompoundButton)?.Checked,
                Enabled = view.Enabled,
                Visible = shown,
                View = view
            });
            if (!(view is ViewGroup group)) return;
            var children = group.Children;
            for (var i = 0; i < children.Length; i++)
            {
                var drawerClosed = group is DrawerLayout drawer && i > 0 && !drawer.IsDrawerOpen(children[i]);
                Walk(children[i], depth + 1, shown && !drawerClosed, nodes);
            }
        }

        private static View Find(string id)
        {
            var node = Screen().FirstOrDefault(n => n.Id == id && n.Visible)
                ?? throw new InvalidOperationException("no view '" + id + "' is shown");
            if (!node.View.Enabled) throw new InvalidOperationException("'" + id + "' is disabled");
            return node.View;
        }

        /// <summary>Taps the view, or the nearest parent that handles taps (a list row's TextView taps the row).</summary>
        public static void Tap(string id)
        {
            var view = Find(id);
            Invoke(() =>
            {
                var target = view;
                while (!target.Clickable && target.Parent != null) target = target.Parent;
                (target.Clickable ? target : view).PerformTap();
            });
        }

        public static void Type(string id, string text)
        {
            var view = Find(id) as EditText ?? throw new InvalidOperationException("'" + id + "' is not a text field");
            Invoke(() => view.Text = text);
        }

        public static void Check(string id, bool on)
        {
            var view = Find(id) as CompoundButton ?? throw new InvalidOperationException("'" + id + "' cannot be checked");
            Invoke(() => view.Checked = on);
        }

        /// <summary>Clicks row n of the list.</summary>
        public static void ItemClick(string listId, int position)
        {
            var list = Find(listId) as ListView ?? throw new InvalidOperationException("'" + listId + "' is not a list");
            Invoke(() => list.PerformItemClick(list.Children[position], position, position));
        }

        /// <summary>Drags the seek bar to the value.</summary>
        public static void Seek(string id, int progress)
        {
            var bar = Find(id) as SeekBar ?? throw new InvalidOperationException("'" + id + "' is not a seek bar");
            Invoke(() => bar.Drag(progress));
        }

        /// <summary>Puts a finger down on the view, or lifts it.</summary>
        public static void Touch(string id, bool down)
        {
            var view = Find(id);
            Invoke(() => view.Touch(down ? MotionEventActions.Down : MotionEventActions.Up));
        }

        /// <summary>The page a WebView holds and the scripts run on it since, in order.</summary>
        public static (string Page, IReadOnlyList<string> Scripts) WebContent(string id)
        {
            var web = Find(id) as WebView ?? throw new InvalidOperationException("'" + id + "' is not a web view");
            return Invoke(() => (web.Page, (IReadOnlyList<string>)web.Scripts.ToArray()));
        }

        // ---- the phone's sensors and network ----

        /// <summary>A GPS fix to the location listeners (speed in km/h; Android reports m/s; accuracy in metres).</summary>
        public static void FeedLocation(double latitude, double longitude, double kmh, double accuracy = 5) =>
            Post(() => Android.Locations.LocationManager.Instance.Deliver(latitude, longitude, (float)(kmh / 3.6), (float)accuracy));

        /// <summary>The active network (Wi-Fi at start), null for none.</summary>
        public static ConnectivityType? Network { get; private set; } = ConnectivityType.Wifi;

        /// <summary>Changes the active network and sends the connectivity broadcast.</summary>
        public static void SetNetwork(ConnectivityType? type)
        {
            Network = type;
            const string action = "android.net.conn.CONNECTIVITY_CHANGE";
            lock (Receivers)
                foreach (var r in Receivers.Where(r => r.Action == action).ToList())
                    Post(() => r.Receiver.OnReceive(Application.Context, new Intent(action)));
        }
    }
}
