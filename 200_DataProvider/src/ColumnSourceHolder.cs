/*
 * Holds a replaceable ConnectionSettings5 target together with public Alias, Qualifier, Tag and
 * Enabled fields; Tag starts empty and Enabled starts true.
 */
namespace DataProvider {
public class ColumnSourceHolder {
  private ConnectionSettings5 target;
  public string Alias;
  public string Qualifier;
  public string Tag = "";
  public bool Enabled = true;
  public ColumnSourceHolder(ConnectionSettings5 target) {
    this.target = target;
  }
  public ConnectionSettings5 GetTarget() {
    var result = this.target;
    return result;
  }
  public void SetTarget(ConnectionSettings5 target) {
    this.target = target;
  }
}
}
