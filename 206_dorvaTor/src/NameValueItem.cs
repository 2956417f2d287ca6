using System.Net.Security;
using System.Security.Cryptography.X509Certificates;

using System.Security.Authentication;

namespace dorvaTor {
  internal class NameValueItem {
    public NameValueItem() : this("", "", true) {}
    public NameValueItem(string name, string value) : this(name, value, true) { }
    public NameValueItem(string name, string value, bool enabled) {
      this.name = name;
      this.value = value;
      this.enabled = enabled;
    }

    public string H() {
      string ret = name;
			return ret;
    }
    public string y() {
      string ret = value;
			return ret;
    }

    public bool f() {
      bool ret = enabled;
			return ret;
    }

    public void l(string newValue) {
      value = newValue;
    }

    private string name = null;
    private string value = null;
    private bool enabled = true;
  }

}
