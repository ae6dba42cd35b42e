/*
 * Declares mappings from CustomFieldType to ObdDataType and to an average-key string, with a check
 * that a conversion exists and a check of a given pair.
 */
using VELLATIA.Models;

namespace VELLATIA.BL.Interfaces
{
    public interface IViewDataConverter
    {
        bool CustomFieldTypeToObdDataTypeCheck(CustomFieldType customField, ObdDataType obdData);
        bool CustomFieldTypeCanConvertToObdDataType(CustomFieldType customField);

        /// <summary>
        /// The result is a non-nullable ObdDataType, so callers can test
        /// CustomFieldTypeCanConvertToObdDataType first.
        /// </summary>
        ObdDataType CustomFieldTypeToObdDataType(CustomFieldType customField);

        string CustomFieldTypeToAverageKey(CustomFieldType type);
    }
}
