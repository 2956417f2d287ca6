namespace sx230X
{
   using System;
   using System.Collections;
   using System.Collections.Generic;
   using System.Data.Common;
   
   using sx374X;
   using sx375X;
   using sx452X;
   
   using sx493X;
   using sx494X;
   using sx495X;
   using sx496X;
   using sx497X;
   using sx500X;
   using sx501X;
   using sx536X;
   using sx579X;
   using sx592X;
   using sx596X;
   using sx598X;
   using sx603X;
   using sx612X;
   using sx620X;
   using sx621X;
   using sx622X;
   using sx631X;
   using sx642X;
   using sx643X;
   using sx646X;
   using sx651X;
   using sx660X;
   using sx661X;
   using sx662X;
   using sx665X;
   using sx683X;
   using sx684X;
   using sx693X;
   using sx711X;
   using sx731X;
   using sx738X;
   using sx768X;
   using sx842X;

   /// <summary>
   /// This class represents an Epv used to walk in the expression tree from in starting from
   /// a select list or from a query specification. It is used to expand star projection
   /// projections for query specification without derived table missed by the initial star
   /// projection resolution that we apply.
   /// </summary>
   internal sealed class EmT : EIx
   {
      /// <summary>
      /// Parent visitor.
      /// </summary>
      private readonly EpQ parent;

      /// <summary>
      /// List of exceptions to populate.
      /// </summary>
      private readonly IList<System.Exception> errors;
      
      private readonly KJ etkconn;
      
      public EmT(
            EpQ parent,
            IList<System.Exception> errors,
            KJ etkconn
      )
      {
         this.parent = parent;
         this.errors = errors;
         this.etkconn = etkconn;
      }

      public void SA(ERR tseq)
      {
         if(tseq.Am())
         {
            // if derived table has an expression with star select we need to expand it
            try
            {
               // Errors are gathered so one bad nested query does not stop the others from being
               // visited.
               parent.wy(tseq.Q(), etkconn);
            }
            catch(System.Exception ex)
            {
               errors.Add(ex);
            }
         }
         if(tseq.Ar())
         {
            // another set op specification
            try
            {
               SA(tseq.o());
            }
            catch(System.Exception ex)
            {
               errors.Add(ex);
            }
         }

         // Visits each joined table in chain order, recursing into derived tables and set
         // operations.
         if(tseq.AE())
         {
            Ega eg = tseq.L();

            SA(eg.a());
            tseq = eg.a();
         }
      }

      public void SA(EII me)
      {
      }

      /// <summary>
      /// This is a node.
      /// </summary>
      public void SA(EvW me)
      {
         if(me is ERv)
         {
            // might have been skipped in handling derived table columns
            try
            {
               parent.wy(((ERg)((ERv)me).Ty()).E(), etkconn);
            }
            catch(System.Exception ex)
            {
               errors.Add(ex);
            }
         }
      }

      public void SA(Eva exps)
      {
         
         if(exps is EvN)
         {
            // might have been skipped in handling derived table columns
            try
            {
               parent.wy(((EvN)exps).v(), etkconn);
            }
            catch(System.Exception ex)
            {
               errors.Add(ex);
            }
         }
         else if(exps is EvF)
         {
            // query specification with a subquery => might have been skipped in handling derived table columns
            try
            {
               parent.wy(((EvF)exps).o(), etkconn);
            }
            catch(System.Exception ex)
            {
               errors.Add(ex);
            }
         }
         else if(exps is Evo)
         {
            Evo re = (Evo)exps;

            // query specification with an exists => might have been skipped in handling derived table columns
            if((re.n()) is ERg)
            {
               // Exceptions from comparison operands are dropped, not logged, unlike the other
               // branches.
               try
               {
                  parent.wy(((ERg)re.n()).E(), etkconn);
               }
               catch(System.Exception ex)
               {
                  // dont care here
               }
            }
            if((re.m()) is ERg)
            {
               try
               {
                  parent.wy(((ERg)re.m()).E(), etkconn);
               }
               catch(System.Exception ex)
               {
                  // dont care here
               }
            }
         }
      }

      /// <summary>
      /// This is a node.
      /// </summary>
      public void SA(
            EvB me
      )
      {
         // Wraps the node in a table reference so that SA(ERR) handles it like a derived table.
         SA(new ERR(me.E(),
               me.o()));
      }
   }
}
