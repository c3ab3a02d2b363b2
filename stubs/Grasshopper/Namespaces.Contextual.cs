// Stand-in for the node editor's SDK: namespaces the contextual inputs import but take nothing from.
namespace Grasshopper.GUI.Gradient { internal static class NamespaceHolder { } }
namespace Grasshopper.GUI.Base { internal static class NamespaceHolder { } }
namespace Grasshopper.Kernel.Undo.Actions { internal static class NamespaceHolder { } }
namespace Grasshopper.Plugin { internal static class NamespaceHolder { } }
