/*
 * Builds the column metadata of a worksheet. QQ resolves the sheet and workbook ids and reads the
 * used range. It then sends a single request chosen by the mode in l (ColumnFormat, None or
 * RowScan) and the header flag O: a header range through CSZ, or a column listing through CGl. The
 * returned rows hold four repeated blocks (text, numberFormat, valueTypes and formulas, or values
 * in place of text for RowScan). The Add methods turn these blocks into Xj or lv entries in a dKv.
 * WriteColumns then emits an Id key column followed by one metadata row per column, while
 * textRowIndex, columnCount, rowCount and startColumn carry state between these steps.
 */
namespace fx200S
{
	/// <summary>
	/// Runs a number of worksheet information requests that are combined together to form the column metadata of a worksheet.
	/// </summary>
	internal class CSr : CSd, EF
	{
		/// <summary>
		/// Passed to G for every emitted name, including the key column.
		/// </summary>
		private dKb usedNames = new dKb();

		private int textRowIndex = 0;
		/// <summary>
		/// -1 marks the dimension as not yet read, so only the first ReadDimensions call sets it.
		/// </summary>
		private int columnCount = -1;
		private int rowCount = -1;
		private int startColumn = 0;
		#region Implementation of EF
		public void QQ(dmn csa) 
		{
			this.c(csa);
			this.h();
			dKv dKv = new dKv();
			XEY xey = bS.M(csa, this.R, true);
			this.X(xey);
			string table = xey.Cd("other:SheetId");
			string table2 = xey.Cd("other:WorkbookId");
			// Throws when lQ.my returns true for the workbook id, before any worksheet URL is
			// built.
			bool flag = lQ.my(table2);
			if (flag)
			{
				throw CSn.q("500", "A worksheet could not be found that matches the definition of the define table [{0}]", new object[] { this.R });
			}
			string value = this.b(xey.Cd("DriveId")) + "/items/" + table2 + "/workbook/worksheets/";
			bool flag2 = lQ.e(this.csz.mQ("UseSimpleNames"), false);
			string text = this.e.KJ("culture");
			this.O = lQ.e(this.e.KJ("header"), true);
			int num;
			int num3 = num = 0;
			// ColumnFormat and None ask for the text, numberFormat, valueTypes and formulas blocks
			// in that order; num is the number of header rows fetched, 100 with a header and 1
			// without.
			bool flag3 = lQ.xj("ColumnFormat", this.l) || lQ.xj("None", this.l);
			if (flag3)
			{
				this.e.my("repeatelementxpath", "/json/text[i]", 0);
				this.e.my("repeatelementxpath", "/json/numberFormat[i]", 1);
				this.e.my("repeatelementxpath", "/json/valueTypes[i]", 2);
				this.e.my("repeatelementxpath", "/json/formulas[i]", 3);
				flag3 = this.O;
				if (flag3)
				{
					num = 100;
				}
				else
				{
					num = 1;
				}
			}
			else
			{
				flag3 = lQ.xj("RowScan", this.l);
				if (flag3)
				{
					// RowScan puts values in block 0, and num takes the scan depth only when the
					// depth is positive.
					num3 = lQ.W(this.e.KJ("RowScanDepth"), 0);
					this.e.my("repeatelementxpath", "/json/values[i]", 0);
					this.e.my("repeatelementxpath", "/json/numberFormat[i]", 1);
					this.e.my("repeatelementxpath", "/json/text[i]", 2);
					this.e.my("repeatelementxpath", "/json/formulas[i]", 3);
					flag3 = num3 > 0;
					if (flag3)
					{
						num = num3;
					}
				}
			}
			// Repeated elementpath and elementname pairs map columnCount, rowCount and rowIndex
			// onto the rss fields that ReadDimensions reads.
			this.e.dy("elementpath#", "json/columnCount");
			this.e.dy("elementname#", "rss:colcount");
			this.e.dy("elementpath#", "json/rowCount");
			this.e.dy("elementname#", "rss:rowcount");
			this.e.dy("elementpath#", "json/rowIndex");
			this.e.dy("elementname#", "rss:rowindex");
			this.e.dy("useIndexParentNodes", "true");
			this.e.dy("requesttype", "GET");
			this.e.dy("pushprefix", "excel");
			this.e.dy("pushRepeatElementName", "true");
			// Must run before the range is built, because it sets d, ctf, ctg and startColumn,
			// which the code below uses.
			string lastColumn = this.GetUsedRange(value, table);
			EF request;
			bool flag5 = this.O;
			if (flag5)
			{
				string range = "";
				flag5 = num3 > 0 && lQ.xj("RowScan", this.l);
				if (flag5)
				{
					flag5 = this.s == null;
					if (flag5)
					{
						// With last column F and depth 50 this gives Range(address='A1:F50').
						range = range + "Range(address='A1:" + lastColumn + num3 + "')";
					}
					else
					{
						this.s.q(this.s.k() + num3);
						range += this.s.q();
					}
				}
				else
				{
					flag5 = this.ctj && this.s != null;
					if (flag5)
					{
						range += this.s.q();
					}
					else
					{
						// In ColumnFormat mode with a header and last column F this is
						// Range(address='A1:F100').
						range = range + "Range(address='A1:" + lastColumn + num + "')";
					}
				}
				string value4 = value + table + "/" + range;
				this.e.dy("url", value4);
				request = new CSZ();
			}
			else
			{
				flag5 = this.s == null;
				if (flag5)
				{
					this.e.dy("maxrow", lQ.mu(num));
				}
				else
				{
					flag5 = this.ctj;
					if (flag5)
					{
						// s is set to d and 0 only to render the range string, then restored, so
						// later uses of s see its original values.
						int num4 = this.s.k();
						int num5 = this.s.c();
						this.s.j(this.d);
						this.s.G(0);
						this.e.dy("range", this.s.I());
						this.s.j(num4);
						this.s.G(num5);
					}
					else
					{
						flag5 = num3 > 0 && lQ.xj("RowScan", this.l) || lQ.xj("ColumnFormat", this.l);
						if (flag5)
						{
							this.e.dy("range", this.s.I());
						}
					}
				}
				this.e.dy("url", value);
				flag5 = !lQ.xj("RowScan", this.l);
				if (flag5)
				{
					// Outside RowScan the listing is told its starting row d.
					this.e.dy("OTHER:STARTROWNUMBER", string.Empty + this.d);
				}
				this.e.dy("lastColumn", lastColumn);
				this.e.dy("isListColumns", "true");
				this.e.dy("sheetname", table);
				request = new CGl();
			}
			// The mode branches below all read this single response.
			djC[] rows = this.csx.uZ(request, this.e);
			flag3 = lQ.xj("ColumnFormat", this.l);
			if (flag3)
			{
				this.AddFormattedColumns(rows, dKv);
			}
			else
			{
				flag3 = lQ.xj("RowScan", this.l);
				if (flag3)
				{
					flag3 = this.O;
					if (flag3)
					{
						dXE<string, int> dXEVar = this.MapRepeatElements(rows);
						this.AddRowScanHeaderColumns(rows, dKv, dXEVar);
					}
					else
					{
						this.AddScannedColumns(rows, dKv);
					}
					// Type scanning runs only after the columns exist, since it walks the dKv.
					this.ScanRowTypes(text, this.l, num3, rows, dKv);
				}
				else
				{
					flag3 = lQ.xj("None", this.l);
					if (flag3)
					{
						this.AddTextColumns(rows, dKv);
					}
				}
			}
			this.WriteColumns(flag2, dKv);
		}

