namespace System.Data.CData.MongoDB {
  using System;

  /// <summary>
  /// The comma-separated configurations a setup wizard offers for a MongoDBConnectionStringBuilder
  /// setting; MongoDBConnectionStringBuilderConverter lists them before the candidate values.
  /// </summary>
  [AttributeUsage(AttributeTargets.Property, Inherited = false, AllowMultiple = false)]
  internal sealed class WizardConfigurationAttribute : Attribute {
    private String[] _wizardConfigurations;

    public WizardConfigurationAttribute(String configurations) {
      _wizardConfigurations = configurations.Split(',');
    }

    public String[] WizardConfigurations {
      get { return _wizardConfigurations; }
    }
  }
}
