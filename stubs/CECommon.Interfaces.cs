// Stand-in for the host's CECommon library (namespace CECommon.Interfaces): only what this activity calls.
using CECommon.Settings;
using CECommon.Structures;
using System.Collections.Generic;

namespace CECommon.Interfaces
{
    public interface IActivity
    {
        bool Execute(IDocumentProcess docProcess, SettingsProfile baseSettings, IFieldPopulator pop);
    }

    public interface IFieldPopulator
    {
    }

    public interface ISettingsObject
    {
    }

    public interface IDocumentProcess
    {
        List<WorkflowDocument> Attachments { get; }

        List<List<WorkflowDocument>> AttachmentGroups { get; set; }

        void FlattenDocumentStructure();
    }
}
