using System.Collections.Generic;
using VELLATIA.BL.Interfaces;
using VELLATIA.BL.Static.Resources;
using VELLATIA.Models;

namespace VELLATIA.BL.Classes
{
    /// <summary>
    /// Maps dashboard field types to OBD data types and to the names of their averages.
    /// </summary>
    public class ViewDataConverter : IViewDataConverter
    {
        /// <summary>
        /// Every entry maps one field type to one OBD type. Add throws on a duplicate key, so each
        /// field type can appear only once.
        /// </summary>
        private Dictionary<CustomFieldType, ObdDataType> _obdToCustomFields = new Dictionary<CustomFieldType, ObdDataType>();

        public ViewDataConverter()
        {
            _obdToCustomFields.Add(CustomFieldType.Speed, ObdDataType.VehicleSpeed);
            _obdToCustomFields.Add(CustomFieldType.RPM, ObdDataType.EngineRPM);
            _obdToCustomFields.Add(CustomFieldType.MassAirFlow, ObdDataType.MassAirFlow);
            _obdToCustomFields.Add(CustomFieldType.CoolantTemperature, ObdDataType.CoolantTemperature);
            _obdToCustomFields.Add(CustomFieldType.ThrottlePosition, ObdDataType.ThrottlePosition);
            _obdToCustomFields.Add(CustomFieldType.Voltage, ObdDataType.ControlModuleVoltage);
            _obdToCustomFields.Add(CustomFieldType.ShortFuelTrim, ObdDataType.ShortTermFuelTrimBank1);
            _obdToCustomFields.Add(CustomFieldType.LongFuelTrim, ObdDataType.LongTermFuelTrimBank1);
            _obdToCustomFields.Add(CustomFieldType.AcceleratorPedal, ObdDataType.RelativeAccelerator);
            _obdToCustomFields.Add(CustomFieldType.EngineLoad, ObdDataType.CalculatedEngineLoad);
        }

        /// <summary>
        /// True only when the field type is mapped and its mapping equals obdData. Unmapped field
        /// types return false instead of throwing.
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
            if(_obdToCustomFields.ContainsKey(customField))
            {
                return _obdToCustomFields[customField];
            }
            else
            {
                // Unmapped field types return NotApplicable instead of throwing.
                return ObdDataType.NotApplicable;
            }
        }

        public bool CustomFieldTypeCanConvertToObdDataType(CustomFieldType customField)
        {
            return _obdToCustomFields.ContainsKey(customField);
        }

        /// <summary>
        /// Covers the same ten field types as the dictionary; adding a field type means updating
        /// both places.
        /// </summary>
        public string CustomFieldTypeToAverageKey(CustomFieldType type)
        {
            if (type == CustomFieldType.AcceleratorPedal)
            {
                return AveragesNames.AcceleratorPedal;
            }
            if (type == CustomFieldType.CoolantTemperature)
            {
                return AveragesNames.CoolantTemperature;
            }
            if (type == CustomFieldType.EngineLoad)
            {
                return AveragesNames.EngineLoad;
            }
            if (type == CustomFieldType.LongFuelTrim)
            {
                return AveragesNames.LongFuelTrim;
            }
            if (type == CustomFieldType.MassAirFlow)
            {
                return AveragesNames.Airflow;
            }
            if (type == CustomFieldType.RPM)
            {
                return AveragesNames.RPM;
            }
            if (type == CustomFieldType.ShortFuelTrim)
            {
                return AveragesNames.ShortFuelTrim;
            }
            if (type == CustomFieldType.Speed)
            {
                return AveragesNames.Speed;
            }
            if (type == CustomFieldType.ThrottlePosition)
            {
                return AveragesNames.ThrottlePosition;
            }
            if (type == CustomFieldType.Voltage)
            {
                return AveragesNames.Voltage;
            }
            // Any other field type returns the literal "n/a", not null.
            return "n/a";
        }
    }
}
