/*
 * Settings for the script split type: the script class name, plus a copy of its source that is
 * carried along for copy and paste. StoreItems captures the text from the BatchSplitting folder of
 * the scripting solution and UnStoreItems drops it. UpdateFromStored writes it back according to
 * the paste logic.
 */
using CECommon;
using CECommon.Interfaces;
using CECommon.Settings;
using CEScripting;
using System;
using System.Collections.Generic;

namespace CEActBatchSplitting.Settings
{
    [Serializable]    
    public class BatchSplittingTypeScript : ActivityProcessTypeScript
    {
        public const string FolderName = "BatchSplitting";
        public const string DefaultName = "SampleBatchSplitting";

        public override List<ValidateResult> Validate()
        {
            List<ValidateResult> valResults = new List<ValidateResult>();
            if (string.IsNullOrWhiteSpace(this.ScriptClass))
                valResults.Add(new ValidateResult("Batch split script class cannot be empty"));

            // The class is checked against the script solution only when running under the
            // Automating assembly.
            if (Global.ExecutingAssembly == ExecutingAssembly.Automating && !Scripting.ClassNameExists(this.ScriptClass))
                valResults.Add(new ValidateResult("Batch split script class is selected but cannot be found in the script solution."));

            return valResults;
        }

        public string StoredScript { get; set; }
        public override void StoreItems()
        {
            StoredScript = Scripting.DocumentLoadAndGetText(this.ScriptClass, BatchSplittingTypeScript.FolderName);
        }

        public override void UnStoreItems()
        {
            StoredScript = null;
        }

        public override void UpdateFromStored(RulePasteLogic logic)
        {
            switch (logic)
            {
                case RulePasteLogic.Add:
                    Scripting.AddDocument(BatchSplittingTypeScript.FolderName, this.ScriptClass, StoredScript, false);
                    break;

                case RulePasteLogic.AddWithNewName:
                    // This case adopts the name returned by the scripting solution as the new
                    // ScriptClass. Paste logic values with no case here change nothing.
                    this.ScriptClass = Scripting.AddDocument(BatchSplittingTypeScript.FolderName, this.ScriptClass, StoredScript, true);
                    break;

                case RulePasteLogic.Overwrite:
                    Scripting.OverwriteDocument(BatchSplittingTypeScript.FolderName, this.ScriptClass, StoredScript);
                    break;
            }
        }
    }
}
