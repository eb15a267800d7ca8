// Stand-in for the host's CECommon library (namespace CECommon.Structures): only what this activity calls.
using CECommon.Interfaces;
using System.Collections.Generic;
using System.Linq;

namespace CECommon.Structures
{
    public class WorkflowDocument
    {
        public string Name { get; set; }

        public List<Medium> Media { get; set; } = new List<Medium>();
    }

    public class Medium
    {
        public List<OcrResult> OcrResults { get; set; } = new List<OcrResult>();
    }

    public class OcrResult
    {
        /// <summary>One entry a page.</summary>
        public List<string> Pages { get; set; } = new List<string>();
    }

    public enum ProgressTypes
    {
        Msg,
        Info
    }

    public class ProgressMessage
    {
        public ProgressMessage(string message, int processId, ProgressTypes type)
        {
            Message = message;
            ProcessId = processId;
            Type = type;
        }

        public string Message { get; }

        public int ProcessId { get; }

        public ProgressTypes Type { get; }
    }

    /// <summary>The host's batch: its documents, and the groups a split makes of them.</summary>
    public class DocumentProcess : IDocumentProcess
    {
        public List<WorkflowDocument> Attachments { get; } = new List<WorkflowDocument>();

        /// <summary>Null until a split sets it.</summary>
        public List<List<WorkflowDocument>> AttachmentGroups { get; set; }

        /// <summary>Moves the documents of every group, in order, back to the attachments.</summary>
        public void FlattenDocumentStructure()
        {
            if (AttachmentGroups != null)
                Attachments.AddRange(AttachmentGroups.SelectMany(p => p));
            AttachmentGroups = null;
        }
    }
}
