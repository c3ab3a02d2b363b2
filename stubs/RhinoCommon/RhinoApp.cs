namespace Rhino { public static class RhinoApp { } }
