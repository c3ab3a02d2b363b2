// Stand-in for the node editor's model content: ModelData, the base of every model value, and ModelValue.
using System;
using System.Linq;
using System.Runtime.CompilerServices;
using GH_IO.Serialization;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;

[assembly: InternalsVisibleTo("IOComponents")]

namespace Grasshopper.Rhinoceros
{
    /// <summary>The name a model kind shows as its goo type name.</summary>
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Struct)]
    public partial class TypeNameAttribute : Attribute
    {
        public TypeNameAttribute(string name) { Name = name; }
        public string Name { get; }
    }

    /// <summary>The description a model kind shows as its goo type description.</summary>
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Struct)]
    public partial class TypeDescriptionAttribute : Attribute
    {
        public TypeDescriptionAttribute(string description) { Description = description; }
        public string Description { get; }
    }

    /// <summary>
    /// A model value: its settings are held as Attributes; ToAttributes gives an editable copy and the
    /// copy's ToModelData builds a new value. A model value is its own goo.
    /// </summary>
    public abstract partial class ModelData : IGH_Goo
    {
        /// <summary>The settings of a model value, which build a new one.</summary>
        public interface Attributes
        {
            ModelData ToModelData();
        }

        /// <summary>The settings this value holds; null for kinds that hold none.</summary>
        public virtual Attributes Attribs => null;

        public virtual string TypeName =>
            GetType().GetCustomAttributes(typeof(TypeNameAttribute), true).OfType<TypeNameAttribute>().FirstOrDefault()?.Name ?? NameOfKind(GetType());

        /// <summary>"ModelLayer" shows as "Model Layer", "ObjectDisplay" as "Object Display".</summary>
        static string NameOfKind(Type type)
        {
            var name = type.Name;
            var text = new System.Text.StringBuilder();
            for (int i = 0; i < name.Length; i++)
            {
                if (i > 0 && char.IsUpper(name[i]) && !char.IsUpper(name[i - 1])) text.Append(' ');
                text.Append(name[i]);
            }
            return text.ToString();
        }

        /// <summary>The text shown for a single value.</summary>
        public virtual string DisplayName => TypeName;

        public virtual bool IsValid => string.IsNullOrEmpty(IsValidWhyNot);
        public virtual string IsValidWhyNot => string.Empty;

        public virtual IGH_Goo Duplicate() => Attribs?.ToModelData() ?? this;

        protected internal virtual object ScriptVariable() => this;
        object IGH_Goo.ScriptVariable() => ScriptVariable();

        /// <summary>Takes attributes, or a value, of this kind.</summary>
        public virtual bool CastFrom(object source) => false;

        /// <summary>Gives this value, or its attributes, where they are a Q.</summary>
        public virtual bool CastTo<Q>(out Q target)
        {
            if (this is Q self) { target = self; return true; }
            if (Attribs is Q attributes) { target = attributes; return true; }
            target = default;
            return false;
        }

        protected internal virtual bool Write(GH_IWriter writer) { writer.SetString("text", ToString()); return true; }
        protected internal virtual bool Read(GH_IReader reader) => true;
        bool GH_ISerializable.Write(GH_IWriter writer) => Write(writer);
        bool GH_ISerializable.Read(GH_IReader reader) => Read(reader);

        public override string ToString() => DisplayName;
    }

    /// <summary>A model value that is not document content (settings, actions...).</summary>
    public abstract partial class ModelValue : ModelData
    {
    }
}
