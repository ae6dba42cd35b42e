// Stand-in for MVVM Light's Android platform part (GalaSoft.MvvmLight.Platform for monoandroid), written from its
// callers in 001/002: ActivityBase.CurrentActivity, bindings that follow their source path through PropertyChanged
// (TwoWay edits of EditText.Text and CompoundButton.Checked flow back), SetCommand and the list adapters.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using System.Windows.Input;
using Android.App;
using Android.Views;
using Android.Widget;
using GalaSoft.MvvmLight.Helpers;

namespace GalaSoft.MvvmLight.Views
{
    public class ActivityBase : Activity
    {
        /// <summary>The activity resumed last.</summary>
        public static ActivityBase CurrentActivity { get; private set; }

        protected override void OnResume()
        {
            CurrentActivity = this;
            base.OnResume();
        }

        protected Binding<TSource, TTarget> SetBinding<TSource, TTarget>(Expression<Func<TSource>> sourcePropertyExpression,
            Expression<Func<TTarget>> targetPropertyExpression, BindingMode mode = BindingMode.Default) =>
            BindingExtensions.SetBinding(this, sourcePropertyExpression, targetPropertyExpression, mode);
    }
}

namespace GalaSoft.MvvmLight.Helpers
{
    public enum BindingMode
    {
        Default,
        OneWay,
        TwoWay
    }

    public abstract class Binding { }

    /// <summary>
    /// Keeps the target property equal to the (converted) source, re-reading the source whenever an object on its
    /// path raises PropertyChanged for the next name on the path.
    /// </summary>
    public class Binding<TSource, TTarget> : Binding
    {
        private readonly Expression<Func<TSource>> _source;
        private readonly Func<TSource> _read;
        private readonly BindingMode _mode;
        private readonly List<(INotifyPropertyChanged Owner, PropertyChangedEventHandler Handler)> _hooks = new List<(INotifyPropertyChanged, PropertyChangedEventHandler)>();
        private readonly List<(Func<object> Owner, string Name)> _path = new List<(Func<object>, string)>();
        private readonly Func<object> _targetOwner;
        private readonly PropertyInfo _targetProperty;
        private Func<TSource, TTarget> _convert;
        private Action _whenSourceChanges;
        private bool _updating;

        internal Binding(Expression<Func<TSource>> source, Expression<Func<TTarget>> target, BindingMode mode, Func<TSource, TTarget> convert = null)
        {
            _source = source;
            _read = source.Compile();
            _mode = mode;
            _convert = convert;
            for (var e = source.Body as MemberExpression; e != null; e = e.Expression as MemberExpression)
                _path.Insert(0, (e.Expression == null ? () => null : Getter(e.Expression), e.Member.Name));
            if (target?.Body is MemberExpression member && member.Member is PropertyInfo property)
            {
                _targetProperty = property;
                _targetOwner = Getter(member.Expression);
            }
            Hook();
            UpdateTarget();
            if (mode != BindingMode.TwoWay || _targetProperty == null) return;
            var owner = _targetOwner();
            if (owner is EditText text && _targetProperty.Name == nameof(EditText.Text)) text.TextChanged += (s, e) => UpdateSource();
            if (owner is CompoundButton button && _targetProperty.Name == nameof(CompoundButton.Checked)) button.CheckedChange += (s, e) => UpdateSource();
        }

        public Binding<TSource, TTarget> ConvertSourceToTarget(Func<TSource, TTarget> convert)
        {
            _convert = convert;
            UpdateTarget();
            return this;
        }

        /// <summary>Runs the action now and each time the source changes.</summary>
        public Binding<TSource, TTarget> WhenSourceChanges(Action callback)
        {
            _whenSourceChanges = callback;
            callback();
            return this;
        }

        private static Func<object> Getter(Expression expression) =>
            Expression.Lambda<Func<object>>(Expression.Convert(expression, typeof(object))).Compile();

        /// <summary>Subscribes to each object on the source path (e.g. Vm, then Vm.SelectedContacts for Count).</summary>
        private void Hook()
        {
            lock (_hooks)
            {
                foreach (var (owner, handler) in _hooks) owner.PropertyChanged -= handler;
                _hooks.Clear();
                foreach (var (getOwner, name) in _path)
                {
                    object owner;
                    try { owner = getOwner(); }
                    catch (NullReferenceException) { return; }
                    if (!(owner is INotifyPropertyChanged notifying)) continue;
                    PropertyChangedEventHandler handler = (s, e) =>
                    {
                        if (!string.IsNullOrEmpty(e.PropertyName) && e.PropertyName != name) return;
                        Hook();
                        UpdateTarget();
                        _whenSourceChanges?.Invoke();
                    };
                    notifying.PropertyChanged += handler;
                    _hooks.Add((notifying, handler));
                }
            }
        }