		/// <summary>
		/// Obtains the used range of the worksheet. Its dimensions are stored in fields.
		/// </summary>
		/// <param name="worksheetsUrl">
		/// The worksheets URL of the workbook
		/// </param>
		/// <param name="sheetId">
		/// The target worksheet
		/// </param>
		/// <returns>
		/// The last column of the used range
		/// </returns>
		private string GetUsedRange(string worksheetsUrl, string sheetId)
		{
			djC request = this.csx.wd();
			lQ.Fz(this.e, request, false);
			request.dy("url", worksheetsUrl + sheetId + "/usedRange/address");
			request.my("repeatelementxpath", "/json", 0);
			djC[] rows = this.csx.uZ(new CSZ(), request);
			string address = rows[0].KJ("excel:value");
			// An address such as Sheet1!B2:F120 keeps only B2:F120 for CGC.
			string text = lQ.xB(address, "!")[1];
			CGC cGC = new CGC(text);
			bool flag = cGC.G() > 0;
			if (flag)
			{
				this.ctf = cGC.G();
			}
			else
			{
				// If CGC yields no positive value, ctf becomes 100 and ctg becomes "C".
				this.ctf = 100;
			}
			flag = cGC.o() != null;
			if (flag)
			{
				this.ctg = cGC.o();
			}
			else
			{
				this.ctg = "C";
			}
			this.startColumn = cGC.c();
			flag = this.O;
			if (flag)
			{
				// With a header, d is one row past cGC.k(); for k() of 2, d is 3.
				this.d = cGC.k() + 1;
			}
			else
			{
				this.d = cGC.k();
			}
			return this.ctg;
		}

