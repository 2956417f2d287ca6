/*
 * Holds one name and value pair with an enabled flag; only the value can change after
 * construction, through SetValue.
 */
namespace dbo230h
{
  internal class AuthEntry
  {
    private string name, value;
    private bool enabled;

    public AuthEntry()
      : this("", "")
    { }

    /// <summary>
    /// Entries made without a flag start enabled.
    /// </summary>
    public AuthEntry(string name, string value)
      : this(name, value, true)
    { }

    public AuthEntry(string name, string value, bool enabled)
    {
      this.name = name;
      this.value = value;
      this.enabled = enabled;
    }

    public string GetName()
    {
      return name;
    }

    public string GetValue()
    {
      return value;
    }

    public bool IsEnabled()
    {
      return enabled;
    }

    public void SetValue(string newValue)
    {
      value = newValue;
    }

  }

}
