// Stand-in for the node editor's model content: ModelUnitSystem, a unit system, fixed or a document's own.
using System;
using System.Globalization;
using Rhino;
using Rhino.DocObjects;

namespace Grasshopper.Rhinoceros
{
    /// <summary>
    /// A unit system: fixed units (millimetres, feet...), custom units (a factor of other units),
    /// pixels, or a document's model or page units, resolved against a document when one is given.
    /// </summary>
    public partial class ModelUnitSystem : ModelValue<ModelUnitSystem.Value>
    {
        public partial struct Value : ModelData.Attributes
        {
            public Value(UnitSystem unitSystem, string name) : this()
            {
                UnitSystem = unitSystem;
                Name = name;
            }

            /// <summary>Custom units: factor times the given units.</summary>
            public Value(ModelUnitSystem units, string name, double factor) : this()
            {
                UnitSystem = UnitSystem.CustomUnits;
                Name = name;
                CustomMetersPerUnit = (units?.MetersPerUnit ?? 1.0) * factor;
            }

            public UnitSystem UnitSystem { get; private set; }
            public string Name { get; private set; }
            public double? CustomMetersPerUnit { get; private set; }
            /// <summary>None for fixed units; the space whose document units these are otherwise.</summary>
            public ActiveSpace Space { get; private set; }
            public bool IsPixels { get; private set; }

            public static Value ModelUnits => new Value { Space = ActiveSpace.ModelSpace };
            public static Value PageUnits => new Value { Space = ActiveSpace.PageSpace };
            public static Value DocumentUnits => ModelUnits;
            public static Value Pixels => new Value { IsPixels = true };

            /// <summary>The document's units of a space, as fixed units; the space is kept.</summary>
            internal static Value Of(ActiveSpace space, RhinoDoc doc) => new Value
            {
                Space = space,
                UnitSystem = doc is null ? UnitSystem.None : space == ActiveSpace.PageSpace ? doc.PageUnitSystem : doc.ModelUnitSystem,
            };

            public double MetersPerUnit => CustomMetersPerUnit ?? (UnitSystem == UnitSystem.None || UnitSystem == UnitSystem.Unset ? 1.0 : RhinoMath.UnitScale(UnitSystem, UnitSystem.Meters));

            /// <summary>Sets a document's units of a space to these units, scaling its content when asked.</summary>
            public void AdjustDocumentUnitSystem(RhinoDoc doc, ActiveSpace space, bool scale)
            {
                if (doc is null || IsPixels || UnitSystem == UnitSystem.None || UnitSystem == UnitSystem.Unset || UnitSystem == UnitSystem.CustomUnits) return;
                if (space == ActiveSpace.PageSpace) doc.AdjustPageUnitSystem(UnitSystem, scale);
                else doc.AdjustModelUnitSystem(UnitSystem, scale);
            }

            public ModelData ToModelData() => new ModelUnitSystem(this);

            public static implicit operator ModelUnitSystem(Value value) => new ModelUnitSystem(value);

            public override string ToString()
            {
                if (IsPixels) return "Pixels";
                if (!string.IsNullOrEmpty(Name)) return Name;
                var space = Space == ActiveSpace.ModelSpace ? "Model Units" : Space == ActiveSpace.PageSpace ? "Page Units" : null;
                if (space != null) return UnitSystem == UnitSystem.None ? space : $"{space} ({UnitSystem})";
                return CustomMetersPerUnit is double m ? $"{UnitSystem} ({m.ToString(CultureInfo.InvariantCulture)} m)" : UnitSystem.ToString();
            }
        }

        public ModelUnitSystem() { }
        public ModelUnitSystem(Value value) : base(value) { }
        /// <summary>The units a document uses in a space.</summary>
        public ModelUnitSystem(ActiveSpace space, RhinoDoc doc) : base(Value.Of(space, doc)) { }

        public ActiveSpace ActiveSpace => values.Space;
        public UnitSystem UnitSystem => values.UnitSystem;
        public double MetersPerUnit => values.MetersPerUnit;

        public static explicit operator Value(ModelUnitSystem units) => units.values;

        /// <summary>Gives another document the units one document uses in a space, without scaling.</summary>
        public static void Copy(RhinoDoc source, RhinoDoc target, ActiveSpace space)
        {
            if (source is null || target is null) return;
            if (space == ActiveSpace.PageSpace) target.AdjustPageUnitSystem(source.PageUnitSystem, false);
            else target.AdjustModelUnitSystem(source.ModelUnitSystem, false);
        }

        /// <summary>Also takes a unit system, its number, or its name (or "mm", "cm", "m", "in", "ft"...).</summary>
        public override bool CastFrom(object source)
        {
            if (base.CastFrom(source)) return true;
            if (source is Kernel.Types.IGH_Goo goo) source = goo.ScriptVariable();
            switch (source)
            {
                case UnitSystem units: values = new Value(units, null); return true;
                case int number when Enum.IsDefined(typeof(UnitSystem), (byte)number): values = new Value((UnitSystem)number, null); return true;
                case string text when TryParse(text.Trim(), out var parsed): values = parsed; return true;
                default: return false;
            }
        }

        static bool TryParse(string text, out Value value)
        {
            value = default;
            switch (text.ToLowerInvariant())
            {
                case "model": case "model units": value = Value.ModelUnits; return true;
                case "page": case "page units": value = Value.PageUnits; return true;
                case "pixels": value = Value.Pixels; return true;
                case "mm": value = new Value(UnitSystem.Millimeters, null); return true;
                case "cm": value = new Value(UnitSystem.Centimeters, null); return true;
                case "m": value = new Value(UnitSystem.Meters, null); return true;
                case "km": value = new Value(UnitSystem.Kilometers, null); return true;
                case "in": value = new Value(UnitSystem.Inches, null); return true;
                case "ft": value = new Value(UnitSystem.Feet, null); return true;
            }
            if (Enum.TryParse(text, true, out UnitSystem units) && !int.TryParse(text, out _)) { value = new Value(units, null); return true; }
            if (int.TryParse(text, out var number) && Enum.IsDefined(typeof(UnitSystem), (byte)number)) { value = new Value((UnitSystem)number, null); return true; }
            return false;
        }

        public override bool CastTo<Q>(out Q target)
        {
            if (typeof(Q) == typeof(UnitSystem)) { target = (Q)(object)values.UnitSystem; return true; }
            return base.CastTo(out target);
        }

        public override string DisplayName => values.ToString();
    }
}
