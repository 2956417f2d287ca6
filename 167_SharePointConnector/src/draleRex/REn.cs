using System;
using draleRex;

namespace draleRex {
   /// <summary>
   /// Buffers rows up to a limit, which starts at 1. Without a map, rows are appended in order, and
   /// k reads them back one by one after d resets the read position. With a non-empty map, a
   /// GroupIndex files each added row under a store key; d then selects the group whose lookup key
   /// matches a probe row, and k returns that group's rows. C reports whether more rows may still
   /// be added.
   /// </summary>
   internal class REn : RQE<RQD> {
      private int readPosition = 0;
      private int limit = 1;
      private REy index = null; // grouped pool

      public REn(RJa<RJL, RwC> map, zt[] sourceColumns, zt[] targetColumns) {
         if (map != null && map.H() > 0) {
            index = new REn.GroupIndex(map, sourceColumns, targetColumns);
         }
      }

      public void d(RQD row) {
         if (index != null) {
            index.nh(row);
         }
         readPosition = 0;
      }

      public RQD k() {
         if (index != null)
            return index.jL();
         // Sequential reading stops at the end of the list; in grouped mode this list is never
         // filled.
         if (readPosition + 1 > Y())
            return null;
         var current = readPosition++;
         return sB(current);
      }

      // returns: true - may continue adding, false - reached the limit
      public bool C(RQD row) {
         if (row == null)
            return false;

         if (index != null) {
            index.nU(row);
            // In grouped mode the limit counts rows across all groups, not the number of groups.
            return index.jf() < limit;
         }

         Add(row);
         // With the default limit of 1, adding the first row already returns false.
         return Y() < limit;
      }

      public void N(int newLimit) {
         // Zero or negative values are ignored and the previous limit is kept.
         if (newLimit > 0) {
            limit = newLimit;
         }
      }

      public int r() {
         int count = (index == null) ? Y() : index.jf();
         return count;
      }

      public override void Clear() {
         if (index != null) {
            index.jK();
         }
         base.Clear();
      }

      // key values of a group together with the rows stored under it
      private sealed class RowGroup : RQa, RJy, RQD, System.Collections.Generic.IList<RQi> {
         private int position = 0;
         private RQE<RQD> rows = new RQE<RQD>();

         public RowGroup(int capacity) : base(capacity) { }

         public void cE() {
            // After cE, the first call to ca returns row 0; ca returns null once all rows have
            // been read.
            this.position = -1;
         }

         public RQD ca() {
            this.position++;
            if (this.position < rows.Y()) {
               return rows.sB(this.position);
            }
            return null;
         }

         public void nI(RQD row) {
            rows.Add(row);
         }

         public void A(RQi value) {
            sW(value);
         }

         public override int GetHashCode() {
            // The hash comes only from the base key values, and the index finds groups by this
            // hash alone.
            int hash = base.GetHashCode();
            return hash;
         }
      }

      private sealed class GroupIndex : RhF<int, RJy>, REy {
         private RQE<RJL> units;
         private RJa<RJL, RwC> unitMap;
         private RJy current;
         private int[] lookupTypes;
         private int[] lookupSizes;
         private int[] storeTypes;
         private int[] storeSizes;
         private int count = 0;

         public GroupIndex(RJa<RJL, RwC> map, zt[] sourceColumns, zt[] targetColumns) {
            units = new RQE<RJL>(); foreach (RJL unit in map.Keys) {
               units.Add(unit);
            }
            this.unitMap = map;
            Prepare(sourceColumns, targetColumns);
         }