		/// <summary>
		/// Stores the column headers as text columns in the metadata resultset.
		/// </summary>
		/// <param name="rows">
		/// The result of the column header request
		/// </param>
		/// <param name="columns">
		/// The metadata resultset
		/// </param>
		private void AddTextColumns(djC[] rows, dKv columns)
		{
			// ReadDimensions runs first, so a worksheet holding one empty cell throws before any
			// column is added.
			this.ReadDimensions(rows);
			bool flag = this.O;
			if (flag)
			{
				this.FindTextRow(rows, this.MapRepeatElements(rows));
				int num = rows[this.textRowIndex].Ki("excel:_");
				for (int num2 = 0; num2 < num; num2++)
				{
					string text = rows[this.textRowIndex].dO("excel:_", num2);
					flag = lQ.my(text);
					if (flag)
					{
						// Blank header cells get a letter name from ColumnName in place of their
						// text.
						text = this.ColumnName(num2);
					}
					columns.Add(new CSd.Xj(text, "string", "text"));
				}
			}
			else
			{
				string[] names = rows[0].KR("excel:*");
				// ColumnNameComparer puts shorter keys first, so excel:c sorts before excel:bb.
				lQ.Hc(names, new ColumnNameComparer());
				foreach (string text3 in names)
				{
					// Substring(6) strips the "excel:" prefix, so "excel:bb" becomes "BB"; the "_"
					// key is skipped.
					string text2 = text3.ToUpper().Substring(6);
					bool flag2 = "_".Equals(text2);
					if (!flag2)
					{
						columns.Add(new CSd.Xj(text2, "string", "text"));
					}
				}
			}
		}

		/// <summary>
		/// Populates the metadata resultset with the format information pertaining to the column headers.
		/// </summary>
		/// <param name="rows">
		/// The result of the column header request
		/// </param>
		/// <param name="columns">
		/// The metadata resultset
		/// </param>
		private void AddFormattedColumns(djC[] rows, dKv columns)
		{
			this.ReadDimensions(rows);
			bool flag = this.O;
			if (flag)
			{
				dXE<string, int> dXEVar = this.MapRepeatElements(rows);
				this.FindTextRow(rows, dXEVar);
				int num = rows[this.textRowIndex].Ki("excel:_");
				string[] names = new string[num];
				string[] valueTypes = new string[num];
				string[] formulas = new string[num];
				string[] formats = new string[num];
				for (int num2 = 0; num2 < num; num2++)
				{
					string name = rows[this.textRowIndex].dO("excel:_", num2);
					flag = lQ.my(name);
					if (flag)
					{
						flag = this.ctj;
						if (flag)
						{
							name = this.ColumnName(num2 + this.startColumn);
						}
						else
						{
							name = this.ColumnName(num2);
						}
					}
					names[num2] = name;
					// Each block's row is its MapRepeatElements offset plus cte, so the blank rows
					// FindTextRow skipped are skipped in every block.
					valueTypes[num2] = rows[dXEVar.j("valueTypes") + this.cte].dO("excel:_", num2);
					formulas[num2] = rows[dXEVar.j("formulas") + this.cte].dO("excel:_", num2);
					formats[num2] = rows[dXEVar.j("numberFormat") + this.cte].dO("excel:_", num2);
				}
				for (int num2 = 0; num2 < names.Length; num2++)
				{
					string text = formats[num2];
					string valueType = valueTypes[num2];
					string text3 = names[num2].ToUpper();
					// Columns before startColumn are typed "@" whatever their contents.
					flag = num2 < this.startColumn - 1;
					if (flag)
					{
						columns.Add(new CSd.Xj(text3, CSS.L("@"), "@"));
					}
					else
					{
						// A formula starting with "=" makes the type CSS.L("@") only when ctd is
						// set.
						bool flag2 = formulas[num2].StartsWith("=") && this.ctd;
						string text4;
						if (flag2)
						{
							text4 = CSS.L("@");
						}
						else
						{
							// For the General format the value type decides: Double gives decimal,
							// Boolean gives boolean and anything else gives string; any other
							// format is passed to CSS.L.
							flag2 = lQ.xj(text, "General");
							if (flag2)
							{
								flag2 = lQ.xj(valueType, "Double");
								if (flag2)
								{
									text4 = "decimal";
								}
								else
								{
									flag2 = lQ.xj(valueType, "Boolean");
									if (flag2)
									{
										text4 = "boolean";
									}
									else
									{
										text4 = "string";
									}
								}
							}
							else
							{
								text4 = CSS.L(text);
							}
						}
						columns.Add(new CSd.Xj(text3, text4, text));
					}
				}
			}
			else
			{
				// Without a header each block is a single row, so fixed row indexes are used here
				// instead of MapRepeatElements.
				int formulaRow = 2;
				int formatRow = 0;
				int typeRow = 3;
				string[] names = rows[formulaRow].KR("excel:*");
				lQ.Hc(names, new ColumnNameComparer());
				for (int num2 = 0; num2 < names.Length; num2++)
				{
					string text2 = names[num2].ToUpper().Substring(6);
					flag = "_".Equals(text2);
					if (flag)
					{
						continue;
					}
					flag = num2 < this.startColumn - 1;
					if (flag)
					{
						columns.Add(new CSd.Xj(text2, CSS.L("@"), "@"));
					}
					else
					{
						string key = "excel:" + CGC.h(num2 - 1).ToLower();
						string text4;
						bool flag2 = lQ.FF(rows[formulaRow].KJ(key), "=", true) && this.ctd;
						if (flag2)
						{
							text4 = "string";
						}
						else
						{
							text4 = lQ.xj(rows[typeRow].KJ(key), "String") ? "@" : CSS.L(rows[formatRow].KJ(key));
						}
						columns.Add(new CSd.Xj(text2, text4, rows[formatRow].KJ(key)));
					}
				}
			}
		}

