/*
 * xUnit tests that run BatchSplitter on small in-memory batches with the fixed-count and script
 * split types, and check settings XML round trips, script-class validation and rule copy and
 * paste. Each test instance gets its own temporary script solution folder and project id, with the
 * sample script and a NullSplit script written into the batch-splitting folder. Dispose deletes
 * that folder and resets automating mode, which some tests switch to designer. Helpers build
 * batches from page counts, run one split type and render the result as text such as "A,B | C".
 */
using CEActBatchSplitting;
using CEActBatchSplitting.Settings;
using CECommon;
using CECommon.Structures;
using CEScripting;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Xml;
using Xunit;

// The stand-ins keep static state (Global, Scripting).
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    public class BatchSplittingTests : IDisposable
    {
        const string Folder = BatchSplittingTypeScript.FolderName;
        readonly Log log = new Log();

        public BatchSplittingTests()
        {
            Global.ExecutingAssembly = ExecutingAssembly.Automating;
            // A fresh folder per test keeps scripts written by one test, such as Rule1, out of the
            // next.
            Scripting.SolutionFolder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
            Scripting.ProjectId = Guid.NewGuid();
            Scripting.OverwriteDocument(Folder, "SampleBatchSplitting", File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "../../../../example/Scripting/BatchSplitting/SampleBatchSplitting.cs")));
            // NullSplit returns null instead of groups, to show the batch is then left unsplit.
            Scripting.OverwriteDocument(Folder, "NullSplit", "using CEScriptObjects; using System.Collections.Generic;\n"
                + "public class NullSplit : BatchSplittingScriptBase { public override List<List<SCDocument>> SplitBatch(SCProcess batch) { return null; } }");
        }

        public void Dispose()
        {
            Global.ExecutingAssembly = ExecutingAssembly.Automating;
            Directory.Delete(Scripting.SolutionFolder, true);
        }

        // Each count is a medium's pages.
        static WorkflowDocument Doc(string name, params int[] media)
        {
            return new WorkflowDocument { Name = name, Media = media.Select(p => new Medium { OcrResults = { new OcrResult { Pages = new string[p].ToList() } } }).ToList() };
        }

        static DocumentProcess Batch(params WorkflowDocument[] docs)
        {
            DocumentProcess batch = new DocumentProcess();
            batch.Attachments.AddRange(docs);
            return batch;
        }

        static string Groups(DocumentProcess batch)
        {
            // Names are joined with "," inside a group and " | " between groups, so a batch of A,
            // B, C split two and one reads "A,B | C".
            return batch.AttachmentGroups == null ? "not split" : string.Join(" | ", batch.AttachmentGroups.Select(g => string.Join(",", g.Select(p => p.Name))));
        }

        void Fixed(DocumentProcess batch, int maxDocumentCount, int maxPageCount)
        {
            BatchSplittingSettings settings = new BatchSplittingSettings { BatchSplittingType = BatchSplittingTypes.Fixed };
            // Setting BatchSplittingType to Fixed makes BatchSplittingTypeObject a
            // BatchSplittingTypeFixedCount, which this cast relies on.
            BatchSplittingTypeFixedCount limits = (BatchSplittingTypeFixedCount)settings.BatchSplittingTypeObject;
            limits.MaxDocumentCount = maxDocumentCount;
            limits.MaxPageCount = maxPageCount;
            new BatchSplitter(log, 1, CancellationToken.None).Execute(batch, settings, null);
        }

        void Script(DocumentProcess batch, string scriptClass, Guid projectId)
        {
            // The project id is passed separately from Scripting.ProjectId so the designer test
            // can run with a project whose assembly was never compiled.
            BatchSplittingSettings settings = new BatchSplittingSettings { BatchSplittingType = BatchSplittingTypes.Script, ProjectId = projectId };
            ((BatchSplittingTypeScript)settings.BatchSplittingTypeObject).ScriptClass = scriptClass;
            new BatchSplitter(log, 1, CancellationToken.None).Execute(batch, settings, null);
        }

        [Fact]
        public void FixedSplitsByDocumentCountAndSplitsASplitBatchAfresh()
        {
            DocumentProcess batch = Batch(Doc("A", 1), Doc("B", 1), Doc("C", 1));
            // A limit of 0 turns that limit off, so only the two-document cap applies here.
            Fixed(batch, 2, 0);
            Assert.Equal("A,B | C", Groups(batch));
            // Once split, the documents live only in the groups.
            Assert.Empty(batch.Attachments);

            // Splitting again regroups all documents from the earlier groups, not just from the
            // now empty Attachments.
            Fixed(batch, 1, 0);
            Assert.Equal("A | B | C", Groups(batch));
        }

        [Fact]
        public void FixedPageLimitTakesEachMediumsLargestOcrResultAndIsNotPassed()
        {
            WorkflowDocument a = Doc("A", 3, 3);
            // A's first medium now has OCR results of 3 and 1 pages; only the largest counts, so A
            // has 3 + 3 = 6 pages, B brings the total to exactly 10, which stays within the limit,
            // and C's 6 would reach 16, so C starts a group.
            a.Media[0].OcrResults.Add(new OcrResult { Pages = { "" } });
            DocumentProcess batch = Batch(a, Doc("B", 4), Doc("C", 6));
            Fixed(batch, 0, 10);
            Assert.Equal("A,B | C", Groups(batch));

            // X alone has 12 pages, over the limit, yet still forms a group, since a document is
            // never divided; Y then starts a new group because 12 + 1 passes 10.
            batch = Batch(Doc("X", 6, 6), Doc("Y", 1));
            Fixed(batch, 0, 10);
            Assert.Equal("X | Y", Groups(batch));

            // A medium with no OCR results yet counts no pages.
            batch = Batch(Doc("X", 6), new WorkflowDocument { Name = "Z", Media = { new Medium() } }, Doc("Y", 5));
            Fixed(batch, 0, 10);
            // 6 + 0 keeps Z with X, and adding Y's 5 would make 11.
            Assert.Equal("X,Z | Y", Groups(batch));
        }

        [Fact]
        public void FixedWithoutLimitsOrWithOneGroupLeavesTheBatch()
        {
            DocumentProcess batch = Batch(Doc("A", 5), Doc("B", 5));
            // With both limits off, nothing is split.
            Fixed(batch, 0, 0);
            Assert.Equal("not split", Groups(batch));
            // Both documents fit one group (2 documents, 5 + 5 = 10 pages), and a single group
            // leaves the batch unsplit with its attachments in place.
            Fixed(batch, 2, 10);
            Assert.Equal("not split", Groups(batch));
            Assert.Equal(2, batch.Attachments.Count);
        }

        [Fact]
        public void ScriptSplitsWhenAutomating()
        {
            DocumentProcess batch = Batch(Doc("Cover1", 1), Doc("A", 1), Doc("Cover2", 1));
            // The lowercase class name still finds SampleBatchSplitting, so the lookup ignores
            // case.
            Script(batch, "samplebatchsplitting", Scripting.ProjectId);
            Assert.Equal("Cover1,A | Cover2", Groups(batch));
            // The log holds only the script's own LogInfo message.
            Assert.Equal(new[] { "Batch split into 2 groups" }, log);

            // A null result puts the batch back to unsplit, with all three documents back in
            // Attachments after the earlier split.
            Script(batch, "NullSplit", Scripting.ProjectId);
            Assert.Equal("not split", Groups(batch));
            Assert.Equal(3, batch.Attachments.Count);

            // A class name with no script behind it throws rather than leaving the batch unsplit.
            Exception ex = Assert.Throws<Exception>(() => Script(batch, "Missing", Scripting.ProjectId));
            Assert.Contains("has no corresponding class", ex.Message);
        }

        [Fact]
        public async Task ScriptInDesignerUsesTheLoadedAssemblyOfTheProject()
        {
            Global.ExecutingAssembly = ExecutingAssembly.Designer;
            Guid projectId = Guid.NewGuid();
            // In designer mode, a project id other than the one whose assembly is loaded fails,
            // even though the script exists.
            Exception ex = Assert.Throws<Exception>(() => Script(Batch(Doc("A", 1)), "SampleBatchSplitting", projectId));
            Assert.Equal("Scripting assembly was not loaded", ex.Message);

            Scripting.ProjectId = projectId;
            // Compiling for the current project makes the same run succeed.
            await Scripting.GetCompilationAssembly(CancellationToken.None);
            DocumentProcess batch = Batch(Doc("Cover1", 1), Doc("Cover2", 1));
            Script(batch, "SampleBatchSplitting", projectId);
            Assert.Equal("Cover1 | Cover2", Groups(batch));
        }

        static BatchSplittingSettings SaveAndLoad(BatchSplittingSettings settings)
        {
            XmlDocument xml = new XmlDocument();
            xml.AppendChild(settings.SaveToXml(xml));
            // The split type is saved as its enum number, not its name.
            Assert.Equal(((int)settings.BatchSplittingType).ToString(), xml.DocumentElement["BatchSplittingType"].InnerText);
            return (BatchSplittingSettings)new BatchSplittingSettings().LoadFromXml(xml.DocumentElement, false);
        }

        [Fact]
        public void SettingsSaveAndLoadKeepTheTypeLimitsAndScriptClass()
        {
            BatchSplittingSettings settings = new BatchSplittingSettings { BatchSplittingType = BatchSplittingTypes.Fixed, ProjectId = Guid.NewGuid() };
            ((BatchSplittingTypeFixedCount)settings.BatchSplittingTypeObject).MaxDocumentCount = 3;
            ((BatchSplittingTypeFixedCount)settings.BatchSplittingTypeObject).MaxPageCount = 7;
            BatchSplittingSettings loaded = SaveAndLoad(settings);
            Assert.Equal(settings.ProjectId, loaded.ProjectId);
            BatchSplittingTypeFixedCount limits = (BatchSplittingTypeFixedCount)loaded.BatchSplittingTypeObject;
            Assert.Equal((3, 7), (limits.MaxDocumentCount, limits.MaxPageCount));

            // Setting the type by its name string selects the script type object, as the cast
            // below shows.
            settings = new BatchSplittingSettings { BatchSplittingTypeString = "Script" };
            ((BatchSplittingTypeScript)settings.BatchSplittingTypeObject).ScriptClass = "MySplit";
            loaded = SaveAndLoad(settings);
            Assert.Equal(BatchSplittingTypes.Script, loaded.BatchSplittingType);
            Assert.Equal("MySplit", ((BatchSplittingTypeScript)loaded.BatchSplittingTypeObject).ScriptClass);
        }

        [Fact]
        public void SettingsWithoutActivityProcessTypeKeepTheDefaults()
        {
            XmlDocument xml = new XmlDocument();
            // Type 0 is the fixed-count type, and with no limits element the loaded limits are the
            // defaults of one document and no page limit.
            xml.LoadXml("<Settings><BatchSplittingType>0</BatchSplittingType></Settings>");
            BatchSplittingSettings loaded = (BatchSplittingSettings)new BatchSplittingSettings().LoadFromXml(xml.DocumentElement, false);
            BatchSplittingTypeFixedCount limits = (BatchSplittingTypeFixedCount)loaded.BatchSplittingTypeObject;
            Assert.Equal((1, 0), (limits.MaxDocumentCount, limits.MaxPageCount));
        }

        [Fact]
        public void ValidateChecksTheClassName()
        {
            Global.ExecutingAssembly = ExecutingAssembly.Designer;
            // In designer mode a blank or whitespace class name fails the empty check.
            Assert.Equal(new[] { "Batch split script class cannot be empty" }, new BatchSplittingTypeScript { ScriptClass = " " }.Validate().Select(p => p.Message));

            Global.ExecutingAssembly = ExecutingAssembly.Automating;
            // In automating mode the name is looked up in the script solution, and the lookup
            // ignores case, as nullsplit passing shows.
            Assert.Equal(new[] { "Batch split script class is selected but cannot be found in the script solution." },
                new BatchSplittingTypeScript { ScriptClass = "Missing" }.Validate().Select(p => p.Message));
            Assert.Empty(new BatchSplittingTypeScript { ScriptClass = "nullsplit" }.Validate());
        }

        [Fact]
        public void RuleCopyAndPasteOfTheScript()
        {
            const string text = "public class Rule : RuleBase { }";
            Scripting.OverwriteDocument(Folder, "Rule", text);
            BatchSplittingTypeScript rule = new BatchSplittingTypeScript { ScriptClass = "Rule" };
            // StoreItems copies the class's script text into StoredScript, as when a rule is
            // copied.
            rule.StoreItems();
            Assert.Equal(text, rule.StoredScript);

            rule.StoredScript = "changed";
            // Add leaves an existing script of the same class untouched, so the stored change is
            // not written.
            rule.UpdateFromStored(RulePasteLogic.Add);
            Assert.Equal(text, Scripting.DocumentLoadAndGetText("Rule", Folder));

            rule.StoredScript = text;
            // AddWithNewName picks the next free name, Rule1, renames the class inside the text
            // and points ScriptClass at it.
            rule.UpdateFromStored(RulePasteLogic.AddWithNewName);
            Assert.Equal("Rule1", rule.ScriptClass);
            Assert.Equal("public class Rule1 : RuleBase { }", Scripting.DocumentLoadAndGetText("Rule1", Folder));

            rule.StoredScript = "changed";
            // Overwrite replaces the text of the script the rule now names, Rule1.
            rule.UpdateFromStored(RulePasteLogic.Overwrite);
            Assert.Equal("changed", Scripting.DocumentLoadAndGetText("Rule1", Folder));

            // UnStoreItems clears the copied text.
            rule.UnStoreItems();
            Assert.Null(rule.StoredScript);
        }

        /// <summary>
        /// Collects only the progress messages, so a test can compare the log to an array of
        /// strings.
        /// </summary>
        class Log : List<string>, IProgress<ProgressMessage>
        {
            public void Report(ProgressMessage value)
            {
                Add(value.Message);
            }
        }
    }
}
