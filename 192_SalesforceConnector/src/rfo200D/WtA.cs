/*
 * Decides, clause by clause, which parts of a SQL statement can be pushed into the generated query
 * and which must be handled elsewhere. Mi must run first: it stores the statement, creates the
 * shared Wtg builder and sets isOrderItemsRest, which every other override reads. For the
 * OrderItemsRest table, every override shown here except MG returns false. MG accepts only an AND
 * of OrderId equality comparisons for that table. For other tables, each override asks
 * queryBuilder whether it can render its clause, and a gS exception counts as "not supported".
 * Criteria and GROUP BY answers are cached after the first call, and the column lists used for
 * sorting and aggregation are loaded only once.
 */
using System;
using System.Security.Cryptography;
using rfo200D;
using EvdeFen.Sdk;

namespace rfo200D{
   internal class WtA : MB{
      private Wtg queryBuilder;
      private XRW statement;

      /// <summary>
      /// Rejects any XAB when one of the table's columns matches "ReportFilter", and rejects every
      /// XRt outright. The fjL passed to queryBuilder.J is not kept, so the only result used from
      /// that call is whether it throws gS, which the catch turns into false.
      /// </summary>
      protected internal override bool Mc(XAX t){
         if (isOrderItemsRest)
         {
            return false;
         }
         else
         {
            try
            {
               if (t is XAB)
               {
                  XjU[] columns=vR.D(this.bey,this.statement.I());
                  foreach (XjU column in columns)
                  {
                     if (Dz.ly(column.W(),"ReportFilter"))
                     {
                        return false;
                     }
                  }
                  queryBuilder.J((XUv) this.statement,(XAB) t,new fjL(),true);
               }
               else if (t is XRt)
               {
                  return false;
               }

               return base.Mc(t);
            }
            catch (gS)
            {
               return false;
            }
         }
      }


      /// <summary>
      /// Sets up per-statement state and must precede the other overrides. The table name is
      /// lowercased at the start, so the three metadata-table comparisons below match regardless of
      /// how the name was written.
      /// </summary>
      protected internal override MM Mi(XRW u)
      {
         this.statement=u;
         queryBuilder=new Wtg(this.bey,u);
         queryBuilder.M=true;
         queryBuilder.VT(this.bey.qj());
         string tableName=this.statement.I().ToLower();
         isOrderItemsRest=Dz.ly(tableName,"OrderItemsRest");
         bool isMetadataTable="picklistvalues".Equals(tableName) || "tablerelationships".Equals(tableName) || "formulas".Equals(tableName);
         queryBuilder.Vs(isMetadataTable);
         // If reading a setting throws gS, the rest of this block is skipped.
         // aggregateCompoundFields then stays false and groupByCoversColumns keeps its initial
         // true.
         try
         {
            aggregateCompoundFields=Dz.lh(this.bey.qH("AggregateCompoundFields"),false);
            queryBuilder.VW(aggregateCompoundFields);
            groupByCoversColumns=GroupByCoversColumns(u);
         }
         catch (gS)
         {
         }

         return base.Mi(u);
      }


      /// <summary>
      /// Renders the projection and records whether it holds expressions, which MZ reads later. A
      /// "*" result means the columns could not be listed, so projectionSupported is set false and
      /// MZ then returns true.
      /// </summary>
      protected internal override bool Mr(XtW x)
      {
         if (isOrderItemsRest)
         {
            return false;
         }
         else
         {
            try
            {
               queryBuilder.VR(Dz.lh(this.bey.qH("StripCustomSuffix"),false));
               MS connectionSettings=(MS) this.bey.qk(null);
               string projection=queryBuilder.m(connectionSettings,(XUv) this.statement);
               this.projectionHasExpressions=queryBuilder.s() || queryBuilder.Vp();
               queryBuilder.VJ();
               if (projection.Equals("*"))
               {
                  this.projectionSupported=false;
                  return false;
               }
               else
               {
                  MarkHandled(x.A(),Xji.Projection);
                  // Join items that queryBuilder reports through VB().Y() are passed to F and s
                  // one by one, the same way MarkHandled treats expressions it finds there.
                  foreach (object item in queryBuilder.VB().Y())
                  {
                     if (item is XtW)
                     {
                        this.F(Xek.Partial);
                        this.s((XtW) item,Xji.Projection);
                     }
                  }
                  queryBuilder.Q();
                  projectionSupported=true;
                  return true;
               }
            }
            catch (gS)
            {
               this.projectionSupported=false;
               return false;
            }
         }
      }