         /// <summary>
         /// Builds template rows of typed values from the column types and derives both keys from
         /// them while the type arrays are still null, so no conversion happens yet. Then the store
         /// types are taken from the lookup key's values and the lookup types from the store key's,
         /// so each key is later converted to the other side's types and their hashes can be
         /// compared.
         /// </summary>
         private void Prepare(zt[] sourceColumns, zt[] targetColumns) {
            RQD targetRow;
            RQD sourceRow;
            targetRow = BuildRow(targetColumns);
            sourceRow = BuildRow(sourceColumns);

            RJy lookupKey = this.LookupKey(targetRow);
            RJy storeKey = this.StoreKey(sourceRow);

            // RhL.b is given whether the two keys have the same number of columns, which the
            // arrays below rely on.
            RhL.b(lookupKey.Count == storeKey.Count);
            int columnCount = lookupKey.Count;
            lookupTypes = new int[columnCount];
            lookupSizes = new int[columnCount];

            storeTypes = new int[columnCount];
            storeSizes = new int[columnCount];

            int column;
            for (column = 0; column < columnCount; column++) {
               RQi lookupValue = lookupKey.sB(column);
               storeTypes[column] = lookupValue.sG();
               storeSizes[column] = lookupValue.sD();

               RQi storeValue = storeKey.sB(column);
               lookupTypes[column] = storeValue.sG();
               lookupSizes[column] = storeValue.sD();
            }
         }

         private RQD BuildRow(zt[] columns) {
            var row = new RQa(0);
            foreach (zt column in columns) {
               var value = RQK.F(column.C());
               row.sW(value);
            }
            RQD result = row;
            return result;
         }

         // key of a row as used for lookup; only the first member of each unit takes part
         private RJy LookupKey(RQD row) {
            var key = new RowGroup(0);
            int column = 0;
            Rot<RJL> unitIterator = units.q();
            try {
               while (unitIterator.MoveNext()) {
                  RJL unit = unitIterator.get_Current();
                  // Only the first member of each unit's list takes part, and a unit with an empty
                  // list adds no key value.
                  RQE<RQU> members = unitMap.p(unit);
                  Rot<RQU> memberIterator = members.q();
                  try {
                     if (memberIterator.MoveNext()) {
                        RQU member = memberIterator.get_Current();
                        RQi value = member.ID(row);
                        if (lookupTypes != null) {
                           value = RQK.V(value, lookupTypes[column], lookupSizes[column]);
                           column++;
                        }
                        key.A(value);
                     }
                  }
                  finally {
                     if (memberIterator != null) {
                        ((System.IDisposable)memberIterator).Dispose();
                     }
                  }
               }
            }
            finally {
               if (unitIterator != null) {
                  ((System.IDisposable)unitIterator).Dispose();
               }
            }
            RJy result = key; return result;
         }

         // key of a row as used for storing
         private RJy StoreKey(RQD row) {
            var key = new RowGroup(0);
            int column = 0;
            Rot<RJL> unitIterator = units.q();
            try {
               while (unitIterator.MoveNext()) {
                  RQU unit = unitIterator.get_Current();
                  // Here the unit itself is evaluated against the row, not its listed members.
                  RQi value = unit.ID(row);
                  if (storeTypes != null) {
                     value = RQK.V(value, storeTypes[column], storeSizes[column]);
                     column++;
                  }
                  key.A(value);
               }
            }
            finally {
               if (unitIterator != null) {
                  ((System.IDisposable)unitIterator).Dispose();
               }
            }
            RJy result = key; return result;
         }

         public void nU(RQD row)
         {
            var group = this.StoreKey(row);

            int hash = group.GetHashCode();
            // Rows whose store keys have equal hash codes land in the same group.
            if (!ContainsKey(hash)) {
               d(hash, group);
            }
            else {
               group = u(hash);
            }

            group.nI(row);
            count++;
         }

         public void nh(RQD row) {
            RJy group;
            // An empty index has no group to select, so the current group is cleared.
            if (jf() == 0)
            {
               current = null;
               return;
            }
            // The probe row's lookup key selects a group and rewinds it; an unknown key clears
            // current, so jL returns null.
            group = this.LookupKey(row);
            int hash = group.GetHashCode();
            if (ContainsKey(hash)) {
               current = u(hash);
               current.cE();
            }
            else {
               current = null;
            }
         }

         public RQD jL() {
            if (current == null) {
               return null;
            }
            return current.ca();
         }

         public void jK() {
            // Each group is emptied before the map itself, and the row count is reset to 0.
            foreach (RJy group in Values) {
               group.Clear();
            }
            this.Clear();
            count = 0;
         }

         public int jf() {
            var result = count;
            return result;
         }
      }
   }
}
