namespace Grasshopper { public static class Instances { } }
