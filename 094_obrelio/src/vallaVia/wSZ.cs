/*
 * Derives from wSh with one constructor, so a code and message are both required.
 */
using System.Windows.Forms;
using SD;

namespace vallaVia {
  class wSZ : wSh {
    public wSZ(int code,string message):base(code,message) { }
  }
}
