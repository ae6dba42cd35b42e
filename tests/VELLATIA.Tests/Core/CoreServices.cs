using System;
using System.Collections.Generic;
using System.Reflection;
using System.Threading.Tasks;
using GalaSoft.MvvmLight.Ioc;
using Newtonsoft.Json;
using VELLATIA.Adapters;
using VELLATIA.BL.Interfaces;
using VELLATIA.BL.Mocks;
using VELLATIA.BL.Services;
using VELLATIA.BL.Static;
using VELLATIA.Models;
using Xunit;

namespace VELLATIA.Tests.Core
{
    /// <summary>
    /// The business logic reaches its log, settings, dialogs and navigation through StaticClasses
    /// (SimpleIoc). The fixture puts the real Logger, Settings, MessageBox and Navigation in place,
    /// over settings kept in memory and platform parts that record what is shown and navigated to,
    /// and gives back what stood before; the collection runs alone, after the parallel ones.
    /// </summary>
    public sealed class CoreServices : IDisposable
    {
        /// <summary>The text of each dialog shown.</summary>
        public readonly List<string> Messages = new List<string>();
        /// <summary>Each navigation call, for example "Navigate StartPage" or "GoBack".</summary>
        public readonly List<string> Navigations = new List<string>();
        /// <summary>The button dialogs are closed with; the page the back stack names.</summary>
        public int Answer = 1;
        public string PreviousPage = "";

        private readonly List<Action> _undo = new List<Action>();
        private readonly bool _unitTestsMode = GlobalVariables.UnitTestsMode;

        public CoreServices()
        {
            // Resolves StaticClasses on every access instead of once.
            GlobalVariables.UnitTestsMode = true;
            Swap<ILogger>(new Logger(null, null, null, null));
            Swap<ISettings>(new Settings(new MemorySettingsService()));
            Swap<IMessageBox>(new MessageBox(Fake<IMessageBoxAdapter>.With((name, args) =>
            {
                if (name != "ShowGlobal")
                    return null;
                Messages.Add((string)args[1]);
                return Task.FromResult(new GlobalMessageBoxResult(Answer, false));
            })));
            Swap<INavigation>(new Navigation(Fake<INavigationService>.With((name, args) =>
            {
                if (name == "BackstackPreviousItem")
                    return PreviousPage;
                Navigations.Add(args.Length == 0 ? name : name + " " + args[0]);
                return null;
            }), new DispatcherAdapterMock()));
        }

        public void Clear()
        {
            Messages.Clear();
            Navigations.Clear();
            Answer = 1;
            PreviousPage = "";
        }

        private void Swap<T>(T mine) where T : class
        {
            var theirs = SimpleIoc.Default.IsRegistered<T>() ? SimpleIoc.Default.GetInstance<T>() : null;
            SimpleIoc.Default.Unregister<T>();
            SimpleIoc.Default.Register<T>(() => mine);
            _undo.Add(() =>
            {
                SimpleIoc.Default.Unregister<T>();
                if (theirs != null)
                    SimpleIoc.Default.Register<T>(() => theirs);
            });
        }

        public void Dispose()
        {
            _undo.ForEach(undo => undo());
            GlobalVariables.UnitTestsMode = _unitTestsMode;
        }
    }

    [CollectionDefinition("Core services", DisableParallelization = true)]
    public class CoreServicesCollection : ICollectionFixture<CoreServices>
    {
    }

    /// <summary>Settings kept as JSON text by key, as the phone keeps them.</summary>
    public class MemorySettingsService : ISettingsService
    {
        private readonly Dictionary<string, string> _values = new Dictionary<string, string>();

        public object ReadValue<T>(string key)
        {
            return _values.ContainsKey(key) ? (object)JsonConvert.DeserializeObject<T>(_values[key]) : null;
        }

        public void WriteValue(string key, object value)
        {
            _values[key] = JsonConvert.SerializeObject(value);
        }

        public void SaveSettings()
        {
        }
    }

    /// <summary>
    /// An interface whose calls go to one handler (member name, arguments); a null answer becomes
    /// the return type's default, a completed task for Task.
    /// </summary>
    public class Fake<T> : DispatchProxy
    {
        private Func<string, object[], object> _handler;

        public static T With(Func<string, object[], object> handler)
        {
            var proxy = Create<T, Fake<T>>();
            ((Fake<T>)(object)proxy)._handler = handler;
            return proxy;
        }

        protected override object Invoke(MethodInfo method, object[] args)
        {
            var result = _handler(method.Name, args);
            if (result != null || method.ReturnType == typeof(void))
                return result;
            if (method.ReturnType == typeof(Task))
                return Task.CompletedTask;
            if (method.ReturnType.IsGenericType && method.ReturnType.GetGenericTypeDefinition() == typeof(Task<>))
            {
                var type = method.ReturnType.GetGenericArguments()[0];
                return typeof(Task).GetMethod("FromResult").MakeGenericMethod(type)
                    .Invoke(null, new[] { type.IsValueType ? Activator.CreateInstance(type) : null });
            }
            return method.ReturnType.IsValueType ? Activator.CreateInstance(method.ReturnType) : null;
        }
    }
}
