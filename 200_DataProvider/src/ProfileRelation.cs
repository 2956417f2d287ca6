/*
 * Holds one key and value pair read from a profile section, fixed at construction.
 */
namespace DataProvider {
internal sealed class ProfileRelation {
  private string key;
  private string value;
  public ProfileRelation(string relationKey, string relationValue) {
    key = relationKey;
    value = relationValue;
  }
  public string GetKey() {
    return key;
  }
  public string GetValue() {
    return value;
  }
}
}
