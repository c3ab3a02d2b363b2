// Stand-in for the node editor's parameters: where a parameter's data comes from, and a new parameter like one.
using System;
using System.Reflection;

namespace Grasshopper.Kernel
{
    public enum GH_ParamData { unknown, @void, local, remote }

    public partial interface IGH_Param
    {
        /// <summary>remote with sources, local with data of its own, else void.</summary>
        GH_ParamData DataType { get; }
    }

    public abstract partial class GH_Param<T>
    {
        public virtual GH_ParamData DataType => SourceCount > 0 ? GH_ParamData.remote : GH_ParamData.@void;
    }

    public abstract partial class GH_PersistentParam<T>
    {
        public override GH_ParamData DataType => SourceCount > 0 ? GH_ParamData.remote : PersistentDataCount > 0 ? GH_ParamData.local : GH_ParamData.@void;
    }

    public static partial class GH_ParamExtensions
    {
        /// <summary>A new parameter of the same kind with the same names, flags, settings and data of its own.</summary>
        public static IGH_Param CreateTwin(this IGH_Param param)
        {
            var twin = (IGH_Param)Activator.CreateInstance(param.GetType());
            foreach (var property in param.GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance))
                if (property.CanRead && property.GetSetMethod() != null && property.GetIndexParameters().Length == 0 && property.Name != nameof(IGH_Param.Attributes))
                    property.SetValue(twin, property.GetValue(param));
            if (param is Parameters.Param_Integer integer)
                foreach (var named in integer.NamedValues) ((Parameters.Param_Integer)twin).AddNamedValue(named.Key, named.Value);
            var persistent = param.GetType().GetProperty("PersistentData");
            if (persistent != null) ((dynamic)twin).SetPersistentData((dynamic)persistent.GetValue(param));
            return twin;
        }
    }
}
