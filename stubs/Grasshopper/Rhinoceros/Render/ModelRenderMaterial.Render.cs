// Stand-in for the node editor's model content: a render material's render content.
using Grasshopper.Kernel.Types;
using Rhino.Render;

namespace Grasshopper.Rhinoceros.Render
{
    public partial class ModelRenderMaterial
    {
        public new partial class Attributes
        {
            public RenderMaterial RenderMaterial { get; set; }
        }

        public ModelRenderMaterial(RenderMaterial material)
            : this(new Attributes { Id = material.Id, Name = material.Name, Notes = material.Notes, Tags = material.Tags, RenderMaterial = material }) { }

        public static explicit operator ModelRenderMaterial(RenderMaterial material) => material is null ? null : new ModelRenderMaterial(material);

        public RenderMaterial RenderMaterial => ((Attributes)Content).RenderMaterial;

        /// <summary>Also gives its render content as a display material.</summary>
        public override bool CastTo<Q>(out Q target)
        {
            if (typeof(Q) == typeof(GH_Material) && RenderMaterial != null) { target = (Q)(object)new GH_Material(RenderMaterial); return true; }
            return base.CastTo(out target);
        }
    }
}
