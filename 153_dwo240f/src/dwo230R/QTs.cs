/*
 * Exec opens an XML source and pushes one item whose handle output comes from QdN.H, called with
 * code 1 for a uri in READ mode, 2 for a uri in WRITE mode and 3 for text. When both uri and text
 * are given, the uri wins; mode defaults to READ and is compared without regard to case.
 */
using MelmeTro;

using System;

namespace dwo230R {
  internal class QTs : RSBOperation {
    public string Info() {
      string sInf = "";

      return sInf;
    }

    public void Exec(RSBContext C) {
      // Open the URL, Throw exception on error, if successful, return the handle
      string Sr = C.GetInput("uri");
      string Sw = C.GetInput("text");
      string SHandle = null;
      string SMode = KK.Rx(C.GetInput("mode"), "READ").ToUpper();

      if (!SMode.Equals("READ") && !SMode.Equals("WRITE"))
        throw new RSBException("Open", "Open requires Mode to be READ or WRITE");

      if (KK.aG(Sr) && KK.aG(Sw))
        throw new RSBException("Open", "URI or Text must be supplied.");

      if (!KK.aG(Sr)) {
        SHandle = QdN.H(SMode.Equals("READ") ? 1 : 2, C.GetInput("uri"), C.GetInput("schemafile"), C);
      } else if (!KK.aG(Sw)) {
        SHandle = QdN.H(3, Sw, C.GetInput("schemafile"), C);
      }

      C.SetOutput("handle", SHandle);
      C.PushItem();
    }
  }
}
