/*
 * Deletes the named bucket by sending DELETE to its URL, then reports success without polling.
 */
namespace sybeLio {
internal class sWa : sWs, JK {
  public string jk() {
    return "";
  }

  public void Ep(lbI context) {
    this.Y(context);

    S("DeleteBucket", "name");

    sWG handler = new sWG(context);
    string name = context.cb("name");

    N("DELETE", "/pools/default/buckets/" + YK.nZ(name), null, null, handler);

    context.bj("success", "true");
    context.nb();
  }
}
}
