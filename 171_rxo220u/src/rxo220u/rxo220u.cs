/*
 * Implements a set of tabular data-provider operations plus supporting parsing and block-cipher
 * types. WhY's static constructor maps operation name strings to the operation types and fills the
 * shared option table H. Each operation class takes a cef context in HQ, builds an input cOA with
 * JlO.l() and T(), dispatches a lower-level operation through context.Is or ae, and writes output
 * fields with aa followed by FL. WXO turns UpdateRow, AppendRow and DeleteRow into cell or row
 * attributes, taken either from the parsed statement or from rows staged in a temp table, and
 * records a per-row outcome for staged rows. Whp configures a symmetric algorithm with 128-bit
 * blocks, and Whd is an abstract transform base that checks bounds, rounds counts to whole blocks
 * and dispatches on the cipher mode.
 */
using System;
using System.Data.Common;
using System.IO;
using System.Security;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Security.Permissions;
using System.Windows.Forms;

using evdefen.jo.core;

namespace rxo220u
{
/// <summary>
/// Runs one row-changing operation chosen by the "operation" context value; yJ collects result rows
/// in results, which the Execute methods read after each dispatch that passes this object as the
/// receiver.
/// </summary>
internal class WXO : WXl, fV, uh
{
	private String operation;

	public void HQ(cef context)
	{
		// An absent or empty operation name fails at once, before the context is stored or any
		// input is built.
		operation = context.kc("operation");
		if (operation == null || operation.Length <= 0)
		{
			throw Skh.Y("ExecuteOperationException", "The operation to execute was not specified.");
		}
		this.J = context;
		cOA input = JlO.l();
		T(input);
		// Rows staged in a temp table take priority: when the parsed statement resolves to one,
		// the query path is skipped entirely.
		if (dzz != null && IV.Br(dzz.O()))
		{
			ExecuteFromTempTable(this.J, operation, input);
		}
		else
		{
			ExecuteFromQuery(this.J, operation, input);
		}
		// CloseFile is read from the already-filled input and defaults to false, so the close
		// operation runs only when it is explicitly requested and only after the main operation
		// has finished.
		bool closeFile = pO.QH(input.MH("CloseFile"), false);
		if (closeFile)
		{
			this.J.Is(new SkW(), input, new WXM());
		}
	}

	public String yg()
	{
		String result = "";
		return result;
	}

	/// <summary>
	/// Appends each row it receives; the Execute methods treat the first entry as the operation's
	/// result.
	/// </summary>
	public void yJ(cOA row)
	{
		results.Add(row);
	}

	private void CopyRowParameters(cOA input)
	{
		cOA parameters = this.J.JQ();

		String[] names = parameters.FH();
		for (int index = 0; index < names.Length; index++)
		{
			if (cuZ.U(names[index], "table") || cuZ.U(names[index], "@x-http-method") || cuZ.U(names[index], "operation"))
			{
				continue;
			}
			if (cuZ.U(names[index], WXl.i))
			{
				input.NI(WXl.i, parameters.MH(names[index]));
			}
			else if (cuZ.U(names[index], "rows@next"))
			{
				input.NI("rows@next", parameters.MH(names[index]));
			}
		}
	}

	/// <summary>
	/// Turns the statement's column/value pairs into repeated cell#, dataType# and value#
	/// attributes; isInsert enables the RowId, header and last-column rules that apply only to
	/// appends.
	/// </summary>
	private void AddCells(cOA input, bool isInsert)
	{
		try
		{
			JXk statement = dzz.O();
			JMk table = statement.og();
			OY columns = IV.T(dzy, table.f(), table.A(), table.G());
			int columnCount = columns.S();
			// Option 155 in the shared table H decides whether the emitted cell name is the
			// column's internal name rather than its display name.
			bool useInternalNames = WhY.H.G((JOt) 155);
			Jhp<JhX> values = statement.oX();
			bool hasHeader = dzy.Ws("Header", true);
			bool found = false;
			bool hasLastColumn = false;
			JOl lastColumn = columns.j(columnCount - 1);
			for (int index = 0; index < values.w(); index++)
			{
				JhX value = values.w(index);
				String name = value.G();
				// Each value starts with the SpJ.Q default text and data type 16; both are
				// replaced only when a matching column or a concrete value is found.
				String text = SpJ.Q.ToString();
				int dataType = 16;
				found = false;
				for (int position = 0; position < columnCount; position++)
				{
					JOl column = columns.j(position);
					if (pO.QN(name, column.T()))
					{
						found = true;
						if (useInternalNames)
						{
							name = column.eu("internalcolumnname");
						}
						// A matched column that reports qm() keeps the default type 16 instead of
						// its own type.
						if (column != null && !column.qm())
						{
							dataType = column.C();
						}
						break;
					}
				}
				if (!value.re())
				{
					text = value.h().f(null);
				}
				// The last column counts as present when the value name matches either its display
				// or its internal name, since the name may already have been replaced above.
				if (pO.QN(name, lastColumn.T()) || pO.QN(name, lastColumn.eu("internalcolumnname")))
				{
					hasLastColumn = true;
				}
				// On insert, a RowId value is routed to the row id key instead of being written as
				// a cell, as long as it has text.
				if (isInsert && pO.QN("RowId", name) && text != null)
				{
					input.NI(WXl.i, text);
				}
				else if (found || (isInsert && hasHeader))
				{
					input.NI("cell#", name);
					input.NI("dataType#", dataType.ToString());
					input.NI("value#", text);
				}
			}
			// An insert that never mentions the last column still gets a cell for it, holding the
			// default text; for example, inserting only column A into a table A..C also emits
			// column C.
			if (isInsert && !hasLastColumn)
			{
				String lastName = lastColumn.T();
				if (useInternalNames)
				{
					lastName = lastColumn.eu("internalcolumnname");
				}
				int lastType = lastColumn.C();
				input.NI("cell#", lastName);
				input.NI("dataType#", lastType.ToString());
				input.NI("value#", SpJ.Q.ToString());
			}
			// A row id appearing in the statement's oZ() part overrides any row id copied earlier
			// from the request parameters.
			JhV rowId = IV.G(statement.oZ(), WXl.i, false);
			if (rowId != null)
			{
				input.NI(WXl.i, rowId.rH().f(null));
			}
		}
		catch (Exception ex)
		{
			throw new Af("ExcelException", "The retrieving columns operation failed.", ex);
		}
	}

