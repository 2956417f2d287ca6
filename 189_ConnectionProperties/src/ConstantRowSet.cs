/*
 * Provides a one-row, one-column result set whose only cell holds the string "1", plus static
 * helpers that test names for wildcards through NameValidator. A cursor starting at -1 gates
 * iteration: AdvanceToFirstRow succeeds only on its first call, and ResetPosition(-1) rewinds it
 * so it can succeed once more. Value reads ignore the cursor and return the single row's cell for
 * any valid column index.
 */
namespace ConnectionProperties
{
	// single-row constant result set
	internal class ConstantRowSet : QueryResult {

		private object[] rows;
		private ColumnInfo[] columns;

		public static ConstantRowSet Create() {
			ConstantRowSet result = new ConstantRowSet();
			return result;
		}

		private int position = -1;

		private ConstantRowSet() {
			rows = new object[1];
			rows[0] = new object[] { "1" };

			columns = new ColumnInfo[] {
				ColumnDefinition.G( 0, "#dummy", "#dummy", "id", "id", new ColumnInfo( "id", 16, 0 ) )
			};
		}

		public static bool IsWildcardKey( FilterBuilder key ) {
			bool result = IsWildcard( key.m() );
			return result;
		}

		public static bool IsWildcard( string name ) {
			bool result = NameValidator.Mr( name );
			return result;
		}

		public static QueryResult CreateDefault() {
			QueryResult result = Create();
			return result;
		}

		public bool IsBuffered() {
			bool result = false;
			return result;
		}

		// only the first call yields a row
		public bool AdvanceToFirstRow() {
			// Increments before comparing: from -1 the cursor becomes 0 and the call returns true,
			// while later calls move it to 1, 2 and so on and return false.
			bool result = ( position = position + 1 ) == 0;
			return result;
		}

		public bool ResetPosition( int target ) {
			if ( target == -1 ) {
				position = -1;
				return true;
			}

			return false;
		}

		public void Close() {}

		public ColumnInfo[] GetColumns() {
			ColumnInfo[] result = columns;
			return result;
		}

		public object GetValue( int index ) {
			// Out-of-range indexes, including negatives, return null instead of throwing, and
			// index 0 yields "1".
			object value = ( index >= 0 && index < GetColumnCount() ) ? ((object[])rows[0])[index] : null;
			return value;
		}

		public object GetValueAt( int index, int option ) {
			object value = ( index >= 0 && index < GetColumnCount() ) ? ((object[])rows[0])[index] : null;
			return value;
		}

		public int GetColumnCount() {
			int count = columns.Length;
			return count;
		}

		public int GetRowCount() {
			int count = -1;
			return count;
		}

		public void BindParameters( IPathWriter writer ) {}
	}
}