		private dXE<string, int> MapRepeatElements(djC[] rows)
		{
			int first = 0;
			// The rows are taken as four equal blocks; 400 rows give offsets 0, 100, 200 and 300,
			// each keyed by its first row's repeatElementName.
			int second = rows.Length / 4;
			int third = second * 2;
			int fourth = second * 3;
			string key = rows[first].KJ("json:repeatElementName");
			string key2 = rows[second].KJ("json:repeatElementName");
			string key3 = rows[third].KJ("json:repeatElementName");
			string key4 = rows[fourth].KJ("json:repeatElementName");
			dXE<string, int> map = new dXE<string, int>();
			map.a(key, first);
			map.a(key2, second);
			map.a(key3, third);
			map.a(key4, fourth);
			return map;
		}

		private void AddRowScanHeaderColumns(djC[] rows, dKv columns, dXE<string, int> repeatElements)
		{
			this.ReadDimensions(rows);
			// The start moves to the block named by CSd.T(cti), then past every row for which k
			// returns true.
			this.textRowIndex += repeatElements.j(CSd.T(this.cti));
			while (this.k(rows[this.textRowIndex]))
			{
				this.textRowIndex++;
			}
			int num = rows[this.textRowIndex].Ki("excel:_");
			int maxCount = num;
			for (int num2 = 0; num2 < num; num2++)
			{
				string text = rows[this.textRowIndex].dO("excel:_", num2).Trim();
				bool flag = lQ.my(text);
				if (flag)
				{
					text = this.ColumnName(num2);
				}
				this.AddColumn(columns, lQ.mg(text));
			}
			// Only the rest of the first block is scanned for the widest row; if the header has 5
			// cells and a later row has 7, ColumnName(5) and ColumnName(6) are added.
			for (int num2 = this.textRowIndex; num2 < rows.Length / 4; num2++)
			{
				bool flag = rows[num2].Ki("excel:_") > maxCount;
				if (flag)
				{
					maxCount = rows[num2].Ki("excel:_");
				}
			}
			for (int num2 = num; num2 < maxCount; num2++)
			{
				this.AddColumn(columns, this.ColumnName(num2));
			}
		}

		private void AddScannedColumns(djC[] rows, dKv columns)
		{
			this.ReadDimensions(rows);
			// Every row of the first block adds its keys; without a header AddColumn drops
			// repeats, so the result is the union of the names.
			for (int num = 0; num < rows.Length / 4; num++)
			{
				string[] names = rows[num].KR("excel:*");
				lQ.Hc(names, new ColumnNameComparer());
				for (int num2 = 0; num2 < names.Length; num2++)
				{
					string text2 = names[num2].ToUpper().Substring(6);
					this.AddColumn(columns, text2);
				}
			}
		}

