using System;
using EvdeFen.Sql;
namespace QueryRewriting {
	/// <summary>
	/// One row and one column table, for queries whose source is the dummy table.
	/// </summary>
	class DummyRowSet:IItemCollection {
		#region Constructor

		public static DummyRowSet Create() {
			DummyRowSet d = new DummyRowSet();
			return d;
		}
		private Int32 position = -1;

		/// <summary>
		/// Constructor.
		/// </summary>
		private DummyRowSet() {
			this.rows = new Object[1];	//one row
			this.rows[0]=new Object[]{"1"};
			this.columns = new ColumnInfo2[]{
				ColumnInfo3.FromDescriptor(0,"#dummy","#dummy","id","id",new ColumnInfo2("id",16,0))
				};
			}
		#endregion
		#region Shared support

		public static Boolean IsDummyColumn(SelectQuery d) {
			Boolean e = IsDummyTableName(d.GetName());
			return e;
		}
		public static Boolean IsDummyTableName(String d) {
			Boolean e = NameNormalizer.X(d);
			return e;
		}
		public static IItemCollection CreateDummy() {
			IItemCollection d = Create();
			return d;
		}

		/// <summary>
		/// Always <b>false</b>.
		/// </summary>
		/// <returns><b>false</b>.</returns>
		public Boolean IsEmpty() {
			Boolean d = false;
			return d;
			}

		/// <summary>
		/// Advance to the single row.
		/// </summary>
		/// <returns><b>true</b> only on the first call after a reset.</returns>
		public Boolean IsReadOnly() {
			// True only on the first call after a reset; later calls return false, and position
			// keeps growing.
			Boolean d = (position=position+1) == (0);
			return d;
		}

		/// <summary>
		/// Move the cursor to designated position in the very upper result set.
		/// </summary>
		/// <param name="d">Wanted position.</param>
		public Boolean ContainsIndex(Int32 d) {
			// Only -1 resets; any other position is refused.
			if(d==-1) {
				position=-1;
				return true;
			}

			return false;
		}

		/// <summary>
		/// Closes the result set.
		/// </summary>
		public void ClearItems() {
		}

		/// <summary>
		/// Get columns metamodel in effective use.
		/// </summary>
		/// <returns>Array of selected result set metamodel definitions.</returns>
		public ColumnInfo2[] GetAllItems() {
			ColumnInfo2[] d = columns;
			return d;
		}

		/// <summary>
		/// Get the value from the current buffered row.
		/// </summary>
		/// <param name="d">Column index at the current buffered row.</param>
		/// <returns>Column value or <b>null</b>.</returns>
		public Object GetItemAt(Int32 d) {
			// Out-of-range ordinals give null rather than an exception.
			return (d >= 0) && (d < GetItemCount())?(((Object[])this.rows[0])[d]):null;
			}

		public Object GetItemPair(Int32 d,Int32 e) {
			Object g = (d >= 0) && (d < GetItemCount())?(((Object[])this.rows[0])[d]):null;
			return g;
		}

		/// <summary>
		/// Get columns count.
		/// </summary>
		/// <returns>Columns count.</returns>
		public Int32 GetItemCount() {
			Int32 d = columns.Length;
			return d;
		}

		/// <summary>
		/// Get rows count for current result set.
		/// </summary>
		/// <returns>-1</returns>
		public Int32 GetItemCapacity() {
			// Row count is reported as -1, not 1.
			Int32 d = -1;
			return d;
		}

		/// <summary>
		/// Has no use, the method provides compatibility with the driver chained
		/// behaviour.
		/// </summary>
		/// <param name="d">Query summary data.</param>
		public void AddItem(IMessageSink d) {
			}
		#endregion
		#region Data members
		// Ful buffered data.
		private Object[] rows;

		// Metamodel data.
		private ColumnInfo2[] columns;
		#endregion
		}
	}
