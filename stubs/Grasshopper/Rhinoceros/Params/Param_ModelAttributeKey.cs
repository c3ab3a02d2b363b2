// Stand-in for the node editor's model content parameters: Param_ModelAttributeKey, the key of a content attribute.
using System;
using Grasshopper.Kernel.Parameters;
using Grasshopper.Kernel.Types;

namespace Grasshopper.Rhinoceros.Params
{
    /// <summary>
    /// Attribute keys as text ("Name", "Layer.Name", "UserText[\"key\"]"); BaseProperty is where a
    /// picked key starts and BaseDataTypes the kinds of content the keys are offered for.
    /// </summary>
    public partial class Param_ModelAttributeKey : GH_StandardParam<GH_String>
    {
        public Param_ModelAttributeKey() : base("Attribute Key", "Key", "Contains a collection of content attribute keys") { }

        public string BaseProperty { get; set; }
        public Type[] BaseDataTypes { get; set; }
    }
}