	/// <summary>
	/// Emits the cell name, display name and type of each statement column found in the ordered
	/// column list, in the statement's value order; AddRowValues later reads back the columnname
	/// entries written here.
	/// </summary>
	private void AddColumns(cOA input, JMV source)
	{
		try
		{
			Jhp<JhX> values = source.O().oX();
			JOl[] columns = IV.A(dzy, source.O().C()); // ordered columns
			bool useInternalNames = WhY.H.G((JOt) 155);
			// Without a resolvable column list the input is left without columns and no error is
			// raised.
			if (columns == null)
			{
				return;
			}
			for (int index = 0; index < values.w(); index++)
			{
				JhX value = values.w(index);
				for (int position = 0; position < columns.Length; position++)
				{
					JOl column = columns[position];
					if (pO.QN(value.G(), column.T()) && !column.qm())
					{
						String cellName = null;
						if (useInternalNames)
						{
							cellName = column.eu("internalcolumnname");
						}
						// The internal name is used only when it is enabled and not empty;
						// otherwise the display name is the fallback.
						if (pO.YF(cellName))
						{
							cellName = column.T();
						}
						input.NI("cell#", cellName);
						input.NI("columnname#", column.T());
						int dataType = column.C();
						input.NI("dataType#", dataType.ToString());
						break;
					}
				}
			}
		}
		catch (Exception ex)
		{
			throw new Af("ExcelException", "The retrieving columns operation failed.", ex);
		}
	}

	/// <summary>
	/// Attaches each staged row's values column by column; the first row uses attribute "value" and
	/// later rows "value1", "value2" and so on, so three rows give value, value1, value2.
	/// </summary>
	private void AddRowValues(cOA input, cOA[] rows)
	{
		if (rows != null)
		{
			int columnCount = input.My("columnname");
			for (int row = 0; row < rows.Length; row++)
			{
				String attribute = "value" + (row == 0 ? "" : (row).ToString());
				for (int column = 0; column < columnCount; column++)
				{
					String columnName = input.ND("columnname", column);
					String value = rows[row].MH(columnName);
					// A column missing from a staged row is written as an empty string so each
					// attribute has one entry per column.
					input.Iy(attribute, value == null ? "" : value, column);
				}
				// Each row's id and the name of its value attribute are appended in the same
				// order, pairing the two lists by position.
				input.NI("RowId#", rows[row].MH(WXl.i));
				input.NI("RowValueAttr#", attribute);
			}
		}
	}

	/// <summary>
	/// Handles one row named by the statement; UpdateRow and DeleteRow describe it with AddCells,
	/// and AppendRow additionally uses the insert rules.
	/// </summary>
	private void ExecuteFromQuery(cef context, String operationName, cOA input)
	{
		CopyRowParameters(input);
		if (cuZ.U(operationName, "UpdateRow"))
		{
			AddCells(input, false);
			context.Is(new SZM(), input, this);
		}
		else if (cuZ.U(operationName, "AppendRow"))
		{
			AddCells(input, true);
			// useFastInsert selects the SkR operation instead of SZW; both receive the same input.
			bool fastInsert = dzy.Ws("useFastInsert", false);
			if (fastInsert)
			{
				context.Is(new SkR(), input, this);
			}
			else
			{
				context.Is(new SZW(), input, this);
			}
		}
		else if (cuZ.U(operationName, "DeleteRow"))
		{
			AddCells(input, false);
			// A delete from the statement always targets exactly one row.
			input.NI("count", "1");
			context.Is(new SkB(), input, this);
		}
		else
		{
			throw Skh.Y("ExcecuteOperationException", "The operation [{0}] is not supported.", operationName);
		}
		// Reports 1 affected row when any result row came back and 0 otherwise; the count is never
		// larger than 1 on this path.
		context.aa("@affectedrows", results.O() < 1 ? "0" : "1");
		context.FL();
		if (results.O() > 0)
		{
			// The first result's row id is emitted as a second output row, so a caller can read
			// the id of an appended row.
			context.aa(WXl.i, ((cOA) ((Object) results.C(0)))
				.MH(WXl.i));
			context.FL();
		}
	}

