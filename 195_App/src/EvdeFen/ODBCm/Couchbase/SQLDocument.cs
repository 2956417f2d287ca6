/*
 * Carries one row's formatted values and optional compacted array paths.
 */
namespace EvdeFen.ODBCm.Couchbase {
  class SQLDocument {
    public string[] values;
    public OrderedMap<string, string> childValuesByName;
  }
}
