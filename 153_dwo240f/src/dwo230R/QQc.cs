/*
 * Builds the shared request through QQm.OnCreate, then runs it through the operation mapped to
 * jsonproviderDisconnect.
 */
using MelmeTro;

namespace dwo230R {

  class QQc : QQm, RSBOperation {

    public void Exec(RSBContext context) {
      OnCreate(context);

      context.Call(createOperation("jsonproviderDisconnect"), req);

      context.Call(createOperation(""), req);
    }

    public string Info() {
      string ret = "";
      return ret;
    }


  }
}
