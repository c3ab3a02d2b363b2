/*
 * Checks how the shared StructuralObjectComparer instance compares and hashes values of different
 * kinds. Missing and null hash to zero. Numbers of any type match by value and hash alike. DBNull
 * matches only itself. A wrapper holding a single value reduces to that scalar. Every test uses
 * the one static instance and keeps no other state.
 */
using System.Reflection;
using Grasshopper.Kernel.Types;
using Rhino.Geometry;
using Xunit;

namespace IOComponents.Tests
{
  public class ComparerTests
  {
    static readonly StructuralObjectComparer Comparer = StructuralObjectComparer.Instance;

    [Fact]
    public void MissingAndNullHashToZero()
    {
      Assert.Equal(0, Comparer.GetHashCode(Missing.Value));
      Assert.Equal(0, Comparer.GetHashCode((object)null));
    }

    [Fact]
    public void NumbersOfDifferentKindsAreEqualAndHashAlike()
    {
      Assert.True(Comparer.Equals(1, 1L));
      Assert.True(Comparer.Equals(1, 1.0));
      Assert.Equal(Comparer.GetHashCode(1), Comparer.GetHashCode(1.0));
      Assert.False(Comparer.Equals(1, 2.0));
      // A char and a byte compare by their numeric code, so 'A' and 65 match and hash alike.
      Assert.True(Comparer.Equals('A', (byte)65));
      Assert.Equal(Comparer.GetHashCode((byte)65), Comparer.GetHashCode('A'));
    }

    [Fact]
    public void DBNullEqualsNoBooleanEitherWay()
    {
      Assert.False(Comparer.Equals(System.DBNull.Value, true));
      Assert.False(Comparer.Equals(true, System.DBNull.Value));
      Assert.True(Comparer.Equals(System.DBNull.Value, System.DBNull.Value));
    }

    [Fact]
    public void SingleValueWrappersReduceToTheirScalar()
    {
      // A complex number with a zero imaginary part and an interval whose ends are equal each
      // stand for one number; the interval 3 to 4 holds two, so it does not match 3.
      Assert.True(Comparer.Equals(new Complex(2, 0), 2));
      Assert.Equal(Comparer.GetHashCode(2.0), Comparer.GetHashCode(new Complex(2, 0)));
      Assert.True(Comparer.Equals(new Interval(3, 3), 3.0));
      Assert.Equal(Comparer.GetHashCode(3.0), Comparer.GetHashCode(new Interval(3, 3)));
      Assert.False(Comparer.Equals(new Interval(3, 4), 3.0));
    }

    [Fact]
    public void NullSortsFirstAndNumbersByValue()
    {
      // Null sorts before any value, and mixed numeric types order by value, so 1 and 1L tie.
      Assert.True(Comparer.Compare(null, 1) < 0);
      Assert.True(Comparer.Compare(2, 1.5) > 0);
      Assert.Equal(0, Comparer.Compare(1, 1L));
    }
  }
}
