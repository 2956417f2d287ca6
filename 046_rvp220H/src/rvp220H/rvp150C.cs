using System;
using System.Data.Common;
using System.Data;

namespace rvp220H
{
	/// <summary>
	/// Staging-table writer: rows are loaded into a temporary table first, and the target is
	/// touched only by the merge in Uc.
	/// </summary>
	internal class SvC : Sve
	{
		#region "Constructors"

		public SvC(Shu provider, eSd logger, int option) : base(provider, logger, option) { }

		#endregion

		#region "Implementation of QHg base class"

		/// <summary>
		/// Returns the Can from the staging load, or an empty Can when b returned null. Once the
		/// staging name has been set, the finally block tries to drop the table whether the load or
		/// merge succeeded or failed.
		/// </summary>
		public override Can iN(SdX source, etK table, CSe[] columns, int[] columnOrder, Cah options)
		{
			Can result = null;
			DbCommand cmd = null;
			etK tableNameWithTempName = null;

			try
			{
				//metadata
				if (X != null)
				{
					X.G(Shu.dtz, "[" + G.Nf() + "|Q-Id]\t[{1}|{2}] [Temporary Table Mode] ", "Begin to transfer rows into the table {0}.", new string[] { table.m('[', ']'), "SQL ", "Bulk  " }, "SQL ", "Bulk  ");
				}

				// The G.MP() lock is held from naming the staging table through the merge, so the
				// load and the merge run under one hold. The drop in the finally block takes the
				// lock again on its own.
				lock (G.MP())
				{
					//generate temporary table SQL
					string tempTableName = options.C;
					if (ShP.wL(tempTableName))
					{
						tempTableName = "evdefen_d_temp";
					}
					// When table.n() is empty, only table.D() is prefixed. Otherwise n() comes
					// first as well. For example, n "s" and D "Orders" with the default suffix
					// give "s_Orders_evdefen_d_temp".
					if (ShP.wL(table.n()))
					{
						tableNameWithTempName = new etK(table.u(), table.n(), table.D() + "_" + tempTableName);
					}
					else
					{
						tableNameWithTempName = new etK(table.u(), table.n(), table.n() + "_" + table.D() + "_" + tempTableName);
					}

					//get unique name
					tableNameWithTempName = G.UQ(tableNameWithTempName, true);

					//options.feb: use SQL or Bulk
					//using SQL
					if (options.feb)
					{
						// With feb set, the staging table mirrors the source's columns, so the
						// columns and columnOrder arguments go unused. GetDefaultColumnOrder maps
						// each source column to its own position instead.
						DataTable TempTableSchemaRecordSet;

						//create temporary table from source metadata
						tableNameWithTempName = RecreateTempTable(tableNameWithTempName, source.cZ(), options);

						//metadata
						if (X != null)
						{
							X.G(Shu.Y, "[" + G.Nf() + "|Q-Id]\t[{1}|{2}] [Temporary Table Mode] ", "The temporary table {0} was created by source metadata. ", new string[] { tableNameWithTempName.m('[', ']'), "SQL ", "Bulk  " }, "SQL ", "Bulk  ");
						}

						cmd = ic(tableNameWithTempName, source.cZ(), GetDefaultColumnOrder(source.cZ()), out TempTableSchemaRecordSet, options);

						//check timeout
						Cah cmdTimeOut = options.A();
						// A negative R is replaced by X * 500; for example, X of 60 gives R of
						// 30000. SvP and SvX turn a negative R into 0 instead.
						if (cmdTimeOut.R < 0)
						{
							cmdTimeOut.R = cmdTimeOut.X * 500;
						}

						//bulk copy?
						this.I = G.hU(options);
						// When G.hU returns an object, UN sends batches through it to the staging
						// table, with source.cZ() as the column mapping. When it returns null, UN
						// uses the base adapter path.
						if (this.I != null)
						{
							this.I.hj(tableNameWithTempName);
							this.I.hs(source.cZ());

							//metadata
							if (X != null)
							{
								X.G(Shu.dtz, "[" + G.Nf() + "|Q-Id]\t[{1}|{2}] [Temporary Table Mode] ", "Use the BulkCopy mode to insert data to temporary table {0}", new string[] { this.I.hL(), "SQL ", "Bulk  " }, "SQL ", "Bulk  ");
							}

						}

						try
						{
							// G.hL and G.hi bracket the transfer for the staging table, and the
							// finally block makes hi run even when b throws.
							G.hL(tableNameWithTempName);
							result = this.b(cmd, TempTableSchemaRecordSet, source, source.cZ(), GetDefaultColumnOrder(source.cZ()), cmdTimeOut);
						}
						finally
						{
							G.hi(tableNameWithTempName);
						}
					}
					//not using SQL
					else
					{
						DataTable TempTableSchemaRecordSet;

						// Without feb, G.Li builds the staging table from the destination table's
						// metadata, so the caller's columns and columnOrder drive both the command
						// and the bulk copier mapping.
						tableNameWithTempName = G.Li(table, tableNameWithTempName, true, options);

						//metadata
						if (X != null)
						{
							X.G(Shu.Y, "[" + G.Nf() + "|Q-Id]\t[{1}|{2}] [Temporary Table Mode] ", "The temporary table {0} was created by destination metadata. ", new string[] { tableNameWithTempName.m('[', ']'), "SQL ", "Bulk  " }, "SQL ", "Bulk  ");
						}

						cmd = ic(tableNameWithTempName, columns, columnOrder, out TempTableSchemaRecordSet, options);

						//check timeout
						Cah cmdTimeOut = options.A();
						if (cmdTimeOut.R < 0)
						{
							cmdTimeOut.R = cmdTimeOut.X * 500;
						}

						//bulk copy?
						this.I = G.hU(options);
						if (this.I != null)
						{
							this.I.hj(tableNameWithTempName);
							this.I.hs(Svh.o(columns, columnOrder));

							//metadata
							if (X != null)
							{
								X.G(Shu.dtz, "[" + G.Nf() + "|Q-Id]\t[{1}|{2}] [Temporary Table Mode] ", "Use the BulkCopy mode to insert data to temporary table {0}", new string[] { this.I.hL(), "SQL ", "Bulk  " }, "SQL ", "Bulk  ");
							}

						}

						try
						{
							G.hL(tableNameWithTempName);
							result = this.b(cmd, TempTableSchemaRecordSet, source, columns, columnOrder, cmdTimeOut);
						}
						finally
						{
							G.hi(tableNameWithTempName);
						}
					}

					//metadata
					if (X != null)
					{
						// Merging starts only after the whole load into the staging table has
						// finished. A null result is reported as 0 rows.
						X.G(Shu.dtz, "[" + G.Nf() + "|Q-Id]\t[{2}|{3}] [Temporary Table Mode] ", "{0} row(s) is inserted into the temporary table {1}", new string[] { (result == null) ? "0" : result.t + "", tableNameWithTempName.m('[', ']'), "SQL ", "Bulk  " }, "SQL ", "Bulk  ");
					}

					// insert data from temporary table into target table
					Uc(tableNameWithTempName, table, options);

					//metadata
					if (X != null)
					{
						X.G(Shu.dtz, "[" + G.Nf() + "|Q-Id]\t[{2}|{3}] [Temporary Table Mode] ", "Merge rows from table {0} to {1}", new string[] { tableNameWithTempName.m('[', ']'), table.m('[', ']'), "SQL ", "Bulk  " }, "SQL ", "Bulk  ");
					}
				}

				//metadata
				if (X != null)
				{
					X.G(Shu.dtz, "[" + G.Nf() + "|Q-Id]\t[{2}|{3}] [Temporary Table Mode] ", "{0} row(s) is inserted/updated into the table {1}.", new string[] { (result == null) ? "0" : result.t + "", table.m('[', ']'), "SQL ", "Bulk  " }, "SQL ", "Bulk  ");
				}
			}
			catch (Exception ex)
			{
				// The failure is logged and rethrown unchanged. The finally block below still
				// runs, so the staging table is dropped before the exception leaves.
				if (X != null)
				{
					X.iw(Shu.dtz, "[" + G.Nf() + "|Q-Id]\t[SQL |Bulk  ] [Temporary Table Mode] ", "Unable to transfer rows. " + ShP.YR(ex), "SQL ", "Bulk  ");
				}
				throw;
			}
			finally
			{
				//drop temporary table
				if (tableNameWithTempName != null)
				{
					// Errors from the drop are logged and swallowed, so they never replace an
					// exception already on its way out of the method.
					lock (G.MP())
					try
					{
						Svh.S((ShY)G, tableNameWithTempName);

						//metadata
						if (X != null)
						{
							X.G(Shu.dtz, "[" + G.Nf() + "|Q-Id]\t[{1}|{2}] [Temporary Table Mode] ", "The temporary table {0} is deleted.", new string[] { tableNameWithTempName.m('[', ']'), "SQL ", "Bulk  " }, "SQL ", "Bulk  ");
						}
					}
					catch (Exception ex1)
					{
						//metadata
						if (X != null)
						{
							X.G(Shu.Y, "[" + G.Nf() + "|Q-Id]\t[{2}|{3}] [Temporary Table Mode] ", "Unable to delete the temporary table: {0}. Error: {1}", new string[] { tableNameWithTempName.m('[', ']'), ShP.YR(ex1), "SQL ", "Bulk  " }, "SQL ", "Bulk  ");
						}
					}
				}

				// The command from ic is disposed here on both success and failure.
				if (cmd != null)
				{
					cmd.Dispose();
				}
			}

			if (result == null)
			{
				result = new Can();
			}

			return result;
		}