      /// <summary>
      /// Any exception is swallowed here, so the answer depends only on what queryBuilder.E managed
      /// to write into output before failing. Output that is still empty gives false.
      /// </summary>
      protected internal override bool MP(Xtp d)
      {
         if (isOrderItemsRest)
         {
            return false;
         }
         else
         {
            fjL output=new fjL();
            try
            {
               // The column list is fetched on the first call only. The flag is separate from
               // aggregateColumnsLoaded, but both call VJ with the same list.
               if (!this.sortColumnsLoaded)
               {
                  jz columns=vR.Q(this.bey,this.statement.I());
                  queryBuilder.VJ(columns);
                  sortColumnsLoaded=true;
               }
               queryBuilder.E(d,output,this.statement.I());
            }
            catch (System.Exception)
            {
            }

            return output.L() > 0;
         }
      }

      protected internal override bool MO(XAq k)
      {
         if (isOrderItemsRest)
         {
            return false;
         }
         else
         {
            bool supported=false;
            try
            {
               // Server-side aggregation is tried only when every selected column is in the GROUP
               // BY (computed in Mi) and the ServerSideAggregation setting allows it. The setting
               // defaults to true when unset.
               if (groupByCoversColumns && Dz.lh(this.bey.qH("ServerSideAggregation"),true))
               {
                  if (!this.aggregateColumnsLoaded)
                  {
                     jz columns=vR.Q(this.bey,this.statement.I());
                     queryBuilder.VJ(columns);
                     aggregateColumnsLoaded=true;
                  }
                  fjL output=new fjL();
                  LS settings=this.bey.qk(this.statement);
                  queryBuilder.R(output,k,settings);
                  supported=output.L() > 0;
               }
            }
            catch (gS)
            {
               supported=false;
            }

            // MarkHandled runs only on the unsupported path, including after a gS exception.
            if (!supported)
            {
               this.MarkHandled(k,Xji.Aggregate);
            }

            return supported;
         }
      }

      protected internal override bool Mt(XAD d)
      {
         if (isOrderItemsRest)
         {
            return false;
         }
         else
         {
            try
            {
               // The first answer is cached for all later calls, whatever expression d is passed.
               // A statement without GROUP BY items is always answered false.
               if (groupByChecked)
               {
                  return groupBySupported;
               }
               else
               {
                  groupByChecked=true;
                  if (this.statement.Sd() == null || this.statement.Sd().U() == 0)
                  {
                     this.s(d,Xji.GroupBy);
                     groupBySupported=false;
                     return false;
                  }
                  else
                  {
                     queryBuilder.J();
                     this.MarkHandled(((XRD) this.statement).T(),Xji.GroupBy);
                     groupBySupported=true;
                     return true;
                  }
               }
            }
            catch (gS)
            {
               this.s(d,Xji.GroupBy);
               groupBySupported=false;
               return false;
            }
         }
      }

      /// <summary>
      /// For OrderItemsRest, a filter is accepted only if it can be used to find the order. For
      /// other tables, the result of queryBuilder.p() is cached. The finally block sets
      /// criteriaChecked even when p() throws, so a failure is also remembered as false.
      /// </summary>
      protected internal override bool MG(XAq d)
      {
         if (isOrderItemsRest)
         {
            try
            {
               return IsOrderIdFilter(d,false);
            }
            catch (gS)
            {
               return false;
            }
         }
         else if (criteriaChecked)
         {
            return this.criteriaSupported;
         }
         else
         {
            try
            {
               queryBuilder.p();
               this.MarkHandled(this.statement.kP(),Xji.Criteria);
               return this.criteriaSupported=true;
            }
            catch (System.Exception)
            {
               return this.criteriaSupported=false;
            }
            finally
            {
               criteriaChecked=true;
            }
         }
      }

      protected internal override bool bw(XAq v)
      {
         if (isOrderItemsRest)
         {
            return false;
         }
         else
         {
            // Only a limit whose K(-1) value lies between 0 and 2000 inclusive is accepted. For
            // example, 500 passes, while 2001 and a returned -1 both fail. Any exception also ends
            // with false.
            if (v != null && v.Sa())
            {
               XRp limit=v.Sq();
               try
               {
                  int count=limit.K(-1);
                  if (count >= 0 && count <= 2000)
                  {
                     return true;
                  }
               }
               catch (System.Exception)
               {
               }
            }

            return false;
         }
      }


      /// <summary>
      /// Walks the expression tree. An XAU recurses into both operands, an XAS into its single
      /// operand, and an XAt into X() and n(). It stops at the first node that queryBuilder.VB()
      /// contains, so children of a matched node are not visited.
      /// </summary>
      private void MarkHandled(XAq expression,Xji clause)
      {
         if (expression != null)
         {
            if (queryBuilder.VB().Contains(expression))
            {
               this.F(Xek.Partial);
               this.s(expression,clause);
            }
            else if (expression is XAU)
            {
               this.MarkHandled(((XAU) expression).v(),clause);
               this.MarkHandled(((XAU) expression).J(),clause);
            }
            else if (expression is XAS)
            {
               this.MarkHandled(((XAS) expression).n(),clause);
            }
            else if (expression is XAt)
            {
               this.MarkHandled(((XAt) expression).X(),clause);
               this.MarkHandled(((XAt) expression).n(),clause);
            }
         }
      }


