using MelmeTro;

using System;

namespace dwo230R {
  internal class QTv : QTx, QTp {
    protected internal string P = null;     // Search path for this XMLDOM
    public QTv(string h, bool i) {
      P = h;
      H(true);
      U("ResolveXPathOnSet=False");
      U("PreserveWhitespace=" + KK.at(i));
    }

    // Search for an exact match of a supplied uri
    public string cl(string I) {
      if (KK.aG(I)) return null;
      int E = S();
      for (int i=0; i < E; i++)
        if (jNR.J(I, o(i)))
          return C(i);
      return null;
    }

    public bool cj(string E) {
      return null!=P && P.Equals(E);
    }

  }
}
