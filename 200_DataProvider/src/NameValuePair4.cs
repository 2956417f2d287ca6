/*
 * Holds a mutable pair of strings, a name and a value, with no checks.
 */
namespace DataProvider
{
  internal class NameValuePair4
  {
    public string Name;
    public string Value;

    public NameValuePair4(string name, string value)
    {
      Name = name;
      Value = value;
    }
  }
}
