// Stand-in for the CAD host's geometry SDK: a numeric interval (Rhino.Geometry.Interval).
using System;

namespace Rhino.Geometry;

public partial struct Interval : IEquatable<Interval>
{
    public Interval(double t0, double t1) { T0 = t0; T1 = t1; }

    public double T0 { get; set; }
    public double T1 { get; set; }

    public static Interval Unset => new Interval(RhinoMath.UnsetValue, RhinoMath.UnsetValue);

    public double Min => Math.Min(T0, T1);
    public double Max => Math.Max(T0, T1);
    public double Mid => 0.5 * (T0 + T1);
    public double Length => T1 - T0;
    public bool IsValid => RhinoMath.IsValidDouble(T0) && RhinoMath.IsValidDouble(T1);
    public bool IsIncreasing => IsValid && T0 < T1;

    /// <summary>Parameter at a normalized position (0 = T0, 1 = T1).</summary>
    public double ParameterAt(double normalizedParameter) => T0 + normalizedParameter * (T1 - T0);
    public double NormalizedParameterAt(double parameter) => T1 == T0 ? 0.0 : (parameter - T0) / (T1 - T0);

    public static bool operator ==(Interval a, Interval b) => a.T0 == b.T0 && a.T1 == b.T1;
    public static bool operator !=(Interval a, Interval b) => !(a == b);

    public bool Equals(Interval other) => T0.Equals(other.T0) && T1.Equals(other.T1);
    public override bool Equals(object obj) => obj is Interval other && Equals(other);
    public override int GetHashCode() => T0.GetHashCode() ^ (T1.GetHashCode() * 397);

    /// <summary>Text form "[t0,t1]".</summary>
    public override string ToString() => "[" + GeometryText.Num(T0) + "," + GeometryText.Num(T1) + "]";

    /// <summary>Reads "[t0,t1]", also without brackets, with spaces, or as "t0 To t1".</summary>
    public static bool TryParse(string text, out Interval value)
    {
        value = Unset;
        if (text is null) return false;
        text = text.Trim();
        if (text.StartsWith("[") && text.EndsWith("]")) text = text.Substring(1, text.Length - 2);
        var parts = text.Split(new[] { " To ", " to " }, StringSplitOptions.None);
        if (parts.Length != 2) parts = text.Split(',');
        if (parts.Length != 2 || !GeometryText.TryNum(parts[0], out var t0) || !GeometryText.TryNum(parts[1], out var t1)) return false;
        value = new Interval(t0, t1);
        return true;
    }
}
