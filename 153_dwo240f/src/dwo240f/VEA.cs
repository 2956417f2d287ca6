/*
 * Runs an insert, update or delete against a CSV-style target through the VNN writer. Exec first
 * builds the column list (LoadColumns), then calls U to configure the writer and load the affected
 * rows (LoadRows and j). It then dispatches on the statement type to InsertRows, UpdateRows or
 * DeleteRows. Afterwards it reports either a single @affectedrows item or one result row per
 * affected row. The fields carry state between these steps: columns, rows, keyColumn and keyQuery
 * are filled during setup and read by the write helpers.
 */
using System;
using System.IO;
using EvdeFen.ODBCm.REST;
using MelmeTro;

namespace dwo240f
{
	internal class VEA : RSBOperation
	{
		protected internal gZr dsj;
		private VNN writer = null;
		private fk connection = null;

		private string keyColumn = null;
		private RSBItem[] rows = null;
		private string keyQuery = null;
		private DDW[] columns = null;
		private gEA<string> columnNames = null;
		/// <summary>
		/// Passed to writer.l at the start of Exec, so R must be called before Exec for the values
		/// to take effect.
		/// </summary>
		private int[] writerArguments = null;
		private int partSize = -1;
		private bool hideRowNumber = false;
		private bool resetColumnNames = false;

		/// <summary>
		/// Executes the Operation.
		/// </summary>
		/// <param name="rsbContext"></param>
		public void Exec(RSBContext rsbContext)
		{
			connection = (fk)rsbContext.GetObject("connection");
			connection.G(hD.W, "CSVWrite");
			writer = new VNN();
			writer.l(writerArguments);
			// The field's -1 is the fallback when the PartSize input cannot be read.
			partSize = LA.LQ(rsbContext.GetInput("PartSize"), partSize);
			hideRowNumber = LA.LS(rsbContext.GetInput("HideRowNumber"), false);
			bool flag = LA.LS(rsbContext.GetInput("HDR"), false);

			object obj = rsbContext.GetObject("query");
			if (obj != null)
			{
				dsj = (gZr)obj;
			}
			else
			{
				string input = rsbContext.GetInput("query");
				dsj = gZr.U(input);
			}
			gYX statement = dsj.b();
			LoadColumns(rsbContext, flag, statement);

			RSBItem rsbItem = rsbContext.CreateItem();
			LA.bP(rsbContext.GetInputItem(), rsbItem, false);
			// Rewrites HDR as a boolean string that defaults to true when the item has no usable
			// value.
			rsbItem.SetAttr("HDR", string.Concat(LA.LS(rsbItem.GetAttr("HDR"), true)));
			if (dsj.U() != (Dsf)4 && LA.Gh(rsbItem.GetAttr("InputStreamURI")))
			{
				rsbItem.SetAttr("InputStreamURI", IO.QQ(statement.uY()));
			}
			if (dsj.U() == (Dsf)4)
			{
				if (LA.Gh(rsbItem.GetAttr("OutputStreamURI")))
				{
					rsbItem.SetAttr("OutputStreamURI", IO.QQ(statement.uY()));
				}
			}
			else if (LA.Gh(rsbItem.GetAttr("OutputStreamURI")))
			{
				// For non-(Dsf)4 statements the output goes to the table name plus "_target", so
				// it stays separate from the input stream set just above.
				rsbItem.SetAttr("OutputStreamURI", IO.QQ(statement.uY() + "_target"));
			}
			try
			{
				// The writer is closed here only on failure; on success it is closed by the
				// finally below.
				U(rsbContext, rsbItem);
			}
			catch
			{
				writer.Ih();
				throw;
			}
			bool written = false;
			try
			{
				if (statement is ghN)
				{
					InsertRows();
				}
				else if (statement is Dsq)
				{
					UpdateRows();
				}
				else if (statement is ghW)
				{
					DeleteRows();
				}
				else
				{
					throw new RSBException("300", "Support for `" + IO.QD(dsj.U()) + "` is unavailable.");
				}
				written = true;
				// The two outcomes are exclusive: static U returns at once under this same
				// LA.Gh(keyQuery) condition, so a run either pushes this single @affectedrows item
				// or writes one result row per entry in rows.
				if (LA.Gh(keyQuery))
				{
					RSBItem outputItem = rsbContext.GetOutputItem();
					outputItem.SetAttr("@affectedrows", string.Concat(1));
					rsbContext.PushItem();
				}
			}
			catch (IOException ex)
			{
				throw new RSBException("300", "An Input/Output exception has happened : " + LA.hx(ex));
			}
			finally
			{
				writer.Ih();
				// Result rows are only reported when the write completed.
				if (written)
				{
					U(keyQuery, connection, rows, rsbContext);
				}
			}
		}

