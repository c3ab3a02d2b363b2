// Stand-in for the node editor's standard parameters.
using System;
using System.Collections.Generic;
using Grasshopper.Kernel.Types;

namespace Grasshopper.Kernel.Parameters
{
    public abstract partial class GH_StandardParam<T> : GH_PersistentParam<T> where T : class, IGH_Goo
    {
        /// <summary>
        /// Every parameter here lands in the Params, Primitive subcategory, unlike Grasshopper,
        /// where geometry parameters such as point, curve and brep sit under Geometry.
        /// </summary>
        protected GH_StandardParam(string name, string nickname, string description)
            : base(name, nickname, description, "Params", "Primitive") { }
        /// <summary>
        /// The ID is the 16-byte MD5 hash of the type's full name, so it is stable from run to run
        /// and differs per type, unlike Grasshopper, where each parameter carries its own fixed ID
        /// that does not come from its name.
        /// </summary>
        public override Guid ComponentGuid => new Guid(System.Security.Cryptography.MD5.Create().ComputeHash(System.Text.Encoding.UTF8.GetBytes(GetType().FullName)));
    }

    public partial class Param_String : GH_StandardParam<GH_String> { public Param_String() : base("Text", "Txt", "Contains a collection of text fragments") { } }
    public partial class Param_Boolean : GH_StandardParam<GH_Boolean> { public Param_Boolean() : base("Boolean", "Bool", "Contains a collection of boolean values") { } }
    public partial class Param_Colour : GH_StandardParam<GH_Colour> { public Param_Colour() : base("Colour", "Col", "Contains a collection of colours") { } }
    public partial class Param_Guid : GH_StandardParam<GH_Guid> { public Param_Guid() : base("Guid", "ID", "Contains a collection of Guids") { } }
    public partial class Param_Time : GH_StandardParam<GH_Time> { public Param_Time() : base("Time", "Time", "Contains a collection of times") { } }
    public partial class Param_Interval : GH_StandardParam<GH_Interval> { public Param_Interval() : base("Domain", "Dom", "Contains a collection of numeric domains") { } }
    public partial class Param_Point : GH_StandardParam<GH_Point> { public Param_Point() : base("Point", "Pt", "Contains a collection of points") { } }
    public partial class Param_Vector : GH_StandardParam<GH_Vector> { public Param_Vector() : base("Vector", "Vec", "Contains a collection of vectors") { } }
    public partial class Param_Plane : GH_StandardParam<GH_Plane> { public Param_Plane() : base("Plane", "Pln", "Contains a collection of planes") { } }
    public partial class Param_Line : GH_StandardParam<GH_Line> { public Param_Line() : base("Line", "Ln", "Contains a collection of lines") { } }
    public partial class Param_Arc : GH_StandardParam<GH_Arc> { public Param_Arc() : base("Arc", "Arc", "Contains a collection of arcs") { } }
    public partial class Param_Surface : GH_StandardParam<GH_Surface> { public Param_Surface() : base("Surface", "Srf", "Contains a collection of surfaces") { } }
    public partial class Param_Brep : GH_StandardParam<GH_Brep> { public Param_Brep() : base("Brep", "Brep", "Contains a collection of breps") { } }
    public partial class Param_Transform : GH_StandardParam<GH_Transform> { public Param_Transform() : base("Transform", "X", "Contains a collection of transformations") { } }

    public partial class Param_Curve : GH_StandardParam<GH_Curve>
    {
        public Param_Curve() : base("Curve", "Crv", "Contains a collection of curves") { }
        /// <summary>Curves are reparameterised to the domain 0 to 1 as they are collected.</summary>
        public bool? Reparameterize { get; set; }
    }

    public partial class Param_Number : GH_StandardParam<GH_Number>
    {
        public Param_Number() : base("Number", "Num", "Contains a collection of floating point numbers") { }
        public bool AngleParameter { get; set; }
        public bool UseDegrees { get; set; }
    }

    public partial class Param_Integer : GH_StandardParam<GH_Integer>
    {
        readonly List<KeyValuePair<string, int>> namedValues = new List<KeyValuePair<string, int>>();
        public Param_Integer() : base("Integer", "Int", "Contains a collection of integer numbers") { }
        public IReadOnlyList<KeyValuePair<string, int>> NamedValues => namedValues;
        public void AddNamedValue(string name, int value) => namedValues.Add(new KeyValuePair<string, int>(name, value));
        public void ClearNamedValues() => namedValues.Clear();
    }

    public partial class Param_FilePath : GH_StandardParam<GH_String>
    {
        public Param_FilePath() : base("File Path", "File", "Contains a collection of file paths") { }
        public string FileFilter { get; set; }
        public bool ExpireOnFileEvent { get; set; }
    }

    /// <summary>Takes any data; values with no wrapper of their own are wrapped.</summary>
    public partial class Param_GenericObject : GH_StandardParam<IGH_Goo>
    {
        public Param_GenericObject() : base("Generic Data", "Data", "Contains a collection of generic data") { }
        protected override IGH_Goo InstantiateT() => new GH_ObjectWrapper();
        protected override IGH_Goo PreferredCast(object data) => data is IGH_Goo ? null : GH_Convert.ToGoo(data);
    }

    public partial class Param_Geometry : GH_StandardParam<IGH_GeometricGoo>
    {
        public Param_Geometry() : base("Geometry", "Geo", "Contains a collection of generic geometry") { }
        protected override IGH_GeometricGoo InstantiateT() => null;
        protected override IGH_GeometricGoo PreferredCast(object data) => GH_Convert.ToGeometricGoo(data);
    }
}