	/// <summary>
	/// Applies the operation to every row staged in the temp table at once, clears the store and
	/// then writes one LastResultInfo record per staged row.
	/// </summary>
	private void ExecuteFromTempTable(cef context, String operationName, cOA input)
	{
		String tableName = IV.BC(dzz.O());
		eS store = dzy.IX();
		cOA[] rows;
		try
		{
			rows = store.R(tableName);
		}
		catch (Exception ex)
		{
			// A read failure keeps only the formatted message text; the original exception is not
			// attached.
			throw new Af("ExecuteOperation", pO.Fh(ex));
		}
		// An empty or missing staged set does nothing: no operation runs, the store is not cleared
		// and no result info is written.
		if (rows != null && rows.Length != 0)
		{
			if (cuZ.U(operationName, "UpdateRow"))
			{
				AddColumns(input, dzz);
				AddRowValues(input, rows);
				context.Is(new SZM(), input, this);
			}
			else if (cuZ.U(operationName, "AppendRow"))
			{
				AddColumns(input, dzz);
				AddRowValues(input, rows);
				bool fastInsert = dzy.Ws("useFastInsert", false);
				if (fastInsert)
				{
					// Only the staged path marks fast inserts as a batch, since several rows
					// travel in one input.
					input.NI("batchInsert", "true");
					context.Is(new SkR(), input, this);
				}
				else
				{
					context.Is(new SZW(), input, this);
				}
			}
			else if (cuZ.U(operationName, "DeleteRow"))
			{
				input.NI("count", "1");
				// Every staged row id is appended under RowId# while count stays 1.
				for (int index = 0; index < rows.Length; index++)
				{
					input.NI("RowId#", rows[index].MH(WXl.i));
				}
				context.Is(new SkB(), input, this);
			}
			else
			{
				throw Skh.Y("ExcecuteOperationException", "The operation [{0}] is not supported.", operationName);
			}
			try
			{
				// The store is cleared after the operation but before the result records are
				// added, so only the new LastResultInfo entries remain.
				store.U(null);
			}
			catch (Exception ex)
			{
				throw new Af("", ckk.i(ex));
			}
			// The six result columns are positioned 0 through 5 and must stay in the same order as
			// the values added per row below.
			cut columns = new cut();
			int position = 0;
			columns.E("Success", position++);
			columns.E("ErrorStatusCode", position++);
			columns.E("ErrorMessage", position++);
			columns.E("ErrorDescription", position++);
			columns.E(WXl.i, position++);
			columns.E("AffectedRows", position++);
			// Collects every row id the first result reports; rows listed there count as
			// succeeded.
			cup affectedIds = new cup();
			if (results.O() > 0)
			{
				cOA result = (cOA) ((Object) results.C(0));
				int idCount = result.My(WXl.i);
				for (int index = 0; index < idCount; index++)
				{
					affectedIds.Add(result.ND(WXl.i, index));
				}
			}
			for (int index = 0; index < rows.Length; index++)
			{
				cOA row = rows[index];
				cOA info = JlO.l();
				info.Mo(true);
				cup values = new cup();
				String rowId = row.MH(WXl.i);
				// Appended rows are always reported as successful; for updates and deletes success
				// is "True" only when the row's id appears in the reported ids, and "False"
				// otherwise.
				if (cuZ.U(operationName, "AppendRow"))
				{
					values.Add("true");
				}
				else
				{
					values.Add(affectedIds.Contains(rowId).ToString());
				}
				values.Add("");
				values.Add("");
				values.Add("");
				values.Add(rowId);
				values.Add("1");
				info.Mr(columns);
				info.Mv(values);
				try
				{
					store.m("LastResultInfo", info);
				}
				catch (Exception ex)
				{
					throw new Af("", ckk.i(ex));
				}
			}
		}
	}
	// #region Private Fields
	private cup results = new cup();
	// #endregion
}


/// <summary>
/// Lists the columns of a table by running the factory's column operation on a header-only, one-row
/// request.
/// </summary>
internal class WXG : WXl, fV, uh
{
	public String yg()
	{
		String result = "";
		return result;
	}


	public void HQ(cef context)
	{
		this.J = context;
		cOA input = JlO.l();
		T(input);
		// HeaderOnly with limit 1 limits the request to the header and a single row.
		input.NI("HeaderOnly", "true");
		input.NI("limit", "1");
		WXX factory = eaa.E();
		fV columnsOperation = factory.Pu();
		(((ceO) ((Object) this.J))).Is(columnsOperation, input, this);
		// Catalog and schema names are written after the column operation returns.
		this.J.aa("BaseCatalogName", dzy.Is());
		this.J.aa("BaseSchemaName", dzy.IW());
	}


	/// <summary>
	/// Calls FL once per row received; the row argument itself is not read here.
	/// </summary>
	public void yJ(cOA row)
	{
		this.J.FL();
	}
}


/// <summary>
/// Lists tables: sheets and named ranges arrive through yJ, and defined table names are emitted
/// afterwards.
/// </summary>
internal class WXu : WXl, fV, uh
{
	public String yg()
	{
		String result = "";
		return result;
	}


	// #region Public Methods

