// Stand-in for the CAD host's SDK: namespaces the plug-in imports but takes nothing from yet.
namespace Rhino.UI.Gumball { internal static class NamespaceHolder { } }
namespace Rhino.DocObjects.Custom { internal static class NamespaceHolder { } }
