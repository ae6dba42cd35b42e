/*
 * Gives typed access to a key-value settings service. Read returns the stored value or, when the
 * service returns null, the Setting's default, and records which one in LastReadDefaultValue.
 * Write and Reset store values, and Save asks the service to persist them. The Increment methods
 * are built on Read and Write.
 */
using System;
using VELLATIA.Adapters;
using VELLATIA.BL.Interfaces;
using VELLATIA.Models;

namespace VELLATIA.BL.Services
{
    public class Settings : ISettings
    {
        private readonly ISettingsService _settingsService;

        /// <summary>
        /// Only Read updates this, so it reflects the most recent read, including reads made inside
        /// Increment.
        /// </summary>
        public bool LastReadDefaultValue { get; private set; }

       

        public Settings(ISettingsService instance)
        {
            _settingsService = instance;
        }
        
        public T Read<T>(Setting key)
        {
            try
            {
                object value = _settingsService.ReadValue<T>(key.Key);
                // A null from the service is treated as an absent key.
                if (value != null)
                {
                    LastReadDefaultValue = false;
                    return (T)value;
                }
                else
                {
                    LastReadDefaultValue = true;
                    // The cast throws if the default's type is not exactly T.
                    return (T)key.DefaultValue;
                }
            }
            catch (InvalidCastException)
            {
                // Cast failures on both paths are rethrown with the key name, so the failing
                // setting can be identified.
                throw new InvalidCastException("Loaded Read<T> method with invalid type while reading property: "+ key.Key+".");
            }
        }

        public  void Write(Setting key, object value)
        {
            _settingsService.WriteValue(key.Key, value);
        }

        /// <summary>
        /// Only int and double are supported; any other T throws. It writes value + 1 and then
        /// reads back as T, so the return value is what the store now yields. For example, a stored
        /// 4 is written as 5 and 5 is returned; an absent key with default 0 gives 1.
        /// </summary>
        public T Increment<T>(Setting key)
        {
            if(typeof(T) == typeof(int))
            {
                var value = Read<int>(key);
                
                Write(key, value + 1);
                return Read<T>(key);
            }
            
            if(typeof(T) == typeof(double))
            {
                var value = Read<double>(key);
                Write(key, value + 1);
                return Read<T>(key);
            }
            throw new Exception("Tried to increment non int or double value of key " + key);
        }

        /// <summary>
        /// by must unbox to exactly T; for example, an int passed with T double throws. Types other
        /// than int or double do nothing. Example: a stored 1.0 and by = 2.5 writes 3.5.
        /// </summary>
        public void Increment<T>(Setting key, object by)
        {
            if (typeof(T) == typeof(int))
            {
                var value = Read<int>(key);
                Write(key, value + (int)by);
            }
            
            if (typeof(T) == typeof(double))
            {
                var value = Read<double>(key);
                Write(key, value + (double)by);
            }
        }

        public  void Reset(Setting key)
        {
            // Writes the default rather than removing the key. A later Read then finds a non-null
            // value and sets LastReadDefaultValue to false, as long as the default itself is not
            // null.
            _settingsService.WriteValue(key.Key, key.DefaultValue);
        }

        public void Save()
        {
            _settingsService.SaveSettings();
        }
    }
}
