/*
 * Collects values for one node under an id and name, joining appended values with semicolons, so a
 * then b gives "a;b".
 */
namespace EvdeFen.OracleHCM
{
  internal sealed class FilterableNode
  {
    public void Append(string value)
    {
      builder.Append(builder.Length == 0 ? value : ";" + value);
    }
    internal string nodeId;
    internal string name;
    internal System.Text.StringBuilder builder = new System.Text.StringBuilder();
  }
}
