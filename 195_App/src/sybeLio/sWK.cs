/*
 * Deletes a collection by sending DELETE to a URL built from bucket, scope and name, each passed
 * through YK.nZ. It then reports success without polling for the change.
 */
namespace sybeLio {
internal class sWK : sWs, JK {
  public string jk() {
    return "";
  }

  public void Ep(lbI context) {
    this.Y(context);

    S("DeleteCollection", "bucket");
    S("DeleteCollection", "scope");
    S("DeleteCollection", "name");

    sWG handler = new sWG(context);

    string bucket = context.cb("bucket");
    string scope = context.cb("scope");
    string name = context.cb("name");

    string url;
    url = "/pools/default/buckets/" + YK.nZ(bucket) + "/scopes/" + YK.nZ(scope) + "/collections/"
          + YK.nZ(name);

    N("DELETE", url, null, null, handler);

    context.bj("success", "true");
    context.nb();
  }

  public sWK() {}
}
}