		private void FindTextRow(djC[] rows, dXE<string, int> repeatElements)
		{
			this.textRowIndex = repeatElements.j("text");
			int num = rows.Length;
			// Each skipped row also raises cte, and a header adds one more, so two skipped rows
			// plus a header raise cte by 3.
			while (this.textRowIndex < num && this.k(rows[this.textRowIndex]))
			{
				this.cte++;
				this.textRowIndex++;
			}
			bool flag = this.O;
			if (flag)
			{
				this.cte++;
			}
			flag = this.textRowIndex == num;
			// If every row was skipped, the search falls back to the block start and cte is reset
			// to 0.
			if (flag)
			{
				this.textRowIndex = repeatElements.j("text");
				this.cte = 0;
			}
		}

		private void ReadDimensions(djC[] rows)
		{
			bool flag = this.columnCount < 0;
			if (flag)
			{
				this.columnCount = lQ.mL(rows[0].KJ("rss:colcount"));
			}
			flag = this.rowCount < 0;
			if (flag)
			{
				// The row count is the reported rowcount plus rowindex.
				this.rowCount = lQ.mL(rows[0].KJ("rss:rowcount")) + lQ.mL(rows[0].KJ("rss:rowindex"));
			}
			// A single response row on a 1 by 1 sheet whose excel:a makes lQ.my return true is
			// treated as having no columns.
			flag = rows.Length == 1 && this.columnCount == 1 && this.rowCount == 1 && lQ.my(rows[0].KJ("excel:a"));
			if (flag)
			{
				throw CSn.q("500", "No columns exist on this worksheet.", new object[0]);
			}
		}

		private void AddColumn(dKv columns, string name)
		{
			lC aC = new lC();
			aC.v();
			aC.S = true;
			aC.b = true;
			aC.y = true;
			aC.m = true;
			aC.T = true;
			aC.N = true;
			aC.e = true;
			lv aV = new lv(name, aC);
			// A column that columns.Contains already reports is dropped only without a header;
			// with a header, duplicates are kept.
			bool flag = columns.Contains(aV) && !this.O;
			if (!flag)
			{
				columns.Add(aV);
			}
		}

		private string ColumnName(int index)
		{
			int num = 0;
			bool flag = this.s != null && !this.ctj;
			if (flag)
			{
				// When s is present and ctj is off, names shift by s.c() - 1; with s.c() of 3,
				// index 0 becomes CGC.h(2).
				num = this.s.c() - 1;
			}
			string columnName = CGC.h(index + num);
			return columnName;
		}

		private void ScanRowTypes(string culture, string mode, int depth, djC[] rows, dKv columns)
		{
			bool flag = depth > 0 && dKQ.T(mode, "RowScan");
			if (flag)
			{
				// The scan covers one block's length of rows, beginning after the text row when
				// there is a header, and is capped at rows.Length.
				int num = this.O ? (this.textRowIndex + 1) : this.textRowIndex;
				int num2 = num + rows.Length / 4 - 1;
				flag = num2 > rows.Length;
				if (flag)
				{
					num2 = rows.Length;
				}
				for (int num3 = 0; num3 < columns.a(); num3++)
				{
					lv lvVar = (lv)columns.v(num3);
					string dataType = lvVar.G();
					flag = lQ.xj(dataType, "String");
					if (!flag)
					{
						// Columns already typed String are not scanned; the others see every cell
						// in the window through o (with a header) or a (keyed by column name).
						for (int num4 = num; num4 < num2; num4++)
						{
							flag = this.O;
							if (flag)
							{
								lvVar.o(rows[num4].dO("excel:_", num3), culture);
							}
							else
							{
								lvVar.a(rows[num4].dO("excel:" + lvVar.j().ToLower(), 0));
							}
						}
					}
				}
			}
		}

		private void WriteKeyColumn()
		{
			// The key column is written first; CSA reads its OTHER:HEADERINDEX and
			// other:lastColumn back through u.q(0).
			string text = this.G("Id", this.usedNames, false);
			this.csx.uS("ColumnName", text);
			this.csx.uS("TableName", this.e.KJ("TableName"));
			this.csx.uS("IsKey", "true");
			this.csx.uS("DataTypeName", "string");
			this.csx.uS("IsReadOnly", "true");
			this.csx.uS("Description", "The primary key of the table.");
			bool flag = this.ctj && this.s != null;
			if (flag)
			{
				this.csx.uS("OTHER:HEADERINDEX", string.Empty + this.s.k());
			}
			else
			{
				this.csx.uS("OTHER:HEADERINDEX", string.Empty + this.d);
			}
			this.csx.uS("other:columncount", string.Empty + this.columnCount);
			this.csx.uS("other:rowcount", string.Empty + this.rowCount);
			this.csx.uS("other:maxrow", string.Empty + this.ctf);
			this.csx.uS("other:lastColumn", this.ctg);
			this.csx.wp();
		}