		protected internal override string Lk(etK table, CSe[] columns, int[] columnOrder, Cah options)
		{
			//columnOrder = Column Order
			//columns = Columns

			//compose parameter list
			eYZ<eQI> clauseList = new eYZ<eQI>();

			int colNo = 0;
			while (colNo < columns.Length)
			{
				// An entry of -1 means that position has no destination column, so no clause is
				// added for it.
				if (columnOrder[colNo] == -1)
				{
					colNo++;
					continue;
				}

				clauseList.Add(new erl(columns[columnOrder[colNo]].x(), new euI("@p" + (colNo + 1))));
				colNo++;
			}


			//compose Insert SQL
			erC cmp = new erC(null);
			cmp.GM(table);

			cmp.Gw(clauseList);

			string insertSql = G.hk(cmp);
			return insertSql;
		}

		/// <summary>
		/// Writes one batch. In bulk mode the copier joins the given transaction, and the count
		/// reported is the number of rows in the batch table.
		/// </summary>
		protected internal override Can UN(DbDataAdapter adapter, DbTransaction transaction, DataTable rows)
		{
			Can result;

			//use SQL rows
			if (this.I == null)
			{
				result = base.UN(adapter, transaction, rows);
			}
			//use Bulk Copy
			else
			{
				try
				{
					result = new Can();
					this.I.hR(transaction);
					this.I.hZ(rows);
					// The count is taken before the finally block clears the rows. Rows are
					// cleared even when hZ throws, so the DataTable is always empty after a bulk
					// batch.
					result.t = rows.Rows.Count;
				}
				finally
				{
					//runtime stuff: clear rows
					rows.Rows.Clear();
				}
			}

			return result;
		}

