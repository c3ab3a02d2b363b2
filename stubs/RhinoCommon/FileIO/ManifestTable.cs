// Stand-in for the CAD host's SDK: the document's manifest, every table entry of every kind.
using System;
using System.Collections.Generic;
using System.Linq;
using Rhino.DocObjects;

namespace Rhino.FileIO
{
    public partial class ManifestTable
    {
        readonly RhinoDoc document;

        internal ManifestTable(RhinoDoc document) { this.document = document; }

        // Live layers, linetypes, materials, groups, block definitions and model objects.
        public IEnumerable<ModelComponent> ComponentEnumerable()
        {
            IEnumerable<ModelComponent> all = document.Layers.Cast<ModelComponent>()
                .Concat(document.Linetypes)
                .Concat(document.Materials)
                .Concat(document.Groups)
                .Concat(document.InstanceDefinitions)
                .Concat(document.Objects.All.Where(x => !x.IsInstanceDefinitionGeometry));
            return all.Where(x => !x.IsDeleted).ToList();
        }

        public ModelComponent FindId(Guid id) => ComponentEnumerable().FirstOrDefault(x => x.Id == id);
    }
}
