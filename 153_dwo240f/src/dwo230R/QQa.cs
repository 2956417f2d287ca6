/*
 * Calls am on the connection object stored in the context, and does nothing when none is stored.
 */
using MelmeTro;

namespace dwo230R {

  class QQa : RSBOperation {

    public string Info() {
      string ret = "";
      return ret;
    }

    public void Exec(RSBContext context) {
      cQ conn = (cQ)context.GetObject("connection");
      if (conn != null) {
        conn.am();
      }
    }
  }
}
