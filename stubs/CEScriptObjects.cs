// Stand-in for the host's CEScriptObjects library (namespace CEScriptObjects): only what this activity and its scripts call.
using CECommon.Interfaces;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

namespace CEScriptObjects
{
    public class SCDocument
    {
        /// <summary>The workflow document this script document stands for.</summary>
        public object Object { get; set; }
    }

    public class SCProcess
    {
        public List<SCDocument> Documents { get; set; } = new List<SCDocument>();

        /// <summary>One script document per attachment, in order.</summary>
        public void Initialize(IDocumentProcess docProcess)
        {
            Documents = docProcess.Attachments.Select(p => new SCDocument { Object = p }).ToList();
        }
    }

    /// <summary>The base class of users' batch splitting scripts.</summary>
    public abstract class BatchSplittingScriptBase
    {
        public Action<string> LogInfo { get; set; }

        public Action<string> LogMsg { get; set; }

        public CancellationToken CancellationToken { get; set; }

        public SCProcess Batch { get; set; }

        public abstract List<List<SCDocument>> SplitBatch(SCProcess batch);
    }
}
