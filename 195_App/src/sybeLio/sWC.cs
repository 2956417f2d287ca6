/*
 * Runs a query through base.L and turns the streamed reply into result rows pushed to the lbI
 * context. Response bytes given to F go to the decoder, which is built over this instance.
 * Character chunks given to y go to jsonParser (sWq) or documentParser (sWV). Rows reach J, which
 * feeds the first rowScanDepth rows into columnStats for schema output. In data mode J also emits
 * each row, either at once or in batches through rowBuffer. Callback failures are parked in C and
 * rethrown by J or at the end of Ep.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace sybeLio
{
internal class sWC : sWs, JK, sq, lP, VV
{
	/// <summary>
	/// Only created when documentattribute is unset, the run is not schemaOnly, and pathspecs or
	/// child_tables mode is on. When present it takes precedence over documentParser in y and Ep,
	/// and supplies the fifth column of schema rows.
	/// </summary>
	private sWq jsonParser;

	/// <summary>
	/// Null in schemaOnly runs and whenever jsonParser is used.
	/// </summary>
	private sWV documentParser;

	/// <summary>
	/// One sWP per columnorder entry. When non-empty, schema scanning and schema output follow this
	/// list instead of the columns seen in rows.
	/// </summary>
	private hWa<sWP> columnOrders;

	/// <summary>
	/// When false, every schema row reports "string" whatever type was detected.
	/// </summary>
	private bool typeDetection;

	/// <summary>
	/// Null only in schemaOnly runs, which makes Ep skip the final r() call.
	/// </summary>
	private YW decoder;

	/// <summary>
	/// Created only with usejoinindexes. It is keyed by column name and holds the lower-cased X()
	/// of that column. J and WriteSchema look names up here and fall back to lower-casing.
	/// </summary>
	private lqD<string, string> joinColumnMap;

	private VK columnStats;

	private int truncateColumnNames;

	/// <summary>
	/// Filled only when columnOrders is empty; maps each row key to the display name taken from J's
	/// columnMap.
	/// </summary>
	private lqD<string, string> columnNames;

	/// <summary>
	/// Counts down once per row in J. Schema and child tables are written when it reaches 0 there,
	/// or at the end of Ep if it is still positive. With a depth of 100 and 30 rows, 70 remain and
	/// Ep writes; with 100 rows J writes on the 100th and Ep skips. A depth of 0 writes neither.
	/// </summary>
	private int rowScanDepth;

	private bool dataMode;

	private bool schemaMode;

	private bool childTablesMode;

	private bool pathSpecsMode;

	private bool numericStrings;

	/// <summary>
	/// Rows added to the current rowBatch; reset when a new batch starts.
	/// </summary>
	private int bufferedRows;

	/// <summary>
	/// Batch obtained from rowBuffer.N(). It is null between batches, which tells J to start a
	/// fresh one.
	/// </summary>
	private hWa<ArrayList> rowBatch;

	/// <summary>
	/// Taken from the statestore object only when userowbuffer is set.
	/// </summary>
	private sWO rowBuffer;

	private bool useRowBuffer;

	/// <summary>
	/// Six-column layout whose positions match the order in which AddSchemaRow adds values.
	/// </summary>
	private lOr schemaColumns;

	/// <summary>
	/// Four-column layout matching the row values WriteChildTables adds.
	/// </summary>
	private lOr childTableColumns;

	public string jk()
	{
		string info = "";
		return info;
	}

	public void Ep(lbI context)
	{
		this.Y(context);
		S("ExecuteN1QL", "query");
		S("ExecuteN1QL", "mode");
		this.rowScanDepth = YK.PU(context.cb("RowScanDepth"), 100);
		this.typeDetection = YK.PL(context.cb("typedetection"), true);
		this.useRowBuffer = YK.PL(context.cb("userowbuffer"), false);
		this.truncateColumnNames = YK.PU(context.cb("truncatecolumnnames"), -1);
		this.numericStrings = YK.PL(context.cb("NumericStrings"), true);
		this.bufferedRows = 0;
		if (this.useRowBuffer)
		{
			hWC stateStore = (hWC)context.cI("statestore");
			this.rowBuffer = (sWO)stateStore.bI("rowbuffer");
		}
		bool schemaOnly = YK.PL(context.cb("schemaonly"), false);
		bool pushSuccess = YK.PL(context.cb("pushsuccess"), false);
		bool useJoinIndexes = YK.PL(context.cb("usejoinindexes"), false);
		bool ignoreChildAggregates = YK.PL(context.cb("IgnoreChildAggregates"), false);
		this.columnStats = new VK();
		this.columnNames = new lqD<string, string>();
		string childSeparator = context.cb("ChildSeparator");
		// Modes combine, so "schema,data" sets both flags. Comparison is on the lower-cased text,
		// and unknown entries are ignored.
		string[] modes = YK.Ij(context.cb("mode").ToLower(), ',');
		this.dataMode = false;
		this.schemaMode = false;
		this.childTablesMode = false;
		this.pathSpecsMode = false;
		for (int i = 0; i < modes.Length; i++)
		{
			string mode = modes[i];
			if (mode.Equals("schema"))
			{
				this.schemaMode = true;
			}
			if (mode.Equals("pathspecs"))
			{
				this.pathSpecsMode = true;
			}
			if (mode.Equals("data"))
			{
				this.dataMode = true;
			}
			if (mode.Equals("child_tables"))
			{
				this.childTablesMode = true;
			}
		}
		if (useJoinIndexes)
		{
			this.joinColumnMap = new lqD<string, string>();
		}
		this.columnOrders = new hWa<sWP>();
		lXq columnInfo = context.nl();
		// A typeOverride of -99, also used when the entry has none, tells WriteSchema to use the
		// detected type instead of hFZ.Y.
		for (int i = 0; i < columnInfo.cm("columnorder"); i++)
		{
			string tableName = columnInfo.DQ("tableorder", i);
			string columnName = columnInfo.DQ("columnorder", i);
			int typeOverride = YK.PU(columnInfo.DQ("typeoverride", i), -99);
			sWP column = new sWP(useJoinIndexes, tableName, columnName, typeOverride);
			this.columnOrders.Add(column);
			if (useJoinIndexes)
			{
				this.joinColumnMap.i(columnName, column.X().ToLower());
			}
		}
		this.schemaColumns = new lOr();
		this.schemaColumns.h("@isschema", 0);
		this.schemaColumns.h("TableName", 1);
		this.schemaColumns.h("ColumnName", 2);
		this.schemaColumns.h("DataTypeName", 3);
		this.schemaColumns.h(sWs.o, 4);
		this.schemaColumns.h(sWs.y, 5);
		this.childTableColumns = new lOr();
		this.childTableColumns.h(sWs.p, 0);
		this.childTableColumns.h(sWs.t, 1);
		this.childTableColumns.h(sWs.o, 2);
		this.childTableColumns.h(sWs.h, 3);
		// In a schemaOnly run no decoder or parser exists and no query is sent. WriteSchema then
		// lists only columnOrders entries, each as "string" with an empty description, and
		// WriteChildTables returns at once.
		if (!schemaOnly)
		{
			this.decoder = new YW("UTF-8", this);
			string documentAttribute = context.cb("documentattribute");
			if (!YK.ng(documentAttribute))
			{
				this.documentParser = new sWV(this, documentAttribute, this.joinColumnMap);
			}
			else
			{
				if (this.pathSpecsMode || this.childTablesMode)
				{
					this.jsonParser = new sWq(context, childSeparator, ignoreChildAggregates);
				}
				else
				{
					this.documentParser = new sWV(this, null, this.joinColumnMap);
				}
			}
		}
		if (this.jsonParser != null)
		{
			// Data mode always disables both flattening options. Otherwise FlattenObjects defaults
			// to true and FlattenArrays to 0.
			if (!this.dataMode)
			{
				this.jsonParser.d(YK.PL(context.cb("FlattenObjects"), true));
				this.jsonParser.e(YK.PU(context.cb("FlattenArrays"), 0));
			}
			else
			{
				this.jsonParser.d(false);
				this.jsonParser.e(0);
			}
			this.jsonParser.L(context.cb("PeriodsSeparator")[0]);
			this.jsonParser.O(false);
			this.jsonParser.t(this);
			this.jsonParser.w(false);
			this.jsonParser.i(true);
			this.jsonParser.f("$.results");
		}
		// A query failure is held rather than thrown, so that the parser and decoder are still
		// finished first. A decoder failure in r() is thrown ahead of it, and it in turn is thrown
		// ahead of an error parked in C.
		Exception error = null;
		if (!schemaOnly)
		{
			try
			{
				base.L(context.cb("query"), this);
			}
			catch (Exception ex)
			{
				error = ex;
			}
		}
		if (this.jsonParser != null)
		{
			this.jsonParser.k();
		}
		else
		{
			if (this.documentParser != null)
			{
				this.documentParser.Y();
			}
		}
		if (this.decoder != null)
		{
			try
			{
				this.decoder.r();
			}
			catch (Exception ex)
			{
				throw new Na("Couchbase", "Error receiving data: " + YK.vB(ex), ex);
			}
		}
		if (error != null)
		{
			throw new Na("Couchbase", "Error receiving data: " + YK.vB(error), error);
		}
		if (this.C != null)
		{
			if (this.C is Na)
			{
				throw (Na)this.C;
			}
			throw new Na("Couchbase", "Error receiving data: " + YK.vB(this.C), this.C);
		}
		// Only reached with a positive depth, meaning fewer rows arrived than rowScanDepth;
		// otherwise J has already written this output.
		if (this.rowScanDepth > 0)
		{
			if (this.schemaMode)
			{
				this.WriteSchema(context);
			}
			if (this.childTablesMode)
			{
				this.WriteChildTables(context);
			}
		}
		// Flushes a last batch that never reached rowBuffer.h() rows.
		if (this.rowBatch != null && this.rowBatch.xs() > 0)
		{
			this.rowBuffer.V();
			context.nb();
		}
		if (pushSuccess)
		{
			context.bj("success", "true");
			context.nb();
		}
	}

	/// <summary>
	/// With column orders, each column is looked up by its joinColumnMap or lower-cased key in the
	/// detected types. Its type is the detected one when T is -99 and hFZ.Y(T) otherwise. Without
	/// column orders, every name collected by columnStats is written with an empty table name and
	/// its display name from columnNames, which also serves as the description.
	/// </summary>
	private void WriteSchema(lbI context)
	{
		lqD<string, VC> detectedTypes = this.columnStats.h();
		if (this.columnOrders.xs() > 0)
		{
			lOX<sWP> columns = this.columnOrders.K();
			try
			{
				while (columns.MoveNext())
				{
					sWP column = columns.get_Current();
					string tableName = YK.Po(column.L, "");
					string key = column.X();
					if (this.joinColumnMap != null && this.joinColumnMap.ContainsKey(key))
					{
						key = this.joinColumnMap.t(key);
					}
					else
					{
						key = key.ToLower();
					}
					if (column.T == -99)
					{
						VC detected = detectedTypes.t(key);
						string dataType = (detected == null) ? null : detected.V();
						string description = (detected == null) ? "" : detected.t();
						this.AddSchemaRow(context, tableName, column.N, dataType, description);
					}
					else
					{
						VC detected = detectedTypes.t(key);
						string description = (detected == null) ? "" : detected.t();
						this.AddSchemaRow(context, tableName, column.N, hFZ.Y(column.T), description);
					}
				}
			}
			finally
			{
				if (columns != null)
				{
					((IDisposable)columns).Dispose();
				}
			}
			return;
		}
		lOX<string> names = this.columnStats.r().K();
		try
		{
			while (names.MoveNext())
			{
				string name = names.get_Current();
				VC detected = detectedTypes.t(name);
				string dataType = (detected == null) ? null : detected.V();
				string columnName = YK.Po(this.columnNames.t(name), "");
				this.AddSchemaRow(context, "", columnName, dataType, columnName);
			}
		}
		finally
		{
			if (names != null)
			{
				((IDisposable)names).Dispose();
			}
		}
	}

	/// <summary>
	/// Builds one schema row in schemaColumns order and pushes it as its own result. A null
	/// dataType, meaning no type was detected, yields "string" and an empty description.
	/// </summary>
	private void AddSchemaRow(lbI context, string tableName, string columnName, string dataType, string description)
	{
		lOD row = new lOD();
		row.Add("true");
		row.Add(tableName);
		row.Add(sWs.J(columnName, this.truncateColumnNames));
		if (this.typeDetection && dataType != null)
		{
			row.Add(dataType);
		}
		else
		{
			row.Add("string");
		}
		if (this.jsonParser != null)
		{
			row.Add(this.jsonParser.P(columnName));
		}
		else
		{
			row.Add("");
		}
		if (dataType != null)
		{
			row.Add(description);
		}
		else
		{
			row.Add("");
		}
		lXq result = context.nH();
		result.cz(true);
		result.Tu(this.schemaColumns);
		result.TF(row);
		context.nb();
	}

	/// <summary>
	/// Writes one row per child table collected by jsonParser, in the order YK.ny returns the
	/// names. It writes nothing when documentParser is in use.
	/// </summary>
	private void WriteChildTables(lbI context)
	{
		if (this.jsonParser == null)
		{
			return;
		}
		lqD<string, sWl> tables = this.jsonParser.w();
		string[] names = YK.ny<sWl>(tables);
		for (int i = 0; i < names.Length; i++)
		{
			string name = names[i];
			sWl table = tables.t(name);
			lOD row = new lOD();
			row.Add("true");
			row.Add(table.P);
			row.Add(table.A);
			row.Add(table.R ? "true" : "false");
			lXq result = context.nH();
			result.cz(true);
			result.Tu(this.childTableColumns);
			result.TF(row);
			context.nb();
		}
	}

	/// <summary>
	/// Handles one row: columnIndexes maps a column name to its position in values. numericFlags,
	/// when given, marks numeric values by the same position; when null, sWs.f reports that for
	/// each value. The row counts against rowScanDepth whether or not schema mode is on.
	/// </summary>
	public void J(lqD<string, string> columnMap, Hashtable columnIndexes, ArrayList values, bool[] numericFlags)
	{
		if (this.rowScanDepth > 0)
		{
			this.rowScanDepth--;
			if (this.schemaMode)
			{
				if (this.columnOrders.xs() > 0)
				{
					lOX<sWP> columns = this.columnOrders.K();
					try
					{
						while (columns.MoveNext())
						{
							sWP column = columns.get_Current();
							string name = column.X();
							if (this.joinColumnMap != null && this.joinColumnMap.ContainsKey(name))
							{
								name = this.joinColumnMap.t(name);
							}
							else
							{
								name = name.ToLower();
							}
							bool isNumeric = false;
							string value;
							// A column absent from this row is still recorded, with a null value.
							if (columnIndexes.ContainsKey(name))
							{
								int index = (int)columnIndexes[name];
								value = (string)values[index];
								if (numericFlags == null)
								{
									bool[] flags = new bool[1];
									value = sWs.f(value, flags);
									isNumeric = flags[0];
								}
								else
								{
									isNumeric = numericFlags[index];
								}
							}
							else
							{
								value = null;
							}
							this.columnStats.V(name, value);
							if (!this.numericStrings && isNumeric)
							{
								sWs.w(name, this.columnStats);
							}
						}
					}
					finally
					{
						if (columns != null)
						{
							((IDisposable)columns).Dispose();
						}
					}
				}
				else
				{
					// Without column orders the schema follows whatever keys rows carry, so a key
					// first seen in a later scanned row is added then.
					IEnumerator enumerator = columnIndexes.Keys.GetEnumerator();
					try
					{
						while (enumerator.MoveNext())
						{
							object key = enumerator.Current;
							string name = (string)key;
							string displayName;
							if (columnMap != null && columnMap.ContainsKey(name))
							{
								displayName = columnMap.t(name);
							}
							else
							{
								displayName = name;
							}
							int index = (int)columnIndexes[name];
							string value = (string)values[index];
							bool isNumeric = false;
							if (value != null)
							{
								if (numericFlags == null)
								{
									bool[] flags = new bool[1];
									value = sWs.f(value, flags);
									isNumeric = flags[0];
								}
								else
								{
									isNumeric = numericFlags[index];
								}
							}
							this.columnStats.V(name, value);
							this.columnNames.i(name, displayName);
							if (!this.numericStrings && isNumeric)
							{
								sWs.w(name, this.columnStats);
							}
						}
					}
					finally
					{
						IDisposable disposable = enumerator as IDisposable;
						if (disposable != null)
						{
							disposable.Dispose();
						}
					}
				}
				// Schema rows are emitted mid-stream, before this row's own data row.
				if (this.rowScanDepth == 0)
				{
					this.WriteSchema(this.cvs);
				}
			}
			if (this.childTablesMode && this.rowScanDepth == 0)
			{
				this.WriteChildTables(this.cvs);
			}
		}
		// Rethrowing here stops row processing as soon as a callback has parked an error.
		if (this.C != null)
		{
			if (this.C is Na)
			{
				throw (Na)this.C;
			}
			throw new Na("Couchbase", "Error receiving data: " + YK.vB(this.C), this.C);
		}
		if (this.dataMode)
		{
			if (this.useRowBuffer)
			{
				// A new batch adopts this row's columnIndexes as rowBuffer's layout. When
				// rowBuffer.h() is 50, the 50th row flushes the batch and the 51st starts a new
				// one.
				if (this.rowBatch == null)
				{
					this.rowBuffer.e = columnIndexes;
					this.rowBatch = this.rowBuffer.N();
					this.bufferedRows = 0;
				}
				this.rowBatch.Add(values);
				this.bufferedRows++;
				if (this.bufferedRows == this.rowBuffer.h())
				{
					this.rowBuffer.V();
					this.cvs.nb();
					this.rowBatch = null;
					return;
				}
			}
			else
			{
				// Without a row buffer each row becomes its own pushed result.
				lXq result = this.cvs.nH();
				result.cz(true);
				result.Tu(columnIndexes);
				result.TF(values);
				this.cvs.nb();
			}
		}
	}

	/// <summary>
	/// Passes a context row through J with no column map or numeric flags, so sWs.f classifies
	/// every non-null value.
	/// </summary>
	public void v(lbI context)
	{
		lXq result = context.nH();
		this.J(null, result.nW(), result.nc(), null);
	}

	/// <summary>
	/// Only kind 1 is decoded. Failures are parked in C instead of thrown, and surface at the next
	/// J call or at the end of Ep.
	/// </summary>
	public void F(int kind, byte[] buffer, int offset, int count)
	{
		if (kind == 1)
		{
			try
			{
				this.decoder.N(buffer, offset, count);
			}
			catch (Exception ex)
			{
				this.C = ex;
			}
		}
	}

	/// <summary>
	/// The content-type value reaches jsonParser only; documentParser never sees it.
	/// </summary>
	public void T(string name, string value)
	{
		if (YK.PY(name, "content-type"))
		{
			if (this.jsonParser != null)
			{
				this.jsonParser.L(value);
			}
		}
	}

	/// <summary>
	/// Keeps only the first non-zero code, so later codes cannot replace the original error.
	/// </summary>
	public void W(int code, string message)
	{
		if (code != 0 && this.C == null)
		{
			this.C = new Na(code.ToString(), message);
		}
	}

	/// <summary>
	/// These callbacks have empty bodies and have no effect on this class.
	/// </summary>
	public void I(int code, string message)
	{
	}

	public void H(string name, int code, string value)
	{
	}

	public void R(int code)
	{
	}

	public void c(int code, string message)
	{
	}

	public void E(int code, string name, string value)
	{
	}

	public void n(string name, bool[] flags)
	{
	}

	public void Q(string name, string value, string arg2, string arg3, string arg4, bool flag)
	{
	}

	public void F(byte[] data, string name, string value, string arg3, bool[] flags)
	{
	}

	public void y(string text)
	{
	}

	public void I(int value)
	{
	}

	public void j(string name, int code, string value)
	{
	}

	/// <summary>
	/// Only Na exceptions are parked in C; any other exception propagates to the caller.
	/// </summary>
	public void y(char[] buffer, int offset, int count)
	{
		try
		{
			if (this.jsonParser != null)
			{
				this.jsonParser.e(buffer, offset, count);
			}
			else
			{
				this.documentParser.K(buffer, offset, count);
			}
		}
		catch (Na ex)
		{
			this.C = ex;
		}
	}
}
}
