using System.ComponentModel;

namespace CEActBatchSplitting.Settings
{
    public enum BatchSplittingTypes
    {
        /// <summary>
        /// Settings save this enum as an integer, so reordering the members changes the meaning of
        /// stored values.
        /// </summary>
        [Description("Fixed document count")]
        Fixed,
        [Description("Script")]
        Script
    }
}
