// Stand-in for the CAD host's geometry SDK: shared text formatting/parsing and small linear algebra for the geometry types.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace Rhino.Geometry;

internal static partial class GeometryText
{
    static readonly CultureInfo Invariant = CultureInfo.InvariantCulture;

    /// <summary>Shortest text that reads back to the same double.</summary>
    public static string Num(double value)
    {
        for (int digits = 15; digits < 17; digits++)
        {
            var text = value.ToString("G" + digits, Invariant);
            if (double.TryParse(text, NumberStyles.Float, Invariant, out var back) && back.Equals(value))
                return text;
        }
        return value.ToString("G17", Invariant);
    }

    public static string Tuple(params double[] values) => "{" + string.Join(",", values.Select(Num)) + "}";

    public static bool TryNum(string text, out double value) =>
        double.TryParse(text?.Trim(), NumberStyles.Float, Invariant, out value);

    /// <summary>Reads "{a,b,c}", "a,b,c", "{ a, b, c }" or "a b c" with exactly <paramref name="count"/> numbers.</summary>
    public static bool TryTuple(string text, int count, out double[] values)
    {
        values = null;
        if (text is null) return false;
        text = text.Trim();
        if (text.StartsWith("{") && text.EndsWith("}")) text = text.Substring(1, text.Length - 2);
        var parts = text.Split(',');
        if (parts.Length == 1) parts = text.Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
        if (parts.Length != count) return false;
        var result = new double[count];
        for (int i = 0; i < count; i++)
            if (!TryNum(parts[i], out result[i])) return false;
        values = result;
        return true;
    }

    /// <summary>
    /// Splits "Keyword {..} {..} word" into its items after the keyword (matched case-insensitively):
    /// brace groups keep their braces, other items are single words.
    /// </summary>
    public static bool TrySplit(string text, string keyword, out List<string> items)
    {
        items = null;
        if (text is null) return false;
        text = text.Trim();
        if (!text.StartsWith(keyword, StringComparison.OrdinalIgnoreCase)) return false;
        text = text.Substring(keyword.Length);
        if (text.Length > 0 && !char.IsWhiteSpace(text[0]) && text[0] != '{') return false;
        var list = new List<string>();
        int i = 0;
        while (i < text.Length)
        {
            if (char.IsWhiteSpace(text[i])) { i++; continue; }
            int start = i;
            if (text[i] == '{')
            {
                int end = text.IndexOf('}', i);
                if (end < 0) return false;
                i = end + 1;
            }
            else
            {
                while (i < text.Length && !char.IsWhiteSpace(text[i]) && text[i] != '{') i++;
            }
            list.Add(text.Substring(start, i - start));
        }
        items = list;
        return true;
    }

    /// <summary>The principal axes of the points about their centroid: eigenvalues of their scatter matrix ascending, axes to match.</summary>
    public static Point3d PrincipalAxes(List<Point3d> points, out double[] values, out Vector3d[] vectors)
    {
        var center = Point3d.Centroid(points);
        var m = new double[3, 3];
        foreach (var p in points)
        {
            var d = new[] { p.X - center.X, p.Y - center.Y, p.Z - center.Z };
            for (int i = 0; i < 3; i++)
                for (int j = 0; j < 3; j++) m[i, j] += d[i] * d[j];
        }
        SymmetricEigen(m, out values, out vectors);
        return center;
    }

    /// <summary>Eigen decomposition of a symmetric 3x3 matrix (Jacobi); eigenvalues ascending, vectors as columns.</summary>
    public static void SymmetricEigen(double[,] matrix, out double[] values, out Vector3d[] vectors)
    {
        var a = (double[,])matrix.Clone();
        var v = new double[,] { { 1, 0, 0 }, { 0, 1, 0 }, { 0, 0, 1 } };
        for (int sweep = 0; sweep < 64; sweep++)
        {
            double off = Math.Abs(a[0, 1]) + Math.Abs(a[0, 2]) + Math.Abs(a[1, 2]);
            if (off < 1e-300) break;
            for (int p = 0; p < 2; p++)
            for (int q = p + 1; q < 3; q++)
            {
                if (a[p, q] == 0) continue;
                double theta = (a[q, q] - a[p, p]) / (2 * a[p, q]);
                double t = Math.Sign(theta == 0 ? 1 : theta) / (Math.Abs(theta) + Math.Sqrt(theta * theta + 1));
                double c = 1 / Math.Sqrt(t * t + 1), s = t * c;
                for (int k = 0; k < 3; k++)
                {
                    double akp = a[k, p], akq = a[k, q];
                    a[k, p] = c * akp - s * akq;
                    a[k, q] = s * akp + c * akq;
                }
                for (int k = 0; k < 3; k++)
                {
                    double apk = a[p, k], aqk = a[q, k];
                    a[p, k] = c * apk - s * aqk;
                    a[q, k] = s * apk + c * aqk;
                }
                for (int k = 0; k < 3; k++)
                {
                    double vkp = v[k, p], vkq = v[k, q];
                    v[k, p] = c * vkp - s * vkq;
                    v[k, q] = s * vkp + c * vkq;
                }
            }
        }
        var order = new[] { 0, 1, 2 }.OrderBy(i => a[i, i]).ToArray();
        values = order.Select(i => a[i, i]).ToArray();
        vectors = order.Select(i => new Vector3d(v[0, i], v[1, i], v[2, i])).ToArray();
    }

    /// <summary>Solves the dense system a·x = b (rows of b are right-hand sides of dimension b.GetLength(1)); false if singular.</summary>
    public static bool Solve(double[,] a, double[,] b)
    {
        int n = a.GetLength(0), m = b.GetLength(1);
        for (int col = 0; col < n; col++)
        {
            int pivot = col;
            for (int r = col + 1; r < n; r++)
                if (Math.Abs(a[r, col]) > Math.Abs(a[pivot, col])) pivot = r;
            if (Math.Abs(a[pivot, col]) < 1e-300) return false;
            if (pivot != col)
            {
                for (int k = 0; k < n; k++) (a[col, k], a[pivot, k]) = (a[pivot, k], a[col, k]);
                for (int k = 0; k < m; k++) (b[col, k], b[pivot, k]) = (b[pivot, k], b[col, k]);
            }
            for (int r = 0; r < n; r++)
            {
                if (r == col || a[r, col] == 0) continue;
                double f = a[r, col] / a[col, col];
                for (int k = col; k < n; k++) a[r, k] -= f * a[col, k];
                for (int k = 0; k < m; k++) b[r, k] -= f * b[col, k];
            }
        }
        for (int r = 0; r < n; r++)
            for (int k = 0; k < m; k++) b[r, k] /= a[r, r];
        return true;
    }
}