	public void HQ(cef context)
	{
		// When IV.Bj rejects the context, nothing is written and the method returns quietly.
		if (!IV.Bj(context))
		{
			return;
		}
		this.J = context;
		cOA input = JlO.l();
		T(input);
		String tableName = this.J.kc("TableName");
		// An empty TableName means no filter, so every table is listed.
		if (!pO.YF(tableName))
		{
			input.NI("TableName", tableName);
		}
		input.NI("includecustomnames", "true");
		(((ceO) ((Object) this.J))).Is(new Skf(), input, this);
		// DefineTableName entries are read back from the input after the Skf operation has run,
		// and each becomes one TABLE row.
		int definedCount = input.My("DefineTableName");
		for (int index = 0; index < definedCount; index++)
		{
			String definedName = input.ND("DefineTableName", index);
			this.J.aa("tablename", definedName);
			this.J.aa("TableType", "TABLE");
			this.J.aa("description", "Retrieve data from the \"" + definedName + "\" defined table.");
			this.J.FL();
		}
		this.J.aa("BaseCatalogName", dzy.Is());
		this.J.aa("BaseSchemaName", dzy.IW());
	}


	/// <summary>
	/// Rewrites each received row as a TABLE entry named after its sheet and normalizes ishidden to
	/// a bool string, with false when missing or empty.
	/// </summary>
	public void yJ(cOA row)
	{
		String sheet = row.MH("sheet");
		row.NI("tablename", sheet);
		row.NI("TableType", "TABLE");
		row.NI("ishidden", pO.QH(row.MH("ishidden"), false).ToString());
		String range = row.MH("value");
		// An empty "value" marks a plain sheet; otherwise the description names the range text it
		// holds.
		if (pO.YF(range))
		{
			this.J.aa("description", "Retrieve data from the \"" + sheet + "\" sheet. ");
		}
		else
		{
			this.J.aa("description", "Retrieve data from the \"" + sheet + "\" named range. The range is \"" + range + "\"");
		}
		this.J.FL();
	}
}


/// <summary>
/// Prepares a select: copies row parameters, clears the query and attaches column and RTF mapping
/// info before handing off to the factory's Pv operation through context.ae.
/// </summary>
internal class WXk : WXl, fV
{
	// #region Public Methods

	public void HQ(cef context)
	{
		this.J = context;
		cOA input = JlO.l();
		T(input);
		CopyRowParameters(input);
		input.NI("query", "");
		WXX factory = eaa.E();
		AddColumnInfo(input);
		context.ae(factory.Pv(), input);
	}


	public String yg()
	{
		String result = "";
		return result;
	}


	// #endregion
	//
	//
	// #region Private Methods

	private void CopyRowParameters(cOA input)
	{
		// Uses pO.QN for name matching, and unlike WXO's copy has no skip list; only the row id
		// and rows@next are copied.
		cOA parameters = this.J.JQ();

		String[] names = parameters.FH();
		for (int index = 0; index < names.Length; index++)
		{
			if (pO.QN(names[index], WXl.i))
			{
				input.NI(WXl.i, parameters.MH(names[index]));
			}
			else if (pO.QN(names[index], "rows@next"))
			{
				input.NI("rows@next", parameters.MH(names[index]));
			}
		}
	}


	/// <summary>
	/// Adds internalcolumns and columntypes as semicolon-separated lists and validates the function
	/// calls in the select list; a missing table name or column list adds nothing.
	/// </summary>
	private void AddColumnInfo(cOA input)
	{
		String tableName = this.J.kc("Table");
		if (pO.YF(tableName))
		{
			tableName = this.J.kc("TableName");
		}
		if (!pO.YF(tableName))
		{
			ckS rtfColumns = new ckS();
			ckS mappingColumns = new ckS();
			ckS internalColumns = new ckS();
			ckS columnTypes = new ckS();
			Jhp<JhX> values = dzz.E().oX();
			JOl[] columns = IV.A(dzy, tableName);
			if (columns == null)
			{
				return;
			}
			int columnCount = columns.Length;
			for (int index = 0; index < columnCount; index++)
			{
				// The column whose internal name equals the row id key WXl.i is left out of both
				// lists.
				if (pO.QN(WXl.i, columns[index].eu("internalcolumnname")))
				{
					continue;
				}
				// The separator is written only after the first entry, so the lists have no
				// trailing separator; for example, columns A and B give "A;B".
				if (internalColumns.Y() != 0)
				{
					internalColumns.Mg(";");
					columnTypes.Mg(";");
				}
				internalColumns.Mg(columns[index].eu("internalcolumnname"));
				columnTypes.Mg(JWO.d(columns[index].C()));
			}
			input.NI("internalcolumns", internalColumns.ToString());
			input.NI("columntypes", columnTypes.ToString());
			for (int index = 0; index < values.w(); index++)
			{
				JhX value = values.w(index);
				// Plain column references are skipped; only function calls are checked.
				if (!(value is JnB))
				{
					continue;
				}
				JnB function = (JnB) value;
				if (pO.QN(value.G(), "RTF"))
				{
					Jhp<JhV> arguments = function.n();
					String internalName = null;
					// An RTF call is accepted only with exactly one plain column argument that
					// matches a known column by exact display name.
					if (arguments.w() == 1 && arguments.w(0) is Jnd)
					{
						String columnName = ((Jnd) arguments.w(0)).G();
						for (int position = 0; position < columns.Length; position++)
						{
							if (columns[position].T().Equals(columnName))
							{
								internalName = columns[position].eu("internalcolumnname");
								break;
							}
						}
						if (!pO.YF(columnName) && !pO.YF(internalName))
						{
							// Each accepted entry ends with a semicolon, so one RTF call on Notes
							// gives "Notes's internal name;" and the mapping list its function.T()
							// text plus ";".
							rtfColumns.Mg(internalName)
								.Mg(";");
							mappingColumns.Mg(function.T())
								.Mg(";");
							continue;
						}
					}
				}
				// Any other function, or an RTF call that fails the checks above, stops the whole
				// select with an error.
				throw new Af("ExcelException", "The '" + function.G() + "' is not supported.");
			}
			if (rtfColumns.Y() > 0)
			{
				input.NI("RTFColumns", rtfColumns.ToString());
				input.NI("RTFMappingColumns", mappingColumns.ToString());
			}
		}
	}
	// #endregion
}


/// <summary>
/// Tests a connection by checking that the configured file can be read or resolved, and reports
/// success as one output row.
/// </summary>
internal class WXZ : WXl, fV
{
	// #region Public Methods

