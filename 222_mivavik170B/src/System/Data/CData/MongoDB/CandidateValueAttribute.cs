namespace System.Data.CData.MongoDB {
  using System;

  /// <summary>
  /// The comma-separated choices of a MongoDBConnectionStringBuilder setting, which
  /// MongoDBConnectionStringBuilderConverter lists as the property's standard values.
  /// </summary>
  [AttributeUsage(AttributeTargets.Property, Inherited = false, AllowMultiple = false)]
  internal sealed class CandidateValueAttribute : Attribute {
    private String[] _candidateValues;

    public CandidateValueAttribute(String values) {
      // Split as written, without trimming.
      _candidateValues = values.Split(',');
    }

    public String[] CandidateValues {
      get { return _candidateValues; }
    }
  }
}
