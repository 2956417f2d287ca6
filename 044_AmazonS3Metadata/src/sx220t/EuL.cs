/*
 * ywh always returns true. When T is set, ywK calls a.VP with each field's lowercased name and the
 * a.CZ value of its "other:internalname" property. Fields are skipped where tQr.ai rejects that
 * property or tQr.EG matches it to the name; when T is not set, base.ywK runs instead.
 */
using System;
using System.Data.SqlTypes;
using System.Xml.XPath;
using System.Data.Common;

using amazons3ADOOpsApi;

namespace sx220t {
  internal class EuL: uPL {
    
    public override bool ywh() {
      bool result = true;
      return result;    }
    
    public override void ywK(utQ a) {
      if (T)
      {
        Nts[] fields = this.n.n();
        foreach (Nts field in fields)
        {
          string internalName = field.OT("other:internalname");
          if (!tQr.ai(internalName) && !tQr.EG(internalName, field.H()))
          {
            a.VP(field.H().ToLower(), a.CZ(internalName));
          }
        }
      }
      else
      {
        base.ywK(a);
      }

      return;
    }
  }
}
