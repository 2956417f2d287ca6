/*
 * Holds a name, a value and an enabled flag. H, y and f return them, and l replaces only the
 * value, so the name and the flag stay as constructed.
 */
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;

using System.Security.Authentication;

namespace dorvaTor {
  internal class NameValueItem {
    /// <summary>
    /// Both shorter constructors default enabled to true, and this one also uses empty strings for
    /// name and value.
    /// </summary>
    public NameValueItem() : this("", "", true) {}
    public NameValueItem(string name, string value) : this(name, value, true) { }
    public NameValueItem(string name, string value, bool enabled) {
      this.name = name;
      this.value = value;
      this.enabled = enabled;
    }

    public string H() {
      return name;
    }
    public string y() {
      return value;
    }

    public bool f() {
      return enabled;
    }

    public void l(string newValue) {
      value = newValue;
    }

    private string name = null;
    private string value = null;
    private bool enabled = true;
  }

}
