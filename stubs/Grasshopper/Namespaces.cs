// Stand-in for the node editor's SDK: namespaces the plug-in imports without using anything of them.
namespace Grasshopper.Kernel.Parameters.Hints { internal static class NamespacePlaceholder { } }
namespace Grasshopper.UI { internal static class NamespacePlaceholder { } }