		/// <summary>
		/// Adds each value array as a plain DataTable row, to be written later by UN.
		/// </summary>
		protected internal override void ff(DataTable table, object[] values)
		{
			table.Rows.Add(values);
		}

		#endregion

		#region "Private Methods"

		/// <summary>
		/// Merges the staging table into the target, choosing G.Uv when fel is set and G.LZ
		/// otherwise. With fdu set, G.aZ runs first and G.Nv runs after a successful merge.
		/// </summary>
		protected internal virtual void Uc(etK tempTable, etK targetTable, Cah options)
		{
			bool useRevisionTable = options.fdu;

			//check if manage revision table
			if (useRevisionTable)
			{
				//lock REVISION table
				G.aZ();
			}

			try
			{
				if (options.fel)
				{
					G.Uv(tempTable, targetTable, options);
				}
				else
				{
					G.LZ(tempTable, targetTable, options);
				}

				if (useRevisionTable)
				{
					G.Nv();
				}
			}
			catch (Exception)
			{
				// With fdu set, a failed merge triggers G.Ni. If G.Ni fails too, that error is
				// only logged and the merge exception is rethrown.
				if (useRevisionTable)
				{
					try
					{
						G.Ni();
					}
					catch (Exception ex)
					{
						if (X != null)
						{
							X.iw(Shu.v, "[" + G.Nf() + "|Q-Id]\t[SQL |Bulk  ] ", "Unable to rollback transaction. Error: " + ShP.YR(ex), "SQL ", "Bulk  ");
						}
					}
				}
				throw;
			}
		}

