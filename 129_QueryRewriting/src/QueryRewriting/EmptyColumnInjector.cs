/*
 * In phase 1 at top level (empty phase stack, or kind 0 on top), drops NamedItem entries from a
 * list unless either flag is set. If the list ends up empty, it adds one substitute item so the
 * list never comes back empty. The substitute is the literal COLUMN0 when there is no connection
 * or no table. For a table that passes Sc, it is a reference to the first column that passes SA,
 * otherwise the first column, otherwise the literal. For any other table, it is a reference to the
 * first column alias of the table's source query.
 */
namespace QueryRewriting
{
   internal sealed class EmptyColumnInjector : QueryRewriter
   {
      private ConnectionParams connection;
      private bool allowNamedItems;
      private CommandText command;
      private bool keepNamedItems;


      protected override ItemList<T> RewriteList<T>(ItemList<T> items)
      {
         if (CurrentPhase != (NodeKind) 1)
         {
            return items;
         }

         if (!(PhaseStack.I() || PhaseStack.n().h == (NodeKind) 0))
         {
            return items;
         }

         ItemList<T> result = new ItemList<T>();
         bool removed = false;
            foreach (T item in items)
            {
               if (item is NamedItem && allowNamedItems == false && keepNamedItems == false)
               {
                  removed = true;
                  continue;
               }

               result.Add(item);
            }

            // When nothing was dropped and the list is non-empty, the original instance is
            // returned. An empty input list continues on and receives a substitute item.
            if (!removed && items.V() != 0)
         {
            return items;
         }

            if (result.V() > 0)
         {
            return result;
         }

            SqlTable table = command.H().lR();
         if (this.connection == null)
         {
            result.Add((T) (object) new NamedItem("COLUMN0", new Literal((LiteralKind) 4, "1")));
            return result;
         }

         if (null == table)
         {
            result.Add((T) (object) new NamedItem("COLUMN0", new Literal((LiteralKind) 4, "1")));
            return result;
         }

         if (table.Sc())
         {
            // Column metadata is fetched through the connection using the table's d, H and V
            // parts.
            Column[] columns = this.connection.Pl(table.d(), table.H(), table.V());
            ColumnReference2 column = null;
            Column[] candidates = columns;
            for (int index = 0; index < candidates.Length; index++)
            {
               Column candidate = candidates[index];
               if (candidate.SA())
               {
                  column = new ColumnReference(table, candidate.c(), candidate.c());
                  break;
               }
            }

            if (column == null)
            {
               if (columns.Length > 0)
               {
                  column = new ColumnReference(table, columns[0].c(), columns[0].c());
               }
               else
               {
                  column = new NamedItem("COLUMN0", new Literal((LiteralKind) 4, "1"));
               }
            }

            result.Add((T) (object) column);
            return result;
         }

         // The table is treated as backed by the query from F(). If that query has no columns, the
         // empty result is returned as it is.
         JobHandle source = table.F();
         ItemList<ColumnReference2> sourceColumns = source.lN();
         if (sourceColumns != null && sourceColumns.V() > 0)
         {
            ColumnReference2 first = sourceColumns.d(0);
            ColumnReference reference = new ColumnReference(table, first.GetAlias());
            result.Add((T) (object) reference);
         }

         return result;
      }
   }
}