	public void HQ(cef context)
	{
		this.J = context;
		cOA input = JlO.h(context.JQ());
		input.NI("operation", "GetTables");
		cIJ service = (cIJ) context.kg("language.service");
		// The connection object is copied from the language service's "_connection" entry, so that
		// entry must exist when this runs.
		cOA connection = service.kL("_connection");
		input.NI("connectionobject", connection.MH("connectionobject"));
		try
		{
			T(input);
			// A Stream in the "file" attribute is checked by CanRead; only string forms go through
			// pO.h.
			if (this.J.kX("file") is Stream)
			{
				Stream stream = (Stream)this.J.kX("file");

				if (stream.CanRead)
				{
					context.aa("success", "true");
					context.FL();
				}
				else
				{
					throw Skh.Y("ExecuteOperationException", "Error loading file: System error: Cannot access a closed file.");
				}
			}
			else
			{
				// Either the context's file or the file in the input passing pO.h is enough; when
				// both fail the "doesn't exist" error is raised.
				if (pO.h(this.J.kc("file")) || pO.h(input.MH("file")))
				{
					context.aa("success", "true");
					context.FL();
				}
				else
				{
					throw Skh.Y("ExecuteOperationException", "The excel file doesn't exist");
				}
			}
		}
		catch (Exception ex)
		{
			throw Skh.Y("ExecuteOperationException", "Test connection failed: {0}", ckk.i(ex));
		}
	}


	public String yg()
	{
		String result = "";
		return result;
	}
}


/// <summary>
/// Holds the static tables set up once per process: v maps operation name strings to their types,
/// and H holds the option values that WXO reads.
/// </summary>
internal class WhY
{
	// #region Public Fields
	public static clp<String, Type> v;
	public static clp<String, Type> a;
	/// <summary>
	/// Option table keyed by numeric JOt values; WXO reads option 155 to choose internal column
	/// names.
	/// </summary>
	public static JOM H;

	// #endregion
	//
	//
	// #region PublicShared Methods

	public static dd R(Xl source, JOX kind)
	{
		if (kind == JOX.E)
		{
			dd first = new JlR(source, null);
			dd second = new Jlt(source, first);
			dd third = new cVJ(source, second);
			dd fourth = new ZZ(source, third);
			dd result = new ut(source, fourth);
			return result;
		}
		else
		{
			dd first = new JlR(source, null);
			dd second = new Jlt(source, first);
			dd third = new ZZ(source, second);
			dd result = new ut(source, third);
			return result;
		}
	}
	// #endregion

	// #region Static Constructor
	static WhY()
	{
		v = new clp<String, Type>();
		a = null;

		H = new JOM();
		H.l((JOt) 155, true);
		H.l((JOt) 117, false);
		H.l((JOt) 108, false);
		H.l((JOt) 70, JXV.C);
		H.l((JOt) 64, new String[] {
			"ExcelFile", "URI"
		});
		H.l((JOt) 62, true);
		H.l((JOt) 160, "*");
		H.l((JOt) 57, true);
		H.l((JOt) 111, true);

		v.HJ("MELMETRO.EXCELOPS.OPEN", typeof(SZl));
		v.HJ("MELMETRO.EXCELOPS.CLOSE", typeof(SkW));
		v.HJ("MELMETRO.EXCELOPS.GET", typeof(SkO));
		v.HJ("MELMETRO.EXCELOPS.CREATE", typeof(SkA));
		v.HJ("MELMETRO.EXCELADOOPS.CREATE", typeof(WXe));
		v.HJ("MELMETRO.EXCELADOOPS.DROP", typeof(WXR));
		v.HJ("MELMETRO.EXCELADOOPS.EXECUTEOPERATION", typeof(WXO));
		v.HJ("MELMETRO.EXCELADOOPS.TESTCONNECTION", typeof(WXZ));
		v.HJ("MELMETRO.EXCELADOOPS.CLOSECONNECTION", typeof(WXQ));
		v.HJ("MELMETRO.EXCELADOOPS.LISTTABLES", typeof(WXu));
		v.HJ("MELMETRO.EXCELADOOPS.LISTCOLUMNS", typeof(WXG));
		v.HJ("MELMETRO.EXCELADOOPS.SELECT", typeof(WXk));
		v.HJ("MELMETRO.UTILADOOPS.CLOUDOAUTH", typeof(SRc));
		JMV.h(new WXf());
		JYd.O(new tR("RTF", 16, 1, tJ.B));
	}
	// #endregion

}


/// <summary>
/// Flag that can only be set, never cleared; volatile lets a reader on another thread see the set
/// value.
/// </summary>
internal class WhJ
{
	// #region Public Methods

