/*
 * Command-line host that reads batch-splitting settings from an XML file, points scripting at a
 * Scripting folder beside that file, builds a batch from the remaining arguments, splits it and
 * prints the result. In designer mode the script assembly is compiled before anything runs,
 * because designer runs need a loaded assembly for the settings' project. A script split type is
 * validated first, and any messages end the run with exit code 1 before a batch is built.
 */
using CEActBatchSplitting;
using CEActBatchSplitting.Settings;
using CECommon;
using CECommon.Settings;
using CECommon.Structures;
using CEScripting;
using System;
using System.IO;
using System.Linq;
using System.Threading;
using System.Xml;

namespace Example
{
    /// <summary>
    /// The host's part: loads the settings, builds a batch from the arguments, runs the activity
    /// and prints the groups.
    /// Usage: [--designer] &lt;settings.xml&gt; &lt;name:pages[,pages...]&gt;...
    /// </summary>
    class Program
    {
        static int Main(string[] args)
        {
            // The flag is recognised only as the first argument; skipping it leaves args[0] as the
            // settings path in both modes.
            bool designer = args[0] == "--designer";
            args = args.Skip(designer ? 1 : 0).ToArray();

            XmlDocument xml = new XmlDocument();
            xml.Load(args[0]);
            BatchSplittingSettings settings = new BatchSplittingSettings();
            settings.LoadFromXml(xml.DocumentElement, false);

            // For a settings file in folder D, scripts are read from D/Scripting.
            Scripting.SolutionFolder = Path.Combine(Path.GetDirectoryName(Path.GetFullPath(args[0])), "Scripting");
            Scripting.ProjectId = settings.ProjectId;
            Global.ExecutingAssembly = designer ? ExecutingAssembly.Designer : ExecutingAssembly.Automating;
            if (designer)
                Scripting.GetCompilationAssembly(CancellationToken.None).Wait();

            if (settings.BatchSplittingTypeObject is ActivityProcessTypeScript script)
            {
                var results = script.Validate();
                foreach (ValidateResult result in results)
                    Console.WriteLine(result.Message);
                if (results.Any())
                    return 1;
            }

            DocumentProcess batch = new DocumentProcess();
            foreach (string arg in args.Skip(1))
            {
                string[] parts = arg.Split(':');
                // Each argument is name:counts, giving one medium per count, each with a single
                // OCR result of that many empty pages; "Inv:3,2" gives document Inv with media of
                // 3 and 2 pages.
                batch.Attachments.Add(new WorkflowDocument
                {
                    Name = parts[0],
                    Media = parts[1].Split(',').Select(p => new Medium { OcrResults = { new OcrResult { Pages = new string[int.Parse(p)].ToList() } } }).ToList()
                });
            }

            new BatchSplitter(new ConsoleProgress(), 1, CancellationToken.None).Execute(batch, settings, null);

            // A null AttachmentGroups means the batch stayed whole; otherwise the documents have
            // moved into the groups.
            if (batch.AttachmentGroups == null)
                Console.WriteLine("Not split: " + string.Join(", ", batch.Attachments.Select(p => p.Name)));
            else
                for (int i = 0; i < batch.AttachmentGroups.Count; i++)
                    Console.WriteLine("Group " + (i + 1) + ": " + string.Join(", ", batch.AttachmentGroups[i].Select(p => p.Name)));
            return 0;
        }

        /// <summary>Prints each progress message at once.</summary>
        class ConsoleProgress : IProgress<ProgressMessage>
        {
            public void Report(ProgressMessage value)
            {
                Console.WriteLine(value.Type + ": " + value.Message);
            }
        }
    }
}
