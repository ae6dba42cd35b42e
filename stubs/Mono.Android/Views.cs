// Stand-in for Android.Views, Android.Views.Animations, Android.Animation, Android.Util and Android.Text of
// Xamarin's Mono.Android: views that keep their state and raise real events, view groups that track parents,
// the LayoutInflater building views from the app's layout XML, and animations that jump to their end at once.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using Android.Animation;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Runtime;
using Android.Util;
using Android.Views.Animations;
using Android.Widget;

namespace Android.Views
{
    public enum ViewStates
    {
        Visible = 0,
        Invisible = 4,
        Gone = 8
    }

    public enum SoftInput
    {
        AdjustPan = 32
    }

    public enum MotionEventActions
    {
        Down = 0,
        Up = 1
    }

    public class MotionEvent : Java.Lang.Object
    {
        internal MotionEvent(MotionEventActions action) { Action = action; }

        public MotionEventActions Action { get; }
    }

    public class View : Java.Lang.Object
    {
        private IOnTouchListener _touchListener;

        public View(Context context) { Context = context; }

        public View(Context context, IAttributeSet attrs) : this(context) { }

        protected View(IntPtr javaReference, JniHandleOwnership transfer) { }

        public Context Context { get; }

        /// <summary>
        /// A view made in code starts with Id 0 here, where Android starts it at View.NO_ID (-1),
        /// so FindViewById(0) can return a view whose id was never set.
        /// </summary>
        public int Id { get; set; }

        public ViewGroup Parent { get; internal set; }

        public ViewGroup.LayoutParams LayoutParameters { get; set; }

        public ViewStates Visibility { get; set; }

        public bool Enabled { get; set; } = true;

        public bool Activated { get; set; }

        public float Alpha { get; set; } = 1;

        public Drawable Background { get; set; }

        /// <summary>Nothing is measured or laid out here.</summary>
        public int Width => 0;

        public int MeasuredWidth => 0;

        public event EventHandler Click;

        /// <summary>The tag of the tab this view is the indicator of (set by TabHost).</summary>
        internal string TabTag;

        public void SetOnTouchListener(IOnTouchListener listener) => _touchListener = listener;

        public void SetBackgroundColor(Color color) => Background = new ColorDrawable(color);

        public void SetBackgroundDrawable(Drawable drawable) => Background = drawable;

        /// <summary>The animation jumps to its end.</summary>
        public void StartAnimation(Animations.Animation animation) => animation.ApplyEnd(this);

        /// <summary>Nothing is laid out here, so a new layout request has nothing to do.</summary>
        public void RequestLayout() { }

        public View FindViewById(int id) => Find(id);

        public T FindViewById<T>(int id) where T : View => (T)Find(id);

        internal virtual View Find(int id) => Id == id ? this : null;

        internal virtual bool Clickable => Click != null || _touchListener != null;

        /// <summary>A finger down and up: the touch listener sees both, and unless it consumed them the view is clicked.</summary>
        internal virtual void PerformTap()
        {
            var consumed = _touchListener != null
                && _touchListener.OnTouch(this, new MotionEvent(MotionEventActions.Down)) & _touchListener.OnTouch(this, new MotionEvent(MotionEventActions.Up));
            if (!consumed) Click?.Invoke(this, EventArgs.Empty);
        }

        internal void Touch(MotionEventActions action) => _touchListener?.OnTouch(this, new MotionEvent(action));

        /// <summary>Raised each time the view is placed in a layout: each place gives it a new size.</summary>
        protected virtual void OnSizeChanged(int w, int h, int oldw, int oldh) { }

        internal void Placed()
        {
            if (GetType().GetMethod(nameof(OnSizeChanged), BindingFlags.NonPublic | BindingFlags.Instance).DeclaringType == typeof(View)) return;
            // The size passed is always 1080 by 1920 with an old size of 0 by 0, posted once per
            // AddView, rather than the measured size Android reports after layout.
            ActivityThread.Post(() => OnSizeChanged(1080, 1920, 0, 0));
        }

        public interface IOnTouchListener
        {
            bool OnTouch(View v, MotionEvent e);
        }
    }

