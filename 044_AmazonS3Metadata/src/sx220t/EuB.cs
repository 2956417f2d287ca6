/*
 * Runs a named object operation: PV calls ZP, reads "operationName" from b, maps it to an
 * operation object in createOperation, and hands that object to b.UQ together with gou. Before the
 * hand-off, an upload or copy request made while I.im(atL.n) is false puts its name into opname,
 * and the tQr.ai check on opname decides whether the "does not allow" error is thrown, with that
 * name filling the {0} slot.
 */
using System;
using System.Data.SqlTypes;
using System.Xml.XPath;
using System.Data.Common;

using amazons3ADOOpsApi;

namespace sx220t {
  internal class EuB: uBE, aVm {
    public void PV(NZa b) {
      ZP(b);

      bool writeAllowed = I.im(atL.n);
      string opname = "";
      string operationName = b.Ca("operationName");
      aVm operation = createOperation(operationName);

      if (operation is EEa && !writeAllowed)
      {
        opname = "UploadObject";
      }
      else if (operation is Euo && !writeAllowed)
      {
        opname = "CopyObject";
      }
      
      if (!tQr.ai(opname))
      {
        throw aaw.W(
          opname,
          "The provider does not allow the \"{0}\" operation.",
          opname
          );
      }

      b.UQ(operation, gou);

      return;
    }

    private aVm createOperation(string operationName) {
      aVm operation = null;

      // Names are matched with case-sensitive ordinal Equals, so "uploadobject" or any unlisted
      // name leaves operation null.
      if (operationName.Equals("DownloadObjects"))
      {
        operation = new EuZ();
      }
      else if (operationName.Equals("UploadObject"))
      {
        operation = new EEa();
      }
      else if (operationName.Equals("CopyObject"))
      {
        operation = new Euo();
      }
      else if (operationName.Equals("DeleteObject"))
      {
        operation = new Eug();
      }
      else if (operationName.Equals("MoveObject"))
      {
        operation = new EEt();
      }

      return operation;    }
    public string PK() {
      string b = "";
      return b;    }
  }
}
