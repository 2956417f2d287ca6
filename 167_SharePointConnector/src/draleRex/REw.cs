/*
 * Collects query items such as AND/OR conditions, function calls, columns and sorts, grouped by
 * their kind, together with the rowset's column types and the output column types. m adds items,
 * sets the scope and, when given a definition, replaces the output columns with the definition's
 * columns. Y returns the list for one kind, or null when none were added, and i tells whether
 * nothing at all was stored.
 */
using System;
using draleRex;

namespace draleRex {
   internal partial class REw {
      private oV rowsetColumns = null;  // column types of the rowset
      private oV outputColumns = null;  // column types expected in the output

      /// <summary>
      /// It starts at je, so it changes only when a kind that compares lower than je is added.
      /// </summary>
      private REw.mR lowestKind = REw.mR.je; // lowest kind seen so far
      private RhF<REw.mR, RQE<object>> itemsByKind = new RhF<REw.mR, RQE<object>>();

      private RFh scope = RFh.Oh;

      public REw(oV columns) {
         rowsetColumns = columns;
         outputColumns = columns;
      }

      internal void m(RQE<object> items, RFD definition, RFh newScope) {
         AddItems(items);
         scope = newScope;
         if (definition != null) {
            outputColumns = definition.H().q();
         }
      }

      private void AddItems(RQE<object> items) {
         if (items == null) {
            return;
         }
         Rot<object> iterator = items.q();
         try {
            while (iterator.MoveNext()) {
               object item = iterator.get_Current();
               REw.mR kind = KindOf(item);
               // A kind's list is created on its first item and reused for later ones.
               RQE<object> group = Y(kind);
               if (group == null) {
                  group = new RQE<object>();
                  itemsByKind.d(kind, group);
               }
               group.Add(item);
               // The comparison uses the enum's underlying order; a lower kind replaces the one
               // recorded so far.
               if (((System.Enum)lowestKind).CompareTo(kind) > 0) {
                  lowestKind = kind;
               }
            }
         }
         finally {
            if (iterator != null) {
               ((System.IDisposable)iterator).Dispose();
            }
         }
      }

      private REw.mR KindOf(object item) {
         REw.mR kind;
         if (item is xF || item is oB)
            kind = REw.mR.cg; // AND/OR - checked before other binary expressions
         else
            if (item is xP)
            kind = REw.mR.ag; // FUNCTION
         else
               if (item is xD)
            kind = REw.mR.Ul; // COLUMN
         else
                  if (item is ti)
            kind = REw.mR.To; // SORT
         else
            kind = REw.mR.je; // INVALID
         return kind;
      }

      public bool i() {
         return itemsByKind.m() == 0;
      }

      public RQE<object> Y(REw.mR kind) {
         // result can be null
         RQE<object> items = itemsByKind.ContainsKey(kind) ? itemsByKind.u(kind) : null;
         return items;
      }

      public RFh X() {
         return scope;
      }
   }
}
