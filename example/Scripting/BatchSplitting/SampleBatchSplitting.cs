/*
 * Groups the batch's documents in order, opening a group at the first document and at each name
 * starting with "Cover", then logs the count; Cover1, A, Cover2 gives two groups, and an empty
 * batch gives none.
 */
using CECommon.Structures;
using CEScriptObjects;
using System.Collections.Generic;

/// <summary>Starts a new group at each document whose name begins with "Cover".</summary>
public class SampleBatchSplitting : BatchSplittingScriptBase
{
    public override List<List<SCDocument>> SplitBatch(SCProcess batch)
    {
        List<List<SCDocument>> groups = new List<List<SCDocument>>();
        foreach (SCDocument doc in batch.Documents)
        {
            if (groups.Count == 0 || ((WorkflowDocument)doc.Object).Name.StartsWith("Cover"))
                groups.Add(new List<SCDocument>());
            groups[groups.Count - 1].Add(doc);
        }
        LogInfo("Batch split into " + groups.Count + " groups");
        return groups;
    }
}
