/*
 * Rewrites top-level select lists in phase 1 so that each item is either kept or replaced by the
 * column terms it is built from. The constructor captures the command's table and collects its
 * ColumnReference and NamedItem select items. ExpandTerms passes those items to
 * QueryNormalizer.RewriteTerm. RewriteList keeps non-call items and any call that TableHelper.c
 * accepts by name or that IsSupported allows, and expands every other item. With deduplication on,
 * an item or term is skipped when the ColumnComparer finds a match already in the result. For an
 * expanded nullable item, the node's fo and lh parts are also rebuilt through a ModeRewriter.
 */
using System.Collections.Generic;

namespace QueryRewriting
{
   internal sealed class ProjectionRewriter : QueryRewriter
   {
      private readonly QueryOptions options;

      private readonly SqlTable table;
      private readonly CommandText command;
      private ItemList<ColumnReference2> projectionColumns;
      private readonly bool removeDuplicates;
	  /// <summary>
	  /// One comparer instance is shared, and SetReference must run before each search because the
	  /// comparer holds the item being compared.
	  /// </summary>
	  private ColumnComparer<ColumnReference2> comparer = new ColumnComparer<ColumnReference2>();

      public ProjectionRewriter(QueryOptions queryOptions, CommandText commandText, bool deduplicate)
      {
         options = queryOptions;
         command = commandText;
         // The table is read once here, and IsSupported passes it to options.EY for every call it
         // checks.
         table = commandText.H().lR();
         removeDuplicates = deduplicate;
         CollectProjectionColumns();
      }

      /// <summary>
      /// Without the flag, duplicates are removed.
      /// </summary>
      public ProjectionRewriter(QueryOptions queryOptions, CommandText commandText) : this(queryOptions, commandText, true)
      {
      }

      /// <summary>
      /// Built once in the constructor, so later changes to the command's select list are not seen.
      /// Items that are neither ColumnReference nor NamedItem are skipped.
      /// </summary>
      private void CollectProjectionColumns()
      {
         projectionColumns = new ItemList<ColumnReference2>();
            foreach (ColumnReference2 column in command.H().lN())
         {
            if (column is ColumnReference)
            {
               projectionColumns.Add(column);
               continue;
            }

            if (column is NamedItem)
            {
               projectionColumns.Add(column);
            }
         }
      }

      /// <summary>
      /// Recursive check. ColumnReference, NamedItem and Literal are always supported. Aliased,
      /// Pair, Unary and Binary are supported only if all their children are. A Call is decided by
      /// options.EY against the captured table, and any other kind counts as supported. Example: a
      /// Binary of a column and a call g is supported only if EY accepts g.
      /// </summary>
      private bool IsSupported(Expression expression, QueryOptions queryOptions)
      {
         if (expression is ColumnReference)
         {
            return true;
         }

         if (expression is NamedItem)
         {
            return true;
         }

         if (expression is Literal)
         {
            return true;
         }

         if (expression is Aliased)
         {
            Aliased aliased = (Aliased) (object) expression;
            // An Aliased node here must wrap a Join, because any other child makes this cast throw
            // InvalidCastException.
            Join join = (Join) (object) aliased.GetChild();
            return (IsSupported(join.V(), queryOptions) && IsSupported(join.A(), queryOptions));

         }

         if (expression is Pair)
         {
            Pair pair = (Pair) (object) expression;
            return (IsSupported(pair.I(), queryOptions) && IsSupported(pair.n(), queryOptions));

         }

         if (expression is Unary)
         {
            Unary unary = (Unary) (object) expression;
            return IsSupported(unary.d(), queryOptions);

         }

         if (expression is Binary)
         {
            return (IsSupported(((Binary) (object) expression).s(), queryOptions) && IsSupported(((Binary) (object) expression).O(), queryOptions));

         }

         if (!(expression is Call))
         {
            return true;
         }

         Call call = (Call) (object) expression;
         if (!(queryOptions.EY(table, call)))
         {
            return false;
         }

         return true;
      }

