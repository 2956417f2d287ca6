/*
 * Derives from wSh, passing a code, a message, or both, straight to wSh's constructors.
 */
using SD;
using System.Windows.Forms;
using System.Web;

namespace vallaVia {
  class wAu : wSh {
    public wAu() : base(0) { }
    public wAu(int code,string message) : base(code,message) { }
    public wAu(string message) : base(message) { }
  }
}
