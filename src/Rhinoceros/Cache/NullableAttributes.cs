// The nullable-analysis attributes ModelAction.cs uses, which .NET Framework 4.8 lacks (the compiler only reads them).
namespace System.Diagnostics.CodeAnalysis
{
  [AttributeUsage(AttributeTargets.Field | AttributeTargets.Parameter | AttributeTargets.Property)]
  internal sealed class AllowNullAttribute : Attribute { }

  [AttributeUsage(AttributeTargets.Parameter | AttributeTargets.Property | AttributeTargets.ReturnValue, AllowMultiple = true)]
  internal sealed class NotNullIfNotNullAttribute : Attribute
  {
    public NotNullIfNotNullAttribute(string parameterName) { ParameterName = parameterName; }
    public string ParameterName { get; }
  }
}