	public bool G()
	{
		bool result = signaled;
		return result;
	}


	public void C()
	{
		signaled = true;
	}
	// #endregion
	//
	//
	// #region Private Fields

	private volatile bool signaled = false;

	// #endregion
}


/// <summary>
/// Text-to-number and text-to-bool parsing where null maps to 0 or false and bad text raises an Af
/// error with the offending value.
/// </summary>
internal class WhA
{
	// #region Public Methods

	public static int E(String value)
	{
		if (value == null)
		{
			return 0;
		}
		try
		{
			// Surrounding whitespace is trimmed first, so " 42 " gives 42; overflow or non-digits
			// raise the StrFormat error.
			return Int32.Parse(value.Trim());
		}
		catch (Exception)
		{
			throw new Af("rsb:StrFormat", "Error parsing integer value [" + value + "]");
		}
	}


	public static long A(String value)
	{
		if (value == null)
		{
			return 0L;
		}
		try
		{
			return Int64.Parse(value.Trim());
		}
		catch (Exception)
		{
			throw new Af("rsb:StrFormat", "Error parsing long value [" + value + "]");
		}
	}


	/// <summary>
	/// Accepts "1", "yes" or "true" as true and "0", "no" or "false" as false, case-insensitively
	/// after trimming; any other text, including an empty string, throws.
	/// </summary>
	public static bool U(String value)
	{
		if (value == null)
		{
			return false;
		}
		value = value.Trim();
		if (value.Equals("1") || value.ToLower()
			.Equals("yes") || value.ToLower()
			.Equals("true"))
		{
			return true;
		}
		if (value.Equals("0") || value.ToLower()
			.Equals("no") || value.ToLower()
			.Equals("false"))
		{
			return false;
		}
		throw new Af("rsb:StrFormat", "Error parsing boolean value [" + value + "]");
	}
	// #endregion
}


/// <summary>
/// Exposes the SymmetricAlgorithm size, key and IV properties through virtual methods.
/// </summary>
internal abstract class WhB : System.Security.Cryptography.SymmetricAlgorithm
{
	// #region Implicit Constructors

	protected WhB()
	{
	}
	// #endregion
	//
	//
	// #region Public Methods

	public virtual int j()
	{
		int result = this.KeySize;
		return result;
	}


	public virtual void l(int size)
	{
		this.KeySize = size;
	}


	public virtual int f()
	{
		int result = this.BlockSize;
		return result;
	}


	public virtual void b(int size)
	{
		this.BlockSize = size;
	}


	public virtual int K()
	{
		int result = this.FeedbackSize;
		return result;
	}


	public virtual void m(int size)
	{
		this.FeedbackSize = size;
	}


	public virtual byte[] PM()
	{
		byte[] result = (byte[])this.IV;
		return result;
	}


	/// <summary>
	/// The IV and key setters store a copy, so later changes to the caller's array have no effect.
	/// </summary>
	public virtual void tQ(byte[] iv)
	{
		this.IV = (byte[])iv.Clone();
	}


	public virtual byte[] O()
	{
		byte[] result = (byte[])this.Key;
		return result;
	}


	public virtual void tg(byte[] key)
	{
		this.Key = (byte[])key.Clone();
	}

	public override System.Security.Cryptography.CipherMode Mode
	{
		get
		{
			System.Security.Cryptography.CipherMode result = base.Mode;
			return result;
		}

		// The base setter is reached only for values outside CBC..CFB, CTS and the numeric modes 6
		// and 7; ModeValue is stored in every case and is what Whp passes to its transforms.
		set
		{
			if (value != System.Security.Cryptography.CipherMode.CTS && value != (System.Security.Cryptography.CipherMode) 6 && !(System.Security.Cryptography.CipherMode.CBC <= value && System.Security.Cryptography.CipherMode.CFB >= value) && value != (System.Security.Cryptography.CipherMode) 7)
			{
				base.Mode = value;
			}
			this.ModeValue = value;
		}
	}
	// #endregion
}


/// <summary>
/// Allows keys of 128, 192 or 256 bits with a fixed 128-bit block; defaults are a 256-bit key, CBC
/// mode and no padding.
/// </summary>
internal class Whp : WhB
{
	// #region Constructors and Destructors

	public Whp()
	{
		this.LegalKeySizesValue = new System.Security.Cryptography.KeySizes[] {
			new System.Security.Cryptography.KeySizes(128, 256, 64)
		};
		this.LegalBlockSizesValue = new System.Security.Cryptography.KeySizes[] {
			new System.Security.Cryptography.KeySizes(128, 128, 0)
		};
		this.BlockSizeValue = 128;
		this.FeedbackSizeValue = 128;
		this.KeySizeValue = 256;
		this.ModeValue = System.Security.Cryptography.CipherMode.CBC;
		this.PaddingValue = System.Security.Cryptography.PaddingMode.None;
	}
	// #endregion
	//
	//
	// #region Public Methods

