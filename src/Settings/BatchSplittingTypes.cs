/*
 * Chooses how BatchSplitter groups documents: fixed limits or a script.
 */
using System.ComponentModel;

namespace CEActBatchSplitting.Settings
{
    public enum BatchSplittingTypes
    {
        [Description("Fixed document count")]
        Fixed,
        [Description("Script")]
        Script
    }
}