      protected override ItemList<B> RewriteList<B>(ItemList<B> items)
      {
         if (CurrentPhase != (NodeKind) 1)
         {
            return items;
         }

         if (!(PhaseStack.I() || PhaseStack.n().h == (NodeKind) 0))
         {
            return items;
         }

         ItemList<B> result = new ItemList<B>();
         bool changed = false;
            ItemList <ColumnReference2> matches = new ItemList<ColumnReference2>();
         foreach (var item in items)
         {
            var keep = false;
            if(false == (item is Call))
            {
               keep = true;
            }
            // For non-calls keep is already true, so this test matters only for a call: the call
            // is kept when TableHelper.c accepts its name.
            if(false == (item is Call) || TableHelper.c(((ColumnReference2)(object)item).GetName()))
            {
               keep = true;
            }
            // A call not accepted by name is still kept when IsSupported allows it.
            if (!keep && IsSupported((Expression)(object) item, options))
               {
                  keep = true;
            }
            if (keep)
            {
               if (removeDuplicates)
               {
                  comparer.SetReference((ColumnReference2)(object) item);
                  matches.Clear();
                  // The item is added only if the comparer finds nothing in the current result;
                  // matches is cleared first so earlier hits do not count.
                  TableHelper.O<ColumnReference2>((ItemList<ColumnReference2>) (object) result, matches, comparer);
                  if (0 == matches.V())
                  {
                     result.Add(item);
                  }
                  // Kept items skip the nullable handling and do not set changed. If every item is
                  // kept, the original list instance is returned.
                  continue;
               }
               result.Add(item);
               continue;

            }

            // A call that is not kept is replaced by the flat list of terms taken from it, in
            // order.
            ItemList<ColumnReference2> expanded = ExpandTerms((Expression) (object) item, projectionColumns, options);
                foreach (ColumnReference2 term in expanded)
            {
               if (removeDuplicates)
               {
                  comparer.SetReference(term);
                  matches.Clear();
                     TableHelper.O <ColumnReference2>((ItemList<ColumnReference2>)(object)result, matches, comparer);
                  if (0 == matches.V())
                  {
                     result.Add((B)(object) term);
                  }
               }
               else
               {
                  result.Add((B) (object) term);
               }
                }

            // The scratch builder's select list holds only this item, and the node's fo part (with
            // fP) and lh part are each rewritten in kind 4 and written back when they are
            // non-empty.
            if (item is ColumnReference2 && ((ColumnReference2) (object) item).IsNullable())
            {
               JobHandle node = (JobHandle) (object) CurrentNode;
               if (node.fo().V() > 0)
               {
                  ModeRewriter rewriter = new ModeRewriter(null, null, (NodeKind) 4);
                  Builder builder = new Builder((ConnectionOwner) null);
                  builder.BT(SqlTable.W("").k());
                  ItemList<ColumnReference2> columns = new ItemList<ColumnReference2>();
                  columns.Add((ColumnReference2) (object) item);
                  builder.YZ(columns);
                  builder.y(node.fo(), node.fP());
                  rewriter.y(builder, null);
                  ((Builder) (object) node).y(builder.fo(), node.fP());
               }

               if (node.lh().V() > 0)
               {
                  ModeRewriter rewriter = new ModeRewriter(null, null, (NodeKind) 4);
                  Builder builder = new Builder((ConnectionOwner) null);
                  builder.BT(SqlTable.W("").k());
                  ItemList<ColumnReference2> columns = new ItemList<ColumnReference2>();
                  columns.Add((ColumnReference2) (object) item);
                  builder.YZ(columns);
                  builder.Bq(node.lh());
                  rewriter.y(builder, null);
                  node.Bq(builder.lh());
               }
            }

            // Set only when at least one item was expanded, which makes the rebuilt list replace
            // the input.
            changed = true;
         }

         if (changed)
         {
            return result;
         }

         return items;

      }

