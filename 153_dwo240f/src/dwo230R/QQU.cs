using MelmeTro;

namespace dwo230R {

  /// <summary>
  /// Create schema operation via json, xml or csv
  /// </summary>
  class QQU : QQm, RSBOperation {

    public void Exec(RSBContext context) {
      OnCreate(context);

      string op = "";
      // check the xpath and switch the format.
      // note xpath is a generic value for row extraction for csv, json, and xml.

      string rowxpath = req.GetAttr("xpath");

      if (format.Equals("JSON")) {
        req.SetAttr("jsonpath", rowxpath);
        op = "jsonproviderCreateSchema";
      } else if (format.Equals("XML")) {
        op = "xmlproviderCreateSchema";
      } else {
        op = "csvproviderCreateSchema";
      }

      // Invoke the appropriate operation
      context.Call(createOperation(op), req);
    }

    public string Info() {
      string ret = "";
      return ret;
    }
  }
}
