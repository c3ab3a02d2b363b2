// Stand-in for the node editor's conversions used by contextual inputs: expressions typed as data,
// picked objects as geometry, canvas points.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using Grasshopper.Kernel.Expressions;
using Grasshopper.Kernel.Types;
using Rhino.DocObjects;
using Rhino.Geometry;

namespace Grasshopper.Kernel
{
    public static partial class GH_Convert
    {
        /// <summary>The point rounded to whole pixels.</summary>
        public static System.Drawing.Point ToPoint(PointF point) => new System.Drawing.Point((int)Math.Round(point.X), (int)Math.Round(point.Y));

        /// <summary>The geometry of a value or goo; a point becomes a point object. Null where it is not geometry.</summary>
        public static GeometryBase ToGeometryBase(object data)
        {
            if (data is IGH_Goo goo) data = goo.ScriptVariable();
            switch (data)
            {
                case GeometryBase geometry: return geometry;
                case Point3d point: return new Rhino.Geometry.Point(point);
                default: return TryConvert(data, out GeometryBase converted) ? converted : null;
            }
        }

        /// <summary>The referenced object's geometry in its goo, which keeps the object's id.</summary>
        public static IGH_GeometricGoo ObjRefToGeometry(ObjRef objRef)
        {
            var geometry = objRef?.Geometry();
            if (geometry is null) return null;
            var goo = ToGeometricGoo(geometry);
            if (goo is null)
            {
                var wrapper = new GH_GeometricGooWrapper();
                wrapper.CastFrom(geometry);
                goo = wrapper;
            }
            goo.ReferenceID = objRef.ObjectId;
            return goo;
        }

        /// <summary>
        /// Evaluates an expression: numbers, "quoted text", true and false, points {x,y,z}, brackets
        /// and the operators + - * / ^ (text joins with +). A name that is not a constant gives the
        /// null variant where unknown names are allowed; text that is not an expression gives null.
        /// </summary>
        public static GH_Variant ParseExpression(string expression, bool allowUnknownNames)
        {
            try
            {
                var parser = new ExpressionParser(expression ?? string.Empty, allowUnknownNames);
                var value = parser.Parse();
                return value;
            }
            catch (FormatException)
            {
                return null;
            }
        }

        sealed partial class ExpressionParser
        {
            readonly string text;
            readonly bool allowUnknownNames;
            int position;

            public ExpressionParser(string text, bool allowUnknownNames) { this.text = text; this.allowUnknownNames = allowUnknownNames; }

            public GH_Variant Parse()
            {
                var value = Sum();
                Skip();
                if (position < text.Length) throw new FormatException();
                return value;
            }

            void Skip() { while (position < text.Length && char.IsWhiteSpace(text[position])) position++; }

            bool Take(char c)
            {
                Skip();
                if (position < text.Length && text[position] == c) { position++; return true; }
                return false;
            }

            GH_Variant Sum()
            {
                var value = Product();
                while (true)
                {
                    if (Take('+')) value = Apply('+', value, Product());
                    else if (Take('-')) value = Apply('-', value, Product());
                    else return value;
                }
            }

            GH_Variant Product()
            {
                var value = Power();
                while (true)
                {
                    if (Take('*')) value = Apply('*', value, Power());
                    else if (Take('/')) value = Apply('/', value, Power());
                    else return value;
                }
            }

            GH_Variant Power()
            {
                var value = Unary();
                return Take('^') ? Apply('^', value, Power()) : value;
            }

            GH_Variant Unary()
            {
                if (Take('-')) return Apply('*', new GH_Variant(-1.0), Unary());
                if (Take('+')) return Unary();
                return Primary();
            }

            GH_Variant Primary()
            {
                Skip();
                if (position >= text.Length) throw new FormatException();
                var c = text[position];
                if (Take('('))
                {
                    var inner = Sum();
                    if (!Take(')')) throw new FormatException();
                    return inner;
                }
                if (Take('{'))
                {
                    var xyz = new List<double>();
                    do xyz.Add(Number(Sum())); while (Take(','));
                    if (!Take('}') || xyz.Count != 3) throw new FormatException();
                    return new GH_Variant(new Point3d(xyz[0], xyz[1], xyz[2]));
                }
                if (c == '"')
                {
                    var end = text.IndexOf('"', position + 1);
                    if (end < 0) throw new FormatException();
                    var quoted = text.Substring(position + 1, end - position - 1);
                    position = end + 1;
                    return new GH_Variant(quoted);
                }
                if (char.IsDigit(c) || c == '.')
                {
                    var start = position;
                    while (position < text.Length && (char.IsDigit(text[position]) || text[position] == '.')) position++;
                    if (position < text.Length && (text[position] == 'e' || text[position] == 'E'))
                    {
                        position++;
                        if (position < text.Length && (text[position] == '+' || text[position] == '-')) position++;
                        while (position < text.Length && char.IsDigit(text[position])) position++;
                    }
                    if (!double.TryParse(text.Substring(start, position - start), NumberStyles.Float, CultureInfo.InvariantCulture, out var number)) throw new FormatException();
                    return new GH_Variant(number);
                }
                if (char.IsLetter(c) || c == '_')
                {
                    var start = position;
                    while (position < text.Length && (char.IsLetterOrDigit(text[position]) || text[position] == '_')) position++;
                    var name = text.Substring(start, position - start);
                    if (name.Equals("true", StringComparison.OrdinalIgnoreCase)) return new GH_Variant(true);
                    if (name.Equals("false", StringComparison.OrdinalIgnoreCase)) return new GH_Variant(false);
                    if (name.Equals("pi", StringComparison.OrdinalIgnoreCase)) return new GH_Variant(Math.PI);
                    // Only true, false and pi are known names here, and no function calls are
                    // parsed, whereas Grasshopper's own expression language also evaluates
                    // functions such as Sin and Sqrt.
                    if (allowUnknownNames) return new GH_Variant();
                }
                throw new FormatException();
            }

            static double Number(GH_Variant value) => value.Type == GH_VariantType.@double ? (double)value.Value : throw new FormatException();

            static GH_Variant Apply(char op, GH_Variant a, GH_Variant b)
            {
                if (a.Type == GH_VariantType.@null || b.Type == GH_VariantType.@null) return new GH_Variant();
                if (op == '+' && (a.Type == GH_VariantType.@string || b.Type == GH_VariantType.@string))
                    return new GH_Variant(a.ToString() + b.ToString());
                if (a.Type == GH_VariantType.@double && b.Type == GH_VariantType.@double)
                {
                    double x = (double)a.Value, y = (double)b.Value;
                    switch (op)
                    {
                        case '+': return new GH_Variant(x + y);
                        case '-': return new GH_Variant(x - y);
                        case '*': return new GH_Variant(x * y);
                        case '/': return new GH_Variant(x / y);
                        case '^': return new GH_Variant(Math.Pow(x, y));
                    }
                }
                if (a.Type == GH_VariantType.@point && b.Type == GH_VariantType.@point && (op == '+' || op == '-'))
                {
                    Point3d p = (Point3d)a.Value, q = (Point3d)b.Value;
                    return new GH_Variant(op == '+' ? p + q : new Point3d(p.X - q.X, p.Y - q.Y, p.Z - q.Z));
                }
                if (op == '*' && a.Type == GH_VariantType.@point && b.Type == GH_VariantType.@double) return new GH_Variant((Point3d)a.Value * (double)b.Value);
                if (op == '*' && a.Type == GH_VariantType.@double && b.Type == GH_VariantType.@point) return new GH_Variant((Point3d)b.Value * (double)a.Value);
                throw new FormatException();
            }
        }
    }
}