    public class ViewGroup : View
    {
        private readonly List<View> _children = new List<View>();

        public ViewGroup(Context context) : base(context) { }

        public ViewGroup(Context context, IAttributeSet attrs) : base(context, attrs) { }

        protected ViewGroup(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

        internal View[] Children { get { lock (_children) return _children.ToArray(); } }

        /// <summary>A view has one parent: adding one that has a parent throws, as on Android.</summary>
        public void AddView(View child)
        {
            if (child.Parent != null) throw new InvalidOperationException("The specified child already has a parent. You must call removeView() on the child's parent first.");
            if (child.LayoutParameters == null) child.LayoutParameters = NewLayoutParams(-2, -2);
            lock (_children) _children.Add(child);
            child.Parent = this;
            child.Placed();
        }

        public void RemoveView(View child)
        {
            lock (_children)
                if (!_children.Remove(child)) return;
            child.Parent = null;
        }

        internal void RemoveAllViews()
        {
            foreach (var child in Children) RemoveView(child);
        }

        internal virtual LayoutParams NewLayoutParams(int width, int height) => new LayoutParams(width, height);

        internal override View Find(int id) => base.Find(id) ?? Children.Select(c => c.Find(id)).FirstOrDefault(v => v != null);

        public class LayoutParams : Java.Lang.Object
        {
            public LayoutParams(int width, int height)
            {
                Width = width;
                Height = height;
            }

            public int Width { get; set; }

            public int Height { get; set; }
        }
    }

    public class TextureView : View
    {
        public TextureView(Context context, IAttributeSet attrs) : base(context, attrs) { }

        /// <summary>No surface ever becomes available here (no camera preview).</summary>
        public ISurfaceTextureListener SurfaceTextureListener { get; set; }

        public interface ISurfaceTextureListener
        {
            void OnSurfaceTextureAvailable(SurfaceTexture surface, int width, int height);
            bool OnSurfaceTextureDestroyed(SurfaceTexture surface);
            void OnSurfaceTextureSizeChanged(SurfaceTexture surface, int width, int height);
            void OnSurfaceTextureUpdated(SurfaceTexture surface);
        }
    }

    /// <summary>Builds views from Resources/layout/NAME.xml beside the program, NAME being the app's Resource.Layout field.</summary>
    public class LayoutInflater : Java.Lang.Object
    {
        private static readonly XNamespace AndroidNs = "http://schemas.android.com/apk/res/android";
        private readonly Context _context;

        private LayoutInflater(Context context) { _context = context; }

        public static LayoutInflater From(Context context) => new LayoutInflater(context);

        public View Inflate(int resource, ViewGroup root) => Inflate(resource, root, root != null);

        public View Inflate(int resource, ViewGroup root, bool attachToRoot)
        {
            var top = Load(resource);
            // Android throws when a merge layout is inflated without a root or with attachToRoot
            // false; here the merge children are added to the root when there is one and otherwise
            // dropped, and the root (possibly null) is returned.
            if (top.Name.LocalName == "merge")
            {
                foreach (var e in top.Elements()) Build(e, root);
                return root;
            }
            // With attachToRoot false, Android still uses the root to give the top view layout
            // parameters from its layout_ attributes; here such a view has none until it is added
            // somewhere, and AddView then gives it wrap_content in both directions.
            var view = Build(top, attachToRoot ? root : null);
            return attachToRoot ? root : view;
        }

        private static XElement Load(int resource)
        {
            var name = ResourceTable.Name("Layout", resource) ?? throw new InvalidOperationException("no Resource.Layout field has the value " + resource);
            return XDocument.Load(System.IO.Path.Combine(AppContext.BaseDirectory, "Resources", "layout", name + ".xml")).Root;
        }

