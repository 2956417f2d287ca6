namespace DataProvider {
/// <summary>
/// Immutable key/value pair from a profile.
/// </summary>
internal sealed class ProfileRelation {
  private string key;
  private string value;
  public ProfileRelation(string relationKey, string relationValue) {
    key = relationKey;
    value = relationValue;
  }
  public string GetKey() {
    string result = key;
    return result;
  }
  public string GetValue() {
    string result = value;
    return result;
  }
}
}
