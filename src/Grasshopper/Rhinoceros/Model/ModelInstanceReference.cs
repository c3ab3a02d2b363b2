/*
 * Wraps a GH_InstanceReference, set once at construction, and exposes its instance definition as a
 * ModelInstanceDefinition.
 */
using Grasshopper.Kernel.Types;
using Rhino.DocObjects;

namespace Grasshopper.Rhinoceros.Model
{
  internal class ModelInstanceReference
  {
    readonly GH_InstanceReference Value;

    public ModelInstanceReference(GH_InstanceReference value)
    {
      Value = value;
    }

    public ModelInstanceDefinition Definition => Value.InstanceDefinition;
  }
}
