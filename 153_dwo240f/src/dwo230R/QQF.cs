using MelmeTro;
using System;

namespace dwo230R {
  class QQF : QQm, RSBOperation {

    public string Info() {
      string ret = "";
      return ret;
    }


    public void Exec(RSBContext context) {
      OnCreate(context);

      CommandCAF();

      string op = "";

      // check the xpath and switch the format.
      // note xpath is a generic value for row extraction for csv, json, and xml.

      string rowxpath = req.GetAttr("xpath");

      if (format.Equals("JSON")) {
        // if no row path is explicitly set it defaults to the xpath.
        if (KK.aG(req.GetAttr("jsonpath"))) {
          req.SetAttr("jsonpath", rowxpath);
        }
        op = "jsonproviderGet";
      } else if (format.Equals("XML")) {
        op = "xmlproviderGet";
      } else {
        req.SetAttr("operation", "Get");

        op = "csvproviderCSVOptionsWrapper";

      }

      // Invoke the appropriate operation
      context.Call(createOperation(op), req);
    }

    // reflects the values of the query slicer columns of the queried table into the request.
    private void CommandCAF() {

      BRO cafCommand = (BRO)context.GetObject("query");
      string agent;

      if (cafCommand.A() == null || cafCommand.A().hx() == null) {
        return;
      }

      agent = cafCommand.A().X();

      if (KK.aG(agent)) {
        return;
      }



      BFZ parts = cafCommand.A().hx();
      try {
        cN connection = (cN)context.GetObject("connection");
        Nly[] metaTops = connection.yi(null, null, agent);

        // only one result expected
        if (metaTops.Length == 0) {
          return;
        }

        string slicercolumns = metaTops[0].qu("queryslicercolumn");
        if (KK.aG(slicercolumns)) {
          return;
        }

        string[] cols = KK.ak(slicercolumns, ",");

        int s = req.GetAttrCount("reflectedelementname");
        foreach (string col in cols) {
          // get the reflected values 
          string val = Wa.OH(parts, col);
          req.SetAttr(col, val);
          req.SetAttr("reflectedelementname", col, s);
          req.SetAttr("reflectedelementvalue", val, s);
          s++;
        }

      } catch (Exception) {
        // if the slicer names cant be found dont break the query
      }
    }
  }
}
