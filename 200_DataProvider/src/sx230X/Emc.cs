namespace sx230X
{
   using System.Data.Common;
   
   using sx374X;
   using sx375X;
   
   using sx493X;
   using sx494X;
   using sx500X;
   using sx501X;
   using sx622X;
   using sx631X;
   using sx643X;
   using sx665X;
   using sx738X;
   using sx768X;
   
   /// <summary>
   /// Pseudo column replacer for star select expansion.
   /// Deal with problems of projection list column rowid conflicts and fix by substitution.
   /// </summary>
   internal sealed class Emc : EQc
   {
      /// <summary>
      /// Query to derive names from.
      /// </summary>
      private readonly ERR query;
      
      /// <summary>
      /// Spec replacer to use for rowid substitutions.
      /// </summary>
      private EmW aliasReplacer;
      
      public Emc(ERR q)
      {
         query = q;
      }
      
      public bool wx(EvT e1, EvT e2)
      {
      // A star inside COUNT is left alone, so COUNT(*) still counts rows.
      if((e1 is EpB)&&(e2 is EgE)&&(Ba.nB("COUNT", ((EgE)e2).r()))) return false;
         return e1 is EgT;
      }
      
      public EvT wO(EvT e, EvT e2)
      {
         // With TT items, identifiers are left alone.
         if(query.Q().TT().a() > 0)
         {
            return e;
         }
         EgT eid = (EgT)e;
         // Nested identifiers get only the derived table qualifier; names are matched only at the
         // top level.
         if(e2 != null)
         {
            return new EZx().h(e).d(new ERR(query.E())).X();
         }
         
         // find corresponding column
         foreach (EvW es in query.Q().lK())
         {
            if(Ba.nB(eid.m(), es.m()))
            {
               // Aggregate items are handled through the alias replacer, which is built once and
               // then reused.
               if(es is EgE)
               {
                  if(null == aliasReplacer)
                  {
                     aliasReplacer = new EmW(query);
                  }
                  return EQs.g(e, e2, aliasReplacer);
               }
               return new EZx().h(es).d(new ERR(query.E())).X();
            }
         }
         return new EZx().h(e).d(new ERR(query.E())).X();
      }
   }
}
