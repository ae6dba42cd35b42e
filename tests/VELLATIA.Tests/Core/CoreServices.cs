using System;
using System.Collections.Generic;
using System.Reflection;
using System.Threading.Tasks;
using GalaSoft.MvvmLight.Ioc;
using Newtonsoft.Json;
using VELLATIA.Adapters;
using VELLATIA.BL.Interfaces;
using VELLATIA.BL.Services;
using Xunit;

namespace VELLATIA.Tests.Core
{
    /// <summary>
    /// The business logic reaches its log and settings through StaticClasses (SimpleIoc). The
    /// fixture registers the real Logger and Settings where nothing else did, over settings kept in
    /// memory, and takes them away again; the collection runs alone, after the parallel ones.
    /// </summary>
    public sealed class CoreServices : IDisposable
    {
        private readonly List<Action> _undo = new List<Action>();

        public CoreServices()
        {
            if (!SimpleIoc.Default.IsRegistered<ILogger>())
            {
                SimpleIoc.Default.Register<ILogger>(() => new Logger(null, null, null, null));
                _undo.Add(() => SimpleIoc.Default.Unregister<ILogger>());
            }
            if (!SimpleIoc.Default.IsRegistered<ISettings>())
            {
                SimpleIoc.Default.Register<ISettings>(() => new Settings(new MemorySettingsService()));
                _undo.Add(() => SimpleIoc.Default.Unregister<ISettings>());
            }
        }

        public void Dispose()
        {
            _undo.ForEach(undo => undo());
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
            return method.ReturnType.IsValueType ? Activator.CreateInstance(method.ReturnType) : null;
        }
    }
}
