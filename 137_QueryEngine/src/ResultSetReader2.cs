using System;

namespace QueryEngine {
	/// <summary>
	/// Simulates an SQL table from the table reference values list.
	/// </summary>
	internal class ResultSetReader2 : DataReader {

		// The list of values
		private ItemList<Object[]> rows;

		// The alias of each derived column name is Column index
		private readonly NodeList<Expr> columnReferences;

		// Calculated column definitions based
		private IColumnInfo[] columns;

		// JSON converter
		private readonly FunctionHelpers converter;

		// The current row index
		private int rowIndex = -1;

		// Initializes new values based query.
		// <param name="a">The column references list</param>
		// <param name="d">The values list</param>
		private ResultSetReader2(NodeList<Expr> a, NodeList<Expr> d) {

			// Init
			converter = new FunctionHelpers();
			// A null column list is replaced with an empty one, so default names are used.
			columnReferences = a != null ? a : new NodeList<Expr>();
			LoadValues(d);

		}

		// Parses the the SQL values and transformes them into the readable format.
		// <param name="a">The SQL values</param>
		private void LoadValues(NodeList<Expr> a) {

			// Aux
			int d = a.fv();
			// Capacity is the number of value rows.
			rows = new ItemList<Object[]>(d);

			// For each row
			for (int f = 0; f < d; f++) {

				// Get the row
				Expr g = a.A(f);
				object[] h = null;
				if (g is ExprList) {

					ExprList i = (ExprList)g;
					Expr[] k = i.S();
					h = new Object[k.Length];
					if (f == 0) {
						// Column definitions come from the first row only; later rows are read
						// using these types and counts.
						columns = new IColumnInfo[k.Length];
					}
					for (int m = 0; m < k.Length; m++) {

						if (f == 0) {
							int n = k[m].fr().M();
							// Columns without a given alias are named ColumnN by position,
							// starting at Column0.
							string o = "Column" + m;
							if (m < columnReferences.fv()) {
								o = ((ColumnExpression)columnReferences.A(m)).e();
							}
							columns[m] = ColumnDefinition3.G(m, null, null, o, o, new IColumnInfo(o, n, m));
						}

						Object p = k[m].fr().Y();
						try {
							// A value that fails to convert leaves its cell null instead of
							// failing the whole table.
							h[m] = converter.lP(p, columns[m].mm(), columns[m].mG(), "");
						}
						catch (Exception) {
						}
					}

				}
				else {

					// A scalar entry becomes a one-column row; a null entry is added as a null
					// row.
					if (g != null) { // A single scalar

						if (f == 0) {
							string r = "Column0";
							if (columnReferences.fv() > 0) {
								r = ((ColumnExpression)columnReferences.A(0)).e();
							}
							columns = new IColumnInfo[] { ColumnDefinition3.G(0, null, null, r, r, new IColumnInfo(r, g.fr().M(), 0)) };
						}

						h = new object[1];
						Object p = g.fr().Y();
						try {
							h[0] = converter.lP(p, columns[0].mm(), columns[0].mG(), "");
						}
						catch (Exception) {
						}

					}

				}

				// Remeber the values row
				rows.Add(h);

			}

		}

        /// <summary>
        /// Checks whether an SQL expression is this type.
        /// </summary>
        /// <param name="a">The SQL expression.</param>
        /// <returns>true if the table reference is a values derived table.</returns>
		public static bool IsValuesDerivedTable(TableInfo a) {
			// A values list is recognised by this reserved table name.
			bool d = a.IA() && IdentifierUtil.NamesEqual(a.A(), "VALUES_DERIVED_TABLE");
			return d;
		}

		/// <summary>
		/// Returnes a STable instance from an SQL value expression.
		/// </summary>
		/// <param name="a">The SQL value expression.</param>
		/// <returns>a STable instance containing tabular values from conversion the specified value expression.</returns>
		public static DataReader Create(ReferenceOptions a) {
			DataReader d = new ResultSetReader2(a.A(), a.M());
			return d;
		}

		/// <summary>
		/// Returns true if the table supports fetching the rows in reverse order.
		/// </summary>
		/// <returns>true if the table supports backward navigation, false otherwise.</returns>
		public bool Read() {
			bool a = false;
			return a;
		}

		/// <summary>
		/// Moves to the next row.
		/// </summary>
		/// <returns>true if a next row is present, otherwise false.</returns>
		public bool HasRows() {
			// Each call advances the cursor, so it must be called before reading the first row.
			rowIndex++;
			bool a = rowIndex < rows.CountItems();
			return a;
		}

		/// <summary>
		/// Moves to the specific row.
		/// </summary>
		/// <param name="a">The row index.</param>
		/// <returns>true if a next row is present, otherwise false.</returns>
		public bool IsNull(int a) {
			bool d;
			// Only -1 rewinds the cursor to before the first row; any other index leaves it
			// unchanged and returns false.
			if (a == -1) {
				rowIndex = -1;
				d = true;
			}
			else {
				d = false;
			}
			return d;
		}

		/// <summary>
		/// Disposes the resources.
		/// </summary>
		public void Close() {
		}

		/// <summary>
		/// Gets the columns definitions.
		/// </summary>
		/// <returns>an array of the table columns.</returns>
		public IColumnInfo[] GetColumns() {
			IColumnInfo[] a = columns;
			return a;
		}

		/// <summary>
		/// Returns the table column value in the current row.
		/// </summary>
		/// <param name="a">The column index.</param>
		/// <returns>the column value.</returns>
		public Object GetValue(int a) {
			// An out of range column index gives null; the row must already be positioned.
			Object d = a >= 0 && a < this.FieldCount() ? rows.GetAt(rowIndex)[a] : null;
			return d;
		}

		/// <summary>
		/// Returns the table column value in the current row.
		/// </summary>
		/// <param name="a">The column index.</param>
		/// <param name="d">The row index.</param>
		/// <returns>the column value.</returns>
		public Object GetMappedValue(int a, int d) {
			// The row index argument is not used; the current row is read.
			Object f = a >= 0 && a < this.FieldCount() ? rows.GetAt(rowIndex)[a] : null;
			return f;
		}

		/// <summary>
		/// Gets the count of columns in the table.
		/// </summary>
		/// <returns>values count</returns>
		public int FieldCount() {
			// Throws if no row defined the columns, as for an empty values list.
			int a = (columns.Length);
			return a;
		}

		/// <summary>
		/// Returns -1.
		/// </summary>
		/// <returns>-1</returns>
		public int RowCount() {
			// Minus one signals the row count is not known in advance.
			int a = -1;
			return a;
		}

		/// <summary>
		/// Does nothing for the values table.
		/// </summary>
		/// <param name="a">The callback.</param>
		public void ApplyFilter(IVisitor2 a) {
		}

	}

}
