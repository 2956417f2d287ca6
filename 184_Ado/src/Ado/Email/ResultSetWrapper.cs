/*
 * Presents an ordered list of DataCursor result sets as one cursor. currentIndex selects the
 * active set, and rowPosition counts successful moves across all sets. MoveNext advances inside
 * the active set and, once it is exhausted, steps through later sets until one yields a row;
 * MovePrevious does the same backwards. Reads go to the active set and throw while rowPosition is
 * still -1. Navigation, close and read errors are rethrown as CompilerException.
 */
using System;


namespace Ado.Email
{
   internal class ResultSetWrapper : DataCursor
   {
      private ResultSetList<DataCursor> resultSets = new ResultSetList<DataCursor>();
      /// <summary>
      /// -1 until the first successful move. Each successful MoveNext adds 1 and each MovePrevious
      /// subtracts 1, and SetRowPosition overwrites it.
      /// </summary>
      private int rowPosition = -1;
      private int currentIndex = 0;
public bool MovePrevious()
{
   try
   {
      // A set that cannot move back makes the wrapper step to earlier sets until one can, or until
      // none are left.
      var flag = resultSets.q(this.currentIndex).MovePrevious();
      if (!flag)
      {
         while (true)
         {
            DataCursor cursor = PreviousResultSet();
            if (cursor == null)
               break;
            flag = cursor.MovePrevious();
            if (flag)
               break;
         }
      }

      if (flag)
            this.rowPosition--;
      return flag;
   }
   catch (Exception ex)
   {
      throw new CompilerException("MultipleResultSet", ErrorFormatter.P(ex));
   }
}

      public bool MoveNext()
      {
         try
         {
            // An empty list returns false without indexing. For example, with sets A (2 rows), B
            // (0 rows) and C (1 row), the third call leaves A, fails on B, succeeds on C, and
            // rowPosition becomes 2.
            var flag = resultSets.P() > 0 && resultSets.q(this.currentIndex).MoveNext();
            if (!flag)
            {
               while (true)
               {
                  var cursor = NextResultSet();
                  if (cursor == null)
                     break;
                  flag = cursor.MoveNext();
                  if (flag)
                     break;
               }
            }
            
            if (flag)
               this.rowPosition++;
            return flag;
         }
         catch (Exception ex)
         {
            throw new CompilerException("MultipleResultSet", ErrorFormatter.P(ex));
         }
      }

      /// <summary>
      /// Moves only within the active set and never changes currentIndex. rowPosition takes the
      /// value a only when the set accepts it.
      /// </summary>
      public bool SetRowPosition(int a)
      {
         try
         {
            var flag = resultSets.q(this.currentIndex).SetRowPosition(a);
            if (flag)
               this.rowPosition = a;
            return flag;
         }
         catch (Exception ex)
         {
            throw new CompilerException("WrapperResultSet", ErrorFormatter.P(ex));
         }
      }

      /// <summary>
      /// Closes every set in list order and disposes the enumerator in finally, even when a close
      /// throws.
      /// </summary>
      public void CloseAll()
      {
         try
         {
            var enumerator = resultSets.GetEnumerator();
            try
            {
               while (enumerator.MoveNext())
               {
                  var cursor = (DataCursor)enumerator.Current;
                  cursor.CloseAll();
               }
            }
            finally
            {
               var disposable = enumerator as IDisposable;
               if (disposable != null)
                  disposable.Dispose();
            }
         }
         catch (Exception ex)
         {
            throw new CompilerException("WrapperResultSet", ErrorFormatter.P(ex));
         }
      }

      public ColumnInfo[] GetColumnMetadata()
      {
         ColumnInfo[] columns;
         try
         {
            // An empty list reports an empty column array instead of indexing.
            if (resultSets.P() <= 0)
            {
               columns = new ColumnDescriptor2[0];
            }
            else
            {
               columns = resultSets.q(this.currentIndex).GetColumnMetadata();
            }
         }
         catch (Exception ex)
         {
            throw new CompilerException("WrapperResultSet", ErrorFormatter.P(ex));
         }
         return columns;
      }

      public object GetValue(int a)
      {
         if (this.rowPosition == -1)
            throw new CompilerException("WrapperResultSet",
                              ErrorFactory2.P("You must iterate through the result set and check for the next row before reading from it.", new object[0]));
         try
         {
            return resultSets.q(this.currentIndex).GetValue(a);
         }
         catch (Exception ex)
         {
            throw new CompilerException("WrapperResultSet", ErrorFormatter.P(ex));
         }
      }

      public object GetValueAt(int columnIndex, int position)
      {
         if (this.rowPosition == -1)
            throw new CompilerException("WrapperResultSet",
                              ErrorFactory2.P("You must iterate through the result set and check for the next row before reading from it.", new object[0]));
         try
         {
            return resultSets.q(this.currentIndex).GetValueAt(columnIndex, position);
         }
         catch (Exception ex)
         {
            throw new CompilerException("WrapperResultSet", ErrorFormatter.P(ex));
         }
      }

      public int GetFieldCount()
      {
         return resultSets.q(this.currentIndex).GetFieldCount();
      }

      public int GetDepth()
      {
         return resultSets.q(this.currentIndex).GetDepth();
      }

      /// <summary>
      /// Accepts fetch options without doing anything.
      /// </summary>
      public void ApplyOptions(FetchOptions a) { }

      private DataCursor NextResultSet()
      {
         // Advances currentIndex only when a later set exists. At the end it returns null and
         // leaves the index on the last set, so reads keep using that set.
         if (this.currentIndex + 1 < resultSets.P())
         {
            return resultSets.q(++this.currentIndex);
         }
         return null;
      }

      private DataCursor PreviousResultSet()
      {
         // Mirror of NextResultSet: at the first set it returns null and keeps currentIndex at 0.
         if (this.currentIndex - 1 >= 0)
         {
            return resultSets.q(--this.currentIndex);
         }
         return null;
      }
   }
}