	public override void GenerateKey()
	{
		// Sizes are in bits, so the default 256-bit key requests 32 bytes from WnQ.z and the
		// 128-bit block gives a 16-byte IV.
		this.tg(WnQ.z(this.KeySizeValue / 8));
	}


	public override void GenerateIV()
	{
		this.tQ(WnQ.z(this.BlockSizeValue / 8));
	}


	public override System.Security.Cryptography.ICryptoTransform CreateDecryptor(byte[] key, byte[] iv)
	{
		// Mode 7 uses Whf, which receives only the key and a direction flag; every other mode
		// passes the IV, padding and feedback size to WhX or WhQ.
		if (this.ModeValue == (System.Security.Cryptography.CipherMode) 7)
		{
			return new Whf(key, false);
		}
		return new WhX(key, iv, this.ModeValue, this.PaddingValue, this.FeedbackSizeValue);
	}


	public override System.Security.Cryptography.ICryptoTransform CreateEncryptor(byte[] key, byte[] iv)
	{
		if (this.ModeValue == (System.Security.Cryptography.CipherMode) 7)
		{
			return new Whf(key, true);
		}
		return new WhQ(key, iv, this.ModeValue, this.PaddingValue, this.FeedbackSizeValue);
	}
	// #endregion
}


/// <summary>
/// Base for the cipher transforms: checks buffer bounds, rounds counts to whole blocks where the
/// mode needs it and sends each call to the per-mode abstract method.
/// </summary>
internal abstract class Whd : System.Security.Cryptography.ICryptoTransform, System.IDisposable
{
	// #region Protected Fields

	protected bool eab = false;
	protected bool eac = false;
	/// <summary>
	/// C is the input block size in bytes, W the output block size and B the feedback size taken
	/// from the algorithm.
	/// </summary>
	protected int C = 0;
	protected int W = 0;
	protected int B = 0;
	/// <summary>
	/// Block-sized work array, sized to C by the constructor.
	/// </summary>
	protected byte[] ead = null;
	protected byte[] eae = null;
	protected System.Security.Cryptography.CipherMode eaf = System.Security.Cryptography.CipherMode.ECB;
	protected System.Security.Cryptography.PaddingMode eag = System.Security.Cryptography.PaddingMode.None;
	protected bool eah = false;
	/// <summary>
	/// Holds up to two blocks of bytes still waiting to be processed in the CTS branch; eaj counts
	/// how many are valid.
	/// </summary>
	protected byte[] eai = null;
	protected int eaj = 0;
	protected int eak = 0;
	private bool disposed = false;

	// #endregion
	//
	//
	// #region Constructors and Destructors

	protected Whd(byte[] key, int inputBlockSize, int outputBlockSize, System.Security.Cryptography.CipherMode mode, System.Security.Cryptography.PaddingMode padding, int feedbackSize)
	{
		this.C = inputBlockSize;
		this.W = outputBlockSize;
		this.B = feedbackSize;
		this.eaf = mode;
		this.eag = padding;
		// The key is copied when present, so the caller may reuse its array.
		this.eae = key != null ? (byte[])key.Clone() : null;
		this.ead = new byte[this.C];
		this.eai = new byte[this.C * 2];
		this.eaj = 0;
		this.eak = 0;
	}
	// #endregion
	//
	//
	// #region Public Methods

	public virtual bool l()
	{
		bool result = this.eab;
		return result;
	}


	public virtual bool m()
	{
		bool result = this.eac;
		return result;
	}


	public virtual int U()
	{
		int result = this.C;
		return result;
	}


	public virtual int b()
	{
		int result = this.W;
		return result;
	}

	public virtual bool CanReuseTransform
	{
		get
		{
			bool result = this.l();
			return result;
		}
	}

	public virtual bool CanTransformMultipleBlocks
	{
		get
		{
			bool result = this.m();
			return result;
		}
	}

	public virtual int InputBlockSize
	{
		get
		{
			int result = this.U();
			return result;
		}
	}

	public virtual int OutputBlockSize
	{
		get
		{
			int result = this.b();
			return result;
		}
	}

	// #endregion
	//
	//
	// #region Protected Methods

	protected virtual void b(bool disposing)
	{
		if (this.disposed)
		{
			return;
		}
		this.disposed = true;
	}


	~Whd()
	{
		this.b(false);
	}


	public void Dispose()
	{
		this.b(true);
	}


