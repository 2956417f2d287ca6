/*
 * Exec writes one construct to a generator looked up by handle through QdN.R. The type input,
 * default ELEMENT and case-insensitive, is mapped to a code from 1 to 7, and the name, value and
 * namespace lists are passed with it to QdN.Q. An unknown type throws ye.
 */
using MelmeTro;

using System;

namespace dwo230R {
  internal class Qdl : RSBOperation {
    public string Info() {
      string sInf = "";

      return sInf;
    }

    public void Exec(RSBContext externalContext) {
      QdG iGen = QdN.R(externalContext, externalContext.GetInput("handle"));
      try {
        string Sinp_type = KK.Rx(externalContext.GetInput("type"), "ELEMENT").ToUpper();
        int NInputType = -1;
        if (Sinp_type.Equals("ELEMENT"))
          NInputType = 1;
        else if (Sinp_type.Equals("ENDELEMENT"))
          NInputType = 2;
        else if (Sinp_type.Equals("ATTRIBUTE"))
          NInputType = 3;
        else if (Sinp_type.Equals("STRING"))
          NInputType = 4;
        else if (Sinp_type.Equals("EVDEFEN"))
          NInputType = 5;
        else if (Sinp_type.Equals("COMMENT"))
          NInputType = 6;
        else if (Sinp_type.Equals("RAW"))
          NInputType = 7;
        else throw new ye("Unknown input type.");

        // The three lists are gathered independently, so their lengths are not checked against
        // each other here.
        jNB<string> names = new jNB<string>();
        int iMax = externalContext.GetInputCount("name");
        for (int i = 0; i < iMax; i++)
          names.Add(externalContext.GetInput("name", i));
        jNB<string> values = new jNB<string>();
        iMax = externalContext.GetInputCount("value");
        for (int i = 0; i < iMax; i++)
          values.Add(externalContext.GetInput("value", i));
        jNB<string> namespaces = new jNB<string>();
        iMax = externalContext.GetInputCount("namespace");
        for (int i = 0; i < iMax; i++)
          namespaces.Add(externalContext.GetInput("namespace", i));
        QdN.Q(iGen, NInputType, names, values, namespaces);
      } finally {
        // J runs only when no handle input was given and a generator was returned, and it runs
        // even when QdN.Q throws.
        if (null != iGen && KK.aG(externalContext.GetInput("handle")))
          iGen.J(); // Need to close stuff here when the user doesn't close the handles
      }
    }

  }
}
