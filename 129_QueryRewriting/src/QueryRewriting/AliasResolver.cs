/*
 * Replaces an unqualified column reference with an expression built from the first nullable item
 * whose alias equals the reference's name. The constructor scans the item list once and keeps only
 * the nullable items. RewriteTableSource uses that list only at top level (empty phase stack, or
 * kind 0 on top) and only in phase 6.
 */
namespace QueryRewriting
{
   internal sealed class AliasResolver : QueryRewriter
   {
      /// <summary>
      /// Stays null when no item is nullable, so RewriteTableSource can return at once without
      /// scanning.
      /// </summary>
      private ItemList<ColumnReference2> nullableColumns;
    private readonly ItemList<ColumnReference2> columns;

      public AliasResolver(ItemList<ColumnReference2> items)
      {
         columns = items;
         foreach (ColumnReference2 column in columns)
         {
            if (!column.IsNullable())
            {
               continue;
            }

            if (nullableColumns == null)
            {
               nullableColumns = new ItemList<ColumnReference2>();
            }

            nullableColumns.Add(column);
         }
      }

      protected override ColumnReference2 RewriteTableSource(ColumnReference2 column)
      {
         if (nullableColumns == null)
         {
            return column;
         }

         if (!(PhaseStack.I() || PhaseStack.n().h == (NodeKind) 0))
         {
            return column;
         }

         if (CurrentPhase != (NodeKind) 6)
         {
            return column;
         }

         if (!(column is ColumnReference))
         {
            return base.RewriteTableSource(column);
         }

         // A reference that already names its table is left unchanged.
         if (column.GetTable() != null)
         {
            return column;
         }

         ColumnReference2 match = null;
            foreach (ColumnReference2 candidate in nullableColumns)
            {
               // The first item in list order with a matching alias wins, and later duplicates are
               // ignored.
               if (Compare.sm(candidate.GetAlias(), column.GetName()))
               {
                  match = candidate;
                  break;
               }
            }

            if (match != null)
         {
            column = (ColumnReference2) (object) new ExpressionCopyBuilder().WithExpression(match).Build();
         }

         return column;
      }
   }
}