        /// <summary>Builds the element's view (and its children) and adds it to the parent when there is one.</summary>
        private View Build(XElement e, ViewGroup parent)
        {
            if (e.Name.LocalName == "include")
            {
                var included = Inflate(ResourceTable.Value("Layout", Ref(e.Attribute("layout"))), parent, false);
                if (Ref(e.Attribute(AndroidNs + "id")) is string includedId) included.Id = ResourceTable.Value("Id", includedId);
                parent?.AddView(included);
                return included;
            }
            // A requestFocus element is skipped here and gives no view; Android gives its parent
            // the focus.
            if (e.Name.LocalName == "requestFocus") return null;
            var type = ViewTypes.Find(e.Name.LocalName) ?? throw new InvalidOperationException("no view class named " + e.Name.LocalName);
            var attrs = new AttributeSet(e);
            var view = (View)(type.GetConstructor(new[] { typeof(Context), typeof(IAttributeSet) }) != null
                ? Activator.CreateInstance(type, _context, attrs)
                : Activator.CreateInstance(type, _context));
            if (Ref(e.Attribute(AndroidNs + "id")) is string id) view.Id = ResourceTable.Value("Id", id);
            var text = (string)e.Attribute(AndroidNs + "text");
            if (text != null && view is TextView textView)
                textView.Text = text.StartsWith("@string/") ? ResourceTable.GetString(text.Substring(8)) : text;
            var visibility = (string)e.Attribute(AndroidNs + "visibility");
            if (visibility != null) view.Visibility = visibility == "gone" ? ViewStates.Gone : visibility == "invisible" ? ViewStates.Invisible : ViewStates.Visible;
            if ((string)e.Attribute(AndroidNs + "enabled") == "false") view.Enabled = false;
            if ((string)e.Attribute(AndroidNs + "checked") == "true" && view is CompoundButton button) button.Checked = true;
            if (parent != null)
            {
                view.LayoutParameters = parent.NewLayoutParams(Size(e.Attribute(AndroidNs + "layout_width")), Size(e.Attribute(AndroidNs + "layout_height")));
                if (view.LayoutParameters is LinearLayout.LayoutParams lp && float.TryParse((string)e.Attribute(AndroidNs + "layout_weight"), System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out var weight))
                    lp.Weight = weight;
                parent.AddView(view);
            }
            if (view is ViewGroup group)
                foreach (var child in e.Elements()) Build(child, group);
            return view;
        }

        /// <summary>"@+id/name", "@id/name", "@layout/name" give name; "@android:id/..." names none of the app's.</summary>
        private static string Ref(XAttribute a)
        {
            var value = (string)a;
            if (value == null || value.StartsWith("@android:")) return null;
            return value.Substring(value.IndexOf('/') + 1);
        }

        private static int Size(XAttribute a)
        {
            var value = (string)a ?? "wrap_content";
            if (value == "match_parent" || value == "fill_parent") return -1;
            if (value == "wrap_content") return -2;
            // A size such as "48dp" or "12px" is taken as its leading digits, with the unit and
            // the screen density ignored (48 either way), where Android converts dimensions to
            // pixels; a value with no leading digits is treated as wrap_content (-2).
            return int.TryParse(new string(value.TakeWhile(char.IsDigit).ToArray()), out var n) ? n : -2;
        }

        internal class AttributeSet : Java.Lang.Object, IAttributeSet
        {
            public AttributeSet(XElement element) { Element = element; }

            public XElement Element { get; }
        }
    }

    /// <summary>View classes by the names layouts use: Android's short names, else full class names (any case).</summary>
    internal static class ViewTypes
    {
        private static Dictionary<string, Type> _byName;

        internal static Type Find(string name)
        {
            if (!name.Contains('.'))
                return new[] { "Android.Widget.", "Android.Views.", "Android.Webkit." }
                    .Select(ns => typeof(View).Assembly.GetType(ns + name)).FirstOrDefault(t => t != null);
            if (_byName == null || !_byName.ContainsKey(name.ToLowerInvariant())) _byName = Scan();
            return _byName.TryGetValue(name.ToLowerInvariant(), out var type) ? type : null;
        }