      /// <summary>
      /// Flattens an expression into column terms. A supported ColumnReference2, which includes a
      /// supported call, is returned as it is. A Call's arguments are expanded recursively without
      /// RewriteTerm at that level. Aliased is unwrapped. Join, Binary, Pair and Unary pass each
      /// child term through RewriteTerm against the projection columns. Other kinds add nothing.
      /// Example: f(a, g(b)) with g rejected by EY yields [a, b].
      /// </summary>
      private ItemList<ColumnReference2> ExpandTerms(Expression expression, ItemList<ColumnReference2> columns, QueryOptions queryOptions)
      {
         ItemList<ColumnReference2> result = new ItemList<ColumnReference2>();
         if (expression is ColumnReference2 && IsSupported(expression, queryOptions))
         {
            result.Add((ColumnReference2) (object) expression);
            return result;
         }

         if (expression is Call)
         {
            Call call = (Call) (object) expression;

            foreach (Expression argument in call.I())
            {
               ItemList<ColumnReference2> terms = ExpandTerms(argument, columns, queryOptions);
                  foreach (ColumnReference2 term in terms)
                  {
                     result.Add(term);
                  }
            }
            return result;
         }

         if (expression is Aliased)
         {
            expression = ((Aliased) (object) expression).GetChild();
         }

         if (expression is Join)
         {
            Join join = (Join) (object) expression;
            ItemList<ColumnReference2> leftTerms = ExpandTerms(join.V(), columns, queryOptions);

            // Terms from both sides of a join go through RewriteTerm.
            foreach (ColumnReference2 term in leftTerms)
            {
               result.Add(QueryNormalizer.RewriteTerm(term, columns));
            }
            Expression right = join.A();
               ItemList<ColumnReference2> rightTerms = ExpandTerms(right, columns, queryOptions);

               foreach (ColumnReference2 term in rightTerms)
            {
               result.Add(QueryNormalizer.RewriteTerm(term, columns));
            }
            return result;
         }

         if (expression is ColumnReference)
         {
            result.Add(QueryNormalizer.RewriteTerm((ColumnReference2) (ColumnReference) (object) expression, columns));
            return result;
         }

         if (expression is Binary)
         {
            ItemList<ColumnReference2> terms;
               terms = ExpandTerms(((Binary) (object) expression).s(), columns, queryOptions);

               foreach (ColumnReference2 term in terms)
            {
               result.Add(QueryNormalizer.RewriteTerm(term, columns));
            }
            terms = ExpandTerms(((Binary) (object) expression).O(), columns, queryOptions);

            foreach (ColumnReference2 term in terms)
            {
               result.Add(QueryNormalizer.RewriteTerm(term, columns));
            }
            return result;
         }

         if (expression is Pair)
         {
            ItemList<ColumnReference2> terms = ExpandTerms(((Pair) (object) expression).I(), columns, queryOptions);

            foreach (ColumnReference2 term in terms)
            {
               result.Add(QueryNormalizer.RewriteTerm(term, columns));
            }

            terms = ExpandTerms(((Pair) (object) expression).n(), columns, queryOptions);

            foreach (ColumnReference2 term in terms)
            {
               result.Add(QueryNormalizer.RewriteTerm(term, columns));
            }
            return result;
         }

         if (expression is Unary)
         {
            ItemList<ColumnReference2> terms = ExpandTerms(((Unary) (object) expression).d(), columns, queryOptions);

            foreach (ColumnReference2 term in terms)
            {
               result.Add(QueryNormalizer.RewriteTerm(term, columns));
            }
            return result;
         }

         return result;
      }

      /// <summary>
      /// Compare returns 0 for a match and -1 otherwise. The candidate must be a ColumnReference
      /// whose alias and name match the reference, and either both tables are absent or both tables
      /// agree on A() and V().
      /// </summary>
      private sealed class ColumnComparer<T> : IEqualityComparer<T> where T : ColumnReference2
      {
         private ColumnReference2 reference;

         public void SetReference(ColumnReference2 column)
         {
            reference = column;
         }

         public int Compare(T candidate)
         {
            if (candidate == null || null == reference)
            {
               return -1;
            }

            if (!(candidate is ColumnReference))
            {
               return -1;
            }

            if (!QueryRewriting.Compare.sm(reference.GetAlias(), candidate.GetAlias()))
            {
               return -1;
            }

            if (!QueryRewriting.Compare.sm(reference.GetName(), candidate.GetName()))
            {
               return -1;
            }

            // Example: a reference with a table and a candidate without one give -1 even when
            // alias and name are equal.
            if (reference.GetTable() == null && candidate.GetTable() == null)
            {
               return 0;
            }

            if (reference.GetTable() != null && candidate.GetTable() != null && QueryRewriting.Compare.sm(reference.GetTable().A(), candidate.GetTable().A()) && QueryRewriting.Compare.sm(reference.GetTable().V(), candidate.GetTable().V()))
            {
               return 0;
            }

            return -1;
         }
      }
   }
}
