/*
 * Splits a document process's attachments into groups of documents, either by fixed document and
 * page limits or by a script class looked up by name. Execute flattens the structure, builds a
 * list of groups for the configured split type, and only replaces the attachments with those
 * groups when more than one group results. The script path creates the class by reflection and
 * routes its log delegates to the progress reporter, tagged with processId. It also hands the
 * script the cancellation token and a wrapped batch.
 */
using CECommon;
using CECommon.Interfaces;
using CECommon.Settings;
using System;
using System.Threading;
using CECommon.Structures;
using CEActBatchSplitting.Settings;
using System.Collections.Generic;
using CEScriptObjects;
using System.Linq;
using System.Reflection;
using CEScripting;

namespace CEActBatchSplitting
{
    public class BatchSplitter : IActivity, IDisposable
    {
        IProgress<ProgressMessage> progress;
        int processId;
        CancellationToken ct;
        public bool IsTest { get; set; }

        public BatchSplitter(IProgress<ProgressMessage> progress, int processId, CancellationToken ct)
        {
            this.progress = progress;
            this.processId = processId;
            this.ct = ct;
        }

        public bool Execute(IDocumentProcess docProcess, SettingsProfile baseSettings, IFieldPopulator pop)
        {
            // Expects a BatchSplittingSettings profile; a profile of another type leaves settings
            // null.
            BatchSplittingSettings settings = baseSettings as BatchSplittingSettings;

            // need to flatten to make sure paging works
            docProcess.FlattenDocumentStructure();

            List<List<WorkflowDocument>> splitGroups = new List<List<WorkflowDocument>>();
            switch (settings.BatchSplittingType)
            {
                case BatchSplittingTypes.Fixed:
                    BatchSplittingTypeFixedCount objFixed = settings.BatchSplittingTypeObject as BatchSplittingTypeFixedCount;
                    // When neither limit is positive no groups are built, so the attachments are
                    // left as they are.
                    if (objFixed.MaxDocumentCount > 0 || objFixed.MaxPageCount > 0)
                    {
                        List<WorkflowDocument> currDocs = new List<WorkflowDocument>();
                        int currDocCount = 0;
                        int currPageCount = 0;
                        foreach (WorkflowDocument doc in docProcess.Attachments)
                        {
                            currDocCount++;
                            int docPageCount = 0;
                            foreach (Medium med in doc.Media)
                            {
                                // Each medium counts as its largest page count across its OCR
                                // results. A medium with no OCR results yet counts no pages.
                                docPageCount += med.OcrResults.Max(p => (int?)p.Pages.Count) ?? 0;
                            }

                            // A new group is started when adding this document's pages would pass
                            // the page limit. With a limit of 10 and documents of 6 pages each,
                            // 6 + 6 = 12 would pass it, so each document gets a group of its own.
                            // A document with more pages than the limit still joins an empty group.
                            if (currPageCount + docPageCount > objFixed.MaxPageCount && objFixed.MaxPageCount > 0 && currDocs.Any())
                            {
                                // The document that passed the page limit opens the new group, so
                                // it counts as that group's first document; its pages are added
                                // just below.
                                currDocCount = 1;
                                currPageCount = 0;
                                splitGroups.Add(currDocs);
                                currDocs = new List<WorkflowDocument>();
                            }
                            currPageCount += docPageCount;

                            // With MaxDocumentCount 2 and five documents, the third and fifth push
                            // the count to 3, giving groups [1,2], [3,4] and [5]. After a split
                            // the page total restarts at this document's pages, since it opens the
                            // new group.
                            if (currDocCount > objFixed.MaxDocumentCount && objFixed.MaxDocumentCount > 0)
                            {
                                currDocCount = 1;
                                currPageCount = docPageCount;
                                splitGroups.Add(currDocs);
                                currDocs = new List<WorkflowDocument>();
                            }
                            currDocs.Add(doc);                            
                        }

                        // Appends the group still being filled, because the last documents never
                        // trigger a split of their own.
                        if (currDocs.Any() && !splitGroups.Contains(currDocs))
                            splitGroups.Add(currDocs);
                    }
                    break;

                case BatchSplittingTypes.Script:
                    BatchSplittingTypeScript objScript = settings.BatchSplittingTypeObject as BatchSplittingTypeScript;
                    Type scriptClass = null;
                    // Under the Automating assembly the class comes from the compiled scripting
                    // assembly, blocking on the task. Otherwise it comes from an already loaded
                    // assembly whose full name contains the project id. Names match
                    // case-insensitively and the first match is used.
                    if (Global.ExecutingAssembly == ExecutingAssembly.Automating)
                        scriptClass = Scripting.GetCompilationAssembly(ct).Result.ExportedTypes.FirstOrDefault(p => p.Name.Equals(objScript.ScriptClass, StringComparison.InvariantCultureIgnoreCase));
                    else
                    {
                        Assembly scriptAssembly = AppDomain.CurrentDomain.GetAssemblies().FirstOrDefault(p => p.FullName.Contains(settings.ProjectId.ToString()));
                        if (scriptAssembly == null)
                            throw new Exception("Scripting assembly was not loaded");

                        scriptClass = scriptAssembly.ExportedTypes.FirstOrDefault(p => p.Name.Equals(objScript.ScriptClass, StringComparison.InvariantCultureIgnoreCase));
                    }

                    if (scriptClass == null)
                        throw new Exception("Batch split script '" + objScript.ScriptClass + "' has no corresponding class in scripting solution");

                    // Needs a public parameterless constructor; a class not deriving from
                    // BatchSplittingScriptBase fails this cast with an InvalidCastException.
                    BatchSplittingScriptBase script = (BatchSplittingScriptBase)Activator.CreateInstance(scriptClass);
                    script.LogInfo = s => progress.Report(new ProgressMessage(s, processId, ProgressTypes.Info));
                    script.LogMsg = s => progress.Report(new ProgressMessage(s, processId, ProgressTypes.Msg));
                    script.CancellationToken = ct;

                    script.Batch = new SCProcess();
                    script.Batch.Initialize(docProcess);

                    // A null result from the script sets splitGroups to null, which leaves the
                    // attachments unchanged.
                    List<List<SCDocument>> scriptGroups = script.SplitBatch( script.Batch );
                    if ( scriptGroups != null )
                    {
                        foreach (List<SCDocument> docList in scriptGroups)
                        {
                            // Each script document is mapped back to the WorkflowDocument it
                            // wraps; an object of another type becomes a null entry.
                            splitGroups.Add(docList.Select(p => p.Object as WorkflowDocument).ToList());
                        }
                    }
                    else
                        splitGroups = null; // if null, don't want to move any split groups
                    
                    break;

                default:
                    throw new Exception("Unhandled batch splitting type: " + settings.BatchSplittingType.ToString());
            }

            // One group or none means there is nothing to split; otherwise the flat attachment
            // list is cleared and the groups take its place.
            if (splitGroups != null && splitGroups.Count > 1)
            {
                docProcess.Attachments.Clear();  
                docProcess.AttachmentGroups = splitGroups;
            }

            return true;
        }

        
        /// <summary>
        /// Holds no resources, so there is nothing to release.
        /// </summary>
        public void Dispose()
        {
        }
    }
}
