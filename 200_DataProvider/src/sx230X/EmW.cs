/*
 * Term replacer used in star expansion over one wrapped query. wx picks EgT references that are
 * unqualified or carry the query's name, and whose r() matches a select-list name of that query.
 * wO swaps such a reference for the matching select-list entry and gives it a new qualifier and
 * name.
 */
namespace sx230X
{
   using System.Data.Common;
   
   using sx374X;
   using sx375X;
   using sx452X;
   
   using sx493X;
   using sx494X;
   using sx495X;
   using sx500X;
   using sx622X;
   using sx631X;
   using sx643X;
   using sx665X;
   using sx738X;
   using sx768X;
   
   /// <summary>
   /// Alias replacer for star select expansion.
   /// </summary>
   internal sealed class EmW : EQc
   {
      /// <summary>
      /// Query to derive names from.
      /// </summary>
      private readonly ERR query;
      
      public EmW(ERR q)
      {
         query = q;
      }
      
      public bool wx(EvT e1, EvT e2)
      {
         if(false == e1 is EgT)
         {
            return false;
         }
         EgT ec = (EgT)e1;
         if((null != ec.Tq())
               && false == Ba.nB(ec.Tq().E(), query.E()))
         {
            // not the column we are looking for
            return false;
         }
         foreach(EvW es in query.Q().lK())
         {
            if(Ba.nB(ec.r(), es.m()))
            {
               return true;
            }
         }
         return false;
      }
      
      public EvT wO(
            EvT e,
            EvT e2
      )
      {
         if(false == e is EgT)
         {
            return e;
         }
         EgT ec = (EgT)e;
         EvW match = null;
         foreach(EvW column in query.Q().lK())
         {
            if(Ba.nB(ec.r(), column.m()))
            {
               match = column;
               break;
            }
         }
         if(null == match)
         {
            return e;
         }
         // The matched entry is first passed through an Emc built on the same query.
         EvW es = (EvW)EQs.g(match, (EvT)null, new Emc(query));
         ERR tseq;

         // qualified refer just to containing query projections
         if((query.Q().TT().a()) > 0)
         {
            // With TT() entries the match's own qualifier is used. Otherwise an existing qualifier
            // is rebuilt from the query's lF() parts together with the reference's E().
            tseq = match.Tq();
         }
         else
         {
            tseq = ec.Tq();
            if(null != tseq)
            {
               ERR qseq = query.Q().lF();

               tseq = new ERR(qseq.m(), qseq.r(), qseq.s(), tseq.E()); // new alias yes
            }
         }
         // The reference's m() is kept as the name only when e2 is null.
         string vix = (null != e2) ? null : ec.m(); // restore pseudo name quoting
         return new EZx().h(es).d(tseq).n(vix).X();
      }
   }
}