        private static Dictionary<string, Type> Scan()
        {
            foreach (var assembly in AppDomain.CurrentDomain.GetAssemblies().ToList())
                foreach (var reference in assembly.GetReferencedAssemblies())
                    try { Assembly.Load(reference); } catch (IOException) { }
            var map = new Dictionary<string, Type>();
            foreach (var assembly in AppDomain.CurrentDomain.GetAssemblies())
            {
                Type[] types;
                try { types = assembly.GetTypes(); }
                catch (ReflectionTypeLoadException e) { types = e.Types.Where(t => t != null).ToArray(); }
                foreach (var t in types.Where(t => typeof(View).IsAssignableFrom(t)))
                    map[t.FullName.ToLowerInvariant()] = t;
            }
            return map;
        }
    }

    /// <summary>The app's Resource class (the loaded type named Resource with a nested Layout class) and its strings.</summary>
    internal static class ResourceTable
    {
        private static Type _resource;
        private static Dictionary<string, string> _strings;

        private static Type Resource
        {
            get
            {
                if (_resource != null) return _resource;
                foreach (var assembly in AppDomain.CurrentDomain.GetAssemblies())
                {
                    Type[] types;
                    try { types = assembly.GetTypes(); }
                    catch (ReflectionTypeLoadException e) { types = e.Types.Where(t => t != null).ToArray(); }
                    var found = types.FirstOrDefault(t => t.Name == "Resource" && t.GetNestedType("Layout") != null);
                    if (found != null) return _resource = found;
                }
                return null;
            }
        }

        private static IEnumerable<FieldInfo> Fields(string kind) =>
            Resource?.GetNestedType(kind)?.GetFields(BindingFlags.Public | BindingFlags.Static).Where(f => f.FieldType == typeof(int))
            ?? Enumerable.Empty<FieldInfo>();

        /// <summary>The name of the Resource.KIND field with this value, null when none has it.</summary>
        internal static string Name(string kind, int value) => value == 0 ? null : Fields(kind).FirstOrDefault(f => (int)f.GetValue(null) == value)?.Name;

        /// <summary>The value of Resource.KIND.NAME, 0 when there is no such field.</summary>
        internal static int Value(string kind, string name) => (int?)Fields(kind).FirstOrDefault(f => f.Name == name)?.GetValue(null) ?? 0;

        /// <summary>The attribute names by index of the Resource.Styleable array holding these ids, from its ARRAY_name index fields.</summary>
        internal static string[] AttributeNames(int[] attrs)
        {
            var array = Resource?.GetNestedType("Styleable")?.GetFields(BindingFlags.Public | BindingFlags.Static)
                .FirstOrDefault(f => f.FieldType == typeof(int[]) && ((int[])f.GetValue(null)).SequenceEqual(attrs));
            var names = new string[attrs.Length];
            foreach (var f in Fields("Styleable").Where(f => array != null && f.Name.StartsWith(array.Name + "_")))
                names[(int)f.GetValue(null)] = f.Name.Substring(array.Name.Length + 1);
            return names;
        }

        internal static string GetString(string name)
        {
            if (_strings == null)
            {
                var path = System.IO.Path.Combine(AppContext.BaseDirectory, "Resources", "values", "strings.xml");
                _strings = File.Exists(path)
                    ? XDocument.Load(path).Root.Elements("string").ToDictionary(s => (string)s.Attribute("name"), s => s.Value)
                    : new Dictionary<string, string>();
            }
            return name != null && _strings.TryGetValue(name, out var text) ? text : null;
        }
    }
}

namespace Android.Views.Animations
{
    public interface IInterpolator : ITimeInterpolator { }

    public class AccelerateInterpolator : Java.Lang.Object, IInterpolator
    {
        public AccelerateInterpolator(float factor) { }
    }

    public class DecelerateInterpolator : Java.Lang.Object, IInterpolator
    {
        public DecelerateInterpolator(float factor) { }
    }

    public class Transformation : Java.Lang.Object { }

    /// <summary>A view animation; started on a view, it is applied at its end (interpolated time 1) at once.</summary>
    public class Animation : Java.Lang.Object
    {
        public long Duration { get; set; }

        public bool FillAfter { get; set; }

        public IInterpolator Interpolator { get; set; }

        protected virtual void ApplyTransformation(float interpolatedTime, Transformation t) { }

