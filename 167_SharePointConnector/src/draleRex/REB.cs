/*
 * Runs a parsed statement and exposes its result rows through a cursor-style reader. k builds a
 * metadata block from the parameters, flags and rso. A builder tree, compound or select depending
 * on whether the statement is a tw, first fills a collector and then feeds a formatter that yields
 * the RhU cursor; Rewind then parks position before the first row. LI walks position through the
 * cursor's current block of rows and calls FetchNext when the block runs out. LZ and WM read the
 * row at position and convert its value through the shared conversion service RED.J(true).
 */
using System;
using draleRex;

namespace draleRex {
   internal class REB : UU {

      /// <summary>
      /// Null until k succeeds and again after Ls closes it; every reader method except LI
      /// dereferences it without a check.
      /// </summary>
      private RhU cursor = null;
      private UC session = null;
      private RJi expression = null;
      private string datePattern = null;
      /// <summary>
      /// Index into the cursor's current block of rows; bkh (-1) means before the first row.
      /// </summary>
      private int position = 0;
      /// <summary>
      /// Passed to the cursor on the next fetch after a rewind, then cleared so later fetches pass
      /// false.
      /// </summary>
      private bool firstFetch = true;

      internal REB(UC owner, RJi parsed) {
         session = owner;
         expression = parsed;
      }

      private RwQ CreateCollector() {
         var collector = new RwQ(session);
         return collector;
      }

      private Rwh CreateFormatter(RQx collected, bool compound) {
         var formatter = compound ? new Rww(session, expression, collected) : new Rwh(session, expression, collected);
         return formatter;
      }

      private RwL CreateSelectBuilder(tP statement, RJt metadata) {
         var builder = new RwL(session, expression, (tJ)statement, null, metadata);
         return builder;
      }

      private RwE CreateCompoundBuilder(tP statement, RJt metadata) {
         var builder = new RwE(session, expression, (tw)statement, null, metadata);
         return builder;
      }

      private object GetValue(int column) {
         // Reads the given column of the row at position in the current block, so position must
         // already point at a valid row.
         object value = (cursor == null) ? null : cursor.cK().cL().get_Item(position).sB(column).sU();
         return value;
      }

      private string GetDatePattern() {
         if (datePattern != null) return datePattern; // cached per instance

         // The short date pattern comes from the culture info of the default conversion service.
         var pattern = RED.J(true).N().DateTimeFormat.ShortDatePattern;

         datePattern = pattern; return pattern;
      }

      private void Reset() {
      }

      private void CloseCursor() {
         if (cursor != null) cursor.sj(true);
         cursor = null;
      }

      internal void k(tP statement, RFQ parameters, int flags, REw rso, Rhi handler) {
         try {
            // Rewind only runs after E has produced a cursor, so the first LI lands on row 0.
            cursor = this.E(statement, parameters, rso, handler, flags);
            Rewind();
         }
         catch (System.Exception ex)
         {
            throw ex;
         }
      }

      protected virtual RhU E(tP statement, RFQ parameters, REw rso, Rhi handler, int flags) {
         RhU result = null;
         Reset();

         RwQ collector = CreateCollector();
         RJt metadata = new RED(parameters, flags, rso);
         // The order matters: the builder fills the collector, LO loads the collected data with
         // the metadata and handler, and only then is the formatter built from that data and fed
         // by the same builder.
         Rwi<UC> builder = this.CreateBuilder(statement, metadata);

         builder.sP<RQx>(collector);
         collector.jy().LO(metadata, handler);

         Rwh formatter = this.CreateFormatter(collector.jy(), statement is tw);
         builder.sP<RhU>(formatter);
         result = formatter.jy();
         return result;
      }

      private Rwi<UC> CreateBuilder(tP statement, RJt metadata) {
         Rwi<UC> builder = (statement is tw) ? (Rwi<UC>)CreateCompoundBuilder(statement, metadata) : CreateSelectBuilder(statement, metadata);
         return builder;
      }

      private bool Rewind() {
         if (cursor == null) {
            return false;
         }
         position = bkh; // so that the next move goes to the first row
         firstFetch = true;
         return true;
      }

      private int GetRowCount() {
         RhV block = cursor == null ? null : cursor.cK();
         int count = block == null ? 0 : block.cL().get_Count();
         return count;
      }

      private bool FetchNext()
      {
         // bkh + 1 is 0, so reading restarts at the first row of the newly fetched block; with a
         // 3-row block, the fourth LI makes position 3, which is not below 3, and the result of
         // the fetch decides whether there is another row.
         position = bkh + 1;
         var first = firstFetch; firstFetch = false;
         var fetched = cursor.sU(first);
         return fetched;
      }

      // Moves to the next row within the result set.
      public bool LI() {
         if (RED.d()) {
            int count = this.GetRowCount();
            RED.r("ExecRS.Cursor: " + (position + 1) + " of " + count);
         }

         if (cursor == null)
            return false;

         int rowCount = cursor.cK().cL().get_Count();
         this.position += 1;
         // A fetch is only attempted once position has gone past the last row of the current
         // block.
         return position < rowCount || FetchNext();
      }

      public bool Ly()
      {
         bool moved = false;
         return moved;
      }

      public zt[] Ln()
      {
         zt[] columns = this.cursor.cs();
         return columns;
      }

      public void Ls()
      {
         this.CloseCursor();
      }

      public int Lj() {
         int result = this.cursor.cf();
         return result;
      }

      public bool LQ(int column) {
         // Only the column value bkh is understood, and it rewinds to before the first row; any
         // other value returns false and leaves the cursor where it is.
         if (column == bkh)
            return this.Rewind();
         return false;
      }

      public int Lc() {
         int result = this.cursor.cI();
         return result;
      }

      public object LZ(int column) {
         // Asks for the column's own type, so apart from DateTime wrapping the value comes back
         // unconverted.
         return WM(column, Ln()[column].C());
      }

      /// <summary>
      /// Null stays null, a DateTime is wrapped in LC, and -99 or a target equal to the source type
      /// returns the value as is. Otherwise the value is rendered as text: type 17 uses
      /// milliseconds when BW() &gt; 0, type 5 uses the culture's short date pattern, and anything
      /// else uses the generic rendering. Type 16 gets that text, and other targets parse it with
      /// the column size.
      /// </summary>
      public object WM(int column, int targetType) {
         object value = this.GetValue(column);
         if (value == null)
            return value;

         if (value is System.DateTime)
            value = new LC((System.DateTime)value);

         if (targetType == -99)
            return value;

         zt[] columns = this.Ln();
         int sourceType = columns[column].C();
         if (targetType == sourceType)
            return value;

         string text;

         if (sourceType == 17) { // time
            var format = ((LC)value).BW() > 0 ? "HH:mm:ss.fff" : "HH:mm:ss";
            text = RED.J(true).g(value, format);
         } else if (sourceType == 5) { // date
            text = RED.J(true).g(value, GetDatePattern());
         }
         else
            text = RED.J(true).k(value);

         if (targetType == 16) // VARCHAR
            return text;
         var size = columns[column].g();

         var converted = RED.J(true).S(text, targetType, size);

         return converted; // may be null if incompatible
      }

      public void KB(ED row) {
         this.cursor.sG(row);
      }

      /// <summary>
      /// Public, static and writable; Rewind, FetchNext and LQ all depend on its value.
      /// </summary>
      public static int bkh = -1;
   }
}
