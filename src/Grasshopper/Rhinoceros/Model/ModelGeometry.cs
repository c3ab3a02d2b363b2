/*
 * Wraps geometric goo so it can be compared with plain Rhino values. Equals unwraps the goo's
 * script value and matches points, lines, arcs or circles directly, and any other geometry through
 * ModelContentEnabler.GeometryEquals.
 */
using Grasshopper.Kernel.Types;
using Grasshopper.Rhinoceros.Model;
using Rhino.Geometry;
using System;

namespace Grasshopper.Rhinoceros.Model
{
  internal class ModelGeometry
  {
    readonly IGH_GeometricGoo Value;

    public ModelGeometry(IGH_GeometricGoo value)
    {
      Value = value;
    }

    public bool IsValid => Value?.IsValid == true;
    /// <summary>
    /// Hashes only the wrapped runtime type, so wrappers of the same goo type share a hash code.
    /// </summary>
    public override int GetHashCode()
    {
      return Value.GetType().GetHashCode();
    }
    public override bool Equals(object obj)
    {
      switch (Value?.ScriptVariable())
      {
        case Point3d value:
          return value.Equals(obj);

        case LineCurve source:
          return obj is Line other && source.Line.Equals(other);

        case ArcCurve source:
          if (obj is Arc arc && source.Arc.Equals(arc))
            return true;
          // An ArcCurve also equals a Circle when its arc is a full circle with exactly the same
          // centre and radius.
          return obj is Circle circle && source.Arc.IsCircle && source.Arc.Center.Equals(circle.Center) && source.Arc.Radius.Equals(circle.Radius);

        case GeometryBase value:
          return ModelObject.ModelContentEnabler.GeometryEquals(value, obj as GeometryBase);

        default:
          return false;
      }
    }
  }
}
