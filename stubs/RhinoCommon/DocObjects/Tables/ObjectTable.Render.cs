// Stand-in for the CAD host's SDK: lights are objects of the object table too (enumerations leave them out unless asked).
using System;

namespace Rhino.DocObjects.Tables
{
    public partial class ObjectTable
    {
        internal Guid AddLight(LightObject light, ObjectAttributes attributes) => AddObject(light, attributes);
    }
}
