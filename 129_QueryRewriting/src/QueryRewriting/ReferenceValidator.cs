/*
 * Checks a query's table sources and qualified column references. CheckQuery checks the main table
 * and then each join through CheckTerm. A table that Types.gg rejects must pass SH and is
 * validated through its source query, and for a ColumnPair source both of its queries are checked.
 * Tables that gg accepts are recorded in seenTables. CheckSeenColumn rejects a qualified column
 * whose table parts match no recorded table. ConstantFolder.IsValid creates a new instance for
 * each check.
 */
namespace QueryRewriting
{
   internal sealed class ReferenceValidator : ClauseMarkers
   {
      /// <summary>
      /// Grows for the life of the instance and is never cleared, so a column can match any table
      /// recorded earlier in the walk.
      /// </summary>
      private CacheList<SqlTable> seenTables = null;

      public ReferenceValidator(ConnectionParams connection)
      {
         bxz = connection;
         seenTables = new CacheList<SqlTable>();
      }

      protected internal override bool CheckItem(ColumnReference2 item)
      {
         if (!base.CheckItem(item))
         {
            return false;
         }

         return true;
      }

      protected internal override bool CheckTerm(SqlJoin join)
      {
         SqlTable table = join.V();
         return CheckTable(table);
      }

      protected internal override bool CheckPair(ColumnPair pair)
      {
         if (!CheckQuery(pair.n()))
         {
            return false;
         }

         if (!CheckQuery(pair.k()))
         {
            return false;
         }

         return true;
      }

      /// <summary>
      /// Tables accepted by Types.gg are recorded once and always pass. Tables that go to their
      /// source query instead are never recorded, so columns qualified by them cannot match later.
      /// </summary>
      protected internal override bool CheckTable(SqlTable table)
      {
         if (!Types.gg(table.V()))
         {
            if (!table.SH())
            {
               return false;
            }

            JobHandle source = table.F();
            if (source is ColumnPair)
            {
               return CheckPair((ColumnPair) (object) source);
            }

            return CheckQuery(source);
         }

         if (!seenTables.Contains(table))
         {
            seenTables.Add(table);
         }

         return true;
      }

      protected internal override bool CheckExpression(Expression expression)
      {
         if (!base.CheckExpression(expression))
         {
            return false;
         }

         if (expression is Wrapper)
         {
            JobHandle query = ((Wrapper) (object) expression).lh();
            if (!CheckQuery(query))
            {
               // A failing subquery is reported with error kind 2 before false is returned.
               I((object) query, (ErrorKind) 2);
               return false;
            }
         }
         else if (expression is Binary)
         {
            Binary binary = (Binary) (object) expression;
            if (!CheckSeenColumn(binary.s()))
            {
               return false;
            }

            if (!CheckSeenColumn(binary.O()))
            {
               return false;
            }
         }

         return true;
      }

      protected internal override bool CheckSeenColumn(Expression expression)
      {
         if (!base.CheckSeenColumn(expression))
         {
            return false;
         }

         if (expression is ColumnReference)
         {
            ColumnReference reference = (ColumnReference) (object) expression;
            // Unqualified references always pass this check; a qualified one must match a recorded
            // table on all three parts d, H and V.
            if (reference.GetTable() == null)
            {
               return true;
            }

            bool found = false;
            foreach(SqlTable table in seenTables)
            {
               if (Compare.sm(table.d(), reference.GetTable().d()) && Compare.sm(table.H(), reference.GetTable().H()) && Compare.sm(table.V(), reference.GetTable().V()))
               {
                  found = true;
                  break;
               }
            }

            if (!found)
            {
               // The unmatched reference is reported through O before it is rejected.
               O((object) expression);
               return false;
            }
         }

         return true;
      }

      private bool CheckQuery(JobHandle query)
      {
         SqlTable table = query.lR();
         bool valid = CheckTable(table);
         ItemList<SqlJoin> joins = query.fD();
         foreach(SqlJoin join in joins)
         {
            // Once valid is false, the && skips CheckTerm for later joins, so their tables are not
            // recorded.
            valid = valid && CheckTerm(join);
         }

         return valid;
      }
   }
}
