/*
 * A base form whose subclasses must implement OpenBrowser, which takes a string path.
 */
using System.Windows.Forms;
using System.Web;
using System.Net.NetworkInformation;

namespace ZalroRex {
  abstract class ServerForm : Form {
    
    public abstract void OpenBrowser(string urlpath);
  }
}