		/// <summary>
		/// Drop the temporary table if it exists, then recreate it.
		/// </summary>
		private etK RecreateTempTable(etK tempTable, CSe[] columns, Cah options)
		{
			etK result;

			//drop temporary table
			try
			{
				// The table is dropped only if Svh.P reports that it exists. A failed drop is
				// logged and ignored, so Svh.d still runs and may throw if a leftover table blocks
				// creation.
				if (Svh.P(G, tempTable))
				{
					Svh.S((ShY)G, tempTable);
				}

				//metadata
				if (X != null)
				{
					X.G(Shu.dtz, "[" + G.Nf() + "|Q-Id]\t[{1}|{2}] [Temporary Table Mode] ", "The temporary table {0} was dropped.", new string[] { tempTable.m('[', ']'), "SQL ", "Bulk  " }, "SQL ", "Bulk  ");
				}
			}
			catch (Exception)
			{
				//metadata
				if (X != null)
				{

					X.G(Shu.Y, "[" + G.Nf() + "|Q-Id]\t[{1}|{2}] [Temporary Table Mode] ", "Unable to drop the temporary table {0}.", new string[] { tempTable.m('[', ']'), "SQL ", "Bulk  " }, "SQL ", "Bulk  ");
				}
			}

			//create temporary table
			Svh.d(G, tempTable, columns, G.ht(false), null, options);

			//metadata
			if (X != null)
			{
				X.G(Shu.dtz, "[" + G.Nf() + "|Q-Id]\t[{1}|{2}] [Temporary Table Mode] ", "The temporary table {0} was created.", new string[] { tempTable.m('[', ']'), "SQL ", "Bulk  " }, "SQL ", "Bulk  ");
			}
			result = tempTable;
			return result;
		}

		/// <summary>
		/// Identity mapping, for example three columns give {0, 1, 2}.
		/// </summary>
		private int[] GetDefaultColumnOrder(CSe[] columns)
		{
			int[] result = new int[columns.Length];
			int i = 0;
			while (i < columns.Length)
			{
				result[i] = i;
				i++;
			}

			return result;
		}

		#endregion
	}

	/// <summary>
	/// Same staging flow as SvC with a different merge step.
	/// </summary>
	internal sealed class SvI : SvC
	{
		#region "Constructors"

		public SvI(Shu provider, eSd logger, int option) : base(provider, logger, option) { }

		#endregion

