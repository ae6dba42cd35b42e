/*
 * Maps custom display field types to OBD data types and to average-name keys. A dictionary filled
 * once in the constructor holds ten pairs, and three lookup methods read it.
 * CustomFieldTypeToAverageKey uses its own if chain over AveragesNames instead. Field types that
 * are not listed give Unknown, false or "n/a" rather than an exception.
 */
using System.Collections.Generic;
using VELLATIA.BL.Interfaces;
using static VELLATIA.BL.Static.Resources;
using VELLATIA.Models;

namespace VELLATIA.BL.Services
{
    public class ViewDataConverter : IViewDataConverter
    {
        /// <summary>
        /// Keyed by custom field type. Dictionary.Add throws on a duplicate key, so listing a field
        /// twice fails at construction.
        /// </summary>
        private Dictionary<CustomFieldType, ObdDataType> _obdToCustomFields = new Dictionary<CustomFieldType, ObdDataType>();

        public ViewDataConverter()
        {
            _obdToCustomFields.Add(CustomFieldType.Speed, ObdDataType.Speed);
            _obdToCustomFields.Add(CustomFieldType.RPM, ObdDataType.RPM);
            // Names differ between the two enums here and for Voltage, which maps to
            // AdapterVoltageRead.
            _obdToCustomFields.Add(CustomFieldType.MAF, ObdDataType.Airflow);
            _obdToCustomFields.Add(CustomFieldType.Coolant, ObdDataType.CoolantTemperature);
            _obdToCustomFields.Add(CustomFieldType.Throttle, ObdDataType.ThrottlePosition);
            _obdToCustomFields.Add(CustomFieldType.Voltage, ObdDataType.AdapterVoltageRead);
            _obdToCustomFields.Add(CustomFieldType.ShortTrim, ObdDataType.ShortFuelTrim);
            _obdToCustomFields.Add(CustomFieldType.LongTrim, ObdDataType.LongFuelTrim);
            _obdToCustomFields.Add(CustomFieldType.Accelerator, ObdDataType.AcceleratorPedal);
            _obdToCustomFields.Add(CustomFieldType.Load, ObdDataType.EngineLoad);
        }

        /// <summary>
        /// Example: (Speed, Speed) gives true and (Speed, RPM) gives false. An unmapped field gives
        /// false even when obdData is Unknown, although CustomFieldTypeToObdDataType returns
        /// Unknown for it.
        /// </summary>
        public bool CustomFieldTypeToObdDataTypeCheck(CustomFieldType customField, ObdDataType obdData)
        {
            if (_obdToCustomFields.ContainsKey(customField) && _obdToCustomFields[customField] == obdData)
            {
                return true;
            }
            else
            {
                return false;
            }

        }

        public ObdDataType CustomFieldTypeToObdDataType(CustomFieldType customField)
        {
            // ContainsKey is checked before the indexer, so an unmapped key never reaches it and
            // no KeyNotFoundException is thrown.
            if(_obdToCustomFields.ContainsKey(customField))
            {
                return _obdToCustomFields[customField];
            }
            else
            {
                // Unmapped field types return Unknown instead of throwing.
                return ObdDataType.Unknown;
            }
        }

        public bool CustomFieldTypeCanConvertToObdDataType(CustomFieldType customField)
        {
            return _obdToCustomFields.ContainsKey(customField);
        }

        /// <summary>
        /// Covers the same ten field types as the dictionary but is kept separately, so a type
        /// added to one is not picked up by the other. Example: Coolant gives
        /// AveragesNames.CoolantTemperature.
        /// </summary>
        public string CustomFieldTypeToAverageKey(CustomFieldType type)
        {
            if (type == CustomFieldType.Accelerator)
            {
                return AveragesNames.AcceleratorPedal;
            }
            if (type == CustomFieldType.Coolant)
            {
                return AveragesNames.CoolantTemperature;
            }
            if (type == CustomFieldType.Load)
            {
                return AveragesNames.EngineLoad;
            }
            if (type == CustomFieldType.LongTrim)
            {
                return AveragesNames.LongFuelTrim;
            }
            if (type == CustomFieldType.MAF)
            {
                return AveragesNames.Airflow;
            }
            if (type == CustomFieldType.RPM)
            {
                return AveragesNames.RPM;
            }
            if (type == CustomFieldType.ShortTrim)
            {
                return AveragesNames.ShortFuelTrim;
            }
            if (type == CustomFieldType.Speed)
            {
                return AveragesNames.Speed;
            }
            if (type == CustomFieldType.Throttle)
            {
                return AveragesNames.ThrottlePosition;
            }
            if (type == CustomFieldType.Voltage)
            {
                return AveragesNames.Voltage;
            }
            // Any field type not matched above gets this literal.
            return "n/a";
        }
    }
}
