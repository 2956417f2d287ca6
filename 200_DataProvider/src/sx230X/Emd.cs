namespace sx230X
{
   using System.Collections;
   using System.Collections.Generic;
   
   using sx374X;
   
   using sx493X;
   using sx494X;
   using sx495X;
   using sx496X;
   using sx497X;
   using sx498X;
   using sx500X;
   using sx504X;
   using sx514X;
   using sx564X;
   using sx579X;
   using sx592X;
   using sx611X;
   using sx631X;
   using sx642X;
   using sx643X;
   using sx646X;
   using sx651X;
   using sx683X;
   using sx684X;
   using sx703X;
   using sx738X;
   
   /// <summary>
   /// This class is responsible for handling star projection in column names.
   /// It expands star column projections with table objects to the corresponding
   /// table columns or projections.
   /// </summary>
   internal sealed class Emd : Epm
   {	   
      /// <summary>
      /// Whether table columns may be fetched from the connection.
      /// </summary>
      private readonly bool expandFromConnection;
      
      /// <summary>
      /// Constructor for the given arguments.
      /// </summary>
      /// <param name="processor">Parent SQL Statement processor.</param>
      /// <param name="errors">Error list.</param>
      public Emd(
            Epm processor,
            IList<System.Exception> errors
      )
            : this(processor, errors, false)
      {
      }

      /// <summary>
      /// Constructor for the given arguments.
      /// </summary>
      /// <param name="processor">Parent SQL Statement processor.</param>
      /// <param name="errors">Error list.</param>
      /// <param name="pr">Projection.</param>
      public Emd(
            Epm processor,
            IList<System.Exception> errors,
            bool pr
      )
         : base(processor, errors)
      {
         this.expandFromConnection = pr;
      }

      private static pZ pseudoNameHandler = new EmY(false);

      /// <summary>
      /// Expands star projection column names.
      /// </summary>
      /// <param name="ic">Identifier column.</param>
      /// <param name="eing">Input column list.</param>
      /// <param name="etk">Connection for DB access.</param>
      /// <param name="eing2">List of tables</param>
      private void ExpandStar(
            EpB ic,
            EIZ<EvW> eing,
            KJ etk,
            EIZ<ERR> eing2
      )
      {
         // An unqualified star is left as it is; wy expands it table by table.
         if(ic.Tq() == null)
         {
            // well that was easy
         }
         else if((ic.Tq().Am())
               && false == ic.Tq().Q().j())
         {
            // handle table alias

            EIZ<EvW> tacl = ic.Tq().Q().lK();	   // table alias columnlist
            
            EIZ<EvW> acax = new EIZ<EvW>();

            // Duplicate names in the derived table's list would make the expanded columns
            // ambiguous, so the first duplicate is reported.
            Epd.g<EvW>(tacl, acax, new Emd.DuplicateNameFinder<EvW>());
            if(0 < acax.a())
            {
               throw EKU.a("Column Ambiguous Exception", "Column '{0}' is ambiguous.",
                     new object[] { acax.o(0).m() });
            }
            int sx = tacl.a();
            for(int k = 0;
                  k < sx;
                  k++)
            {
               EvW col = tacl.o(k);

               eing.Add(new EgT(ic.Tq(), col.m()));
            }
         }
         else if((ic.Tq().As())
               && (null != etk)
               && expandFromConnection)
         {
            ERR etn1 = ic.Tq();

            // Uses the matching FROM entry, matched by name, so the catalog lookup below gets the
            // entry's full qualification.
            for(int j = 0;
                  (null != eing2) && (j < eing2.a());
                  j++)
            {
               ERR tn2 = eing2.o(j);

               if(Ba.nB(etn1.E(), tn2.E()))
               {
                  etn1 = tn2;
                  break;
               }
            }
            EZo[] edsa = etk.qH(etn1.m(), etn1.r(), etn1.s());

            for(int j = 0;
                  j < edsa.Length;
                  j++)
            {
               // Pseudo columns are catalog entries but are never part of a star expansion.
               if(Ba.nv(edsa[j].SM("IsPseudoColumn"), false))
               {
                  continue;
               }
               eing.Add(new EgT(ic.Tq(), edsa[j].X()));
            }
         }
         else
         {
            // When there is no connection, or fetching is disabled, the star stays as it is.
            eing.Add(ic);
         }
      }

      /// <summary>
      /// This method overrides in visitor.
      /// </summary>
      /// <param name="me">Model element</param>
      /// <param name="etk">Connection for DB access.</param>
      public override void wy(
            EII me,
            KJ etk
      )
      {
         if(me is ERI)
         {
            wy(((ERI)me).t(), etk);
            wy(((ERI)me).a(), etk);
            return;
         }

         // new children visitor
         EmT evt = new EmT(this, N, etk);
         me.BZ(evt);

         ERF qs = (ERF)me;

         // dont need to analyze anything
         if(((null != me.lF()) && (null != me.lF().AA()))
               || (false == qs.j()))
         {
            return;
         }

         EIZ<ERR> etds = null;

         if(expandFromConnection)
         {
            etds = Epd.h(me, pseudoNameHandler);
         }

         EIZ<EvW> e1 = me.lK();
         int n = e1.a();
         EIZ<EvW> e2 = new EIZ<EvW>();

         for(int y = 0;
               y < n;
               y++)
         {
            EvW es = e1.o(y);

            if(false == es is EpB)
            {
               e2.Add(es);
               continue;
            }
            else if(es.Tq() == null)
            {
               // if query has no derived table and this table is not in
               // table list we have to determine table names by testing
               if(null == etds)
               {
                  // The table list is fetched lazily, and only once per statement.
                  etds = Epd.h(me, pseudoNameHandler);
               }
               // With no tables found, the star stays in place rather than vanishing.
               if(0 == etds.a())
               {
                  e2.Add(es);
                  continue;
               }

               for(int k = 0;
                     k < etds.a();
                     k++)
               {
                  ERR eet = etds.o(k);

                  // An unqualified star becomes one qualified star per table in FROM order, for
                  // example: FROM a, b then a.*, b.*.
                  ExpandStar(new EpB(eet), e2, etk, null);
               }
            }
            else
            {
               ExpandStar((EpB)es, e2, etk, etds);
            }
         }
         // The select list is replaced as a whole; items that are not stars keep their positions.
         qs.SR(e2);
      }

      /// <summary>
      /// Reports select list elements whose name was already seen.
      /// </summary>
      internal sealed class DuplicateNameFinder<T> : ETN<T>
            where T : EvW
      {
         private dop<string, string> names = new dop<string, string>();

         public int OR(T b)
         {
            if(null == (object)b)
            {
               return -1;
            }
            else if(null == b.m())
            {
               return -1;
            }
            else if(this.names.ContainsKey(b.m()))
            {
               // 0 marks a duplicate; -1 means keep going. Null items and items with no name never
               // count.
               return 0;
            }
            this.names.yJ(b.m(), b.m());
            return -1;
         }
      }
   }
}
