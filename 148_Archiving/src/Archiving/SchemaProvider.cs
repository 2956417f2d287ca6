/*
 * Abstract schema lookup: subclasses report how many schemas match an object name and return the
 * plan node for one of them by index. The constructor sets period settings to keyword PERIOD,
 * separator ".", case-insensitive and no map.
 */
namespace Archiving {
  internal abstract class SchemaProvider {
    private SchemaProvider.PeriodSettings periodSettings;

    public SchemaProvider() {
      periodSettings = new SchemaProvider.PeriodSettings();
    }

    protected internal abstract int CountSchemas(ObjectName name);

    protected internal abstract PlanNode2 GetSchemaNode(ObjectName name, int i);

    private sealed class PeriodSettings {
      public string keyword;

      public string separator;

      public bool isCaseSensitive;

      public KeyedStore<string, int> map;

      public PeriodSettings() {
        keyword = "PERIOD";
        separator = ".";
        isCaseSensitive = false;
        map = null;
      }
    }
  }
}