        /// <summary>
        /// Duration, FillAfter and Interpolator are ignored here, and the transformation is applied
        /// once at time 1.
        /// </summary>
        internal virtual void ApplyEnd(View view) => ApplyTransformation(1f, new Transformation());
    }

    /// <summary>Android draws the fade without changing the view's Alpha property; nothing is drawn here.</summary>
    public class AlphaAnimation : Animation
    {
        public AlphaAnimation(float fromAlpha, float toAlpha) { }
    }
}

namespace Android.Animation
{
    public interface ITimeInterpolator { }

    public interface ITypeEvaluator { }

    public class ArgbEvaluator : Java.Lang.Object, ITypeEvaluator { }

    public enum ValueAnimatorRepeatMode
    {
        Restart = 1,
        Reverse = 2
    }

    /// <summary>Started, it reports its end value to its listeners at once.</summary>
    public class ValueAnimator : Java.Lang.Object
    {
        private readonly List<IAnimatorUpdateListener> _listeners = new List<IAnimatorUpdateListener>();
        internal object EndValue;

        public static ValueAnimator OfFloat(params float[] values) => new ValueAnimator { EndValue = values.Last() };

        public static ValueAnimator OfInt(params int[] values) => new ValueAnimator { EndValue = values.Last() };

        public Java.Lang.Object AnimatedValue { get; private set; }

        public ValueAnimatorRepeatMode RepeatMode { get; set; }

        public event EventHandler<AnimatorUpdateEventArgs> Update;

        /// <summary>
        /// The duration is ignored here, and so is the interpolator passed to SetInterpolator.
        /// </summary>
        public ValueAnimator SetDuration(long duration) => this;

        public void SetInterpolator(ITimeInterpolator value) { }

        public void AddUpdateListener(IAnimatorUpdateListener listener) => _listeners.Add(listener);

        public virtual void Start()
        {
            AnimatedValue = new Java.Lang.Object(EndValue);
            Update?.Invoke(this, new AnimatorUpdateEventArgs(this));
            foreach (var listener in _listeners) listener.OnAnimationUpdate(this);
        }

        public class AnimatorUpdateEventArgs : EventArgs
        {
            internal AnimatorUpdateEventArgs(ValueAnimator animation) { Animation = animation; }

            public ValueAnimator Animation { get; }
        }

        public interface IAnimatorUpdateListener
        {
            void OnAnimationUpdate(ValueAnimator animation);
        }
    }

    /// <summary>Sets the target's property to the end value at once (the only property animated is a view's backgroundColor).</summary>
    public class ObjectAnimator : ValueAnimator
    {
        private Java.Lang.Object _target;
        private string _property;

        public static ObjectAnimator OfInt(Java.Lang.Object target, string propertyName, params int[] values) =>
            new ObjectAnimator { _target = target, _property = propertyName, EndValue = values.Last() };

        /// <summary>
        /// The evaluator is ignored here; only the end value is applied, so an ArgbEvaluator
        /// changes nothing.
        /// </summary>
        public void SetEvaluator(ITypeEvaluator value) { }

        public override void Start()
        {
            if (_property == "backgroundColor" && _target is Android.Views.View view) view.SetBackgroundColor(new Color((int)EndValue));
            base.Start();
        }
    }
}

namespace Android.Util
{
    /// <summary>The attributes of a layout element, handed to a view's (Context, IAttributeSet) constructor.</summary>
    public interface IAttributeSet { }

    public class DisplayMetrics : Java.Lang.Object
    {
        /// <summary>
        /// Fixed at 1 here, whereas Android reports the device's real density, so dp and px come
        /// out the same.
        /// </summary>
        public float Density => 1;
    }

    public class SparseBooleanArray : Java.Lang.Object
    {
        private readonly Dictionary<int, bool> _values = new Dictionary<int, bool>();

        public bool Get(int key) => _values.TryGetValue(key, out var v) && v;

        internal void Put(int key, bool value) => _values[key] = value;

        internal void Clear() => _values.Clear();
    }
}

namespace Android.Text
{
    public class TextChangedEventArgs : EventArgs
    {
        internal TextChangedEventArgs(string text) { Text = text; }

        public string Text { get; }
    }
}
