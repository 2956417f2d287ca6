/*
 * Registers two schemas, "ews" and "msgraph", each with its own property set; msgraph starts from
 * the shared defaults in NEq.A. xk() picks one by the lowercased "schema" connection value, which
 * defaults to "ews".
 */
using System;
using MelmeTro;

namespace caldeRa {
  internal class NEW : ceo222X.kME {
      public override void xL() {
        kUj prop = new kUj();
        prop.K(NEq.a);
        prop.d(kUI.i, kYE.e("-CriteriaWithSubQuery"));
        prop.d(kUI.ec, new[] {"yyyy-MM-dd'T'HH:mm:sszzz", "dd/MM/yyyy hh:mmaa", "yyyy-MM-ddZZZZ"});
        prop.d(kUI.bC, "User,Password");
        prop.d(kUI.I, typeof(NYU));
        prop.d(kUI.A, new[] {"User", "Server"});
        I("ews", prop);

        kUj prop2 = new kUj();
        NEq.A(prop2);
        prop2.d(kUI.ec, new[] {"yyyy-MM-dd'T'HH:mm:ss.fffzzz"});
        prop2.d(kUI.i, kYE.s);
        prop2.d(kUI.bS, ksd.T);
        prop2.d(kUI.T, typeof(NLF));
        prop2.d(kUI.A, new[] {"Tenant"});
        prop2.d(kUI.I, typeof(NLZ));
        I("msgraph", prop2);
      }

      protected internal override string xk() {
        String ret = MF.Oi(PF().OC("schema"), "ews").ToLower();
        return ret;
      }
  }
}