		/// <summary>
		/// With H set, the merge is keyed on a CDC column named by fef, found among the staging
		/// table's columns. Otherwise fee chooses G.LZ alone, or G.F followed by G.r. The fdu
		/// handling matches the base Uc.
		/// </summary>
		protected internal override void Uc(etK tempTable, etK targetTable, Cah options)
		{
			bool useRevisionTable = options.fdu;

			//check if manage revision table
			if (useRevisionTable)
			{
				//lock REVISION table
				G.aZ();
			}

			try
			{
				if (options.H)
				{
					//tempTable: Left table
					//targetTable: Right table

					//tableColumns: columns of the left table
					CSe[] tableColumns = G.LO(tempTable.u(), tempTable.n(), tempTable.D());

					//cdcColumn: get CDC column
					string cdcColumn = null;
					// The first column whose name matches fef by ShP.yW wins. When G.i.d is true
					// the ET() test is skipped, so any column with a matching name qualifies.
					foreach (CSe column in tableColumns)
					{
						if ((column.ET() || this.G.i.d) && ShP.yW(column.x(), options.fef))
						{
							cdcColumn = column.x();
							break;
						}
					}

					if (cdcColumn == null)
					{
						// No merge runs without the CDC column. The exception still passes through
						// the catch block, so G.Ni runs when fdu is set.
						throw new SFC("[CDC Destination]", "Cannot find the column: " + options.fef);
					}

					// With fee set, only G.H runs. Otherwise G.D runs before G.o, and this order
					// is kept here.
					if (options.fee)
					{
						//insert non-CDC records
						G.H(tempTable, tableColumns, cdcColumn, targetTable, options);
					}
					else
					{
						//update CDC records
						G.D(tempTable, tableColumns, cdcColumn, targetTable, options);

						//insert non-CDC records
						G.o(tempTable, tableColumns, cdcColumn, targetTable, options);
					}
				}
				else
				{
					if (options.fee)
					{
						G.LZ(tempTable, targetTable, options);
					}
					else
					{
						G.F(tempTable, targetTable, options);
						G.r(tempTable, targetTable, options);
					}
				}

				if (useRevisionTable)
				{
					G.Nv();
				}
			}
			catch (Exception)
			{
				if (useRevisionTable)
				{
					try
					{
						G.Ni();
					}
					catch (Exception ex)
					{
						if (X != null)
						{
							X.iw(Shu.v, "[" + G.Nf() + "|Q-Id]\t[SQL |Bulk  ] ", "Unable to rollback transaction. Error: " + ShP.YR(ex), "SQL ", "Bulk  ");
						}
					}
				}
				throw;
			}
		}
	}

	/// <summary>
	/// Writes directly into the target table with the command from G.LL and no staging table. It
	/// never sets I, so batches go through the base UN.
	/// </summary>
	internal sealed class SvP : Sve
	{
		#region "Constructors"

		public SvP(Shu provider, eSd logger, int option) : base(provider, logger, option) { }

		#endregion

		public override Can iN(SdX source, etK table, CSe[] columns, int[] columnOrder, Cah options)
		{
			Can result;
			DbCommand cmd = null;

			try
			{
				DataTable schemaTable;
				lock (G.MP())
				{
					cmd = ic(table, columns, columnOrder, out schemaTable, options);
					Cah cmdTimeOut = options.A();
					// Unlike SvC, a negative R becomes 0 here.
					if (cmdTimeOut.R < 0)
					{
						cmdTimeOut.R = 0;
					}
					try
					{
						G.hL(table);
						result = this.b(cmd, schemaTable, source, columns, columnOrder, cmdTimeOut);
					}
					finally
					{
						G.hi(table);
					}
				}
			}
			finally
			{
				if (cmd != null)
				{
					cmd.Dispose();
				}
			}

			if (result == null)
			{
				result = new Can();
			}

			return result;
		}

		/// <summary>
		/// Returns null, because the command comes from G.LL in ic rather than from generated
		/// insert SQL.
		/// </summary>
		protected internal override string Lk(etK table, CSe[] columns, int[] columnOrder, Cah options)
		{
			return null;
		}

		/// <summary>
		/// Replaces the base command building with G.LL, which also supplies the schema table that
		/// b fills.
		/// </summary>
		protected internal override DbCommand ic(etK table, CSe[] columns, int[] columnOrder, out DataTable schemaTable, Cah options)
		{
			if (X != null)
			{
				X.iw(4, "[" + G.Nf() + "|Q-Id]\t[SQL |Transc] ", "Preparing upsert statement.", "SQL ", "Transc");
			}
			return G.LL(table, columns, columnOrder, out schemaTable);
		}