		/// <summary>
		/// Builds one DDW per statement column from its name, label and type code, in statement
		/// order; any failure is wrapped in EM.
		/// </summary>
		public static DDW[] Q(gXL<gXg> statementColumns)
		{
			DDW[] array = new DDW[statementColumns.v()];
			try
			{
				for (int i = 0; i < statementColumns.v(); i++)
				{
					gXg column = statementColumns.e(i);
					int typeCode = column.F().y();
					string name = column.R();
					string label = column.K();
					array[i] = new DDW(name, label, typeCode, 2000);
				}
			}
			catch (Exception exception)
			{
				throw new EM(exception);
			}
			DDW[] array2 = array;
			return array2;
		}

		/// <summary>
		/// The writer must receive the item and context before LoadRows runs; any exception from
		/// LoadRows, including the casts on the WHERE comparison, is replaced by the generic 500
		/// error.
		/// </summary>
		public void U(RSBContext rsbContext, RSBItem rsbItem)
		{
			writer.y(rsbItem);
			writer.m(rsbContext);
			gYX statement = dsj.b();
			keyQuery = IO.QP(statement);
			try
			{
				LoadRows(rsbContext, statement);
			}
			catch (Exception)
			{
				throw new RSBException("500", "Could not get the Keys of the rows which will be modified.");
			}
		}

		private void LoadRows(RSBContext rsbContext, gYX statement)
		{
			// rows holds the keys found by the key query; only non-ghN statements need a primary
			// key column to address those rows.
			rows = j(rsbContext, connection, dsj, new XM(columns), keyQuery);
			if (rows.Length > 0)
			{
				if (!(statement is ghN))
				{
					keyColumn = FindPrimaryKey(rsbContext.GetInput("table"));
				}
				return;
			}
			// When the key query finds nothing, a single synthetic row is built from the WHERE
			// comparison and/or the statement's column values; otherwise rows stays empty.
			gXT condition = statement.uB();
			if (condition != null || dsj.U() == (Dsf)4)
			{
				RSBItem rsbItem = rsbContext.CreateItem();
				rsbItem.UseVectorItem(true);
				if (condition != null)
				{
					gXY comparison = (gXY)condition;
					gXs left = comparison.b();
					gXs right = comparison.H();
					// If both sides are Dsk there is no column side to key on, so rows is left as
					// the empty array.
					if (left is Dsk && right is Dsk)
					{
						return;
					}
					// Normalises the comparison so right is the column (ghM) and left the value,
					// whichever order it was written in.
					if (left is ghM)
					{
						gXs swap = left;
						left = right;
						right = swap;
					}
					string keyName = ((ghM)right).R();
					keyColumn = keyName;
					rsbItem.SetAttr(keyName, left.uP().e(""));
				}
				gXL<gXg> statementColumns = statement.uu();
				if (statementColumns != null && statementColumns.v() > 0)
				{
					gXu<gXg> enumerator = statementColumns.Q();
					try
					{
						while (enumerator.MoveNext())
						{
							gXg current = enumerator.get_Current();
							if (current.uT() != null)
							{
								rsbItem.SetAttr(current.R(), current.uT().uP().e(""));
							}
						}
					}
					finally
					{
						if (enumerator != null)
						{
							((IDisposable)enumerator).Dispose();
						}
					}
				}
				rows = new RSBItem[1] { rsbItem };
			}
		}

