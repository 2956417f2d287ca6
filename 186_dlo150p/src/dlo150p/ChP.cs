/*
 * Handles rsb:import. The constructor checks the lib, prefix and ns attributes once and keeps them
 * as CJa expressions. jO evaluates them against the run context and passes the results to the
 * engine's VW, so the values are re-evaluated on every run.
 */
using System;

namespace dlo150p
{
   internal sealed class ChP : Cot
   {
      private CJa libExpr = null;
      protected internal Cxe Y;
      private CJa nsExpr = null;
      private CJa prefixExpr = null;
      public ChP(Cxe b)
      {
         this.Y = b;

         // ChG.S receives the element's t() before any attribute is read, so it runs even when the
         // checks below then throw.
         ChG.S(b.t());

         ListEnumerator cyrEnum = this.Y.cpf.L();
         while (cyrEnum.jW())
         {
            Cxh cxh = (Cxh)cyrEnum.ji();
            string sName = cxh.r();
            string sValue = cxh.X();
            if (Cuo.S(sName, "lib"))
            {
               this.libExpr = new CJa(sValue, this.Y);
               continue;
            } else if (Cuo.S(sName, "prefix"))
            {
               this.prefixExpr = new CJa(sValue, this.Y);
               continue;
            } else if (Cuo.S(sName, "ns")) {
               this.nsExpr = new CJa(sValue, this.Y);
               continue;
            }
            throw new Cad("rsb:import",
                            "Unknown attribute " + sName + ".", this.Y);
         }

         if (this.libExpr == null)
         {
            throw new Cad("rsb:import",
                              "Attribute 'lib' must be specified for rsb:import.", this.Y);
         }

         // 'ns' may appear alone, but 'prefix' without 'ns' is rejected.
         if (this.prefixExpr != null && this.nsExpr == null)
         {
            throw new Cad("rsb:import",
                              "Attribute 'ns' must be specified with the 'prefix' attribute in rsb:import.", this.Y);
         }
      }

      public void jO(ChJ b)
      {
         CeS cmqEngine = b.n();

         // Load the library.
         String ns = nsExpr == null ? null : nsExpr.J(b);
         // Optional attributes that are absent reach VW as null, not as empty strings. 'lib' is
         // always present because of the constructor's check.
         String prefix = prefixExpr == null ? null : prefixExpr.J(b);
         cmqEngine.VW(libExpr.J(b), ns, prefix);
      }
   }
}
