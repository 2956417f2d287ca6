/*
 * Splits the batched rows of an IPageSource into consecutive result sets. Rows flagged "@isschema"
 * describe columns, and the rows after them are data. Initialize reads the first batch and builds
 * the first inner reader. MoveNext walks that reader and, once the batch is used up, pulls further
 * batches as more data for the same set. A new batch that starts with schema rows, or unread rows
 * left in the current batch, ends the set with false, and Restart then builds the next set.
 * rowIndex is the shared read position within rows.
 */
using System;

namespace QueryRewriting {
	internal class SchemaCursor : ColumnReaderBase2, MultiResultSet {

		private IPageSource source = null;
		private ValueList<IStringList> rows = null;
		private IOptions options = null;
		private MappingSpec tableRef = null;
		private ColumnMapping columnMapping = null;
		private int rowIndex = -1;

		public SchemaCursor(ConfigSource config, IPageSource pageSource, IOptions queryOptions) : base(config, null) {
			source = pageSource;
			options = queryOptions;
		}

		public void Initialize() {
			this.AdvanceBatch();
			this.tableRef = SchemaCursor.ResolveTableReference(this.options);
			this.bno = this.CreateResultSet();
			if (this.bno != null) {
				this.M = this.bno.GetColumns();
			}
		}

		/// <summary>
		/// Returns false when no batch remains. Otherwise it builds the next result set from
		/// rowIndex onward.
		/// </summary>
		public bool Restart() {
			bool result;
			if (this.bno != null) {
				this.bno.Close();
				this.bno = null;
				this.M = null;
			}
			this.AdvanceBatch();
			if (this.rows == null) {
				result = false;
			} else {
				this.bno = this.CreateResultSet();
				this.M = this.bno.GetColumns();
				result = true;
			}
			return result;
		}

		/// <summary>
		/// True only when the inner reader is an OutputResultSet.
		/// </summary>
		public bool IsNotTxCursor() {
			bool result;
			if (this.bno != null && this.bno is OutputResultSet) {
				result = true;
			} else {
				result = false;
			}
			return result;
		}

		public override bool MovePrevious() {
			bool result = base.MovePrevious();
			return result;
		}

		public override bool MoveNext() {
			ValueList<IStringList> tableList2;
			if (this.bno == null) {
				return false;
			}
			if (this.bno.MoveNext()) {
				return true;
			}
			// Unread rows left in the current batch start the next result set.
			if (this.rows != null && rowIndex < this.rows.lK()) {
				return false;
			}
			while (this.source.QU()) {
				tableList2 = this.source.Qn();
				if (tableList2.lK() > 0) {
					this.ResetBatch(tableList2);
					// A batch that begins with schema rows opens a new result set, and it stays in
					// rows for Restart to use.
					if (tableList2.RX(0).Hg("@isschema") != null) {
						return false;
					}
					// Continuation batches reuse the current set's column mapping and table
					// reference.
					this.bno = new ResultSetBuilder(this.W, null).CreateNamedRowSet(this.columnMapping, this.CollectDataRows(), this.tableRef);
					if (this.bno.MoveNext()) {
						return true;
					}
				}
			}
			// Reached once the source has no more batches.
			if (this.bno != null) {
				this.bno.Close();
				this.bno = null;
			}
			return false;
		}

		public override bool SetPosition(int index) {
			bool result = base.SetPosition(index);
			return result;
		}

		public override void Close() {
			base.Close();
		}

		/// <summary>
		/// The first call takes the first batch. Later calls fetch a new batch only when every row
		/// of the current one is used, and set rows to null when the source has nothing left.
		/// </summary>
		private void AdvanceBatch() {
			if (this.rows == null) {
				this.rows = source.Qn();
				rowIndex = 0;
				return;
			}
			if (rowIndex >= this.rows.lK()) {
				if (!source.QU()) {
					this.rows = null;
					return;
				}
				this.rows = source.Qn();
				rowIndex = 0;
			}
		}

		/// <summary>
		/// With leading schema rows, columns are built from those rows via Qje.N, and the data goes
		/// to CreateRowSet. Without them, the mapping comes from the source, and when its N()
		/// holds, the data rows are wrapped in an InMemoryCursor with no definition.
		/// </summary>
		private DataReaderWrapper CreateResultSet() {
			ValueList<IStringList> tableList = this.CollectSchemaRows();
			ValueList<IStringList> tableList2 = this.CollectDataRows();
			ResultSetBuilder queryRSBuilder = new ResultSetBuilder(this.W, null);
			DataReaderWrapper tu;
			if (tableList == null) {
				this.columnMapping = this.source.Qy();
				if (this.columnMapping.N()) {
					InMemoryCursor queryRSTable = new InMemoryCursor(this.W, null, tableList2);
					queryRSTable.SetFetchSize(-1);
					tu = queryRSTable;
					return tu;
				}
				tu = queryRSBuilder.CreateNamedRowSet(this.columnMapping, tableList2, this.tableRef);
				return tu;
			}
			ColumnDescriptor[] array = Qje.N(this.W, tableRef.M(), tableList);
			this.columnMapping = new ColumnMapping(array);
			tu = queryRSBuilder.CreateRowSet(this.options.k(), this.columnMapping, tableList2, this.tableRef);
			return tu;
		}

		private void ResetBatch(ValueList<IStringList> batch) {
			this.rows = batch;
			rowIndex = 0;
			if (this.bno != null) {
				try {
					this.bno.Close();
				} catch (Exception) {
				} finally {
					this.bno = null;
				}
			}
		}

		private ValueList<IStringList> CollectSchemaRows() {
			ValueList<IStringList> tableList = null;
			for (; rowIndex < this.rows.lK(); rowIndex++) {
				IStringList dc = this.rows.RX(rowIndex);
				if (dc.Hg("@isschema") != null) {
					if (tableList == null) {
						tableList = new ValueList<IStringList>();
					}
					if (dc.Hg("@start") != null && tableList.lK() > 0) {
						break;
					}
					tableList.Add(dc);
				} else {
					break;
				}
			}
			return tableList;
		}

		/// <summary>
		/// Collects data rows up to the next schema row, leaving rowIndex on that row.
		/// </summary>
		private ValueList<IStringList> CollectDataRows() {
			ValueList<IStringList> tableList = new ValueList<IStringList>();
			for (; rowIndex < this.rows.lK(); rowIndex++) {
				IStringList dc = this.rows.RX(rowIndex);
				if (dc.Hg("@isschema") != null) {
					break;
				}
				tableList.Add(dc);
			}
			return tableList;
		}

		/// <summary>
		/// The reference comes from Wd(), then from Wn(), then from the "SpName" option. Any
		/// exception at that last step yields a reference built from "DUMMY".
		/// </summary>
		private static MappingSpec ResolveTableReference(IOptions queryOptions) {
			QueryDefinition pseudoSql = queryOptions.k();
			MappingSpec tableReference;
			if (pseudoSql.Wd() != null) {
				tableReference = pseudoSql.Wd().GetIdentifier();
			} else if (pseudoSql.Wn() != null) {
				tableReference = pseudoSql.Wn().GetIdentifier();
			} else {
				try {
					tableReference = (MappingSpec)queryOptions.j().t("SpName");
				} catch (Exception) {
					tableReference = MappingSpec.P("DUMMY").v();
				}
			}
			return tableReference;
		}

	}
}
