using System;

namespace SelneVio.PowerShell
{
  /// <summary>
  /// Holds the comma-separated choices that PowerShellConnectionStringBuilderConverter shows as
  /// standard values.
  /// </summary>
  [AttributeUsage(AttributeTargets.Property, Inherited = false, AllowMultiple = false)]
  public sealed class CandidateValueAttribute : Attribute
  {
    private string _value;

    public CandidateValueAttribute(string value)
    {
      _value = value;
    }

    public string Value
    {
      get
      {
        return _value;
      }
    }
  }
}
