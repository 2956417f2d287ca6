/*
 * Passes the Timeout input multiplied by 1000 to KK.M, so Timeout 5 passes 5000; a value of zero
 * or below, including the -1 fallback, throws first.
 */
using MelmeTro;

namespace dwo230R {

  class QQh : RSBOperation {

    public string Info() {
      string ret = "";
      return ret;
    }

    public void Exec(RSBContext context) {
      int timeout = KK.Rs(context.GetInput("Timeout"), -1);
      if (timeout <= 0) {
        throw new ye("Sleep requires an integer timeout above zero");
      }
      KK.M(this, timeout * 1000);
    }
  }
}