      /// <summary>
      /// Only AND between two OrderId filters is accepted. Any other XAU operator leaves both flags
      /// false. An XAS sets negated to true, which fails the final test, so any leaf under an XAS
      /// makes the result false. For example, OrderId = 'a' AND OrderId = 'b' is true, while NOT
      /// OrderId = 'a' is false.
      /// </summary>
      private bool IsOrderIdFilter(XAq expression,bool negated)
      {
         if (expression is XAU)
         {
            XAU logical=(XAU) expression;
            XtA op=logical.K();
            bool leftMatches=false;
            bool rightMatches=false;
            if (op == XtA.And)
            {
               leftMatches=this.IsOrderIdFilter(logical.v(),negated);
               rightMatches=this.IsOrderIdFilter(logical.J(),negated);
            }

            return rightMatches && leftMatches;
         }
         else if (expression is XAS)
         {
            return this.IsOrderIdFilter(((XAS) expression).n(),true);
         }
         else
         {
            // Anything that is not an XAU or an XAS is cast to XAt here. The column list is
            // fetched again on every leaf.
            XAt comparison=(XAt) expression;
            XDe comparisonOperator=comparison.m();
            CR column=new CR();
            CR value=new CR();
            jz columns=vR.Q(this.bey,this.statement.I());
            if (vR.g(comparison,column,value,columns,comparisonOperator,null))
            {
               return Dz.ly(column.MS(),"OrderId") && comparisonOperator == XDe.Equal && negated == false;
            }
            else
            {
               return false;
            }
         }
      }

      /// <summary>
      /// Returns true unless Mr produced a supported projection containing expressions. Before Mr
      /// has run, projectionSupported is false, so this returns true.
      /// </summary>
      protected internal override bool MZ(XAq x)
      {
         if (isOrderItemsRest)
         {
            return false;
         }
         else
         {
            return !this.projectionSupported || !this.projectionHasExpressions;
         }
      }


      /// <summary>
      /// Builds keys of the form table.column, with only the column part lowercased. When the
      /// statement has no joins (Se() is empty), the main table's name is used for every column.
      /// Each plain selected column that is not an XRz must match a GROUP BY key. For example,
      /// GROUP BY Account.Name with SELECT Name, Id fails on "Account.id". The result is also false
      /// when there is no GROUP BY, or when more than 100 items are selected.
      /// </summary>
      private bool GroupByCoversColumns(XRW query)
      {
         if (query.Sd() != null && query.Sd().U() != 0)
         {
            XRS singleTable=query.Se().U() == 0 ? query.kG() : null;
            ffW<string,object> groupByColumns=new ffW<string,object>();
            foreach (XAq groupByItem in query.Sd().s())
            {
               if (!(groupByItem is XAp))
               {
                  continue;
               }

               XAp column=(XAp) groupByItem;
               string tableName=singleTable != null ? singleTable.n() : column.Sf().n();
               string key=tableName + "." + column.v().ToLower();
               groupByColumns.K(key,"");
            }

            foreach (XAX selectItem in query.kt().s())
            {
               if (!(selectItem is XAp))
               {
                  continue;
               }

               XAp column=(XAp) selectItem;
               string tableName=singleTable != null ? singleTable.n() : column.Sf().n();
               string key=tableName + "." + column.v().ToLower();
               if (!(selectItem is XRz) && !groupByColumns.ContainsKey(key))
               {
                  return false;
               }
            }

            return query.kt().U() <= 100;
         }
         else
         {
            return false;
         }
      }


      /// <summary>
      /// The *Checked and *Loaded flags guard the lazy work in MG, Mt, MO and MP. The *Supported
      /// flags carry results between calls.
      /// </summary>
      private bool criteriaChecked=false;
      private bool groupByChecked=false;
      private bool aggregateColumnsLoaded=false;
      private bool sortColumnsLoaded=false;
      private bool criteriaSupported=false;
      private bool groupBySupported=false;
      private bool projectionSupported=false;
      private bool projectionHasExpressions=false;
      private bool aggregateCompoundFields=false;
      /// <summary>
      /// Starts true, so a gS thrown while Mi reads settings leaves server-side aggregation allowed
      /// by this check.
      /// </summary>
      private bool groupByCoversColumns=true;
      /// <summary>
      /// Set once in Mi and read at the start of every override.
      /// </summary>
      private bool isOrderItemsRest=false;
   }
}
