// Stand-in for the node editor's goo of lights (GH_Light) and of display materials (GH_Material).
using System;
using System.Drawing;
using Rhino.Display;
using Rhino.DocObjects;
using Rhino.Geometry;
using Rhino.Render;

namespace Grasshopper.Kernel.Types
{
    public partial class GH_Light : GH_GeometricGoo<Light>
    {
        public GH_Light() { }
        public GH_Light(Light light) : base(light) { }

        public override string TypeName => "Light";
        public override IGH_GeometricGoo DuplicateGeometry() => new GH_Light((Light)m_value?.Duplicate()) { ReferenceID = ReferenceID };

        public override bool CastFrom(object source)
        {
            if (source is IGH_Goo goo) source = goo.ScriptVariable();
            if (source is LightObject obj) source = obj.LightGeometry;
            if (!(source is Light light)) return false;
            m_value = (Light)light.Duplicate();
            return true;
        }

        /// <summary>Adds the light to the document's lights.</summary>
        public override bool BakeGeometry(Rhino.RhinoDoc doc, ObjectAttributes att, out Guid obj_guid)
        {
            var index = m_value is null ? -1 : doc.Lights.Add(m_value, att);
            obj_guid = index < 0 ? Guid.Empty : doc.Lights[index].Id;
            return index >= 0;
        }
    }

    /// <summary>A material for display: a shader made from a colour, or render content.</summary>
    public partial class GH_Material : GH_Goo<RenderMaterial>
    {
        public enum MaterialType { Shader, XmlRenderMaterial }

        public GH_Material() { }
        public GH_Material(RenderMaterial material) : base(material) { Type = MaterialType.XmlRenderMaterial; }

        public MaterialType Type { get; private set; }

        static RenderMaterial Shader(Color diffuse)
        {
            var material = (RenderMaterial)RenderContentType.NewContentFromTypeId(ContentUuids.BasicMaterialType);
            material.Fields.Set("diffuse", new Color4f(diffuse));
            return material;
        }

        /// <summary>The render material closest to this one: a copy of the content, or a basic material of the shader's colour.</summary>
        public RenderMaterial MaterialBestGuess() => (RenderMaterial)m_value?.MakeCopy();

        public override string TypeName => "Shader";
        public override IGH_Goo Duplicate() => new GH_Material { m_value = (RenderMaterial)m_value?.MakeCopy(), Type = Type };

        public override bool CastFrom(object source)
        {
            if (source is IGH_Goo goo && !(source is GH_Material)) source = goo.ScriptVariable();
            switch (source)
            {
                case GH_Material other: m_value = other.m_value; Type = other.Type; return true;
                case RenderMaterial material: m_value = material; Type = MaterialType.XmlRenderMaterial; return true;
                default:
                    if (!GH_Convert.TryConvert(source, out Color colour)) return false;
                    m_value = Shader(colour); Type = MaterialType.Shader;
                    return true;
            }
        }

        public override string ToString()
        {
            var diffuse = m_value != null && m_value.Fields.TryGetValue("diffuse", out Color4f c) ? $" (diffuse {new GH_Colour(c.AsSystemColor())})" : "";
            return Type == MaterialType.Shader ? $"Shader{diffuse}" : $"{m_value}{diffuse}";
        }
    }
}
