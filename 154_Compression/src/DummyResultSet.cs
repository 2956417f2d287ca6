/*
 * Serves a fixed result of one row and one column: the string "1" under an "id" column of a
 * "#dummy" table. The cursor starts before the row, AdvanceRow succeeds once, and only
 * NavigateTo(-1) rewinds it.
 */
namespace Compression {
 internal class DummyResultSet : IResultReader {
     private object[] rows;

     private ColumnInfo[] columns;

     private int position = -1;

     public static DummyResultSet Create () {
      DummyResultSet d = new DummyResultSet ();
      return d;
     }

     private DummyResultSet () {
      rows = new object[1];
      object[] h = rows;
         int l = 0;
      object[] d = new object[1];
      d[0] = "1";
         h[l] = d;
      DummyResultSet o = this;
      ColumnInfo[] of = new ColumnInfo[1];
      of[0] = ColumnDefinition.P (0, "#dummy", "#dummy", "id", "id", 
       new ColumnInfo ("id", 16, 0)
      );
      o.columns = of;
     }

     public static bool IsDummyColumn (ColumnRef d) {
      bool e = IsDummyName (d.G ());
      return e;
     }

     public static bool IsDummyName (string d) {
      bool e = DummyNames.m (d);
      return e;
     }

     public static IResultReader CreateDefault () {
      IResultReader d = Create ();
      return d;
     }

     public bool IsCancelled () {
      bool d = false;
      return d;
     }

     /// <summary>
     /// The pre-incremented position is 0 only on the first call after creation or a rewind. Going
     /// from -1 to 0 returns true; going from 0 to 1 returns false, and so does every later call.
     /// </summary>
     public bool AdvanceRow () {
         bool d = (position = position + 1) == 0;
         return d;
     }

     public bool NavigateTo (int d) {
      bool e;
      bool h = ! (d == -1);
      if (! h) {
         position = -1;
       e = true;
      } else {
       e = false;
      }
      return e;
     }

     public void Close () {
     }

     public ColumnInfo[] GetColumns () {
      ColumnInfo[] d = columns;
      return d;
     }

     public object GetValue (int d) {
      // Reads the single row whatever the position is; an index outside 0 to ColumnCount()-1 gives
      // null.
      object e = d >= 0 && d < ColumnCount () ? ((object[]) rows[0])[d] : null;
      return e;
     }

     public object GetValueAt (int d, int e) {
      object h = d >= 0 && d < ColumnCount () ? ((object[]) rows[0])[d] : null;
      return h;
     }

     public int ColumnCount () {
         int d = columns.Length;
         return d;
     }

     public int RowCount () {
         // The count is reported as -1 rather than the one row held.
         int d = -1;
         return d;
     }

     public void BindParameters (CommandSettings d) {
     }
 }
}