		private void WriteColumns(bool useSimpleNames, dKv columns)
		{
			this.WriteKeyColumn();
			for (int num = 0; num < columns.a(); num++)
			{
				// When ctj is set without a header and s is present, columns whose 1-based
				// position lies before s.c() are left out.
				bool flag = !this.ctj || this.O || this.s == null || num + 1 >= this.s.c();
				if (flag)
				{
					string text = "";
					object obj = columns.v(num);
					string value;
					string text2;
					if (obj is lv)
					{
						text2 = this.G(((lv)obj).j(), this.usedNames, useSimpleNames);
						value = ((lv)obj).G();
					}
					else
					{
						text2 = this.G(((CSd.Xj)obj).X(), this.usedNames, useSimpleNames);
						value = ((CSd.Xj)obj).W();
						text = ((CSd.Xj)obj).P();
					}
					// Columns named "_" produce no metadata row.
					bool flag2 = lQ.xj(text2, "_");
					if (!flag2)
					{
						this.csx.uS("ColumnName", text2);
						this.csx.uS("TableName", this.e.KJ("TableName"));
						this.csx.uS("IsKey", "false");
						// FormattedValue outside RowScan, or the None mode, forces the type to
						// string. Otherwise unknown becomes string and currency becomes decimal,
						// while other:CalculatedDataType keeps the computed type.
						flag2 = (lQ.xj(this.cti, "FormattedValue") && !lQ.xj(this.l, "RowScan")) || lQ.xj(this.l, "None");
						if (flag2)
						{
							this.csx.uS("DataTypeName", "string");
						}
						else
						{
							flag2 = dKQ.T(value, "unknown");
							if (flag2)
							{
								this.csx.uS("DataTypeName", "string");
							}
							else
							{
								flag2 = dKQ.T(value, "currency");
								if (flag2)
								{
									this.csx.uS("DataTypeName", "decimal");
								}
								else
								{
									this.csx.uS("DataTypeName", value);
								}
							}
						}
						this.csx.uS("other:CalculatedDataType", value);
						this.WriteColumnIndex(num);
						this.WriteColumnFormat(this.l, text);
						this.csx.uS("IsReadOnly", "false");
						this.csx.uS("Description", "This field is dynamic and maps to the corresponding spreadsheet column.");
						this.csx.wp();
					}
				}
			}
		}

		private void WriteColumnIndex(int index)
		{
			bool flag = this.ctj;
			if (flag)
			{
				flag = this.O;
				if (flag)
				{
					this.csx.uS("other:ColumnIndex", string.Empty + index);
				}
				else
				{
					flag = this.s == null;
					if (flag)
					{
						this.csx.uS("other:ColumnIndex", string.Empty + index);
					}
					else
					{
						// With ctj set, no header and s.c() of 3, index 4 is written as 2.
						this.csx.uS("other:ColumnIndex", string.Empty + (index - this.s.c() + 1));
					}
				}
			}
			else
			{
				flag = lQ.xj("RowScan", this.l);
				if (flag)
				{
					flag = !this.O;
					if (flag)
					{
						// RowScan without a header stores the index one lower, so index 5 is
						// written as 4.
						this.csx.uS("other:ColumnIndex", string.Empty + (index - 1));
					}
					else
					{
						this.csx.uS("other:ColumnIndex", string.Empty + index);
					}
				}
				else
				{
					this.csx.uS("other:ColumnIndex", string.Empty + index);
				}
			}
		}

		private void WriteColumnFormat(string mode, string format)
		{
			bool flag = lQ.xj("ColumnFormat", mode);
			if (flag)
			{
				// Only ColumnFormat records the real cell format; every other mode writes "@".
				this.csx.uS("OTHER:COLUMNFORMAT", format);
			}
			else
			{
				this.csx.uS("OTHER:COLUMNFORMAT", "@");
			}
		}
		#endregion

		#region Implementation of CSd
		public string Ql() 
		{
			string strSOCDescr = "";
			return strSOCDescr;
		}
		#endregion
	}
}
