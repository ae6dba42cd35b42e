// Stand-in for Android.Content, Android.Content.PM and Android.Content.Res of Xamarin's Mono.Android: the Context
// with its app files and SharedPreferences on the real disk (under $ANDROID_DATA_DIR, a temp folder when unset),
// system services, intents, broadcast receivers, package info from the app's AndroidManifest.xml, and resources
// (strings from Resources/values/strings.xml; styled attributes from the layout element; drawables are inert).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Android.App;
using Android.Content.PM;
using Android.Content.Res;
using Android.Graphics.Drawables;

namespace Android.Content
{
    public enum FileCreationMode
    {
        Private = 0
    }

    public abstract class Context : Java.Lang.Object
    {
        public const string ActivityService = "activity";
        public const string LocationService = "location";
        public const string TelephonyService = "phone";

        private static readonly Lazy<string> TempDir = new Lazy<string>(() => Directory.CreateTempSubdirectory("android-data-").FullName);

        /// <summary>The app's private folder: $ANDROID_DATA_DIR, or a new temp folder when unset.</summary>
        internal static string DataDirectory
        {
            get
            {
                var dir = Environment.GetEnvironmentVariable("ANDROID_DATA_DIR");
                return string.IsNullOrEmpty(dir) ? TempDir.Value : Directory.CreateDirectory(dir).FullName;
            }
        }

        private static string FilesDir => Directory.CreateDirectory(Path.Combine(DataDirectory, "files")).FullName;

        public Context ApplicationContext => Application.Context;

        public PackageManager PackageManager => PackageManager.Instance;

        public string PackageName => PackageManager.Instance.Package;

        public Resources Resources => Resources.Instance;

        public Resources.Theme Theme => Resources.Theme.Instance;

        public Java.IO.File GetDir(string name, FileCreationMode mode) =>
            new Java.IO.File(Directory.CreateDirectory(Path.Combine(DataDirectory, "app_" + name)).FullName);

        public Java.IO.File GetFileStreamPath(string name) => new Java.IO.File(Path.Combine(FilesDir, name));

        public Stream OpenFileInput(string name)
        {
            try { return new FileStream(Path.Combine(FilesDir, name), FileMode.Open, FileAccess.Read, FileShare.ReadWrite); }
            catch (IOException e) { throw new Java.IO.FileNotFoundException(e.Message); }
        }

        /// <summary>Private mode writes the file anew.</summary>
        public Stream OpenFileOutput(string name, FileCreationMode mode) =>
            new FileStream(Path.Combine(FilesDir, name), FileMode.Create, FileAccess.Write, FileShare.Read);

        public ISharedPreferences GetSharedPreferences(string name, FileCreationMode mode) => SharedPreferences.Open(name);

        public Drawable GetDrawable(int id) => Resources.GetDrawable(id);

        public Java.Lang.Object GetSystemService(string name)
        {
            switch (name)
            {
                case ActivityService: return new ActivityManager();
                case LocationService: return Android.Locations.LocationManager.Instance;
                case TelephonyService: return new Android.Telephony.TelephonyManager();
                case "connectivity": return new Android.Net.ConnectivityManager();
                default: return null;
            }
        }

        /// <summary>The receiver gets the broadcasts the host sends for the filter's action (network changes).</summary>
        public Intent RegisterReceiver(BroadcastReceiver receiver, IntentFilter filter)
        {
            lock (ActivityThread.Receivers) ActivityThread.Receivers.Add((receiver, filter.Action));
            return null;
        }

        /// <summary>An intent naming an activity class starts it; any other is handed to another app (recorded).</summary>
        public virtual void StartActivity(Intent intent) => ActivityThread.Start(intent);
    }

    public class Intent : Java.Lang.Object
    {
        public const string ActionCall = "android.intent.action.CALL";
        public const string ActionPick = "android.intent.action.PICK";
        public const string ActionView = "android.intent.action.VIEW";

        public Intent(string action) { Action = action; }

        public Intent(string action, Android.Net.Uri uri) : this(action) { Data = uri; }

        public Intent(Context context, Type type) { Component = type; }

        public string Action { get; }

        public Android.Net.Uri Data { get; private set; }

        /// <summary>The activity class an explicit intent starts.</summary>
        internal Type Component { get; }

        public Intent SetData(Android.Net.Uri uri)
        {
            Data = uri;
            return this;
        }

        public Intent SetDataAndType(Android.Net.Uri uri, string type)
        {
            Type = type;
            return SetData(uri);
        }

        internal string Type { get; private set; }

        public override string ToString() => Component != null ? Component.FullName : Action + (Data != null ? " " + Data : "") + (Type != null ? " " + Type : "");
    }

    public class IntentFilter : Java.Lang.Object
    {
        public IntentFilter(string action) { Action = action; }

        internal string Action { get; }
    }

    public abstract class BroadcastReceiver : Java.Lang.Object
    {
        public abstract void OnReceive(Context context, Intent intent);
    }

    public class DialogClickEventArgs : EventArgs
    {
        internal DialogClickEventArgs(int which) { Which = which; }

        /// <summary>The list item pressed, or -1 for the positive button, -2 for the negative one.</summary>
        public int Which { get; }
    }

    public interface ISharedPreferences
    {
        bool Contains(string key);
        string GetString(string key, string defValue);
        ISharedPreferencesEditor Edit();
    }

    public interface ISharedPreferencesEditor
    {
        ISharedPreferencesEditor PutString(string key, string value);
        bool Commit();
    }

    /// <summary>One preferences file, kept in Android's format (shared_prefs/NAME.xml) under the data folder.</summary>
    internal class SharedPreferences : ISharedPreferences
    {
        private static readonly Dictionary<string, SharedPreferences> Opened = new Dictionary<string, SharedPreferences>();
        private readonly string _path;
        private readonly Dictionary<string, string> _values = new Dictionary<string, string>();