		/// <summary>
		/// Row values are added through G.Uj instead of directly to the DataTable.
		/// </summary>
		protected internal override void ff(DataTable table, object[] values)
		{
			G.Uj(table, values);
		}
	}

	/// <summary>
	/// Inserts directly into the target table, optionally through the bulk copier, with no staging
	/// table or merge step.
	/// </summary>
	internal sealed class SvX : Sve
	{
		#region "Constructors"

		public SvX(Shu provider, eSd logger, int option) : base(provider, logger, option) { }

		#endregion

		public override Can iN(SdX source, etK table, CSe[] columns, int[] columnOrder, Cah options)
		{
			Can result;
			DbCommand cmd = null;

			try
			{
				DataTable schemaTable;
				lock (G.MP())
				{
					cmd = ic(table, columns, columnOrder, out schemaTable, options);
					Cah cmdTimeOut = options.A();
					if (cmdTimeOut.R < 0)
					{
						cmdTimeOut.R = 0;
					}
					// The copier maps columns with Svh.o(columns, columnOrder), the same mapping
					// SvC uses in its destination-metadata branch.
					this.I = G.hU(options);
					if (this.I != null)
					{
						this.I.hj(table);
						this.I.hs(Svh.o(columns, columnOrder));

						//metadata
						if (X != null)
						{
							X.G(Shu.dtz, "[" + G.Nf() + "|Q-Id]\t[{1}|{2}] [Insert Mode] ", "Use the BulkCopy mode to insert data to table {0}", new string[] { this.I.hL(), "SQL ", "Bulk  " }, "SQL ", "Bulk  ");
						}
					}

					try
					{
						G.hL(table);
						result = this.b(cmd, schemaTable, source, columns, columnOrder, cmdTimeOut);
					}
					finally
					{
						G.hi(table);
					}
				}
			}
			finally
			{
				if (cmd != null)
				{
					cmd.Dispose();
				}
			}

			if (result == null)
			{
				result = new Can();
			}

			return result;
		}

		/// <summary>
		/// Identical to SvC.Lk. Parameter numbers follow the position in columnOrder, so skipped -1
		/// entries leave gaps.
		/// </summary>
		protected internal override string Lk(etK table, CSe[] columns, int[] columnOrder, Cah options)
		{
			//columnOrder = Column Order
			//columns = Columns

			//compose parameter list
			eYZ<eQI> clauseList = new eYZ<eQI>();

			int colNo = 0;
			while (colNo < columns.Length)
			{
				if (columnOrder[colNo] == -1)
				{
					colNo++;
					continue;
				}

				clauseList.Add(new erl(columns[columnOrder[colNo]].x(), new euI("@p" + (colNo + 1))));
				colNo++;
			}


			//compose Insert SQL
			erC cmp = new erC(null);
			cmp.GM(table);

			cmp.Gw(clauseList);

			string insertSql = G.hk(cmp);
			return insertSql;
		}

		/// <summary>
		/// Same batching as SvC.UN. In bulk mode the batch table is always cleared, even when hZ
		/// throws.
		/// </summary>
		protected internal override Can UN(DbDataAdapter adapter, DbTransaction transaction, DataTable rows)
		{
			Can result;

			//use SQL rows
			if (this.I == null)
			{
				result = base.UN(adapter, transaction, rows);
			}
			//use Bulk Copy
			else
			{
				try
				{
					result = new Can();
					this.I.hR(transaction);
					this.I.hZ(rows);
					result.t = rows.Rows.Count;
				}
				finally
				{
					//runtime stuff: clear rows
					rows.Rows.Clear();
				}
			}

			return result;
		}

		/// <summary>
		/// Buffers each value array as a row for the next UN call.
		/// </summary>
		protected internal override void ff(DataTable table, object[] values)
		{
			table.Rows.Add(values);
		}
	}
}
