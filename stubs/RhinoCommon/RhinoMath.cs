// Stand-in for the CAD host's geometry SDK: numeric constants and helpers (Rhino.RhinoMath).
using System;

namespace Rhino;

public static partial class RhinoMath
{
    /// <summary>The value the host uses for "not set".</summary>
    public const double UnsetValue = -1.23432101234321e+308;
    public const double ZeroTolerance = 2.3283064365386963e-10;
    public const double SqrtEpsilon = 1.490116119385e-08;
    public const double TwoPI = 2.0 * Math.PI;

    public static double ToRadians(double degrees) => degrees * (Math.PI / 180.0);
    public static double ToDegrees(double radians) => radians * (180.0 / Math.PI);

    public static bool IsValidDouble(double x) => x != UnsetValue && !double.IsNaN(x) && !double.IsInfinity(x);

    public static double Clamp(double value, double bound1, double bound2)
    {
        double min = Math.Min(bound1, bound2), max = Math.Max(bound1, bound2);
        return value < min ? min : value > max ? max : value;
    }

    /// <summary>Factor that converts a length in <paramref name="from"/> units into <paramref name="to"/> units.</summary>
    public static double UnitScale(UnitSystem from, UnitSystem to)
    {
        if (from == to) return 1.0;
        return MetersPerUnit(from) / MetersPerUnit(to);
    }

    // None, CustomUnits and Unset carry no length, so they scale as 1.
    static double MetersPerUnit(UnitSystem units)
    {
        const double au = 1.495978707e11;
        switch (units)
        {
            case UnitSystem.Microns: return 1e-6;
            case UnitSystem.Millimeters: return 1e-3;
            case UnitSystem.Centimeters: return 1e-2;
            case UnitSystem.Meters: return 1.0;
            case UnitSystem.Kilometers: return 1e3;
            case UnitSystem.Microinches: return 2.54e-8;
            case UnitSystem.Mils: return 2.54e-5;
            case UnitSystem.Inches: return 0.0254;
            case UnitSystem.Feet: return 0.3048;
            case UnitSystem.Miles: return 1609.344;
            case UnitSystem.Angstroms: return 1e-10;
            case UnitSystem.Nanometers: return 1e-9;
            case UnitSystem.Decimeters: return 1e-1;
            case UnitSystem.Dekameters: return 1e1;
            case UnitSystem.Hectometers: return 1e2;
            case UnitSystem.Megameters: return 1e6;
            case UnitSystem.Gigameters: return 1e9;
            case UnitSystem.Yards: return 0.9144;
            case UnitSystem.PrinterPoints: return 0.0254 / 72.0;
            case UnitSystem.PrinterPicas: return 0.0254 / 6.0;
            case UnitSystem.NauticalMiles: return 1852.0;
            case UnitSystem.AstronomicalUnits: return au;
            case UnitSystem.LightYears: return 9.4607304725808e15;
            case UnitSystem.Parsecs: return au * 648000.0 / Math.PI;
            default: return 1.0;
        }
    }
}
