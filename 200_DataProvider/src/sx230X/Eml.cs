/*
 * Resolves table references through the connection and rejects ambiguous matches. wy expands the
 * lF() of Egc, ERZ and Evm elements and recurses into their inner statement. It splits ERI
 * elements into their two parts. For ERF statements it runs an EmT child visitor, then expands
 * lF() and each table chained after it. ExpandTableName either reruns wy on a nested chain wrapped
 * in a temporary ERF, or fills a missing m() or r() from FindTable. FindTable asks the connection
 * with qV and then qp and lets SingleTable pick the single match.
 */
namespace sx230X
{
   using System.Collections;
   using System.Collections.Generic;
   
   using sx374X;
   
   using sx493X;
   using sx494X;
   using sx495X;
   using sx500X;
   using sx579X;
   using sx612X;
   using sx620X;
   using sx631X;
   using sx651X;
   using sx684X;
   
   /// <summary>
   /// This EpM handles table names to be fully qualified in SQL statements.
   /// Detects ambiguities in full qualification and raises an ambiguity error.
   /// </summary>
   internal sealed class Eml : Epm
   {
      /// <summary>
      /// Constructor.
      /// </summary>
      /// <param name="processor">Parent SQL Statement processor.</param>
      /// <param name="errors">Error list.</param>
      public Eml(Epm processor,
            IList<System.Exception> errors
      )
         : base(processor, errors)
      {
      }

      public override void wy(
            EII me,
            KJ etk
      )
      {
         if(false == me is ERh)
         {
            if((me is Egc)
                  || (me is ERZ)
                  || (me is Evm))
            {
               // Without a connection nothing is rewritten here, but the inner statement is still
               // visited.
               if(null != etk)
               {
                  me.Sw(ExpandTableName(me.lF(), etk));
               }

               ERh inner;
               if(me is Egc)
               {
                  inner = ((Egc)me).i();
               }
               else if(me is ERZ)
               {
                  inner = ((ERZ)me).i();
               }
               else
               {
                  inner = ((Evm)me).k();
               }
               if(null != inner)
               {
                  wy(inner, etk);
               }
            }
            return;
         }
         else if(me is ERI)
         {
            wy(((ERI)me).t(), etk);
            wy(((ERI)me).a(), etk);
            return;
         }
         ERF qs = (ERF)me;

         EmT evt = new EmT(this, N, etk);
         me.BZ(evt);

         // dont need to analyze anything
         if(null == etk)
         {
            // The EmT visitor has already run, so nested statements are handled even when this
            // statement is left unchanged.
            return;
         }
         else if(null == qs.lF())
         {
            return;
         }
         else if(qs.lF().AH())
         {
            return;
         }
         ERR r1;
         
         r1 = ExpandTableName(qs.lF(), etk);
         Ega rafc = r1.L();
         // Each chained link is expanded in turn and rebuilt only when ExpandTableName returned a
         // new ERR; the walk continues from the expanded table's L().
         while(null != rafc)
         {
            ERR el = ExpandTableName(rafc.a(), etk);
            if(el != rafc.a())
            {
               r1 = EQs.o(r1, rafc, new Ega(rafc.P(), el, rafc.Y(), rafc.W(), rafc.h()));
            }
            rafc = el.L();
         }
         qs.Sw(r1);
      }

      /// <summary>
      /// Expands query Table Query.
      /// </summary>
      /// <param name="tabq">Table qualification.</param>
      /// <param name="cot">Connection to DB.</param>
      /// <returns>Expanded query Table Query.</returns>
      private ERR ExpandTableName(
            ERR tabq,
            KJ cot
      )
      {
         if(tabq.Ar())
         {
            // A temporary ERF with an empty select list lets wy's ERF path rewrite the nested
            // chain. The result is kept only if wy replaced the chain.
            ERF wf = new ERF((IU)null);
            wf.Sw(tabq.o());
            wf.SR(new EIZ<EvW>());
            wy(wf, cot);
            
            if(tabq.o() != wf.lF())
            {
               tabq = new ERR((string)null, (string)null, (string)null, tabq.E(), tabq.L(), wf.lF(), (ERh)null, (ERQ)null);
            }
            return tabq;
         }
         else if(false == tabq.Am())
         {
		      // A plain table reference is looked up only when m() or r() is missing; if no match
		      // is found it stays unchanged.
		      if((tabq.m() == null)
		            || (tabq.r() == null))
            {
               dxR tbl = FindTable(tabq, cot);
               if(tbl != null)
               {
                  tabq = new ERR(tbl.m(), tbl.P(), tabq.s(), tabq.E(), tabq.L());
               }
            }
         }
         return tabq;
      }

      /// <summary>
      /// Looks up unqualified table identifiers.
      /// </summary>
      /// <param name="tn">Table qualification.</param>
      /// <param name="cot">Connection to DB.</param>
      /// <returns>The matching table or null.</returns>
      private static dxR FindTable(
            ERR tn,
            KJ cot
      )
      {
         // qp is consulted only when qV gives no single match, and an ambiguous qV result throws
         // before qp is tried. For example, two entries from qV throw, while zero entries fall
         // through to qp.
         dxR[] ls = cot.qV(tn.m(), tn.r(), tn.s());
         
         dxR m = SingleTable(tn, ls);
         if(m != null)
         {
            return m;
         }
         ls = cot.qp(tn.m(), tn.r(), tn.s());

         m = SingleTable(tn, ls);
		return m;
      }
      
      private static dxR SingleTable(
            ERR tn,
            dxR[] vt
      )
      {
         // More than one match throws, with tn.v() in the message; a null or empty array gives
         // null.
         if((null != vt) && (vt.Length > 1))
         {
            throw EKU.a("Table Ambiguous Exception", "Table '{0}' is ambiguous.",
                  new object[] { tn.v() });
         }
         else if((null != vt) && (vt.Length == 1))
         {
            return vt[0];
         }
         
         return null;
      }
   }
}
