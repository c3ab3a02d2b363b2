/*
 * Checks that creating the test host writes the library's name, description and author to its
 * output, followed by a count of at least one loaded component.
 */
using Xunit;

namespace IOComponents.Tests
{
  public class LibraryTests
  {
    [Fact]
    public void TheHostPrintsTheLibraryInfoAndFindsTheComponents()
    {
      TestHost.Create(out var output);
      var text = output.ToString();
      Assert.Contains("IO Components", text);
      Assert.Contains("Provides components for file reading, writing, import & export", text);
      Assert.Contains("Northwind Software", text);
      Assert.Matches(@"Loaded [1-9][0-9]* components", text);
    }
  }
}