        private void UpdateTarget()
        {
            if (_targetProperty == null || _updating) return;
            TSource value;
            try { value = _read(); }
            catch (NullReferenceException) { return; }
            object converted;
            if (_convert != null) converted = _convert(value);
            else if (!TryConvert(value, typeof(TTarget), out converted)) return;
            _updating = true;
            try { _targetProperty.SetValue(_targetOwner(), converted); }
            finally { _updating = false; }
        }

        /// <summary>TwoWay: the edited target value goes to the source property when it fits its type.</summary>
        private void UpdateSource()
        {
            if (_updating || !(_source.Body is MemberExpression member) || !(member.Member is PropertyInfo property) || !property.CanWrite) return;
            if (!TryConvert(_targetProperty.GetValue(_targetOwner()), typeof(TSource), out var value)) return;
            var owner = _path.Last().Owner();
            _updating = true;
            try { property.SetValue(owner, value); }
            finally { _updating = false; }
        }

        private static bool TryConvert(object value, Type type, out object converted)
        {
            converted = value;
            if (value == null || type.IsInstanceOfType(value)) return true;
            if (type == typeof(string))
            {
                converted = value.ToString();
                return true;
            }
            try
            {
                converted = Convert.ChangeType(value, Nullable.GetUnderlyingType(type) ?? type);
                return true;
            }
            catch (Exception e) when (e is FormatException || e is InvalidCastException || e is OverflowException)
            {
                return false;
            }
        }
    }

    public static class BindingExtensions
    {
        public static Binding<TSource, TTarget> SetBinding<TSource, TTarget>(this object target, Expression<Func<TSource>> sourcePropertyExpression,
            Expression<Func<TTarget>> targetPropertyExpression, BindingMode mode = BindingMode.Default) =>
            new Binding<TSource, TTarget>(sourcePropertyExpression, targetPropertyExpression, mode);

        /// <summary>A binding with no target, for WhenSourceChanges.</summary>
        public static Binding<TSource, TSource> SetBinding<TSource>(this object target, Expression<Func<TSource>> sourcePropertyExpression) =>
            new Binding<TSource, TSource>(sourcePropertyExpression, null, BindingMode.OneWay);

        /// <summary>The element's event (e.g. "Click") executes the command; its Enabled follows CanExecute.</summary>
        public static void SetCommand(this object element, string eventName, ICommand command)
        {
            var type = element.GetType();
            var ev = type.GetEvent(eventName) ?? throw new ArgumentException("no event " + eventName + " on " + type.Name);
            var enabled = type.GetProperty("Enabled");
            if (enabled != null)
            {
                enabled.SetValue(element, command.CanExecute(null));
                command.CanExecuteChanged += (s, e) => enabled.SetValue(element, command.CanExecute(null));
            }
            ev.AddEventHandler(element, Delegate.CreateDelegate(ev.EventHandlerType, new CommandInvoker(command), nameof(CommandInvoker.Invoke)));
        }

        public static ObservableAdapter<T> GetAdapter<T>(this IList<T> list, Func<int, T, View, View> getTemplateDelegate) =>
            new ObservableAdapter<T>(list, getTemplateDelegate);

        private class CommandInvoker
        {
            private readonly ICommand _command;

            public CommandInvoker(ICommand command) { _command = command; }

            public void Invoke(object sender, EventArgs e)
            {
                if (_command.CanExecute(null)) _command.Execute(null);
            }
        }
    }

    /// <summary>A list's rows made by the template delegate; a change of an observable list refreshes the ListView.</summary>
    public class ObservableAdapter<T> : BaseAdapter<T>
    {
        private readonly IList<T> _list;
        private readonly Func<int, T, View, View> _getTemplate;

        internal ObservableAdapter(IList<T> list, Func<int, T, View, View> getTemplate)
        {
            _list = list;
            _getTemplate = getTemplate;
            if (list is INotifyCollectionChanged observable) observable.CollectionChanged += (s, e) => NotifyDataSetChanged();
        }

        public override int Count => _list.Count;

        public override T this[int position] => _list[position];

        public override long GetItemId(int position) => position;

        public override View GetView(int position, View convertView, ViewGroup parent) => _getTemplate(position, _list[position], convertView);
    }
}
