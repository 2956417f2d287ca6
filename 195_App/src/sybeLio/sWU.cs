/*
 * Deletes a scope by sending DELETE to the bucket's scope URL, then reports success without
 * waiting for the removal.
 */
namespace sybeLio {
internal class sWU : sWs, JK {
  public string jk() {
    return "";
  }

  public void Ep(lbI context) {
    this.Y(context);

    S("DeleteScope", "bucket");
    S("DeleteScope", "name");

    sWG handler = new sWG(context);

    string bucket = context.cb("bucket");
    string name = context.cb("name");

    string url = "/pools/default/buckets/" + YK.nZ(bucket) + "/scopes/" + YK.nZ(name);

    N("DELETE", url, null, null, handler);

    context.bj("success", "true");
    context.nb();
  }

  public sWU() {}
}
}