        private SharedPreferences(string name)
        {
            _path = Path.Combine(Directory.CreateDirectory(Path.Combine(Context.DataDirectory, "shared_prefs")).FullName, name + ".xml");
            if (File.Exists(_path))
                foreach (var e in XDocument.Load(_path).Root.Elements("string"))
                    _values[(string)e.Attribute("name")] = e.Value;
        }

        internal static SharedPreferences Open(string name)
        {
            lock (Opened)
            {
                if (!Opened.TryGetValue(name, out var prefs)) Opened[name] = prefs = new SharedPreferences(name);
                return prefs;
            }
        }

        public bool Contains(string key) { lock (_values) return _values.ContainsKey(key); }

        public string GetString(string key, string defValue) { lock (_values) return _values.TryGetValue(key, out var v) ? v : defValue; }

        public ISharedPreferencesEditor Edit() => new Editor(this);

        private class Editor : ISharedPreferencesEditor
        {
            private readonly SharedPreferences _owner;
            private readonly Dictionary<string, string> _changes = new Dictionary<string, string>();

            public Editor(SharedPreferences owner) { _owner = owner; }

            public ISharedPreferencesEditor PutString(string key, string value)
            {
                _changes[key] = value;
                return this;
            }

            /// <summary>Applies the changes and writes the whole file before returning.</summary>
            public bool Commit()
            {
                lock (_owner._values)
                {
                    foreach (var c in _changes) _owner._values[c.Key] = c.Value;
                    var doc = new XDocument(new XElement("map", _owner._values.Select(v => new XElement("string", new XAttribute("name", v.Key), v.Value))));
                    var temp = _owner._path + ".tmp";
                    doc.Save(temp);
                    File.Move(temp, _owner._path, true);
                }
                return true;
            }
        }
    }
}

namespace Android.Content.PM
{
    [Flags]
    public enum ConfigChanges
    {
        Orientation = 128
    }

    public enum ScreenOrientation
    {
        Portrait = 1
    }

    public enum LaunchMode
    {
        SingleTop = 1
    }

    public enum PackageInfoFlags { }

    public class PackageInfo : Java.Lang.Object
    {
        public string VersionName { get; internal set; }
    }

    /// <summary>Knows the app's own package, read from the AndroidManifest.xml shipped beside the program.</summary>
    public class PackageManager : Java.Lang.Object
    {
        internal static readonly PackageManager Instance = new PackageManager();
        private static readonly XNamespace AndroidNs = "http://schemas.android.com/apk/res/android";
        private readonly Lazy<XElement> _manifest = new Lazy<XElement>(() =>
        {
            var path = new[] { "AndroidManifest.xml", "Properties/AndroidManifest.xml" }
                .Select(p => Path.Combine(AppContext.BaseDirectory, p)).FirstOrDefault(File.Exists);
            return path == null ? new XElement("manifest") : XDocument.Load(path).Root;
        });

        internal string Package => (string)_manifest.Value.Attribute("package") ?? "";

        public PackageInfo GetPackageInfo(string packageName, PackageInfoFlags flags) =>
            new PackageInfo { VersionName = (string)_manifest.Value.Attribute(AndroidNs + "versionName") ?? "1.0" };
    }
}

namespace Android.Content.Res
{
    public class Resources : Java.Lang.Object
    {
        internal static readonly Resources Instance = new Resources();

        public Android.Util.DisplayMetrics DisplayMetrics { get; } = new Android.Util.DisplayMetrics();

        /// <summary>Nothing is drawn here: every drawable is a blank one.</summary>
        public Drawable GetDrawable(int id) => new Drawable();

        /// <summary>The text of the app's Resource.String field with this value, from Resources/values/strings.xml.</summary>
        public string GetString(int id) => Android.Views.ResourceTable.GetString(Android.Views.ResourceTable.Name("String", id));

        /// <summary>The value of the app's Resource field (e.g. type "id"), 0 when there is none.</summary>
        public int GetIdentifier(string name, string defType, string defPackage) =>
            Android.Views.ResourceTable.Value(char.ToUpperInvariant(defType[0]) + defType.Substring(1), name);

        public class Theme : Java.Lang.Object
        {
            internal static readonly Theme Instance = new Theme();

            /// <summary>Index i holds the value that the view's layout element gives for the attribute with id attrs[i].</summary>
            public TypedArray ObtainStyledAttributes(Android.Util.IAttributeSet set, int[] attrs, int defStyleAttr, int defStyleRes) =>
                new TypedArray((set as Android.Views.LayoutInflater.AttributeSet)?.Element, Android.Views.ResourceTable.AttributeNames(attrs));
        }
    }

    /// <summary>The element's app:NAME attributes by index; the default (or null) where the element doesn't give one.</summary>
    public class TypedArray : Java.Lang.Object
    {
        private static readonly XNamespace AppNs = "http://schemas.android.com/apk/res-auto";
        private readonly XElement _element;
        private readonly string[] _names;

        internal TypedArray(XElement element, string[] names) { _element = element; _names = names; }

        public float GetFloat(int index, float defValue) => GetString(index) is string s ? float.Parse(s, CultureInfo.InvariantCulture) : defValue;

        public string GetString(int index) => _names[index] is string name ? (string)_element?.Attribute(AppNs + name) : null;

        public bool GetBoolean(int index, bool defValue) => GetString(index) is string s ? bool.Parse(s) : defValue;

        /// <summary>A blank placeholder where the element names an @drawable/..., else null.</summary>
        public Drawable GetDrawable(int index) => GetString(index)?.StartsWith("@drawable/") == true ? new Drawable() : null;

        public void Recycle() { }
    }
}
