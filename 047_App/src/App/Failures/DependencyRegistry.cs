/*
 * Keeps a list of IDependent objects for each formula cell, with no duplicates in a list, and
 * finds the cells that have a dependent whose L check accepts a given sheet, row and column. Add
 * fills the map, Remove and Clear drop entries, FindAffected walks every entry, and GetHandlers
 * hands out the map itself.
 */
using System;

namespace App.Failures
{
   internal class DependencyRegistry
   {
      /// <summary>
      /// Keyed by CellRecord; each value is the CellList&lt;IDependent&gt; created on that cell's
      /// first Add.
      /// </summary>
      private IndexedValues dependents = new IndexedValues();
      public void Clear()
      {
         dependents.Clear();
      }
      public void Remove(FormulaEngine.CellRecord cell)
      {
         dependents.Remove(cell);
      }
      public void Add(FormulaEngine.CellRecord cell, IDependent dependent)
      {
         // A null cell is ignored, so no list is ever stored for null.
         if (!(cell == null))
         {
            CellList<IDependent> list;
            if (dependents.ContainsKey(cell))
            {
               list = (CellList<IDependent>)dependents.d(cell);
            }
            else
            {
               list = (CellList<IDependent>)new System.Collections.Generic.List<IDependent>();
               dependents.h(cell, list);
            }
            // A linear scan with Equals keeps each dependent at most once per cell, so adding an
            // equal object again leaves the list unchanged.
            for (int i = 0; i < list.Count; i++)
            {
               IDependent existing = list[i];
               if (existing.Equals(dependent))
               {
                  return;
               }
            }
            list.Add(dependent);
         }
      }
      public CellList<FormulaEngine.CellRecord> FindAffected(int sheet, int row, int column)
      {
         // An empty map gives null rather than an empty list, so callers must handle both results.
         if (dependents.b() == 0)
         {
            return null;
         }
         CellList<FormulaEngine.CellRecord> affected = (CellList<FormulaEngine.CellRecord>)new System.Collections.Generic.List<FormulaEngine.CellRecord>();
         CellEnumerator keys = dependents.F();
         while (keys.Zm())
         {
            FormulaEngine.CellRecord cell = (FormulaEngine.CellRecord)keys.BZ();
            CellList<IDependent> list = (CellList<IDependent>)dependents.d(cell);
            SequenceCursor<IDependent> cursor = list.c();
            try
            {
               while (cursor.MoveNext())
               {
                  IDependent dependent = cursor.Current;
                  // There is no break after a match, so a cell with two matching dependents is
                  // added to the result twice.
                  if (dependent.L(sheet, row, column))
                  {
                     affected.Add(cell);
                  }
               }
            }
            finally
            {
               if (cursor != null)
               {
                  ((System.IDisposable)cursor).Dispose();
               }
            }
         }
         return affected;
      }
      public IndexedValues GetHandlers()
      {
         // Returns the dependents field itself, so edits made through it change this registry.
         return dependents;
      }
   }
}
