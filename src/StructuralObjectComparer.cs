/*
 * Decides equality, hash codes and ordering for pairs of values whose runtime types may differ, so
 * that an Int32 can match a Double, a Byte a Char, a number its text, or an enum its name. Equals
 * and StructuralCompare take the same path: null and identity checks, then enum operands are
 * parsed against text or turned into their underlying integers, then, if the two TypeCodes differ,
 * wrapper objects are reduced by DegenerateDowncast, and finally one of two 19 by 19 delegate
 * tables indexed by both TypeCodes decides. GetHashCode applies the same reduction and hashes
 * bools, chars and all numbers except Decimal through their double value. Compare wraps
 * StructuralCompare, whose int.MinValue result marks an unorderable pair, and turns that or any
 * exception into a NotImplementedException. The tables are static and built once, and the struct
 * has no fields, so every instance behaves the same.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;

namespace IOComponents
{
  /// <summary>
  /// Provides methods to compare any two objects on a structural level,
  /// automatically detecting their dynamic type.
  /// </summary>
  /// <remarks>
  /// <para>The methods provided in this class overcome the shortcomings of the standard equality comparers
  /// that take the static types of their arguments into account. This class detects the dynamic type of
  /// arguments so that semantically identical objects that are just masked with features derived from
  /// <see cref="System.Object"/> do not cause false inequalities when comparing them.</para>
  /// <para>The equality and comparison semantics follow the dynamic types of the arguments and not their
  /// static types, and text is parsed with the invariant culture. For example, the class knows that
  /// <see cref="System.Int32"/> is comparable to <see cref="System.Int64"/> and that a
  /// <see cref="System.Byte"/> equals a <see cref="System.Char"/> of the same value.</para></remarks>
  internal readonly struct StructuralObjectComparer : IEqualityComparer, IEqualityComparer<object>, IComparer, IComparer<object>
  {
    /// <summary>
    /// Compares two <see cref="System.Object"/> instances for structural equality.
    /// </summary>
    /// <param name="x">The first object to compare.</param>
    /// <param name="y">The second object to compare instance.</param>
    /// <returns>Whether the objects are structurally equal or not.</returns>
    /// <remarks>
    /// <para>The method considers the dynamic types of <c>x</c> and <c>y</c> and can be used as a comparer
    /// for collections and arrays.</para></remarks>
    public bool Equals(object x, object y)
    {
      // This is a reference test on object, so it catches two nulls and the same instance; two
      // separate boxes of equal numbers fall through to the type checks.
      if (x == y)
        return true;

      // Exactly one null operand means unequal; a Missing value is only turned into null later by
      // DegenerateDowncast, so Missing against null is unequal here.
      if (x == null)
        return false;

      if (y == null)
        return false;

      // These codes index the tables; for an enum Convert.GetTypeCode gives the code of its
      // underlying integer type, which the ChangeType calls below rely on.
      TypeCode xType = Convert.GetTypeCode(x);
      TypeCode yType = Convert.GetTypeCode(y);

      // The runtime types are needed because an enum's TypeCode alone does not show that it is an
      // enum.
      Type xObjType = x.GetType();
      Type yObjType = y.GetType();

      if (xObjType.IsEnum)
      {
        // An enum facing text is matched by parsing the text as a member of that enum type, so
        // names and numeric strings both work; e.g. DayOfWeek.Monday equals "Monday" and also "1".
        if (yType == TypeCode.String)
        {
          try
          {
            return x.Equals(Enum.Parse(xObjType, (string)y));
          }
          catch
          {
            // Text that Enum.Parse rejects makes the pair unequal instead of raising an error.
            return false;
          }
        }

        // Any other enum is replaced by its underlying integer, e.g. DayOfWeek.Monday becomes
        // Int32 1, so it can equal 1, 1.0 or an enum of another type with the same number; xType
        // already holds that integer's code.
        x = Convert.ChangeType(x, xType, CultureInfo.InvariantCulture);
      }

      if (yObjType.IsEnum)
      {
        // Mirror of the left-hand case; the parsed value sits on the left so the enum type's own
        // Equals decides.
        if (xType == TypeCode.String)
        {
          try
          {
            return Enum.Parse(yObjType, (string)x).Equals(y);
          }
          catch
          {
            return false;
          }
        }

        // As on the left, the enum becomes its underlying integer and yType already matches it.
        y = Convert.ChangeType(y, yType, CultureInfo.InvariantCulture);
      }

      // The tables cover TypeCode values 0 (Empty) through 18 (String); a pair outside that span
      // is unequal.
      if (xType >= TypeCode.Empty && xType <= TypeCode.String && yType >= TypeCode.Empty && yType <= TypeCode.String)
      {
        // Wrappers are only reduced when the codes differ: two values with the Object code stay
        // intact and their own Equals decides, while an object facing a primitive may collapse to
        // one, e.g. a Rhino Interval from 3 to 3 becomes Double 3 and then equals Int32 3.
        if (xType != yType)
        {
          if (xType == TypeCode.Object)
          {
            x = DegenerateDowncast(x);
            // The code is read again because the reduced value may now be a Double, null (Empty)
            // or still an object.
            xType = Convert.GetTypeCode(x);
          }

          if (yType == TypeCode.Object)
          {
            y = DegenerateDowncast(y);
            yType = Convert.GetTypeCode(y);
          }
        }

        // The row follows the left operand's code and the column the right's, and each cell casts
        // the boxed values to exactly those types, so codes and values must agree here.
        return EqualsDelegates[(int)xType, (int)yType](x, y);
      }

      return false;
    }

    /// <summary>
    /// Collapses wrappers that carry no more than a simpler value, so they can meet primitives in
    /// the tables: Missing becomes null, a complex number with zero imaginary part becomes its real
    /// part, and an interval whose ends coincide becomes that end. Only one level is reduced, and
    /// anything that does not qualify comes back unchanged.
    /// </summary>
    private static object DegenerateDowncast(object obj)
    {
      // Missing turns into null, which the callers then see as TypeCode Empty.
      if (obj is Missing)
        return null;

      // A System.Numerics.Complex is never kept: (2, 0) becomes the double 2, while (2, 1) becomes
      // a Grasshopper Complex with the same parts.
      if (obj is System.Numerics.Complex c)
      {
        if (c.Imaginary != 0)
          return new Grasshopper.Kernel.Types.Complex(c.Real, c.Imaginary);

        return c.Real;
      }

      // A Grasshopper Complex is only reduced when its imaginary part is zero, e.g. (4, 0) becomes
      // 4.
      if (obj is Grasshopper.Kernel.Types.Complex z)
      {
        if (z.Imaginary != 0)
          return obj;

        return z.Real;
      }

      if (obj is Grasshopper.Kernel.Types.UVInterval uv)
      {
        // Only a UVInterval whose V0 and V1 are both zero is reduced; any other stays an object.
        if (uv.V0 != 0 || uv.V1 != 0)
          return obj;

        // With differing U ends the U value itself is returned without further reduction.
        if (uv.U.T0 != uv.U.T1)
          return uv.U;

        // With equal U ends the result is the U start, e.g. U from 4 to 4 gives 4.
        return uv.U.T0;
      }

      if (obj is Rhino.Geometry.Interval iv)
      {
        // An Interval from 5 to 5 becomes 5; a proper range stays an object and so can only match
        // another object.
        if (iv.T0 != iv.T1)
          return obj;

        return iv.T0;
      }

      // Objects of any other type pass through, and callers keep treating them as TypeCode Object.
      return obj;
    }

    /// <summary>
    /// Serves the cells where one or both operands carry the Object code, letting the object's own
    /// Equals decide and turning any exception it throws into false.
    /// </summary>
    private static bool EqualsNoExcept(object x, object y)
    {
      try
      {
        // When x is the object, x's Equals decides.
        if (Convert.GetTypeCode(x) == TypeCode.Object)
          return object.Equals(x, y);

        // Here x is a primitive or string facing an object, so the arguments are swapped and the
        // object's Equals decides; a primitive's Equals would only accept a value of its own type.
        return object.Equals(y, x);
      }
      catch
      {
        // An exception thrown by any Equals override counts as unequal rather than escaping from
        // the comparer.
        return false;
      }
    }
    /// <summary>
    /// Gets the hash code for a specified <see cref="System.Object"/> instance.
    /// </summary>
    /// <param name="obj">The <see cref="System.Object"/> instance to get a hash code for.</param>
    /// <returns>A hash code for the specified object.</returns>
    /// <remarks>
    /// <para>This method uses the dynamic type information to calculate the hash code of its argument's value,
    /// thus guaranteeing that semantically same objects that are just masked as instances of
    /// <see cref="System.Object"/> static type still get same hashes.</para></remarks>
    public int GetHashCode(object obj)
    {
      // Convert.GetTypeCode of null is Empty, so a null argument hashes to 0 without being
      // dereferenced.
      TypeCode objTypeCode = Convert.GetTypeCode(obj);
      if (objTypeCode == TypeCode.Object)
      {
        // The reduction mirrors Equals so an object that equals a primitive hashes like it, e.g.
        // an Interval from 3 to 3 hashes as Double 3; Missing becomes null and lands on the Empty
        // case.
        obj = DegenerateDowncast(obj);
        objTypeCode = Convert.GetTypeCode(obj);
      }

      // The switch uses the type code of the downcast value.
      switch (objTypeCode)
      {
        case TypeCode.Empty:
          // Null and a reduced Missing share this hash.
          return 0;

        case TypeCode.Char:
          // A char is hashed by its numeric value, as the numbers below, since Equals makes it
          // equal to a number of the same value. Convert.ToDouble does not take a char.
          return ((double)(char)obj).GetHashCode();

        // Every bool and every integer or floating value is widened to double, so 3, 3u, 3L, 3f
        // and 3.0 share one hash, and true and false hash as 1.0 and 0.0 just as the numbers 1 and
        // 0 do.
        case TypeCode.Boolean:
        case TypeCode.SByte:
        case TypeCode.Byte:
        case TypeCode.Int16:
        case TypeCode.UInt16:
        case TypeCode.Int32:
        case TypeCode.UInt32:
        case TypeCode.Int64:
        case TypeCode.UInt64:
        case TypeCode.Single:
        case TypeCode.Double:
          return Convert.ToDouble(obj).GetHashCode();
      }

      // Decimal, DateTime, String, DBNull and values that remain objects use their own hash.
      return obj.GetHashCode();
    }

    /// <summary>
    /// Implements both comparer interfaces on top of StructuralCompare. Its int.MinValue sentinel
    /// becomes an ArgumentException, which, like any exception raised while comparing, is caught
    /// and rethrown as a NotImplementedException naming both runtime types with the original as
    /// inner exception. A null operand is ordered by StructuralCompare without throwing, so the
    /// message never has to read a null type.
    /// </summary>
    public int Compare(object x, object y)
    {
      try
      {
        int c = StructuralCompare(x, y);
        // int.MinValue is reserved as the marker for a pair that no rule can order.
        if (c == int.MinValue)
          throw new ArgumentException(string.Format("Can't compare {0} with {1}", x.GetType(), y.GetType()));
        return c;
      }
      catch (Exception e)
      {
        // Both the sentinel case above and exceptions from table cells or element comparisons end
        // up here.
        throw new NotImplementedException(string.Format("Comparison of {0} with {1} is not implemented", x.GetType(), y.GetType()), e);
      }
    }

    /// <summary>
    /// Returns a CompareTo-style sign, or int.MinValue when the pair has no defined order. Steps
    /// match Equals: identity and null, enums, wrapper reduction when codes differ, then the
    /// CompareDelegates table; pairs where both or one operand stay objects take separate paths
    /// below.
    /// </summary>
    private int StructuralCompare(object x, object y)
    {
      // Two nulls or the same instance are equal; separate boxes of equal numbers continue below.
      if (x == y)
        return 0;

      // Null sorts before every non-null value.
      if (x == null)
        return -1;

      if (y == null)
        return 1;

      // For an enum this is the code of its underlying integer type.
      TypeCode xType = Convert.GetTypeCode(x);
      TypeCode yType = Convert.GetTypeCode(y);

      Type xObjType = x.GetType();
      Type yObjType = y.GetType();

      // An enum facing text is compared with the text parsed as that enum, through the enum's
      // IComparable, which orders by underlying value; e.g. DayOfWeek.Monday against "Friday" is
      // negative.
      if (xObjType.IsEnum)
      {
        if (yType == TypeCode.String)
        {
          try
          {
            return ((IComparable)x).CompareTo(Enum.Parse(xObjType, (string)y));
          }
          catch
          {
            // Text that Enum.Parse rejects yields the sentinel.
            return int.MinValue;
          }
        }

        // Other enums become their underlying integer so they order numerically against numbers
        // and other enums.
        x = Convert.ChangeType(x, xType, CultureInfo.InvariantCulture);
      }

      if (yObjType.IsEnum)
      {
        if (xType == TypeCode.String)
        {
          try
          {
            // Mirror of the left-hand case, parsed value on the left.
            return ((IComparable)Enum.Parse(yObjType, (string)x)).CompareTo(y);
          }
          catch
          {
            return int.MinValue;
          }
        }

        // As on the left, the enum becomes its underlying integer.
        y = Convert.ChangeType(y, yType, CultureInfo.InvariantCulture);
      }

      if (xType >= TypeCode.Empty && xType <= TypeCode.String && yType >= TypeCode.Empty && yType <= TypeCode.String)
      {
        // As in Equals, wrappers are only reduced when the codes differ, so two objects keep their
        // types for the rules below.
        if (xType != yType)
        {
          if (xType == TypeCode.Object)
          {
            x = DegenerateDowncast(x);
            xType = Convert.GetTypeCode(x);
          }

          if (yType == TypeCode.Object)
          {
            y = DegenerateDowncast(y);
            yType = Convert.GetTypeCode(y);
          }
        }

        // Neither side is an object: the table decides. DBNull is not IComparable and a reduced
        // Missing is null, so both arrive as null, but the cells for their codes return constants
        // and never use their arguments.
        if (xType != TypeCode.Object && yType != TypeCode.Object)
        {
          try
          {
            // Numeric cells compare within a type that holds both sides, and negative signed
            // values are settled before any unsigned cast; e.g. Int32 -1 against UInt32 4000000000
            // returns -1 directly, and UInt32 5 against SByte -3 returns 1.
            return CompareDelegates[(int)xType, (int)yType](x as IComparable, y as IComparable);
          }
          catch
          {
            // A cell that throws, e.g. in a conversion, yields the sentinel instead.
            return int.MinValue;
          }
        }
        else if (xType == TypeCode.Object && yType == TypeCode.Object)
        {
          // Two values that stay objects are only ordered when their runtime types match exactly;
          // objects of different types get the sentinel.
          if (xObjType == yObjType)
          {
            IComparable xCmp = x as IComparable;
            // x's own IComparable is tried first.
            if (xCmp != null)
              return xCmp.CompareTo(y);

            IComparable yCmp = y as IComparable;
            if (yCmp != null)
              return -yCmp.CompareTo(x);

            ICollection xCol = x as ICollection;
            if (xCol != null)
            {
              ICollection yCol = y as ICollection;
              if (yCol != null)
              {
                // Collections of different size order by count, e.g. an array of two items before
                // one of three; equal counts fall through to the structural step.
                int c = xCol.Count.CompareTo(yCol.Count);
                if (c != 0)
                  return c;
              }
            }

            // Arrays and tuples compare element by element, each element pair going through this
            // struct's Compare, so mixed numeric elements order by value and an unorderable pair
            // raises the NotImplementedException from Compare.
            IStructuralComparable xSC = x as IStructuralComparable;
            if (xSC != null)
              return xSC.CompareTo(y, this);

            IStructuralComparable ySC = y as IStructuralComparable;
            if (ySC != null)
              return -ySC.CompareTo(x, this);
          }

          // Same-type objects with none of these interfaces, and collections of equal count
          // without structural comparison, have no order.
          return int.MinValue;
        }
        else
        {
          // One side stayed an object while the other is a primitive, string, DBNull or null: the
          // order follows the TypeCode numbers, so such an object sorts after null (Empty) and
          // before everything else; e.g. an Interval from 1 to 2 against 5 gives a negative
          // result.
          return xType.CompareTo(yType);
        }
      }

      return int.MinValue;
    }

    /// <summary>
    /// Signature of the EqualsDelegates cells; each gets the boxed operands in row, column order
    /// and casts them to the types its cell stands for.
    /// </summary>
    private delegate bool EqualsDelegate(object x, object y);

    /// <summary>
    /// The struct has no fields, so this shared value behaves exactly like any default instance of
    /// the type.
    /// </summary>
    public static readonly StructuralObjectComparer Instance = new StructuralObjectComparer();

    /// <summary>
    /// Initializes the <see cref="StructuralObjectComparer"/> class.
    /// </summary>
    /// <remarks>
    /// Both tables are indexed by <see cref="TypeCode"/> of the first and the second argument:
    /// Empty, Object, DBNull, Boolean, Char, SByte, Byte, Int16, UInt16, Int32, UInt32, Int64, UInt64,
    /// Single, Double, Decimal, DateTime, (unused 17), String.
    /// </remarks>
    static StructuralObjectComparer()
    {
      // The row is the left operand's TypeCode and the column the right's. Numeric cells compare
      // by value across types with guards where a cast could wrap or round: a signed value must be
      // non-negative before it meets UInt64, and float cells check the round trip, so Int32
      // 16777217 does not equal Single 16777216 although the int rounds to that float. Booleans
      // equal numbers by zero versus nonzero. A String cell parses the text as the other operand's
      // type, with the invariant culture and thousands separators for Single, Double and Decimal,
      // so "1,000.5" equals 1000.5.
      EqualsDelegates = new EqualsDelegate[,]
                            {
                              // Empty vs.
                              { (x, y) => true, (x, y) => false, (x, y) => false,
                                (x, y) => false, (x, y) => false,
                                (x, y) => false, (x, y) => false, (x, y) => false, (x, y) => false,
                                (x, y) => false, (x, y) => false, (x, y) => false, (x, y) => false,
                                (x, y) => false, (x, y) => false, (x, y) => false,
                                (x, y) => false, (x, y) => false, (x, y) => false },

                              // Object vs.
                              { (x, y) => false, (x, y) => EqualsNoExcept(x, y), (x, y) => EqualsNoExcept(x, y),
                                (x, y) => EqualsNoExcept(x, y), (x, y) => EqualsNoExcept(x, y),
                                (x, y) => EqualsNoExcept(x, y), (x, y) => EqualsNoExcept(x, y), (x, y) => EqualsNoExcept(x, y), (x, y) => EqualsNoExcept(x, y),
                                (x, y) => EqualsNoExcept(x, y), (x, y) => EqualsNoExcept(x, y), (x, y) => EqualsNoExcept(x, y), (x, y) => EqualsNoExcept(x, y),
                                (x, y) => EqualsNoExcept(x, y), (x, y) => EqualsNoExcept(x, y), (x, y) => EqualsNoExcept(x, y),
                                (x, y) => EqualsNoExcept(x, y), (x, y) => false, (x, y) => EqualsNoExcept(x, y) },

                              // DBNull vs.
                              { (x, y) => false, (x, y) => EqualsNoExcept(x, y), (x, y) => true,
                                (x, y) => false, (x, y) => false,
                                (x, y) => false, (x, y) => false, (x, y) => false, (x, y) => false,
                                (x, y) => false, (x, y) => false, (x, y) => false, (x, y) => false,
                                (x, y) => false, (x, y) => false, (x, y) => false,
                                (x, y) => false, (x, y) => false, (x, y) => false },

                              // Boolean vs.
                              { (x, y) => false, (x, y) => EqualsNoExcept(x, y), (x, y) => false,
                                (x, y) => (bool)x == (bool)y, (x, y) => (bool)x == ((char)y != 0),
                                (x, y) => (bool)x == ((sbyte)y != 0), (x, y) => (bool)x == ((byte)y != 0), (x, y) => (bool)x == ((short)y != 0), (x, y) => (bool)x == ((ushort)y != 0),
                                (x, y) => (bool)x == ((int)y != 0), (x, y) => (bool)x == ((uint)y != 0u), (x, y) => (bool)x == ((long)y != 0L), (x, y) => (bool)x == ((ulong)y != 0ul),
                                (x, y) => (bool)x == ((float)y != 0f), (x, y) => (bool)x == ((double)y != 0d), (x, y) => (bool)x == ((decimal)y != 0m),
                                (x, y) => false, (x, y) => false, (x, y) => bool.TryParse((string)y, out bool b) && (bool)x == b },

                              // Char vs.
                              { (x, y) => false, (x, y) => EqualsNoExcept(x, y), (x, y) => false,
                                (x, y) => (char)x != 0 == (bool)y, (x, y) => (char)x == (char)y,
                                (x, y) => (char)x == (sbyte)y, (x, y) => (char)x == (byte)y, (x, y) => (char)x == (short)y, (x, y) => (char)x == (ushort)y,
                                (x, y) => (char)x == (int)y, (x, y) => (char)x == (uint)y, (x, y) => (char)x == (long)y, (x, y) => (char)x == (ulong)y,
                                (x, y) => (char)x == (float)y, (x, y) => (char)x == (double)y, (x, y) => (char)x == (decimal)y,
                                (x, y) => false, (x, y) => false, (x, y) => char.TryParse((string)y, out char c) && (char)x == c },

                              // SByte vs.
                              { (x, y) => false, (x, y) => EqualsNoExcept(x, y), (x, y) => false,
                                (x, y) => (sbyte)x != 0 == (bool)y, (x, y) => (sbyte)x == (char)y,
                                (x, y) => (sbyte)x == (sbyte)y, (x, y) => (sbyte)x == (byte)y, (x, y) => (sbyte)x == (short)y, (x, y) => (sbyte)x == (ushort)y,
                                (x, y) => (sbyte)x == (int)y, (x, y) => (sbyte)x == (uint)y, (x, y) => (sbyte)x == (long)y, (x, y) => (sbyte)x >= 0 && (sbyte)x == (long)(ulong)y,
                                (x, y) => (sbyte)x == (float)y, (x, y) => (sbyte)x == (double)y, (x, y) => (sbyte)x == (decimal)y,
                                (x, y) => false, (x, y) => false, (x, y) => sbyte.TryParse((string)y, out sbyte sb) && (sbyte)x == sb },

                              // Byte vs.
                              { (x, y) => false, (x, y) => EqualsNoExcept(x, y), (x, y) => false,
                                (x, y) => (byte)x != 0 == (bool)y, (x, y) => (byte)x == (char)y,
                                (x, y) => (byte)x == (sbyte)y, (x, y) => (byte)x == (byte)y, (x, y) => (byte)x == (short)y, (x, y) => (byte)x == (ushort)y,
                                (x, y) => (byte)x == (int)y, (x, y) => (byte)x == (uint)y, (x, y) => (byte)x == (long)y, (x, y) => (byte)x == (ulong)y,
                                (x, y) => (byte)x == (float)y, (x, y) => (byte)x == (double)y, (x, y) => (byte)x == (decimal)y,
                                (x, y) => false, (x, y) => false, (x, y) => byte.TryParse((string)y, out byte by) && (byte)x == by },

                              // Int16 vs.
                              { (x, y) => false, (x, y) => EqualsNoExcept(x, y), (x, y) => false,
                                (x, y) => (short)x != 0 == (bool)y, (x, y) => (short)x == (char)y,
                                (x, y) => (short)x == (sbyte)y, (x, y) => (short)x == (byte)y, (x, y) => (short)x == (short)y, (x, y) => (short)x == (ushort)y,
                                (x, y) => (short)x == (int)y, (x, y) => (short)x == (uint)y, (x, y) => (short)x == (long)y, (x, y) => (short)x >= 0 && (short)x == (long)(ulong)y,
                                (x, y) => (short)x == (float)y, (x, y) => (short)x == (double)y, (x, y) => (short)x == (decimal)y,
                                (x, y) => false, (x, y) => false, (x, y) => short.TryParse((string)y, out short s) && (short)x == s },

                              // UInt16 vs.
                              { (x, y) => false, (x, y) => EqualsNoExcept(x, y), (x, y) => false,
                                (x, y) => (ushort)x != 0 == (bool)y, (x, y) => (ushort)x == (char)y,
                                (x, y) => (ushort)x == (sbyte)y, (x, y) => (ushort)x == (byte)y, (x, y) => (ushort)x == (short)y, (x, y) => (ushort)x == (ushort)y,
                                (x, y) => (ushort)x == (int)y, (x, y) => (ushort)x == (uint)y, (x, y) => (ushort)x == (long)y, (x, y) => (ushort)x == (ulong)y,
                                (x, y) => (ushort)x == (float)y, (x, y) => (ushort)x == (double)y, (x, y) => (ushort)x == (decimal)y,
                                (x, y) => false, (x, y) => false, (x, y) => ushort.TryParse((string)y, out ushort us) && (ushort)x == us },

                              // Int32 vs.
                              { (x, y) => false, (x, y) => EqualsNoExcept(x, y), (x, y) => false,
                                (x, y) => (int)x != 0 == (bool)y, (x, y) => (int)x == (char)y,
                                (x, y) => (int)x == (sbyte)y, (x, y) => (int)x == (byte)y, (x, y) => (int)x == (short)y, (x, y) => (int)x == (ushort)y,
                                (x, y) => (int)x == (int)y, (x, y) => (int)x == (uint)y, (x, y) => (int)x == (long)y, (x, y) => (int)x >= 0 && (int)x == (long)(ulong)y,
                                (x, y) => (int)x == (float)y && (int)x == (int)(float)y, (x, y) => (int)x == (double)y, (x, y) => (int)x == (decimal)y,
                                (x, y) => false, (x, y) => false, (x, y) => int.TryParse((string)y, out int i) && (int)x == i },

                              // UInt32 vs.
                              { (x, y) => false, (x, y) => EqualsNoExcept(x, y), (x, y) => false,
                                (x, y) => (uint)x != 0u == (bool)y, (x, y) => (uint)x == (char)y,
                                (x, y) => (uint)x == (sbyte)y, (x, y) => (uint)x == (byte)y, (x, y) => (uint)x == (short)y, (x, y) => (uint)x == (ushort)y,
                                (x, y) => (uint)x == (int)y, (x, y) => (uint)x == (uint)y, (x, y) => (uint)x == (long)y, (x, y) => (uint)x == (ulong)y,
                                (x, y) => (float)(uint)x == (float)y && (uint)x == (uint)(float)y, (x, y) => (uint)x == (double)y, (x, y) => (uint)x == (decimal)y,
                                (x, y) => false, (x, y) => false, (x, y) => uint.TryParse((string)y, out uint ui) && (uint)x == ui },

                              // Int64 vs.
                              { (x, y) => false, (x, y) => EqualsNoExcept(x, y), (x, y) => false,
                                (x, y) => (long)x != 0L == (bool)y, (x, y) => (long)x == (char)y,
                                (x, y) => (long)x == (sbyte)y, (x, y) => (long)x == (byte)y, (x, y) => (long)x == (short)y, (x, y) => (long)x == (ushort)y,
                                (x, y) => (long)x == (int)y, (x, y) => (long)x == (uint)y, (x, y) => (long)x == (long)y, (x, y) => (long)x >= 0L && (long)x == (long)(ulong)y,
                                (x, y) => (long)x == (float)y && (long)x == (long)(float)y, (x, y) => (long)x == (double)y && (long)x == (long)(double)y, (x, y) => (long)x == (decimal)y,
                                (x, y) => false, (x, y) => false, (x, y) => long.TryParse((string)y, out long l) && (long)x == l },

                              // UInt64 vs.
                              { (x, y) => false, (x, y) => EqualsNoExcept(x, y), (x, y) => false,
                                (x, y) => (ulong)x != 0ul == (bool)y, (x, y) => (ulong)x == (char)y,
                                (x, y) => (sbyte)y >= 0 && (long)(ulong)x == (sbyte)y, (x, y) => (ulong)x == (byte)y, (x, y) => (short)y >= 0 && (long)(ulong)x == (short)y, (x, y) => (ulong)x == (ushort)y,
                                (x, y) => (int)y >= 0 && (long)(ulong)x == (int)y, (x, y) => (ulong)x == (uint)y, (x, y) => (long)y >= 0L && (long)(ulong)x == (long)y, (x, y) => (ulong)x == (ulong)y,
                                (x, y) => (float)(ulong)x == (float)y && (ulong)x == (ulong)(float)y, (x, y) => (ulong)x == (double)y && (ulong)x == (ulong)(double)y, (x, y) => (ulong)x == (decimal)y,
                                (x, y) => false, (x, y) => false, (x, y) => ulong.TryParse((string)y, out ulong ul) && (ulong)x == ul },

                              // Single vs.
                              { (x, y) => false, (x, y) => EqualsNoExcept(x, y), (x, y) => false,
                                (x, y) => (float)x != 0f == (bool)y, (x, y) => (float)x == (char)y,
                                (x, y) => (float)x == (sbyte)y, (x, y) => (float)x == (byte)y, (x, y) => (float)x == (short)y, (x, y) => (float)x == (ushort)y,
                                (x, y) => (float)x == (int)y && (int)(float)x == (int)y, (x, y) => (float)x == (float)(uint)y && (uint)(float)x == (uint)y, (x, y) => (float)x == (long)y && (long)(float)x == (long)y, (x, y) => (float)x == (float)(ulong)y && (ulong)(float)x == (ulong)y,
                                (x, y) => (float)x == (float)y, (x, y) => (float)x == (double)y, (x, y) => (float)x == (float)(decimal)y && (decimal)(float)x == (decimal)y,
                                (x, y) => false, (x, y) => false, (x, y) => float.TryParse((string)y, NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out float f) && (float)x == f },

                              // Double vs.
                              { (x, y) => false, (x, y) => EqualsNoExcept(x, y), (x, y) => false,
                                (x, y) => (double)x != 0d == (bool)y, (x, y) => (double)x == (char)y,
                                (x, y) => (double)x == (sbyte)y, (x, y) => (double)x == (byte)y, (x, y) => (double)x == (short)y, (x, y) => (double)x == (ushort)y,
                                (x, y) => (double)x == (int)y, (x, y) => (double)x == (uint)y, (x, y) => (double)x == (long)y && (long)(double)x == (long)y, (x, y) => (double)x == (ulong)y && (ulong)(double)x == (ulong)y,
                                (x, y) => (double)x == (float)y, (x, y) => (double)x == (double)y, (x, y) => (double)x == (double)(decimal)y && (decimal)(double)x == (decimal)y,
                                (x, y) => false, (x, y) => false, (x, y) => double.TryParse((string)y, NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out double d) && (double)x == d },

                              // Decimal vs.
                              { (x, y) => false, (x, y) => EqualsNoExcept(x, y), (x, y) => false,
                                (x, y) => (decimal)x != 0m == (bool)y, (x, y) => (decimal)x == (char)y,
                                (x, y) => (decimal)x == (sbyte)y, (x, y) => (decimal)x == (byte)y, (x, y) => (decimal)x == (short)y, (x, y) => (decimal)x == (ushort)y,
                                (x, y) => (decimal)x == (int)y, (x, y) => (decimal)x == (uint)y, (x, y) => (decimal)x == (long)y, (x, y) => (decimal)x == (ulong)y,
                                (x, y) => (float)(decimal)x == (float)y && (decimal)x == (decimal)(float)y, (x, y) => (double)(decimal)x == (double)y && (decimal)x == (decimal)(double)y, (x, y) => (decimal)x == (decimal)y,
                                (x, y) => false, (x, y) => false, (x, y) => decimal.TryParse((string)y, NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out decimal dec) && (decimal)x == dec },

                              // DateTime vs.
                              { (x, y) => false, (x, y) => EqualsNoExcept(x, y), (x, y) => false,
                                (x, y) => (DateTime)x != default(DateTime) == (bool)y, (x, y) => false,
                                (x, y) => false, (x, y) => false, (x, y) => false, (x, y) => false,
                                (x, y) => false, (x, y) => false, (x, y) => false, (x, y) => false,
                                (x, y) => false, (x, y) => false, (x, y) => false,
                                (x, y) => (DateTime)x == (DateTime)y, (x, y) => false, (x, y) => DateTime.TryParse((string)y, CultureInfo.InvariantCulture, DateTimeStyles.None, out DateTime dt) && (DateTime)x == dt },

                              // (unused) vs.
                              { (x, y) => false, (x, y) => false, (x, y) => false,
                                (x, y) => false, (x, y) => false,
                                (x, y) => false, (x, y) => false, (x, y) => false, (x, y) => false,
                                (x, y) => false, (x, y) => false, (x, y) => false, (x, y) => false,
                                (x, y) => false, (x, y) => false, (x, y) => false,
                                (x, y) => false, (x, y) => false, (x, y) => false },

                              // String vs.
                              { (x, y) => false, (x, y) => EqualsNoExcept(x, y), (x, y) => false,
                                (x, y) => bool.TryParse((string)x, out bool b) && b == (bool)y, (x, y) => char.TryParse((string)x, out char c) && c == (char)y,
                                (x, y) => sbyte.TryParse((string)x, out sbyte sb) && sb == (sbyte)y, (x, y) => byte.TryParse((string)x, out byte by) && by == (byte)y, (x, y) => short.TryParse((string)x, out short s) && s == (short)y, (x, y) => ushort.TryParse((string)x, out ushort us) && us == (ushort)y,
                                (x, y) => int.TryParse((string)x, out int i) && i == (int)y, (x, y) => uint.TryParse((string)x, out uint ui) && ui == (uint)y, (x, y) => long.TryParse((string)x, out long l) && l == (long)y, (x, y) => ulong.TryParse((string)x, out ulong ul) && ul == (ulong)y,
                                (x, y) => float.TryParse((string)x, NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out float f) && f == (float)y,
                                (x, y) => double.TryParse((string)x, NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out double d) && d == (double)y,
                                (x, y) => decimal.TryParse((string)x, NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out decimal dec) && dec == (decimal)y,
                                (x, y) => DateTime.TryParse((string)x, CultureInfo.InvariantCulture, DateTimeStyles.None, out DateTime dt) && dt == (DateTime)y, (x, y) => false, (x, y) => (string)x == (string)y }
                            };
      // Same layout as EqualsDelegates; cells return a CompareTo sign or int.MinValue for pairs
      // with no order, such as Char against numbers or DateTime against anything but Boolean,
      // DateTime and text. Empty orders before everything and DBNull right after it. Mixed numbers
      // are converted to a type that takes both, with a Single or Decimal on the left compared as
      // double. Text facing a value is parsed as that value's type; if parsing fails both are
      // compared as strings, e.g. Byte 5 against "300" fails the byte parse and orders after
      // "300".
      CompareDelegates =
        new CompareDelegate[,]
          {
            // Empty vs.
            { (x, y) => 0, (x, y) => -1, (x, y) => -1,
              (x, y) => -1, (x, y) => -1,
              (x, y) => -1, (x, y) => -1, (x, y) => -1, (x, y) => -1,
              (x, y) => -1, (x, y) => -1, (x, y) => -1, (x, y) => -1,
              (x, y) => -1, (x, y) => -1, (x, y) => -1,
              (x, y) => -1, (x, y) => -1, (x, y) => -1 },

            // Object vs.
            { (x, y) => 1, (x, y) => StructuralComparisons.StructuralComparer.Compare(x, y), (x, y) => 1,
              (x, y) => int.MinValue, (x, y) => int.MinValue,
              (x, y) => int.MinValue, (x, y) => int.MinValue, (x, y) => int.MinValue, (x, y) => int.MinValue,
              (x, y) => int.MinValue, (x, y) => int.MinValue, (x, y) => int.MinValue, (x, y) => int.MinValue,
              (x, y) => int.MinValue, (x, y) => int.MinValue, (x, y) => int.MinValue,
              (x, y) => int.MinValue, (x, y) => int.MinValue, (x, y) => -y.CompareTo(x.ToString()) },

            // DBNull vs.
            { (x, y) => 1, (x, y) => -1, (x, y) => 0,
              (x, y) => -1, (x, y) => -1,
              (x, y) => -1, (x, y) => -1, (x, y) => -1, (x, y) => -1,
              (x, y) => -1, (x, y) => -1, (x, y) => -1, (x, y) => -1,
              (x, y) => -1, (x, y) => -1, (x, y) => -1,
              (x, y) => -1, (x, y) => -1, (x, y) => -1 },

            // Boolean vs.
            { (x, y) => 1, (x, y) => int.MinValue, (x, y) => 1,
              (x, y) => x.CompareTo(y), (x, y) => x.CompareTo((char)y != 0),
              (x, y) => x.CompareTo((sbyte)y != 0), (x, y) => x.CompareTo((byte)y != 0), (x, y) => x.CompareTo((short)y != 0), (x, y) => x.CompareTo((ushort)y != 0),
              (x, y) => x.CompareTo((int)y != 0), (x, y) => x.CompareTo((uint)y != 0u), (x, y) => x.CompareTo((long)y != 0L), (x, y) => x.CompareTo((ulong)y != 0ul),
              (x, y) => x.CompareTo((float)y != 0f), (x, y) => x.CompareTo((double)y != 0d), (x, y) => x.CompareTo((decimal)y != 0m),
              (x, y) => x.CompareTo((DateTime)y != default(DateTime)), (x, y) => int.MinValue, (x, y) => bool.TryParse((string)y, out bool bl) ? x.CompareTo(bl) : -y.CompareTo(x.ToString()) },

            // Char vs.
            { (x, y) => 1, (x, y) => int.MinValue, (x, y) => 1,
              (x, y) => -y.CompareTo((char)x != 0), (x, y) => x.CompareTo(y),
              (x, y) => int.MinValue, (x, y) => int.MinValue, (x, y) => int.MinValue, (x, y) => int.MinValue,
              (x, y) => int.MinValue, (x, y) => int.MinValue, (x, y) => int.MinValue, (x, y) => int.MinValue,
              (x, y) => int.MinValue, (x, y) => int.MinValue, (x, y) => int.MinValue,
              (x, y) => int.MinValue, (x, y) => int.MinValue, (x, y) => char.TryParse((string)y, out char c) ? x.CompareTo(c) : -y.CompareTo(x.ToString()) },

            // SByte vs.
            { (x, y) => 1, (x, y) => int.MinValue, (x, y) => 1,
              (x, y) => -y.CompareTo((sbyte)x != 0), (x, y) => int.MinValue,
              (x, y) => x.CompareTo(y), (x, y) => (sbyte)x < 0 ? -1 : ((byte)(sbyte)x).CompareTo(y), (x, y) => { short s = (sbyte)x; return s.CompareTo(y); }, (x, y) => (sbyte)x >= 0 ? ((ushort)(sbyte)x).CompareTo(y) : -1,
              (x, y) => { int s = (sbyte)x; return s.CompareTo(y); }, (x, y) => (sbyte)x >= 0 ? ((uint)(sbyte)x).CompareTo(y) : -1, (x, y) => ((long)(sbyte)x).CompareTo(y), (x, y) => (sbyte)x >= 0 ? ((ulong)(sbyte)x).CompareTo(y) : -1,
              (x, y) => ((float)(sbyte)x).CompareTo(y), (x, y) => ((double)(sbyte)x).CompareTo(y), (x, y) => ((decimal)(sbyte)x).CompareTo(y),
              (x, y) => int.MinValue, (x, y) => int.MinValue, (x, y) => sbyte.TryParse((string)y, out sbyte sb) ? x.CompareTo(sb) : -y.CompareTo(x.ToString()) },

            // Byte vs.
            { (x, y) => 1, (x, y) => int.MinValue, (x, y) => 1,
              (x, y) => -y.CompareTo((byte)x != 0), (x, y) => int.MinValue,
              (x, y) => (sbyte)y < 0 ? 1 : x.CompareTo((byte)(sbyte)y), (x, y) => x.CompareTo(y), (x, y) => { short s = (byte)x; return s.CompareTo(y); }, (x, y) => { ushort s = (byte)x; return s.CompareTo(y); },
              (x, y) => { int s = (byte)x; return s.CompareTo(y); }, (x, y) => { uint s = (byte)x; return s.CompareTo(y); }, (x, y) => ((long)(byte)x).CompareTo(y), (x, y) => ((ulong)(byte)x).CompareTo(y),
              (x, y) => ((float)(byte)x).CompareTo(y), (x, y) => ((double)(byte)x).CompareTo(y), (x, y) => ((decimal)(byte)x).CompareTo(y),
              (x, y) => int.MinValue, (x, y) => int.MinValue, (x, y) => byte.TryParse((string)y, out byte b) ? x.CompareTo(b) : -y.CompareTo(x.ToString()) },

            // Int16 vs.
            { (x, y) => 1, (x, y) => int.MinValue, (x, y) => 1,
              (x, y) => -y.CompareTo((short)x != 0), (x, y) => int.MinValue,
              (x, y) => x.CompareTo((short)(sbyte)y), (x, y) => x.CompareTo((short)(byte)y), (x, y) => x.CompareTo(y), (x, y) => (short)x >= 0 ? ((ushort)(short)x).CompareTo(y) : -1,
              (x, y) => { int s = (short)x; return s.CompareTo(y); }, (x, y) => (short)x >= 0 ? ((uint)(short)x).CompareTo(y) : -1, (x, y) => ((long)(short)x).CompareTo(y), (x, y) => (short)x >= 0 ? ((ulong)(short)x).CompareTo(y) : -1,
              (x, y) => ((float)(short)x).CompareTo(y), (x, y) => ((double)(short)x).CompareTo(y), (x, y) => ((decimal)(short)x).CompareTo(y),
              (x, y) => int.MinValue, (x, y) => int.MinValue, (x, y) => short.TryParse((string)y, out short s) ? x.CompareTo(s) : -y.CompareTo(x.ToString()) },

            // UInt16 vs.
            { (x, y) => 1, (x, y) => int.MinValue, (x, y) => 1,
              (x, y) => -y.CompareTo((ushort)x != 0), (x, y) => int.MinValue,
              (x, y) => (sbyte)y < 0 ? 1 : x.CompareTo((ushort)(sbyte)y), (x, y) => x.CompareTo((ushort)(byte)y), (x, y) => (short)y < 0 ? 1 : x.CompareTo((ushort)(short)y), (x, y) => x.CompareTo(y),
              (x, y) => { int s = (ushort)x; return s.CompareTo(y); }, (x, y) => { uint s = (ushort)x; return s.CompareTo(y); }, (x, y) => ((long)(ushort)x).CompareTo(y), (x, y) => ((ulong)(ushort)x).CompareTo(y),
              (x, y) => ((float)(ushort)x).CompareTo(y), (x, y) => ((double)(ushort)x).CompareTo(y), (x, y) => ((decimal)(ushort)x).CompareTo(y),
              (x, y) => int.MinValue, (x, y) => int.MinValue, (x, y) => ushort.TryParse((string)y, out ushort us) ? x.CompareTo(us) : -y.CompareTo(x.ToString()) },

            // Int32 vs.
            { (x, y) => 1, (x, y) => int.MinValue, (x, y) => 1,
              (x, y) => -y.CompareTo((int)x != 0), (x, y) => int.MinValue,
              (x, y) => x.CompareTo((int)(sbyte)y), (x, y) => x.CompareTo((int)(byte)y), (x, y) => x.CompareTo((int)(short)y), (x, y) => x.CompareTo((int)(ushort)y),
              (x, y) => x.CompareTo(y), (x, y) => (int)x >= 0 ? ((uint)(int)x).CompareTo(y) : -1, (x, y) => ((long)(int)x).CompareTo(y), (x, y) => (int)x >= 0 ? ((ulong)(int)x).CompareTo(y) : -1,
              (x, y) => ((float)(int)x).CompareTo(y), (x, y) => ((double)(int)x).CompareTo(y), (x, y) => ((decimal)(int)x).CompareTo(y),
              (x, y) => int.MinValue, (x, y) => int.MinValue, (x, y) => int.TryParse((string)y, out int i) ? x.CompareTo(i) : -y.CompareTo(x.ToString()) },

            // UInt32 vs.
            { (x, y) => 1, (x, y) => int.MinValue, (x, y) => 1,
              (x, y) => -y.CompareTo((uint)x != 0u), (x, y) => int.MinValue,
              (x, y) => (sbyte)y < 0 ? 1 : x.CompareTo((uint)(sbyte)y), (x, y) => x.CompareTo((uint)(byte)y), (x, y) => (short)y < 0 ? 1 : x.CompareTo((uint)(short)y), (x, y) => x.CompareTo((uint)(ushort)y),
              (x, y) => (int)y < 0 ? 1 : x.CompareTo((uint)(int)y), (x, y) => x.CompareTo(y), (x, y) => ((long)(uint)x).CompareTo(y), (x, y) => ((ulong)(uint)x).CompareTo(y),
              (x, y) => ((float)(uint)x).CompareTo(y), (x, y) => ((double)(uint)x).CompareTo(y), (x, y) => ((decimal)(uint)x).CompareTo(y),
              (x, y) => int.MinValue, (x, y) => int.MinValue, (x, y) => uint.TryParse((string)y, out uint ui) ? x.CompareTo(ui) : -y.CompareTo(x.ToString()) },

            // Int64 vs.
            { (x, y) => 1, (x, y) => int.MinValue, (x, y) => 1,
              (x, y) => -y.CompareTo((long)x != 0L), (x, y) => int.MinValue,
              (x, y) => x.CompareTo((long)(sbyte)y), (x, y) => x.CompareTo((long)(byte)y), (x, y) => x.CompareTo((long)(short)y), (x, y) => x.CompareTo((long)(ushort)y),
              (x, y) => x.CompareTo((long)(int)y), (x, y) => x.CompareTo((long)(uint)y), (x, y) => x.CompareTo(y), (x, y) => (long)x >= 0L ? ((ulong)(long)x).CompareTo(y) : -1,
              (x, y) => ((float)(long)x).CompareTo(y), (x, y) => ((double)(long)x).CompareTo(y), (x, y) => ((decimal)(long)x).CompareTo(y),
              (x, y) => int.MinValue, (x, y) => int.MinValue, (x, y) => long.TryParse((string)y, out long l) ? x.CompareTo(l) : -y.CompareTo(x.ToString()) },

            // UInt64 vs.
            { (x, y) => 1, (x, y) => int.MinValue, (x, y) => 1,
              (x, y) => -y.CompareTo((ulong)x != 0ul), (x, y) => int.MinValue,
              (x, y) => (sbyte)y < 0 ? 1 : x.CompareTo((ulong)(sbyte)y), (x, y) => x.CompareTo((ulong)(byte)y), (x, y) => (short)y < 0 ? 1 : x.CompareTo((ulong)(short)y), (x, y) => x.CompareTo((ulong)(ushort)y),
              (x, y) => (int)y < 0 ? 1 : x.CompareTo((ulong)(int)y), (x, y) => x.CompareTo((ulong)(uint)y), (x, y) => (long)y < 0L ? 1 : x.CompareTo((ulong)(long)y), (x, y) => x.CompareTo(y),
              (x, y) => ((float)(ulong)x).CompareTo(y), (x, y) => ((double)(ulong)x).CompareTo(y), (x, y) => ((decimal)(ulong)x).CompareTo(y),
              (x, y) => int.MinValue, (x, y) => int.MinValue, (x, y) => ulong.TryParse((string)y, out ulong ul) ? x.CompareTo(ul) : -y.CompareTo(x.ToString()) },

            // Single vs.
            { (x, y) => 1, (x, y) => int.MinValue, (x, y) => 1,
              (x, y) => -y.CompareTo((float)x != 0f), (x, y) => int.MinValue,
              (x, y) => ((double)(float)x).CompareTo((double)(sbyte)y), (x, y) => ((double)(float)x).CompareTo((double)(byte)y), (x, y) => ((double)(float)x).CompareTo((double)(short)y), (x, y) => ((double)(float)x).CompareTo((double)(ushort)y),
              (x, y) => ((double)(float)x).CompareTo((double)(int)y), (x, y) => ((double)(float)x).CompareTo((double)(uint)y), (x, y) => ((double)(float)x).CompareTo((double)(long)y), (x, y) => ((double)(float)x).CompareTo((double)(ulong)y),
              (x, y) => x.CompareTo(y), (x, y) => ((double)(float)x).CompareTo(y), (x, y) => ((double)(float)x).CompareTo((double)(decimal)y),
              (x, y) => int.MinValue, (x, y) => int.MinValue, (x, y) => float.TryParse((string)y, NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out float f) ? x.CompareTo(f) : -y.CompareTo(x.ToString()) },

            // Double vs.
            { (x, y) => 1, (x, y) => int.MinValue, (x, y) => 1,
              (x, y) => -y.CompareTo((double)x != 0d), (x, y) => int.MinValue,
              (x, y) => x.CompareTo((double)(sbyte)y), (x, y) => x.CompareTo((double)(byte)y), (x, y) => x.CompareTo((double)(short)y), (x, y) => x.CompareTo((double)(ushort)y),
              (x, y) => x.CompareTo((double)(int)y), (x, y) => x.CompareTo((double)(uint)y), (x, y) => x.CompareTo((double)(long)y), (x, y) => x.CompareTo((double)(ulong)y),
              (x, y) => x.CompareTo((double)(float)y), (x, y) => x.CompareTo(y), (x, y) => x.CompareTo((double)(decimal)y),
              (x, y) => int.MinValue, (x, y) => int.MinValue, (x, y) => double.TryParse((string)y, NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out double d) ? x.CompareTo(d) : -y.CompareTo(x.ToString()) },

            // Decimal vs.
            { (x, y) => 1, (x, y) => int.MinValue, (x, y) => 1,
              (x, y) => -y.CompareTo((decimal)x != 0m), (x, y) => int.MinValue,
              (x, y) => ((double)(decimal)x).CompareTo((double)(sbyte)y), (x, y) => ((double)(decimal)x).CompareTo((double)(byte)y), (x, y) => ((double)(decimal)x).CompareTo((double)(short)y), (x, y) => ((double)(decimal)x).CompareTo((double)(ushort)y),
              (x, y) => ((double)(decimal)x).CompareTo((double)(int)y), (x, y) => ((double)(decimal)x).CompareTo((double)(uint)y), (x, y) => ((double)(decimal)x).CompareTo((double)(long)y), (x, y) => ((double)(decimal)x).CompareTo((double)(ulong)y),
              (x, y) => ((double)(decimal)x).CompareTo((double)(float)y), (x, y) => ((double)(decimal)x).CompareTo(y), (x, y) => x.CompareTo(y),
              (x, y) => int.MinValue, (x, y) => int.MinValue, (x, y) => decimal.TryParse((string)y, NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out decimal dec) ? x.CompareTo(dec) : -y.CompareTo(x.ToString()) },

            // DateTime vs.
            { (x, y) => 1, (x, y) => int.MinValue, (x, y) => 1,
              (x, y) => -y.CompareTo((DateTime)x != default(DateTime)), (x, y) => int.MinValue,
              (x, y) => int.MinValue, (x, y) => int.MinValue, (x, y) => int.MinValue, (x, y) => int.MinValue,
              (x, y) => int.MinValue, (x, y) => int.MinValue, (x, y) => int.MinValue, (x, y) => int.MinValue,
              (x, y) => int.MinValue, (x, y) => int.MinValue, (x, y) => int.MinValue,
              (x, y) => x.CompareTo(y), (x, y) => int.MinValue, (x, y) => DateTime.TryParse((string)y, CultureInfo.InvariantCulture, DateTimeStyles.None, out DateTime dt) ? x.CompareTo(dt) : -y.CompareTo(x.ToString()) },

            // (unused) vs.
            { (x, y) => int.MinValue, (x, y) => int.MinValue, (x, y) => int.MinValue,
              (x, y) => int.MinValue, (x, y) => int.MinValue,
              (x, y) => int.MinValue, (x, y) => int.MinValue, (x, y) => int.MinValue, (x, y) => int.MinValue,
              (x, y) => int.MinValue, (x, y) => int.MinValue, (x, y) => int.MinValue, (x, y) => int.MinValue,
              (x, y) => int.MinValue, (x, y) => int.MinValue, (x, y) => int.MinValue,
              (x, y) => int.MinValue, (x, y) => int.MinValue, (x, y) => int.MinValue },

            // String vs.
            { (x, y) => 1, (x, y) => x.CompareTo(y.ToString()), (x, y) => 1,
              (x, y) => Boolean.TryParse((string)x, out bool b) ? b.CompareTo(y) : x.CompareTo(y.ToString()), (x, y) => Char.TryParse((string)x, out char c) ? c.CompareTo(y) : x.CompareTo(y.ToString()),
              (x, y) => SByte.TryParse((string)x, out sbyte sb) ? sb.CompareTo(y) : x.CompareTo(y.ToString()), (x, y) => Byte.TryParse((string)x, out byte by) ? by.CompareTo(y) : x.CompareTo(y.ToString()), (x, y) => Int16.TryParse((string)x, out short s) ? s.CompareTo(y) : x.CompareTo(y.ToString()), (x, y) => UInt16.TryParse((string)x, out ushort us) ? us.CompareTo(y) : x.CompareTo(y.ToString()),
              (x, y) => Int32.TryParse((string)x, out int i) ? i.CompareTo(y) : x.CompareTo(y.ToString()), (x, y) => UInt32.TryParse((string)x, out uint ui) ? ui.CompareTo(y) : x.CompareTo(y.ToString()), (x, y) => Int64.TryParse((string)x, out long l) ? l.CompareTo(y) : x.CompareTo(y.ToString()), (x, y) => UInt64.TryParse((string)x, out ulong ul) ? ul.CompareTo(y) : x.CompareTo(y.ToString()),
              (x, y) => Single.TryParse((string)x, NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out float f) ? f.CompareTo(y) : x.CompareTo(y.ToString()),
              (x, y) => Double.TryParse((string)x, NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out double d) ? d.CompareTo(y) : x.CompareTo(y.ToString()),
              (x, y) => Decimal.TryParse((string)x, NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out decimal dec) ? dec.CompareTo(y) : x.CompareTo(y.ToString()),
              (x, y) => DateTime.TryParse((string)x, CultureInfo.InvariantCulture, DateTimeStyles.None, out DateTime dt) ? dt.CompareTo(y) : x.CompareTo(y.ToString()), (x, y) => int.MinValue, (x, y) => x.CompareTo(y) },
          };
    }

    /// <summary>
    /// Cells take the operands as IComparable so most can call CompareTo on them directly, boxing
    /// the converted other side where needed.
    /// </summary>
    private delegate int CompareDelegate(IComparable x, IComparable y);

    /// <summary>
    /// Built once by the static constructor and only read afterwards, indexed as [left TypeCode,
    /// right TypeCode]. In both tables the Boolean, Char and integer text cells call TryParse
    /// without a culture argument, so they follow the current culture, unlike the Single, Double,
    /// Decimal and DateTime cells.
    /// </summary>
    private static readonly EqualsDelegate[,] EqualsDelegates;
    /// <summary>
    /// Same indexing as EqualsDelegates; an int.MinValue cell result means the pair has no order,
    /// which StructuralCompare passes on and Compare turns into an exception.
    /// </summary>
    private static readonly CompareDelegate[,] CompareDelegates;
  }
}