		/// <summary>
		/// Runs keyQuery against connection.Og() and turns each result row into a vector item
		/// holding the key columns named by IT. The loop stops at the reported count or when AD()
		/// stops advancing, so later slots can stay null. Returns an empty array when no rows come
		/// back.
		/// </summary>
		public static RSBItem[] j(RSBContext rsbContext, fk connection, gZr query, XM columnMap, string keyQuery)
		{
			RSBItem[] array = new RSBItem[0];
			If keyResult;
			try
			{
				keyResult = connection.Og().R(DsJ.i(keyQuery).v());
			}
			catch (Exception ex)
			{
				throw new EM(JED.d(ex));
			}
			if (keyResult.AW() > 0)
			{
				IT keyInfo = new IT(keyResult, query, columnMap, (kE)connection);
				array = new RSBItem[keyResult.AW()];
				int num = 0;
				while (num < keyResult.AW() && keyResult.AD())
				{
					RSBItem rsbItem = rsbContext.CreateItem();
					rsbItem.UseVectorItem(true);
					for (int i = 0; i < keyInfo.B.Length; i++)
					{
						string name = keyInfo.biu[i].U();
						string value = keyResult.Ag(keyResult.OZ(keyInfo.B[i]));
						rsbItem.SetAttr(name, value);
					}
					array[num] = rsbItem;
					num++;
				}
			}
			return array;
		}

		private string FindPrimaryKey(string table)
		{
			// Returns the name of the first column whose sq() is true; throws a 500 error naming
			// the table when none is.
			foreach (DDW column in columns)
			{
				if (column.sq())
				{
					return column.U();
				}
			}
			throw new RSBException("500", "Could not find a Primary Key in table `" + table + "`.");
		}

		public void a(RSBContext rsbContext)
		{
			if (writer != null)
			{
				writer.IY();
			}
		}

		private void InsertRows()
		{
			// Every row goes to writer.c with the same shared column-name list, so its positions
			// must match GetRowValues.
			if (writer != null)
			{
				gEA<string> processColumnNames = GetColumnNames();
				RSBItem[] array = rows;
				foreach (RSBItem rsbItem in array)
				{
					writer.c(processColumnNames, GetRowValues(rsbItem));
				}
			}
		}

		private void DeleteRows()
		{
			if (writer != null)
			{
				writer.l(keyColumn, GetKeyValues());
			}
		}

		private void UpdateRows()
		{
			if (writer != null)
			{
				writer.w(keyColumn, GetKeyValues(), GetUpdateValues());
			}
		}

		private void LoadColumns(RSBContext rsbContext, bool hasHeader, gYX statement)
		{
			string text = "ExtractColumnInfoListFromStatementColumns:" + connection.BU() + ":" + LA.LU(rsbContext.GetInput("queryid"), "0");
			gJE cache = IO.Qz(rsbContext);
			// The cache entry is keyed by connection.BU() and queryid (default "0"); once it is
			// "true", later runs build columns from the statement and skip the header read.
			bool fromStatement = LA.LS((string)IO.aX(cache, text), false);
			try
			{
				if (!fromStatement && hasHeader)
				{
					columns = IO.G(rsbContext, statement.uY()).x();
				}
				else
				{
					columns = Q(statement.uu());
					IO.vG(cache, text, "true");
				}
			}
			catch (RSBException)
			{
				// A failed header read falls back to the statement columns and records the same
				// cache flag.
				columns = Q(statement.uu());
				IO.vG(cache, text, "true");
			}
		}

		private gEA<string> GetKeyValues()
		{
			gEA<string> keys = new gEA<string>(rows.Length);
			RSBItem[] array = rows;
			foreach (RSBItem rsbItem in array)
			{
				keys.Add(rsbItem.GetAttr(keyColumn));
			}
			return keys;
		}

