namespace VELLATIA.VM
{
    /// <summary>
    /// The dashboard slot a picker page fills, kept in GlobalVariables.CustomFieldToUpdate as its
    /// number: 0 to 2 are the quick-view fields, 3 the chart.
    /// </summary>
    public enum CustomFieldsPickerStates
    {
        LargeCustomField = 0,
        SmallCustomField1 = 1,
        SmallCustomField2 = 2,
        Chart = 3
    }
}
