/*
 * Excel-sheet commands that each take a CommandContext in SetPlace, read their inputs from it, and
 * report results by setting named values on it and then calling its By method. HeaderReader
 * samples the first rows of a sheet to build column names and type codes, always placing a
 * generated RowId key column at index 0; GetHeaderCommand reports the same shape from stored
 * column mappings. FastInsertCommand writes one row or a batch through FastSheetWriter,
 * SheetLister reports sheets, table headers and optionally properties, and SqlQueryCommand pages
 * through cells or reads mapped ranges. CursorBase walks a rectangular bounds row by row, and
 * LinkedCursor wraps another cursor one row lower and keeps both positions in step.
 */
using System;
namespace App.Failures
{
	internal class HeaderReader : CommandBase, IPlaceInfo
	{
		public string GetPlaceName()
		{
			string context = "";
			return context;
		}
		public void SetPlace(CommandContext request)
		{
			// The connection properties come from the request's "connection" entry; Header,
			// ignorecalcerror, UseSimpleNames, Dimension, skipTop and the dynamic-schema
			// rowScandepth are read from these properties, not from the request.
			IBaseContext props = (IBaseContext)request.lk("connection");
			QueryCacheBase readManager = null;
			Exception ex;
			// Any failure while creating the read manager is rethrown as QueryWrapperException
			// tagged "FastGetHeader", so callers see one exception type.
			try
			{
				readManager = CommandBase.gse.d(props.GetValueByName("_userconnection"), request);
			}
			catch( Exception exc )
			{
				ex = exc;
				throw new QueryWrapperException("FastGetHeader", StringUtil2.mP(ex));
			}
			// Read properties
			bool header = StringUtil2.pj(props.GetValueByName("Header"), true);
			bool ignoreErrors = StringUtil2.pj(props.GetValueByName("ignorecalcerror"), false);
			bool useSimpleNames = StringUtil2.pj(props.GetValueByName("UseSimpleNames"), false);
			bool includeCustomNames = StringUtil2.pj(request.lu("includecustomnames"), true);
			string Dimension = props.GetValueByName("Dimension");

			// rowTypeDetectionLimit caps how many rows the head loop collects. An unrecognised
			// scheme sets no flag and leaves the limit at 1.
			int rowTypeDetectionLimit = 1;
			bool detectRowTypes = false;
			bool detectColumnTypes = false;
			bool useColumnStyle = false;
			string scheme = CommandBase.T(request, "typedetectionscheme", "NONE");
			int skipRows = StringUtil2.pu(props.GetValueByName("skipTop"), 0);

			// rowscan enables row sampling. With Header true the limit gains one slot for the
			// header row, so rowScandepth 3 yields 4 collected rows: one header row and three data
			// rows.
			if (StringUtil2.pk(scheme, "rowscan"))
			{
				detectRowTypes = true;
				rowTypeDetectionLimit = StringUtil2.pu(request.lu("rowScandepth"), 1);
				if (header)
				{
					rowTypeDetectionLimit++;
				}
			}
			else if (StringUtil2.pk(scheme, "none"))
			{
				useColumnStyle = true;
			}
			else if (StringUtil2.pk(scheme, "columnstyle"))
			{
				detectRowTypes = true;
				detectColumnTypes = true;
				rowTypeDetectionLimit = StringUtil2.pu(request.lu("rowScandepth"), 1);
				if (header)
				{
					rowTypeDetectionLimit++;
				}
			}
			// Detect header
			ColumnIndex.w("sheet", request);
			string sheetName = request.lu("sheet");
			int headFirstColumn = -1, headLastColumn = -1, headFirstRow = -1;
			int headerFirstRow = 0;
			// The table is dynamically generated.
			bool dynamicSchema = false;
			SheetReference def = null;
			RowReaderBase excelSheetDataReader = null;
			try
			{
				QueryOptions cfg = new QueryOptions();
				cfg.SkipRows = skipRows;
				cfg.Flags.h = false;
				cfg.Flags.M = ignoreErrors;
				cfg.Flags.j = detectColumnTypes;
				cfg.CommandText = Dimension;
				// With includecustomnames, a name that LookupName can resolve replaces the
				// requested sheet name, and every later step (parse, query, SetNamedReference)
				// uses the replacement.
				if (includeCustomNames)
				{
					string mapping = readManager.LookupName(sheetName);
					if (mapping != null)
					{
						sheetName = mapping;
					}
				}
				// Bounds parsed from the sheet reference take priority. When Parse returns null,
				// all three values stay at -1 and the reader's dimension info may fill them below.
				def = SheetReference.Parse(sheetName);
				if (def != null)
				{
					headFirstColumn = def.Bounds.T;
					headFirstRow = def.Bounds.y;
					headLastColumn = def.Bounds.Q;
				}
				excelSheetDataReader = readManager.CreateQuery(sheetName, cfg);
				// SkipRows is called before GetDimensionInfo, so the skipTop rows configured in
				// cfg are consumed before the dimension is read or any row is read.
				excelSheetDataReader.SkipRows();
				FormatRange dimension = excelSheetDataReader.GetDimensionInfo();
				// Dimension info is used only when the sheet reference gave no bounds. Start
				// becomes the first column, End becomes headFirstRow, and Step becomes the lowest
				// row number the head loop accepts.
				if (headFirstColumn == -1 && headFirstRow == -1 && dimension != null)
				{
					headFirstColumn = dimension.Start;
					headFirstRow = dimension.End;
					headerFirstRow = dimension.Step;
				}
				// When RangeHelpers.F rejects the dimension, the schema is treated as dynamic. The
				// sampling limit is then recomputed from the connection's rowScandepth and
				// overrides whatever the type-detection scheme set.
				if (!RangeHelpers.F(dimension))
				{
					dynamicSchema = true;
					rowTypeDetectionLimit = StringUtil2.pu(props.GetValueByName("rowScandepth"), 1);
					if (header)
					{
						rowTypeDetectionLimit++;
					}
				}
			}
			catch( Exception exc2 )
			{
				ex = exc2;
				throw new QueryWrapperException("FastGetHeader", StringUtil2.mP(ex));
			}
			try
			{
				// read head
				int iterCount = 0, columnCount = 0;
				RowSource<object[]> headList = new RowSource<object[]>();
				bool first = true;
				// Element 0 of each row is cast to int and compared against the start thresholds.
				// Skipped rows do not count toward rowTypeDetectionLimit, and first stays true
				// only if the reader produced no row at all.
				while (excelSheetDataReader.MoveNext())
				{
					first = false;
					object[] rowValues = excelSheetDataReader.GetCurrentRow();
					int currentRow = (int)rowValues[columnCount];
					if ((headerFirstRow > currentRow) || (headLastColumn != -1 && headLastColumn > currentRow))
					{
						continue;
					}
					if (rowValues != null)
					{
						headList.Add(rowValues);
					}
					iterCount++;
					if (iterCount >= rowTypeDetectionLimit)
					{
						break;
					}
				}
				// For a dynamic schema, the bounds are derived from the sampled rows and
				// registered back on the read manager under the sheet name. They supply the column
				// range only when no explicit sheet reference was parsed.
				if (dynamicSchema)
				{
					FormatRange dimension = this.ComputeDimension(headList);
					readManager.SetNamedReference(sheetName, RangeHelpers.M(dimension));
					if (def == null)
					{
						headFirstColumn = dimension.Start;
						headFirstRow = dimension.End;
					}
				}
				// An empty sheet with known bounds still gets one blank row, sized so that every
				// kept index fits. For example, headFirstColumn 1 and headFirstRow 5 give 5 - 1 +
				// 2 = 6 slots: index 0 for RowId plus indexes 1 to 5.
				if (first && headFirstRow != -1)
				{
					headList.Add(new object[headFirstRow - headFirstColumn + 2]);
				}
				string[] headerNames = GetHeaderNames(headList, header, headFirstRow - headFirstColumn + 2, useSimpleNames);
				int[] columnTypes = GetColumnTypes(headList, excelSheetDataReader.GetColumns(), header, detectRowTypes, useColumnStyle);
				string[] extendedNames = new string[0];
				string columnNames = request.lu("headernames");
				if (!StringUtil2.TU(columnNames))
				{
					extendedNames = StringUtil2.fT(columnNames, ",");
				}
				// For a fixed schema, headFirstRow is used as the last kept index, so it has to
				// fall inside headerNames. Otherwise the request fails, and that failure is
				// rewrapped by the catch below.
				if (!dynamicSchema && headFirstRow != -1 && headFirstRow >= headerNames.Length)
				{
					throw ExceptionFactory.N("ExcelException", "The selected range is out of the index.");
				}
				// names is keyed by the TJ form of each column name and backs the duplicate check.
				// It is seeded with RowId, so a sheet column named RowId collides with the
				// generated key and gets a suffix.
				KeyValueMap<string, int> names = new KeyValueMap<string, int>();
				for (int i = 0; i < headerNames.Length; i++)
				{
					// Columns without a sampled type, and columns whose detected code is 0
					// (nothing but nulls seen), fall back to code 16.
					int dataType = 16;
					if ((columnTypes != null) && (i < columnTypes.Length))
					{
						dataType = (columnTypes[i] == 0) ? 16 : columnTypes[i];
					}
					// Index 0 always becomes the RowId key column, whatever the sheet holds there,
					// so headernames entry 0 is never used here.
					if (i == 0)
					{
						request.of("IsKey", "true");
						request.of("IsReadOnly", "true");
						request.of("Description", "The auto generated primary key of the table");
						request.of("DataTypeName", DataTypeMapper.I(dataType));
						request.of("InternalColumnName", "RowId");
						request.of("ColumnName", "RowId");
						names.Qr(StringUtil2.TJ("RowId"), 1);
					}
					else
					{
						// Indexes outside headFirstColumn..headFirstRow are skipped. Because
						// continue also bypasses request.By(), no row at all is produced for them.
						if (((headFirstColumn != -1) && headFirstColumn > i) || ((headFirstRow != -1) && headFirstRow < i))
						{
							continue;
						}
						string internalName = RangeHelpers.b(i);
						request.of("InternalColumnName", internalName);
						request.of("IsKey", "false");
						request.of("IsReadOnly", "false");
						request.of("Description", "The column is auto generated and mapped to a column in the worksheet");
						request.of("DataTypeName", DataTypeMapper.I(dataType));
						string columnName;
						// Name precedence: the headernames entry at the same index, then the
						// header cell, then the internal name from RangeHelpers.b.
						if (i < extendedNames.Length)
						{
							columnName = extendedNames[i];
						}
						else
						{
							columnName = StringUtil2.TU(headerNames[i]) ? internalName : headerNames[i];
						}
						string eColumnName = StringUtil2.TJ(columnName);
						// On a repeat, the number names.x returns for the key is appended and that
						// number plus one goes back through Qr. Three headers "Amount" therefore
						// come out as Amount, Amount1 and Amount2.
						if (names.ContainsKey(eColumnName))
						{
							int count = names.x(eColumnName);
							columnName += count;
							names.Qr(eColumnName, ++count);
						}
						else
						{
							names.Qr(eColumnName, 1);
						}
						request.of("ColumnName", columnName);
					}
					request.By();
				}
			}
			catch( Exception exc3 )
			{
				ex = exc3;
				throw new QueryWrapperException("FastGetHeader", StringUtil2.mP(ex));
			}
			finally
			{
				// The reader is reset even after a failure. Exceptions from Reset are caught and
				// dropped, so they cannot replace the exception already propagating.
				if (excelSheetDataReader != null)
				{
					try
					{
						excelSheetDataReader.Reset();
					}
					catch( Exception exc4 )
					{
						ex = exc4;
					}
				}
			}
		}
		/// <summary>
		/// Maps a cell value's runtime type to an integer code that DetectColumnTypes compares.
		/// Null gives 0, which callers treat as no information, and any type not listed gives 16.
		/// </summary>
		private int GetDataType(object value)
		{
			int dataType;
			if (value == null)
			{
				dataType = 0;
			}
			else if (value is double)
			{
				dataType = 8;
			}
			else if (value is int)
			{
				dataType = 11;
			}
			else if (value is DateSerializer)
			{
				dataType = 5;
			}
			else if (value is TimeSpanSerializer)
			{
				dataType = 17;
			}
			else if (value is DateTimeCell)
			{
				dataType = 6;
			}
			else if (value is bool)
			{
				dataType = 3;
			}
			else
			{
				dataType = 16;
			}
			return dataType;
		}
		/// <summary>
		/// The result is as long as the first collected row or requiredLen, whichever is larger.
		/// For example, requiredLen 6 with a 4-cell row gives 6 entries, the last two null. Without
		/// a header every entry stays null, so the caller falls back to internal names.
		/// </summary>
		private string[] GetHeaderNames(RowSource<object[]> rows, bool header, int requiredLen, bool ignoreSpecialChars)
		{
			string[] context;
			if (rows.O() > 0)
			{
				object[] head = rows.U(0);
				int len = (requiredLen > head.Length) ? requiredLen : head.Length;
				string[] names = new string[len];
				if (header)
				{
					for (int i = 0; i < names.Length && i < head.Length; i++)
					{
						// With UseSimpleNames, a null conversion from ColumnIndex.F is turned into
						// "" before StringUtil2.TI is applied to it.
						if (ignoreSpecialChars)
						{
							string temp = ColumnIndex.F(head[i]);
							names[i] = StringUtil2.TI((temp == null) ? "" : temp);
						}
						else
						{
							names[i] = ColumnIndex.F(head[i]);
						}
					}
				}
				context = names;
			}
			else
			{
				// With no collected rows there are two null names: index 0 for RowId and one null
				// data column.
				context = new string[2];
			}
			return context;
		}
		/// <summary>
		/// Takes codes from sampled values, from the reader's column definitions, or, when there
		/// are none, a single code 11 that only the RowId column picks up.
		/// </summary>
		private int[] GetColumnTypes(RowSource<object[]> rows, ColumnDefinition[] types, bool header, bool detectColumnTypes, bool useColumnStyle)
		{
			int[] context = null;
			if (detectColumnTypes)
			{
				context = DetectColumnTypes(rows, header);
			}
			else if (types != null)
			{
				context = new int[types.Length];
				for (int i = 0; i < types.Length; i++)
				{
					if (useColumnStyle && i != 0)
					{
						context[i] = 16;
					}
					else
					{
						context[i] = types[i].GetPosition();
					}
				}
			}
			else
			{
				context = new int[]
				{
					11
				};
			}
			return context;
		}
		/// <summary>
		/// The header row, when present, is excluded from sampling. The width is fixed by the first
		/// sampled row, and cells beyond it are ignored. Returns null when no data rows exist, and
		/// the caller then defaults every column to 16.
		/// </summary>
		private int[] DetectColumnTypes(RowSource<object[]> rows, bool header)
		{
			int[] typeArray = null;
			int len = 0;
			int iters = rows.O();
			int i = header ? 1 : 0;
			while (i < iters)
			{
				object[] currentRow = rows.U(i);
				if (typeArray == null)
				{
					len = currentRow.Length;
					typeArray = new int[len];
				}
				for (int j = 0; j < currentRow.Length; j++)
				{
					if (j >= typeArray.Length)
					{
						continue;
					}
					int type = GetDataType(currentRow[j]);
					// Null cells never change a column's code. The first non-null type is kept,
					// and any later different type collapses the column to 16, which no later
					// value can undo.
					if (type != 0)
					{
						if (typeArray[j] == 0)
						{
							typeArray[j] = type;
						}
						else if (typeArray[j] != type)
						{
							typeArray[j] = 16;
						}
					}
				}
				i++;
			}
			return typeArray;
		}
		/// <summary>
		/// Builds the bounds handed back for a dynamic schema. dim[1] ends as the largest index
		/// holding a value, and dim[2] counts leading all-null rows plus one. dim[0] is lowered
		/// only toward j + 1, which is never below its starting 1.
		/// </summary>
		private FormatRange ComputeDimension(RowSource<object[]> list)
		{
			int[] dim = new int[]
			{
				1,
				1,
				1,
				1
			};
			bool firstRow = true;
			for (int i = 0; i < list.O(); i++)
			{
				object[] row = list.U(i);
				for (int j = 0; j < row.Length; j++)
				{
					if (row[j] != null)
					{
						dim[0] = ((dim[0] <= j + 1) ? dim[0] : (j + 1));
						dim[1] = ((dim[1] >= j) ? dim[1] : j);
						firstRow = false;
					}
				}
				// Once any value has been seen, firstRow stays false, so only blank rows before
				// the first value are counted. Rows [null, null] then [null, "a", "b"] give (1, 2,
				// 2, 0).
				if (firstRow)
				{
					dim[2]++;
				}
			}
			dim[3] = 0;
			return new FormatRange(dim[0], dim[1], dim[2], dim[3]);
		}
	}
	internal class FastInsertCommand : CommandBase, IPlaceInfo
	{
		private CommandContext context;
		public string GetPlaceName()
		{
			string context = "";
			return context;
		}
		public void SetPlace(CommandContext request)
		{
			FastSheetWriter writeManager = null;
			// The request is kept in a field because ReadValues reads from this.context rather
			// than from a parameter.
			context = request;
			try
			{
				ColumnIndex.w("sheet", this.context);
				string sheetName = context.lu("sheet");
				// The name and the position of the first '#' (or, when there is none, the first
				// '!') go through StripCellReference, so the writer gets a plain sheet name.
				sheetName = this.StripCellReference(sheetName);
				ColumnIndex.w("file", this.context);
				writeManager = new FastSheetWriter(context.lu("file"));
				bool batchInsert = StringUtil2.pj(context.lu("batchInsert"), false);
				if (batchInsert)
				{
					// The value read for RowValueAttr bounds the row loop and is also passed to
					// BeginSheet. Data types and cell addresses are read once and shared by every
					// row of the batch.
					int rowCount = context.ly("RowValueAttr");
					this.ReadValues("dataType", dataTypes);
					this.ReadValues("cell", cells);
					writeManager.BeginSheet(sheetName, cells, rowCount);
					writeManager.BeginWriting();
					for (int k = 0; k < rowCount; k++)
					{
						// Each batch row's values are read from the parameter name that oC returns
						// for RowValueAttr at index k. ReadValues clears the shared list first, so
						// no values leak from the previous row.
						this.ReadValues(context.oC("RowValueAttr", k), rowValues);
						// Every batch row needs at least one cell and exactly as many values as
						// there are data types and cells. Otherwise the whole batch fails.
						if (rowValues.O() == dataTypes.O() && cells.O() != 0 && rowValues.O() == cells.O())
						{
							// A mismatch on any row throws partway through the batch, after
							// earlier rows were already passed to WriteRow.
							writeManager.WriteRow(rowValues, dataTypes);
						}
						else
						{
							throw new QueryWrapperException("FastInsert", "The cells and values must match.");
						}
						// Batch rows record their id under "RowId#". If GetRowCount returns 10,
						// row k = 0 records 11, and a single insert records GetRowCount() + 1
						// under "RowId".
						this.lastRowId = writeManager.GetRowCount() + k + 1;
						context.of("RowId#", StringUtil2.To(this.lastRowId));
					}
				}
				else
				{
					this.ReadValues("value", rowValues);
					this.ReadValues("dataType", dataTypes);
					this.ReadValues("cell", cells);
					writeManager.BeginSheet(sheetName, cells, 1);
					writeManager.BeginWriting();
					if (rowValues.O() == dataTypes.O() && cells.O() != 0 && rowValues.O() == cells.O())
					{
						writeManager.WriteRow(rowValues, dataTypes);
					}
					else
					{
						throw new QueryWrapperException("FastInsert", "The cells and values must match.");
					}
					this.lastRowId = writeManager.GetRowCount() + 1;
					context.of("RowId", StringUtil2.To(this.lastRowId));
				}
				writeManager.Finish();
				context.By();
			}
			catch( Exception exc )
			{
				Exception ex = exc;
				throw new QueryWrapperException("FastInsert", StringUtil2.mP(ex), ex);
			}
			finally
			{
				// Cleanup runs whether or not the insert succeeded, and its own exceptions are
				// swallowed so the original error still surfaces.
				if (writeManager != null)
				{
					try
					{
						writeManager.Cleanup();
					}
					catch( Exception exc2 )
					{
						Exception ex2 = exc2;
					}
				}
			}
		}
		/// <summary>
		/// Refills one of the shared lists from the indexed entries of a request parameter, using
		/// "" as the StringUtil2.pr fallback for each entry. The lists are instance fields, so a
		/// second parameter read into the same list replaces the earlier contents.
		/// </summary>
		private void ReadValues(string param, RowSource<string> values)
		{
			int count = this.context.ly(param);
			values.Clear();
			for (int i = 0; i < count; i++)
			{
				values.U(i, StringUtil2.pr(this.context.oC(param, i), ""));
			}
		}
		/// <summary>
		/// '#' is checked before '!', and only the first occurrence of whichever is found is used.
		/// Names containing neither are returned unchanged.
		/// </summary>
		private string StripCellReference(string sheetName)
		{
			int index = sheetName.IndexOf("#");
			if (index == -1)
			{
				index = sheetName.IndexOf("!");
			}
			if (index != -1)
			{
				sheetName = PathUtil.N(sheetName, 0, index);
			}
			return sheetName;
		}
		/// <summary>
		/// Scratch lists reused across ReadValues calls and rows; their contents are only valid
		/// until the next ReadValues call on the same list.
		/// </summary>
		private RowSource<string> rowValues = new RowSource<string>();
		private RowSource<string> dataTypes = new RowSource<string>();
		private RowSource<string> cells = new RowSource<string>();
		private int lastRowId;
	}
	internal class SheetLister : CommandBase, IPlaceInfo
	{
		private CommandContext context;
		public string GetPlaceName()
		{
			string context = "";
			return context;
		}
		public void SetPlace(CommandContext request)
		{
			this.context = request;
			SheetReader2 listSheets = null;
			try
			{
				ColumnIndex.w("file", this.context);
				// includecustomnames is read here from the request and decides both how
				// SheetReader2 is constructed and whether properties are listed at the end.
				bool includeCustom = StringUtil2.pj(this.context.lu("includecustomnames"), false);
				listSheets = new SheetReader2(this.context.lu("file"), true, includeCustom);
				SheetEntry[] list = listSheets.GetSheetInfos();
				// Every sheet entry produces one result row with its name, hidden flag and
				// TableType "TABLE".
				for (int i = 0; i < list.Length; i++)
				{
					this.context.of("sheet", list[i].i);
					this.context.of("ishidden", StringUtil2.TK(list[i].T));
					this.context.of("TableType", "TABLE");
					this.context.By();
				}
				// The table headers are fetched and emitted once, after all sheets.
				KeyValueMap<string, string> tables = listSheets.GetTableHeaders();
				CellEnumerator tableEntries = tables.R();
				while (tableEntries.Zm())
				{
					string name = (string)tableEntries.BZ();
					this.context.of("sheet", name);
					this.context.of("value", tables.x(name));
					this.context.of("TableType", "TABLE");
					this.context.By();
				}
				// Custom properties are reported as further "TABLE" rows, carrying a value just
				// like the table headers.
				if (includeCustom)
				{
					KeyValueMap<string, string> properties = listSheets.GetProperties();
					CellEnumerator propertyEntries = properties.R();
					while (propertyEntries.Zm())
					{
						string name = (string)propertyEntries.BZ();
						this.context.of("sheet", name);
						this.context.of("value", properties.x(name));
						this.context.of("TableType", "TABLE");
						this.context.By();
					}
				}
			}
			catch( Exception exc )
			{
				Exception ex = exc;
				throw new QueryWrapperException("FastListSheets", "List sheets is failed", ex);
			}
			finally
			{
				if (listSheets != null)
				{
					// The sheet reader is reset in the finally block whether listing succeeded or
					// failed. Failures in the body are rethrown with the fixed message "List
					// sheets is failed".
					listSheets.Reset();
				}
			}
		}
		private object lockObject = new object();
	}
	internal class SqlQueryCommand : CommandBase, IPlaceInfo
	{
		public string GetPlaceName()
		{
			string context = "";
			return context;
		}
		public void SetPlace(CommandContext request)
		{
			// Both checks happen before any loader is created, so their exceptions leave no loader
			// to release.
			if (!CommandBase.K(request))
			{
				throw ExceptionFactory.N("QueryException", "This Excel file version is not supported.");
			}
			string sheetName = request.lu("sheet");
			if (StringUtil2.TU(sheetName))
			{
				throw ExceptionFactory.N("QueryException", "You must specify a sheet");
			}
			tPx dataModel = CommandBase.j(request);
			SheetMapper sheetLoader = null;
			try
			{
				sheetLoader = QueryBuilder2.O(dataModel, false, false);
				sheetLoader.j();
				ColumnCursor sheetMapper = CommandBase.b(sheetLoader, sheetName);
				ObjectList bindings = this.GetMappedKeys(request);
				// Any request entry whose name starts with "map:" switches to mapped-range
				// reading, and in that mode the paging parameters are ignored.
				if (bindings.O() > 0)
				{
					this.ReadMappedRanges(request, sheetLoader, sheetMapper, bindings);
				}
				else
				{
					this.ReadRows(request, sheetMapper);
				}
			}
			finally
			{
				// The loader's q method is called only when QueryBuilder2.q rejects dataModel.D.
				if (sheetLoader != null && !QueryBuilder2.q(dataModel.D))
				{
					sheetLoader.q();
				}
			}
		}
		private ObjectList GetMappedKeys(CommandContext request)
		{
			ConfigProvider primary = request.Br();
			string[] names = primary.lt("*");
			ObjectList context = new ObjectList();
			for (int i = 0; i < names.Length; i++)
			{
				if (names[i].StartsWith("map:"))
				{
					context.Add(names[i]);
				}
			}
			return context;
		}
		/// <summary>
		/// Each map: entry names an output key (the text after the prefix) and a range. Entries
		/// with no range are skipped. A value without ':' is resolved through ResolveSheetName
		/// before the cursor is positioned with mapper.N.
		/// </summary>
		private void ReadMappedRanges(CommandContext request, SheetMapper strategy, ColumnCursor mapper, ObjectList list)
		{
			for (int i = 0; i < list.O(); i++)
			{
				string key = (string)list.a(i);
				string internalColumn = request.lu(key);
				key = PathUtil.K(key, "map:".Length);
				if (StringUtil2.TU(internalColumn))
				{
					continue;
				}
				if (internalColumn.IndexOf(":") < 0)
				{
					internalColumn = this.ResolveSheetName(internalColumn, strategy);
				}
				mapper.N(internalColumn);
				CursorBase cell = mapper.w();
				mapper.I();
				if (!cell.bounds.N())
				{
					// row is a running index across the whole rectangle, read row by row and
					// incremented per cell. A 2-row by 3-column range therefore stores indexes 0
					// to 5 under one key.
					for (int row = 0, startrow = cell.bounds.i; startrow <= cell.bounds.B; startrow++)
					{
						cell.SetRow(startrow);
						for (int column = cell.bounds.J; column <= cell.bounds.A; column++)
						{
							cell.SetColumn(column);
							request.JG(key, cell.ReadTextAt(null), row);
							row++;
						}
					}
				}
			}
			// By is called once, after all mappings have been stored, not once per range.
			request.By();
		}
		private void ReadRows(CommandContext request, ColumnCursor mapper)
		{
			// count sets the page size (fallback argument 100), limit sets the overall cap, and
			// rows@next lets a call resume at the row a previous page reported.
			int max = StringUtil2.pu(request.lu("count"), 100);
			int limit = StringUtil2.pu(request.lu("limit"), int.MaxValue);
			int continueRow = StringUtil2.pu(request.lu("rows@next"), -1);
			string criteria = request.lu("criteria");
			string orderby = request.lu("orderby");
			bool showEmptyRows = StringUtil2.pj(request.lu("ShowEmptyRows"), false);
			// criteria and orderby are only allowed when SupportEnhancedSQL is set, and using them
			// lifts the overall limit to int.MaxValue.
			if (!StringUtil2.TU(criteria) || !StringUtil2.TU(orderby))
			{
				bool enabled = StringUtil2.pj(request.lu("SupportEnhancedSQL"), false);
				if (!enabled)
				{
					throw ExceptionFactory.N("QueryException", "Enable SupportEnhancedSQL to support queries.");
				}
				limit = 2147483647;
			}
			string[] internalColumns;
			string[] columnTypes;
			// Without internalcolumns, names and types come from the sheet's column mappings.
			// Otherwise internalcolumns and columntypes are split on ';', and both lists must be
			// at least as wide as the cursor bounds, because cells are indexed by their offset
			// from the left edge.
			if (StringUtil2.TU(request.lu("internalcolumns")))
			{
				RowSource<ColumnInfo2> name = CommandBase.j(request, mapper.N());
				int len = name.O();
				internalColumns = new string[len];
				columnTypes = new string[len];
				for (int i = 0; i < name.O(); i++)
				{
					internalColumns[i] = name.U(i).internalName;
					columnTypes[i] = name.U(i).dataTypeName;
				}
			}
			else
			{
				internalColumns = StringUtil2.fT(request.lu("internalcolumns"), ";");
				columnTypes = StringUtil2.fT(request.lu("columntypes"), ";");
			}
			string[] rtfColumns = CommandBase.L(internalColumns, request.lu("rtfcolumns"), request.lu("rtfmappingcolumns"));
			mapper.I();
			CursorBase cell = mapper.w();
			int rows = 0, totalRows = 0;
			// On resume, the skipped rows still count toward limit. If the bounds start at row 2
			// and rows@next is 12, totalRows starts at 10.
			if (continueRow > 0)
			{
				totalRows += continueRow - cell.bounds.i;
				cell.SetRow(continueRow);
			}
			int startrow = cell.CurrentRow();
			bool first = true;
			do
			{
				// A row change closes the previous row. The page and limit checks come first, so
				// once a page fills, no cell of the next row is handled.
				if (startrow != cell.CurrentRow())
				{
					if (rows == max || totalRows >= limit)
					{
						break;
					}
					if (first)
					{
						// first still being true means every value in the finished row passed
						// StringUtil2.TU. With ShowEmptyRows those rows, and any gap up to the
						// current row, are reported with only a rowid. Without it, startrow jumps
						// ahead and they are dropped.
						if (startrow < cell.CurrentRow() && showEmptyRows)
						{
							while (true)
							{
								request.of("rowid", string.Concat(CommandBase.R(startrow)));
								// rows@next and nextrow are set on the row that fills the page,
								// and only while the limit still leaves room, so the caller knows
								// where the next page starts.
								if ((rows + 1 == max) && (limit > totalRows + 1))
								{
									request.of("rows@next", (startrow + 1).ToString());
									request.of("nextrow", (startrow + 1).ToString());
								}
								request.By();
								startrow++;
								rows++;
								totalRows++;
								if (startrow == cell.CurrentRow() || rows == max || totalRows >= limit)
								{
									break;
								}
							}
						}
						else
						{
							startrow = cell.CurrentRow();
						}
					}
					else
					{
						// A row holding data is reported, and first is re-armed for the next row.
						first = true;
						rows++;
						totalRows++;
						request.of("rowid", string.Concat(CommandBase.R(startrow)));
						startrow = cell.CurrentRow();
						if ((rows == max) && (limit > totalRows))
						{
							request.of("rows@next", cell.CurrentRow().ToString());
							request.of("nextrow", cell.CurrentRow().ToString());
						}
						request.By();
					}
				}
				int columnIndex = cell.CurrentColumn() - cell.bounds.J;
				string value;
				// With no rtf column the formatted text is stored. When the rtf column is the same
				// internal column, the value from ReadValue replaces the text. Otherwise ReadValue
				// goes under the rtf column name and the formatted text under the internal name.
				if (rtfColumns[columnIndex] == null)
				{
					value = cell.ReadTextAt(columnTypes[columnIndex]);
				}
				else if (StringUtil2.pk(rtfColumns[columnIndex], internalColumns[columnIndex]))
				{
					value = cell.ReadValue();
				}
				else
				{
					request.of(rtfColumns[columnIndex], cell.ReadValue());
					value = cell.ReadTextAt(columnTypes[columnIndex]);
				}
				// Once any value in the row fails StringUtil2.TU, first stays false until the row
				// is reported.
				if (first)
				{
					first = StringUtil2.TU(value);
				}
				request.of(internalColumns[columnIndex], value);
			}
			while (cell.MoveNext());
			// The loop ends without a row change after the last cell, so a final row holding data
			// is reported here, subject to the same page and limit checks.
			if (!first && startrow != cell.CurrentRow() && rows < max && totalRows < limit)
			{
				rows++;
				totalRows++;
				request.of("rowid", string.Concat(CommandBase.R(startrow)));
				if ((rows == max) && (limit > totalRows))
				{
					request.of("rows@next", cell.CurrentRow().ToString());
					request.of("nextrow", cell.CurrentRow().ToString());
				}
				request.By();
			}
		}
		protected string ResolveSheetName(string localName, SheetMapper frame)
		{
			int expressionBegin = -1;
			string context;
			// If frame.F maps the name to text with '!' after its first character, the part after
			// '!' (passed to StringUtil2.NM with "$" and "") becomes the range. Otherwise
			// localName is returned unchanged.
			string virtualName = frame.F(localName);
			if (!StringUtil2.TU(virtualName) && (expressionBegin = virtualName.IndexOf("!")) > 0)
			{
				context = StringUtil2.NM(PathUtil.K(virtualName, expressionBegin + 1), "$", "");
			}
			else
			{
				context = localName;
			}
			return context;
		}
	}
	internal class GetHeaderCommand : CommandBase, IPlaceInfo
	{
		public string GetPlaceName()
		{
			string context = "";
			return context;
		}
		public void SetPlace(CommandContext request)
		{
			if (!CommandBase.K(request))
			{
				throw ExceptionFactory.N("GetHeaderException", "This Excel file version is not supported.");
			}
			string sheetName = request.lu("sheet");
			if (StringUtil2.TU(sheetName))
			{
				throw ExceptionFactory.N("GetHeaderException", "You must specify a sheet");
			}
			RowSource<ColumnInfo2> mappings = CommandBase.j(request, sheetName);
			string[] virtualNames = new string[mappings.O()];
			string[] internalNames = new string[mappings.O()];
			string[] columnTypes = new string[mappings.O()];
			string[] extendedNames = new string[0];
			string columnNames = request.lu("headernames");
			if (!StringUtil2.TU(columnNames))
			{
				extendedNames = StringUtil2.fT(columnNames, ",");
			}
			// Here headernames index 0 names the first mapped column, because RowId is added
			// separately below. Blank names fall back to the internal name.
			for (int i = 0; i < mappings.O(); i++)
			{
				ColumnInfo2 mapping = mappings.U(i);
				if (i < extendedNames.Length)
				{
					virtualNames[i] = extendedNames[i];
				}
				else
				{
					virtualNames[i] = mapping.columnName;
				}
				internalNames[i] = mapping.internalName;
				if (StringUtil2.TU(virtualNames[i]))
				{
					virtualNames[i] = internalNames[i];
				}
				columnTypes[i] = mapping.dataTypeName;
			}
			// RowId is put in slot 0 so CommandBase.V sees it together with the mapped names. The
			// ArrayHelpers.j call with offset 1 then brings only the mapped slots back.
			string[] virtualNames2 = new string[virtualNames.Length + 1];
			virtualNames2[0] = "RowId";
			ArrayHelpers.j(virtualNames, 0, virtualNames2, 1, virtualNames.Length);
			virtualNames2 = CommandBase.V(virtualNames2);
			ArrayHelpers.j(virtualNames2, 1, virtualNames, 0, virtualNames.Length);
			// The RowId key row is always reported first with type "int", followed by one row per
			// mapped column.
			request.of("ColumnName", "RowId");
			request.of("InternalColumnName", "RowId");
			request.of("DataTypeName", "int");
			request.of("IsKey", "true");
			request.of("IsReadOnly", "true");
			request.of("Description", "The auto generated primary key of the table");
			request.By();
			for (int i = 0; i < virtualNames.Length; i++)
			{
				request.of("ColumnName", virtualNames[i]);
				request.of("InternalColumnName", internalNames[i]);
				request.of("DataTypeName", columnTypes[i]);
				request.of("IsKey", "false");
				request.of("IsReadOnly", "false");
				request.of("Description", "The column is auto generated and mapped to a column in the worksheet");
				request.By();
			}
		}
	}
	internal abstract class CursorBase : CursorRoot
	{
		public abstract string ReadTextAt(string format);
		public abstract string ReadValue();
		public abstract string ReadRawValue();
		public abstract void WriteCellA(int row, int column);
		public abstract void WriteCellB(int row, int column);
		public abstract void WriteCellC(int row, int column);
		public abstract void WriteCellD(int row, int column);
		public abstract bool IsAtEnd();
		/// <summary>
		/// An unpositioned cursor (row and column both -1) is placed on the top-left cell and then
		/// advanced within the same call. Moves are row by row: past column bounds.A it wraps to
		/// column bounds.J of the next row, and the result is bounds.w for the new position.
		/// </summary>
		public virtual bool MoveNext()
		{
			if (this.row == -1 && this.column == -1)
			{
				this.row = this.bounds.i;
				this.column = this.bounds.J;
			}
			if (this.column >= this.bounds.A)
			{
				this.column = this.bounds.J;
				this.row++;
			}
			else
			{
				this.column++;
			}
			return this.bounds.w(this.row, this.column);
		}
		public virtual int CurrentRow()
		{
			return this.row;
		}
		public virtual int CurrentColumn()
		{
			return this.column;
		}
		public virtual void SetRow(int row)
		{
			this.row = row;
		}
		public virtual void SetColumn(int column)
		{
			this.column = column;
		}
		public virtual void ExtendBoundsOnEmpty(string value)
		{
			this.ExtendBounds();
		}
		public virtual void ExtendBoundsOnError(string value)
		{
			this.ExtendBounds();
		}
		public virtual void ExtendBoundsOnNumber(string value)
		{
			this.ExtendBounds();
		}
		public virtual void ExtendBoundsOnBool(string value)
		{
			this.ExtendBounds();
		}
		/// <summary>
		/// Grows the bottom edge (B) and the right edge (A) so the bounds include the current
		/// position. It never shrinks them.
		/// </summary>
		private void ExtendBounds()
		{
			if (this.bounds.B < this.row)
			{
				this.bounds.B = this.row;
			}
			if (this.bounds.A < this.column)
			{
				this.bounds.A = this.column;
			}
		}
		public CursorBounds bounds = new CursorBounds();
		private int row = -1;
		private int column = -1;
	}
	internal class LinkedCursor : CursorBase
	{
		private CursorBase inner;
		private bool atEnd;
		/// <summary>
		/// The bounds come from inner.bounds.e() with row i moved one lower. If that puts B above
		/// i, B is raised to match and the cursor starts at its end. SetColumn and SetRow are
		/// virtual here, so the inner cursor is positioned at once as well.
		/// </summary>
		public LinkedCursor(CursorBase cell)
		{
			this.inner = cell;
			this.bounds = this.inner.bounds.e();
			this.bounds.i++;
			if (this.bounds.B < this.bounds.i)
			{
				this.atEnd = true;
				this.bounds.B = this.bounds.i;
			}
			else
			{
				this.atEnd = false;
			}
			this.SetColumn(this.bounds.J);
			this.SetRow(this.bounds.i);
		}
		/// <summary>
		/// base.MoveNext sets the private row and column fields directly and does not go through
		/// SetRow or SetColumn, so the new position has to be copied to the inner cursor
		/// explicitly.
		/// </summary>
		public override bool MoveNext()
		{
			bool context = base.MoveNext();
			this.inner.SetColumn(this.CurrentColumn());
			this.inner.SetRow(this.CurrentRow());
			return context;
		}
		public override void SetRow(int row)
		{
			base.SetRow(row);
			this.inner.SetRow(row);
		}
		public override void SetColumn(int column)
		{
			base.SetColumn(column);
			this.inner.SetColumn(column);
		}
		public override string ReadTextAt(string format)
		{
			string context = this.inner.ReadTextAt(format);
			return context;
		}
		public override string ReadValue()
		{
			string context = this.inner.ReadValue();
			return context;
		}
		public override string ReadRawValue()
		{
			string context = this.inner.ReadRawValue();
			return context;
		}
		/// <summary>
		/// Extending the bounds on any kind of cell updates both cursors and clears atEnd, since
		/// the range now covers a cell.
		/// </summary>
		public override void ExtendBoundsOnEmpty(string value)
		{
			base.ExtendBoundsOnEmpty(value);
			this.inner.ExtendBoundsOnEmpty(value);
			this.atEnd = false;
		}
		public override void ExtendBoundsOnError(string value)
		{
			base.ExtendBoundsOnError(value);
			this.inner.ExtendBoundsOnError(value);
			this.atEnd = false;
		}
		public override void ExtendBoundsOnNumber(string value)
		{
			base.ExtendBoundsOnNumber(value);
			this.inner.ExtendBoundsOnNumber(value);
			this.atEnd = false;
		}
		public override void ExtendBoundsOnBool(string value)
		{
			base.ExtendBoundsOnBool(value);
			this.inner.ExtendBoundsOnBool(value);
			this.atEnd = false;
		}
		public override void WriteCellA(int row, int column)
		{
			this.inner.WriteCellA(row, column);
		}
		public override void WriteCellB(int row, int column)
		{
			this.inner.WriteCellB(row, column);
		}
		public override void WriteCellC(int row, int column)
		{
			this.inner.WriteCellC(row, column);
		}
		public override void WriteCellD(int row, int column)
		{
			this.inner.WriteCellD(row, column);
		}
		public override bool IsAtEnd()
		{
			bool context = this.atEnd;
			return context;
		}
	}
	internal class ColumnInfo2
	{
		public int position, width;
		public string columnName, dataTypeName, internalName;
	}
}