		/// <summary>
		/// Maps each row's lowercased key value to a map of lowercased column name to formatted
		/// value. Columns whose attribute is null are left out, so only supplied columns appear for
		/// that row.
		/// </summary>
		private DPL<string, DPL<string, string>> GetUpdateValues()
		{
			DPL<string, DPL<string, string>> result = new DPL<string, DPL<string, string>>();
			RSBItem[] array = rows;
			foreach (RSBItem rsbItem in array)
			{
				string attr = rsbItem.GetAttr(keyColumn);
				DPL<string, string> values = new DPL<string, string>();
				DDW[] array2 = columns;
				foreach (DDW column in array2)
				{
					string text = rsbItem.GetAttr(column.U());
					if (text == null)
					{
						continue;
					}
					text = LA.LU(text, "");
					text = FormatValue(column, text);
					values.e(column.U().ToLower(), text);
				}
				result.e(attr.ToLower(), values);
			}
			return result;
		}

		private gEA<string> GetColumnNames()
		{
			// The cached list is rebuilt when y(true) has been called, and the flag is cleared so
			// the next call reuses the new list.
			if (columnNames == null || resetColumnNames)
			{
				resetColumnNames = false;
				columnNames = new gEA<string>(columns.Length);
				DDW[] array = columns;
				foreach (DDW column in array)
				{
					// This must skip the same columns as GetRowValues, or names and values would
					// no longer line up by position.
					if (hideRowNumber && LA.NL(column.U(), "RowNumber"))
					{
						continue;
					}
					columnNames.Add(column.U());
				}
			}
			return columnNames;
		}

		private gEA<string> GetRowValues(RSBItem rsbItem)
		{
			gEA<string> values = new gEA<string>(columns.Length);
			DDW[] array = columns;
			foreach (DDW column in array)
			{
				if (hideRowNumber && LA.NL(column.U(), "RowNumber"))
				{
					continue;
				}
				// A missing attribute becomes an empty value, and FormatValue only runs when LA.Gh
				// rejects the text.
				string text = LA.LU(rsbItem.GetAttr(column.U()), "");
				if (!LA.Gh(text))
				{
					text = FormatValue(column, text);
				}
				values.Add(text);
			}
			return values;
		}

		private string FormatValue(DDW column, string text)
		{
			// Only type codes 5 and 6 are reformatted; every other code returns the text
			// unchanged.
			int num = column.b();
			switch (num)
			{
				case 5:
				{
					string text3 = LA.LU(connection.Wu("DateStringFormat"), "MM/dd/yyyy");
					return Af.gO(text, false, true).DI(text3);
				}
				// Code 6 is reformatted only when datetimeformat is set and DZ parses to an Af;
				// otherwise the input text passes through.
				case 6:
				{
					string text2 = connection.Wu("datetimeformat");
					if (!LA.Gh(text2))
					{
						object obj = connection.WN().DZ(text, 6, 0);
						if (obj is Af)
						{
							return ((Af)obj).DI(text2);
						}
					}
					break;
				}
			}
			return text;
		}

		/// <summary>
		/// Marks every row Success=true and writes them to connection.Og(). The RowNumber result
		/// column is added only when the UseRowNumbers input is set; otherwise resultColumns stays
		/// null.
		/// </summary>
		public static void U(string keyQuery, fk connection, RSBItem[] array, RSBContext rsbContext)
		{
			if (LA.Gh(keyQuery))
			{
				return;
			}
			bool useRowNumbers = LA.LS(rsbContext.GetInput("UseRowNumbers"), false);
			JAM<RSBItem> results = new JAM<RSBItem>(array.Length);
			RSBItem[] array2 = array;
			foreach (RSBItem rsbItem in array2)
			{
				if (useRowNumbers)
				{
					rsbItem.SetAttr("RowNumber", rsbItem.GetAttr("RowNumber"));
				}
				rsbItem.SetAttr("Success", "true");
				results.Add((object)rsbItem);
			}
			if (results.TA() > 0)
			{
				DDW[] resultColumns = null;
				if (useRowNumbers)
				{
					resultColumns = new DDW[1]
					{
						new DDW("RowNumber", "RowNumber")
					};
				}
				IO.z(resultColumns, connection.Og(), results);
			}
		}

		/// <summary>
		/// Stores the arguments that Exec later passes to writer.l.
		/// </summary>
		public void R(int[] intArray)
		{
			writerArguments = intArray;
		}

		public void y(bool b)
		{
			resetColumnNames = b;
		}

		public string Info()
		{
			return null;
		}
	}
}