	/// <summary>
	/// Throws when an offset plus count overruns either buffer; note that the output check uses the
	/// input count.
	/// </summary>
	public int TransformBlock(byte[] inputBuffer, int inputOffset, int inputCount, byte[] outputBuffer, int outputOffset)
	{
		int result;
		if (inputOffset + inputCount > inputBuffer.Length)
		{
			throw new System.Exception("Input offset and length combination goes beyond bounds of array.");
		}
		if (outputOffset + inputCount > outputBuffer.Length)
		{
			throw new System.Exception("Output offset and length combination goes beyond bounds of array.");
		}
		// When eah is set, the whole call goes to sk and reports the full input count.
		if (this.eah)
		{
			this.sk(inputBuffer, inputOffset, inputCount, outputBuffer, outputOffset);
			result = inputCount;
		}
		else
		{
			// CFB, OFB and unpadded mode 6 may take partial blocks; other modes drop any tail, so
			// with C = 16 an input count of 40 becomes 32.
			if (eaf != System.Security.Cryptography.CipherMode.CFB && eaf != System.Security.Cryptography.CipherMode.OFB && (eaf != (System.Security.Cryptography.CipherMode) 6 || eag != System.Security.Cryptography.PaddingMode.None))
			{
				inputCount = inputCount / this.C * this.C;
			}
			result = this.q(inputBuffer, inputOffset, inputCount, outputBuffer, outputOffset);
		}
		return result;
	}


	/// <summary>
	/// Returns the count handed in for every mode except CTS, which returns only the bytes it
	/// actually processed.
	/// </summary>
	public int q(byte[] input, int inputOffset, int count, byte[] output, int outputOffset)
	{
		int result;
		if (this.eaf == System.Security.Cryptography.CipherMode.ECB)
		{
			this.sN(input, inputOffset, count, output, outputOffset);
		}
		else if (this.eaf == System.Security.Cryptography.CipherMode.CBC)
		{
			this.se(input, inputOffset, count, output, outputOffset);
		}
		else if (this.eaf == System.Security.Cryptography.CipherMode.OFB)
		{
			// A feedback size of 8 selects sr or su; other feedback sizes use so or sv.
			if (this.B == 8)
			{
				this.sr(input, inputOffset, count, output, outputOffset);
			}
			else
			{
				so(input, inputOffset, count, output, outputOffset);
			}
		}
		else if (this.eaf == System.Security.Cryptography.CipherMode.CFB)
		{
			if (this.B == 8)
			{
				this.su(input, inputOffset, count, output, outputOffset);
			}
			else
			{
				this.sv(input, inputOffset, count, output, outputOffset);
			}
		}
		else if (this.eaf == System.Security.Cryptography.CipherMode.CTS)
		{
			return this.h(input, inputOffset, count, output, outputOffset);
		}
		else if (this.eaf == (System.Security.Cryptography.CipherMode) 6)
		{
			this.sM(input, inputOffset, count, output, outputOffset);
		}
		// return the count of chained bytes.
		result = count;
		return result;
	}


	/// <summary>
	/// Keeps more than one and at most two blocks in eai for the final call and runs the rest
	/// through se; with C = 16, eaj = 0 and count = 40, one 16-byte block is processed and 24 bytes
	/// stay buffered.
	/// </summary>
	protected int h(byte[] input, int inputOffset, int count, byte[] output, int outputOffset)
	{
		int processed = 0;
		while (this.eaj + count - processed > 2 * this.C)
		{
			processed += this.C;
		}
		if (processed > 0)
		{
			byte[] combined = new byte[this.eaj + count];
			System.Array.Copy(this.eai, 0, combined, 0, this.eaj);
			System.Array.Copy(input, inputOffset, combined, this.eaj, count);
			this.se(combined, 0, processed, output, outputOffset);
			this.eaj = combined.Length - processed;
			System.Array.Copy(combined, processed, this.eai, 0, this.eaj);
		}
		else
		{
			// Nothing is processed here, because the loop guarantees eaj + count is at most 2 * C,
			// which is what the buffer holds.
			System.Array.Copy(input, inputOffset, this.eai, this.eaj, count);
			this.eaj += count;
		}
		int result = processed;
		return result;
	}


	/// <summary>
	/// Adds one to the array as a big-endian number, carrying leftward until a byte does not wrap;
	/// {0x00, 0xFF} becomes {0x01, 0x00}, and all 0xFF bytes wrap to zeros.
	/// </summary>
	protected void j(byte[] counter)
	{
		for (int index = counter.Length - 1; index >= 0; index--)
		{
			counter[index] = (byte)((counter[index] + 1) & 255);
			if (counter[index] != 0)
			{
				break;
			}
		}
	}

	/// <summary>
	/// Subclasses supply the final-block handling and one routine per mode; q chooses among these
	/// routines using eaf and B.
	/// </summary>
	protected abstract byte[] Ho(byte[] input, int inputOffset, int count);
	public abstract byte[] TransformFinalBlock(byte[] inputBuffer, int inputOffset, int inputCount);
	protected abstract void sN(byte[] input, int inputOffset, int count, byte[] output, int outputOffset);
	protected abstract void se(byte[] input, int inputOffset, int count, byte[] output, int outputOffset);
	protected abstract void so(byte[] input, int inputOffset, int count, byte[] output, int outputOffset);
	protected abstract void sr(byte[] input, int inputOffset, int count, byte[] output, int outputOffset);
	protected abstract void sv(byte[] input, int inputOffset, int count, byte[] output, int outputOffset);
	protected abstract void su(byte[] input, int inputOffset, int count, byte[] output, int outputOffset);
	protected abstract void sk(byte[] input, int inputOffset, int count, byte[] output, int outputOffset);
	protected abstract void sM(byte[] input, int inputOffset, int count, byte[] output, int outputOffset);
}
}
