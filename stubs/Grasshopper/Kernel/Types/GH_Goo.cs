// Stand-in for the node editor's data wrappers ("goo"): the base types and the plain value types.
using System;
using System.Drawing;
using System.Globalization;
using GH_IO.Serialization;

namespace Grasshopper.Kernel.Types
{
    public interface IGH_Goo : GH_ISerializable
    {
        bool IsValid { get; }
        string IsValidWhyNot { get; }
        string TypeName { get; }
        IGH_Goo Duplicate();
        object ScriptVariable();
        bool CastFrom(object source);
        bool CastTo<Q>(out Q target);
        string ToString();
    }

    public abstract partial class GH_Goo<T> : IGH_Goo
    {
        public T m_value;

        protected GH_Goo() { }
        protected GH_Goo(T value) { m_value = value; }

        public virtual T Value { get => m_value; set => m_value = value; }
        public virtual bool IsValid => m_value != null;
        public virtual string IsValidWhyNot => IsValid ? string.Empty : $"{TypeName} is not valid";
        public abstract string TypeName { get; }
        public abstract IGH_Goo Duplicate();
        public virtual object ScriptVariable() => m_value;
        public override string ToString() => m_value == null ? "<null>" : Convert.ToString(m_value, CultureInfo.InvariantCulture);

        /// <summary>Takes a value of T, or the value of another goo holding a T; the kinds add their own conversions.</summary>
        public virtual bool CastFrom(object source)
        {
            if (source is IGH_Goo goo && !(source is T)) source = goo.ScriptVariable();
            if (source is T value) { m_value = value; return true; }
            return false;
        }

        /// <summary>Gives the value itself where it is a Q, this goo where it is a Q, or the value through GH_Convert.</summary>
        public virtual bool CastTo<Q>(out Q target)
        {
            if (m_value is Q value) { target = value; return true; }
            if (this is Q self) { target = self; return true; }
            if (GH_Convert.TryConvert(m_value, out target)) return true;
            target = default;
            return false;
        }

        public virtual bool Write(GH_IWriter writer) { writer.SetString("text", ToString()); return true; }
        public virtual bool Read(GH_IReader reader) => CastFrom(reader.GetString("text"));
    }

    public partial class GH_String : GH_Goo<string>
    {
        public GH_String() { }
        public GH_String(string value) : base(value) { }
        public override string TypeName => "Text";
        public override IGH_Goo Duplicate() => new GH_String(m_value);
        public override string ToString() => m_value ?? string.Empty;
        public override bool CastFrom(object source)
        {
            if (source is IGH_Goo goo) source = goo.ScriptVariable();
            if (source == null) return false;
            m_value = source is IFormattable f ? f.ToString(null, CultureInfo.InvariantCulture) : source.ToString();
            return true;
        }
    }

    public partial class GH_Number : GH_Goo<double>
    {
        public GH_Number() { }
        public GH_Number(double value) : base(value) { }
        public override bool IsValid => !double.IsNaN(m_value);
        public override string TypeName => "Number";
        public override IGH_Goo Duplicate() => new GH_Number(m_value);
        public override string ToString() => m_value.ToString(CultureInfo.InvariantCulture);
        public override bool CastFrom(object source) => GH_Convert.TryConvert(source, out m_value);
    }

    public partial class GH_Integer : GH_Goo<int>
    {
        public GH_Integer() { }
        public GH_Integer(int value) : base(value) { }
        public override bool IsValid => true;
        public override string TypeName => "Integer";
        public override IGH_Goo Duplicate() => new GH_Integer(m_value);
        public override bool CastFrom(object source) => GH_Convert.TryConvert(source, out m_value);
    }

    public partial class GH_Boolean : GH_Goo<bool>
    {
        public GH_Boolean() { }
        public GH_Boolean(bool value) : base(value) { }
        public override bool IsValid => true;
        public override string TypeName => "Boolean";
        public override IGH_Goo Duplicate() => new GH_Boolean(m_value);
        public override string ToString() => m_value ? "True" : "False";
        public override bool CastFrom(object source) => GH_Convert.TryConvert(source, out m_value);
    }

    public partial class GH_Colour : GH_Goo<Color>
    {
        public GH_Colour() { }
        public GH_Colour(Color value) : base(value) { }
        public override bool IsValid => true;
        public override string TypeName => "Colour";
        public override IGH_Goo Duplicate() => new GH_Colour(m_value);
        public override string ToString() => m_value.A == 255 ? $"{m_value.R},{m_value.G},{m_value.B}" : $"{m_value.A},{m_value.R},{m_value.G},{m_value.B}";
        public override bool CastFrom(object source) => GH_Convert.TryConvert(source, out m_value);
    }

    public partial class GH_Guid : GH_Goo<Guid>
    {
        public GH_Guid() { }
        public GH_Guid(Guid value) : base(value) { }
        public override bool IsValid => true;
        public override string TypeName => "Guid";
        public override IGH_Goo Duplicate() => new GH_Guid(m_value);
        public override bool CastFrom(object source) => GH_Convert.TryConvert(source, out m_value);
    }

    public partial class GH_Time : GH_Goo<DateTime>
    {
        public GH_Time() { }
        public GH_Time(DateTime value) : base(value) { }
        public override bool IsValid => true;
        public override string TypeName => "Time";
        public override IGH_Goo Duplicate() => new GH_Time(m_value);
        public override string ToString() => m_value.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture);
        public override bool CastFrom(object source) => GH_Convert.TryConvert(source, out m_value);
    }

    /// <summary>Holds any object the other kinds do not take.</summary>
    public partial class GH_ObjectWrapper : GH_Goo<object>
    {
        public GH_ObjectWrapper() { }
        public GH_ObjectWrapper(object value) : base(value) { }
        public override string TypeName => m_value?.GetType().Name ?? "Object";
        public override IGH_Goo Duplicate() => new GH_ObjectWrapper(m_value);
        public override bool CastFrom(object source)
        {
            m_value = source is IGH_Goo goo ? goo.ScriptVariable() : source;
            return true;
        }
    }
}
