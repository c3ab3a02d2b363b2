/*
 * A Grasshopper value that carries an optional model action kind: Purge, Pull, Push, Bake, or the
 * boolean-like False and True. Each kind has one shared static instance. `Cast` turns enum values,
 * `GH_Boolean`, `GH_Integer` and `GH_String` inputs into those instances, and `CastTo` turns an
 * instance back into the enum, a boolean or an integer. Serialization goes through the nested
 * `Attributes` struct, which is read and written by the base `ReadValue`/`WriteValue` helpers.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.CompilerServices;
using System.Windows.Forms;
using GH_IO.Serialization;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;
using Rhino;
using Rhino.DocObjects;
using Rhino.FileIO;
using Rhino.Render;
using Grasshopper.Rhinoceros;
using Grasshopper.Rhinoceros.Params;

namespace IOComponents.Rhinoceros.Cache
{
  [TypeName("Model Action")]
  [TypeDescription("An action on the model")]
  public class ModelAction : ModelValue
  {
    /// <summary>
    /// False and True sit at the int extremes, outside the -1..2 range used by the real actions, so
    /// integer casts can tell them apart from Purge, Pull, Push and Bake.
    /// </summary>
    public enum Type
    {
      False = int.MinValue,
      Purge = -1,
      Pull = 0,
      Push = 1,
      Bake = 2,
      True = int.MaxValue,
    }

    /// <summary>
    /// Holds the only state of a `ModelAction`. A null Type is the Default action and displays as
    /// "Default".
    /// </summary>
    private struct Attributes : IGH_ISerializable
    {
      [AllowNull] public Type? Type;

      public override string ToString()
      {
        return Type?.ToString() ?? "Default";
      }

      bool IGH_ISerializable.Read(GH_IReader reader)
      {
        ModelData.Read(reader, "Type", out Type);
        return true;
      }

      bool IGH_ISerializable.Write(GH_IWriter writer)
      {
        ModelData.Write(writer, "Type", ref Type);
        return true;
      }
    }

    /// <summary>
    /// Struct field passed by ref to `ReadValue`/`WriteValue`, so deserialization fills it in
    /// place.
    /// </summary>
    private Attributes _Attributes;

    /// <summary>
    /// Default has no Type, so `CastTo` on it skips every enum, boolean and integer branch and
    /// defers to the base class.
    /// </summary>
    public static readonly ModelAction Default = new ModelAction();

    public static readonly ModelAction False = new ModelAction(new Attributes { Type = Type.False });

    public static readonly ModelAction True = new ModelAction(new Attributes { Type = Type.True });

    public static readonly ModelAction Purge = new ModelAction(new Attributes { Type = Type.Purge });

    public static readonly ModelAction Pull = new ModelAction(new Attributes { Type = Type.Pull });

    public static readonly ModelAction Push = new ModelAction(new Attributes { Type = Type.Push });

    public static readonly ModelAction Bake = new ModelAction(new Attributes { Type = Type.Bake });

    public ModelAction()
    {
    }

    /// <summary>
    /// Used only by the static instances and by `Cast` when it is given an `Attributes` value.
    /// </summary>
    private ModelAction(Attributes attributes)
    {
      _Attributes = attributes;
    }

    /// <summary>
    /// Gets display (user-friendly) name to use when value is singlular.
    /// </summary>
    public override string DisplayName => _Attributes.ToString();

    protected internal override object ScriptVariable()
    {
      return this;
    }

    /// <summary>
    /// Casts the source to a <see cref="ModelAction"/>.
    /// </summary>
    [return: NotNullIfNotNull(nameof(source))]
    public static new ModelAction? Cast(object source)
    {
      // Enum input maps to the shared instances. Any other numeric value, for example (Type)5,
      // matches no arm and yields null.
      if (source is Type type)
      {
        return (type switch
        {
          Type.Purge => Purge,
          Type.False => False,
          Type.Pull => Pull,
          Type.Push => Push,
          Type.Bake => Bake,
          Type.True => True,
          _ => null,
        })!;
      }

      if (source is Attributes attributes)
      {
        return new ModelAction(attributes);
      }

      // A true boolean becomes the True instance and a false one the False instance, not Push or
      // Pull.
      if (source is GH_Boolean booleanValue)
      {
        return Cast(booleanValue.Value ? Type.True : Type.False);
      }

      if (source is GH_Integer integerValue)
      {
        // The integer is reinterpreted as the enum. For example, 0 gives Pull, 2 gives Bake and 3
        // gives null.
        return Cast((Type) integerValue.Value);
      }

      if (source is GH_String stringValue)
      {
        // Parses by enum member name, and also accepts numeric text, so "Bake" or "2" both give
        // Bake. It reuses the `type` variable declared by the pattern above.
        if (Enum.TryParse(stringValue.Value, out type))
        {
          return Cast(type);
        }
      }

      // Null and unsupported types end here, which matches the `NotNullIfNotNull` contract only
      // for null input.
      return null;
    }

    #region Conversion

    /// <summary>
    /// Allows to cast the item into the datatype the input needs.
    /// </summary>
    public override bool CastTo<T>(out T target)
    {
      // Only a set Type can convert, and the Type branch is checked before the boolean and integer
      // branches.
      if (_Attributes.Type is Type type)
      {
        if (typeof(T).IsAssignableFrom(typeof(Type)))
        {
          target = (T) (object) type;
          return true;
        }

        if (typeof(T).IsAssignableFrom(typeof(GH_Boolean)))
        {
          // False and Pull read as false. Purge, Push, Bake and True all read as true.
          bool value = _Attributes.Type != Type.False && _Attributes.Type != Type.Pull;
          target = (T) (object) new GH_Boolean(value);
          return true;
        }

        if (typeof(T).IsAssignableFrom(typeof(GH_Integer)))
        {
          // Uses the raw enum value, so True gives int.MaxValue and Purge gives -1.
          target = (T) (object) new GH_Integer((int) _Attributes.Type);
          return true;
        }
      }

      return base.CastTo(out target);
    }

    #endregion

    #region IO

    protected internal override bool Write(GH_IWriter writer)
    {
      return WriteValue(writer, ref _Attributes);
    }

    protected internal override bool Read(GH_IReader reader)
    {
      return ReadValue(reader, ref _Attributes);
    }

    #endregion
  }
}
