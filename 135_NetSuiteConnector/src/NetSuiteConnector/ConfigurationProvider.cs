/*
 * Supplies configuration values by returning each requested field's cfy value as is.
 */
using System.Data.Common;

namespace NetSuiteConnector {
  internal class ConfigurationProvider : dEE {
    public ConfigurationProvider(): base() {
      ah().J(true);
    }
    public override string ReadValue(kYC field) {
      string value = field.cfy;
      return value;
    }
  }
}
