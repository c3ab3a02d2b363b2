// Stand-in for the node editor's model content: the document content a value refers to.
using System;
using System.Collections.Generic;
using Rhino;

namespace Grasshopper.Rhinoceros
{
    public readonly partial struct ModelContentId
    {
        /// <summary>The serial number of the document holding the content; 0 for none.</summary>
        public uint ContainerId => Document?.RuntimeSerialNumber ?? 0;
    }

    public abstract partial class ModelContent
    {
        /// <summary>Adds the document content this value stands for: the one it refers to, else what the open documents hold under its id.</summary>
        public virtual void GetReferences(HashSet<ModelContentId> references)
        {
            if (Content.RuntimeId is ModelContentId runtime) { references.Add(runtime); return; }
            if (!(Id is Guid id)) return;
            foreach (var doc in RhinoDoc.OpenDocuments())
                if (doc.Manifest.FindId(id) != null) references.Add(new ModelContentId(doc, id));
        }
    }
}
