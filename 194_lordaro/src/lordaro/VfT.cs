/*
 * Builds the column schema of a worksheet-backed table. It resolves the sheet and workbook ids
 * from the table definition, reads the worksheet's used range for its bounds, and then fetches a
 * sample of cells whose layout depends on the mode in i ("ColumnFormat", "None" or "RowScan"). One
 * of the Add*Columns helpers turns the fetched records into Qo or Sp column descriptors in a VgT.
 * AddColumns then emits one Id row followed by one row per column through dyr. dyw, dyy, dyz and
 * the sheet bounds are shared fields that wn and GetUsedRangeLastColumn set before the helpers
 * read them, so the steps in wn must keep their order.
 */
using System;

using lordaro;

namespace lordaro
{
	internal class VfT : VfU, mH
	{
		private string baseSchemaName;

		public void wn(VAz b)
		{
			base.U(b);
            e();
			// dyy counts rows stepped over above the header by SkipEmptyRows and LocateHeaderRow;
			// it is reset so each call starts its offset at zero.
			dyy = 0;
			mH dataExtractor;
			VgT columns = new VgT();
			AVT table = Jf.N((RA)G, b.cE("CatalogName"), b.cE("SchemaName"), this.K, true, false);
            this.d(table);
			this.baseSchemaName = table.j();
			string sheetId = table.yH("other:sheetid");
			string workbookId = table.yH("other:workbookid");
			// No worksheet URL can be built without a workbook id, so the call fails with a 500
			// error that names the table in K.
			if (dN.mo(workbookId))
			{
				throw VpI.t("500", "A worksheet could not be found that matches the definition of the define table [{0}]", this.K);
			}
			string worksheetsUrl = this.M(table.yH("other:driveid")) + "/items/" + workbookId + "/workbook/worksheets/";
            bool useSimpleNames = dN.Me(G.BB("UseSimpleNames"), false);
			string culture = y.of("culture");
			// dyw, read from the Header option, decides whether the helpers below take names from
			// a header row or from the records' excel: keys.
			this.dyw = dN.Me(y.of("Header"), true);
			int startRow = 0;
			int rowScanDepth = 0;
			// ColumnFormat and None request four repeat elements per row, in the order text,
			// numberFormat, valueTypes, formulas; the last BR argument is that element's slot.
			// startRow is 100 with a header and 1 without, and it becomes either the end row of
			// the A1 range or the maxrow value.
			if (dN.Md("ColumnFormat", this.i) || dN.Md("None", this.i))
			{
				y.BR("repeatelementxpath", "/json/text[i]", 0);
				y.BR("repeatelementxpath", "/json/numberFormat[i]", 1);
				y.BR("repeatelementxpath", "/json/valueTypes[i]", 2);
				y.BR("repeatelementxpath", "/json/formulas[i]", 3);
				if (dyw)
				{
					startRow = 100;
				}
				else
				{
					startRow = 1;
				}
			}
			else
			{
				// RowScan requests values first instead of text. A positive RowScanDepth sets how
				// many rows are sampled; with depth zero, startRow stays 0.
				if (dN.Md("RowScan", this.i))
				{
					rowScanDepth = dN.Mr(y.of("RowScanDepth"), 0);
					y.BR("repeatelementxpath", "/json/values[i]", 0);
					y.BR("repeatelementxpath", "/json/numberFormat[i]", 1);
					y.BR("repeatelementxpath", "/json/text[i]", 2);
					y.BR("repeatelementxpath", "/json/formulas[i]", 3);
					if (rowScanDepth > 0)
					{
						startRow = rowScanDepth;
					}
				}
			}
			// Each elementpath#/elementname# pair maps a JSON field onto an rss: name, which
			// ReadSheetDimensions reads back as rss:colcount, rss:rowcount and rss:rowindex.
			y.JT("elementpath#", "json/columnCount");
			y.JT("elementname#", "rss:colcount");
			y.JT("elementpath#", "json/rowCount");
			y.JT("elementname#", "rss:rowcount");
			y.JT("elementpath#", "json/rowIndex");
			y.JT("elementname#", "rss:rowindex");
			y.JT("useIndexParentNodes", "true");
			y.JT("requesttype", "GET");
			y.JT("pushprefix", "excel");
			y.JT("pushRepeatElementName", "true");
			this.Q(y, table);
			// When the used range comes back, this call also sets g, dza, firstColumn and dyz. It
			// therefore has to run before the range, startrownumber and metadata values below are
			// built.
			string lastColumn = this.GetUsedRangeLastColumn(worksheetsUrl, sheetId);
			if (dyw)
			{
				// With a header the sample range goes straight into the URL and Vpe reads it. For
				// example, lastColumn "F" with startRow 100 gives Range(address='A1:F100').
				string useRange = "";
				if (rowScanDepth > 0 && dN.Md("RowScan", this.i))
				{
					if (this.A == null)
					{
						useRange = useRange + "Range(address='A1:" + lastColumn + rowScanDepth + "')";
					}
					else
					{
						// An explicit range A gets A.r(A.N() + rowScanDepth) before its text from
						// A.d() is used.
						this.A.r(this.A.N() + rowScanDepth);
						useRange = useRange + this.A.d();
					}
				}
				else
				{
					if (this.dzd && this.A != null)
					{
						useRange = useRange + this.A.d();
					}
					else
					{
						useRange = useRange + "Range(address='A1:" + lastColumn + startRow + "')";
					}
				}
				string url = worksheetsUrl + sheetId + "/" + useRange;
				y.JT("url", url);
				dataExtractor = new Vpe();
			}
			else
			{
				// Without a header the range or row limit goes into separate request values, and
				// VpO does the reading.
				if (this.A == null)
				{
					y.JT("maxrow", dN.mE(startRow));
				}
				else
				{
					if (this.dzd)
					{
						// A.N and A.x receive dyz and 0 only while A.Y() is read, then get back
						// the values A.N() and A.W() returned before. This leaves A as it was for
						// GetColumnLetter, AddColumns and SetColumnIndex.
						int oldStart = this.A.N();
						int oldRowCount = this.A.W();
						this.A.N(this.dyz);
						this.A.x(0);
						y.JT("range", this.A.Y());
						this.A.N(oldStart);
						this.A.x(oldRowCount);
					}
					else
					{
						if ((rowScanDepth > 0 && dN.Md("RowScan", this.i)) || dN.Md("ColumnFormat", this.i))
						{
							y.JT("range", this.A.Y());
						}
					}
				}
				y.JT("url", worksheetsUrl);
				// RowScan leaves other:startrownumber unset; the other modes pass dyz as taken
				// from the used range.
				if (!dN.Md("RowScan", this.i))
				{
					y.JT("other:startrownumber", "" + this.dyz);
				}
				y.JT("lastColumn", lastColumn);
				y.JT("isListColumns", "true");
				y.JT("sheetname", sheetId);
				dataExtractor = new VpO();
			}
			// Every mode reads its records through this one call, and only the helper that turns
			// them into columns differs. A mode other than the three named leaves columns empty,
			// so only the Id column is emitted.
			VId[] data = dyr.Jm(dataExtractor, y);
			if (dN.Md("ColumnFormat", this.i))
			{
				this.AddFormattedColumns(data, columns);
			}
			else
			{
				if (dN.Md("RowScan", this.i))
				{
					AKV<string, int> fieldNameIndexMap = this.MapRepeatElements(data);
					// dataRowOffset is the distance from the section named by t(dzc) to the
					// formulas section, so data[row + dataRowOffset] is the formula record for
					// data[row]. Example: 400 records put formulas at 300, so a section starting
					// at 0 gives an offset of 300.
					int dataRowOffset = fieldNameIndexMap.d("formulas") - fieldNameIndexMap.d(VfU.t(this.dzc));
					if (this.dyw)
					{
						this.AddHeaderColumns(data, columns, fieldNameIndexMap);
					}
					else
					{
						this.AddLetterColumns(data, columns, fieldNameIndexMap);
					}
					this.DetectRowScanTypes(culture, this.i, rowScanDepth, data, columns, dataRowOffset);
				}
				else
				{
					if (dN.Md("None", this.i))
					{
						this.AddTextColumns(data, columns);
					}
				}
			}
			AddColumns(useSimpleNames, columns);
		}

		/// <summary>
		/// Returns the last column of the worksheet's usedRange address, or "C" when no record
		/// comes back. In that case g, dza, firstColumn and dyz keep their previous values.
		/// </summary>
		private string GetUsedRangeLastColumn(string url, string sheet)
		{
			VId request = dyr.VX();
			dN.nZ(y, request, false);
			request.JT("url", url + sheet + "/usedRange/address");
			request.BR("repeatelementxpath", "/json", 0);
			VId[] useRangeRecords = dyr.Jm(new Vpe(), request);
			string dataRange;
			bool noRecords = !(useRangeRecords != null && useRangeRecords.Length != 0);
			if (noRecords)
			{
				dataRange = "C";
			}
			else
			{
				string address = useRangeRecords[0].of("excel:value");
				// Only the last element that dN.Ue returns for the "!" separator is parsed as the
				// range address.
				string[] parts = dN.Ue(address, "!");
				string rangeAddress = parts[parts.Length - 1];
				VpT usedRange = new VpT(rangeAddress);
				// g becomes the used range's U() when positive, else 100; AddIdColumn publishes it
				// as other:maxrow.
				if (usedRange.U() > 0)
				{
					base.g = usedRange.U();
				}
				else
				{
                    base.g = 100;
				}
				if (usedRange.g() != null)
				{
					dza = usedRange.g();
				}
				else
				{
                    dza = "C";
				}
				this.firstColumn = usedRange.W();
				// With a header, dyz sits one row after usedRange.N(). AddIdColumn writes dyz as
				// other:headerindex, which VfO reads back.
				if (dyw)
				{
					this.dyz = usedRange.N() + 1;
				}
				else
				{
					this.dyz = usedRange.N();
				}
				dataRange = dza;
			}
			string range = dataRange;
			return range;
		}

		/// <summary>
		/// Builds string columns for None mode. With a header, names come from the header row's
		/// excel:_ cells, and a cell that dN.mo accepts is named by GetColumnLetter(index). Without
		/// a header, the first record's excel:* keys are sorted with ColumnNameComparer,
		/// upper-cased, and stripped of their six-character "EXCEL:" prefix, and the "_" key is
		/// dropped.
		/// </summary>
		private void AddTextColumns(VId[] data, VgT columns)
		{
			ReadSheetDimensions(data);
			if (dyw)
			{
				this.LocateHeaderRow(data, this.MapRepeatElements(data));
				int columnCount = data[this.headerRowIndex].oL("excel:_");
				for (int index = 0; index < columnCount; index++)
				{
					string name = data[this.headerRowIndex].Ju("excel:_", index);
					if (dN.mo(name))
					{
						name = GetColumnLetter(index);
					}
					columns.Add(new VfU.Qo(name, "string", "text"));
				}
			}
			else
			{
				int i = 0;
				string[] refs = data[i].on("excel:*");
				dN.TT(refs, new ColumnNameComparer());
				foreach (string reference in refs)
				{
					string name = reference.ToUpper().Substring(6);
					if ("_".Equals(name))
					{
						continue;
					}
					columns.Add(new VfU.Qo(name, "string", "text"));
				}
			}
		}

		/// <summary>
		/// Builds typed columns for ColumnFormat mode. With a header, the valueTypes, formulas and
		/// numberFormat sections are each read at offset dyy from their start, so all four sections
		/// describe the same sheet row as the header.
		/// </summary>
		private void AddFormattedColumns(VId[] data, VgT columns)
		{
			ReadSheetDimensions(data);
			AKV<string, int> fieldNameIndexMap;
			int columnCount;
			if (dyw)
			{
				fieldNameIndexMap = this.MapRepeatElements(data);
				this.LocateHeaderRow(data, fieldNameIndexMap);
				columnCount = data[this.headerRowIndex].oL("excel:_");
				string[] names = new string[columnCount];
				string[] numberFormats = new string[columnCount];
				string[] valueTypes = new string[columnCount];
				string[] formulas = new string[columnCount];
				for (int index = 0; index < columnCount; index++)
				{
					string name = data[this.headerRowIndex].Ju("excel:_", index);
					if (dN.mo(name))
					{
						if (dzd)
						{
							name = GetColumnLetter(index + firstColumn);
						}
						else
						{
							name = GetColumnLetter(index);
						}
					}
					names[index] = name;
					valueTypes[index] = data[fieldNameIndexMap.d("valueTypes") + this.dyy].Ju("excel:_", index);
					formulas[index] = data[fieldNameIndexMap.d("formulas") + this.dyy].Ju("excel:_", index);
					numberFormats[index] = data[fieldNameIndexMap.d("numberFormat") + this.dyy].Ju("excel:_", index);
				}
				for (int index = 0; index < names.Length; index++)
				{
					string numberFormat = numberFormats[index];
					string valueType = valueTypes[index];
					string name = names[index];
					// Columns before index firstColumn − 1 are fixed to the "@" format;
					// firstColumn 3, for example, forces indices 0 and 1.
					if (index < this.firstColumn - 1)
					{
						columns.Add(new VfU.Qo(name, VfS.C("@"), "@"));
						continue;
					}
					string type;
					// A formula cell makes the type VfS.C("@") when dyx is set. Otherwise a
					// "General" format picks decimal, boolean or string from the cell's value
					// type, and any other format goes through VfS.C.
					if (formulas[index].StartsWith("=") && this.dyx)
					{
						type = VfS.C("@");
					}
					else
					{
						if (dN.Md(numberFormat, "General"))
						{
							if (dN.Md(valueType, "Double"))
							{
								type = "decimal";
							}
							else if (dN.Md(valueType, "Boolean"))
							{
								type = "boolean";
							}
							else
							{
								type = "string";
							}
						}
						else
						{
							type = VfS.C(numberFormat);
						}
					}
					columns.Add(new VfU.Qo(name, type, numberFormat));
				}
			}
			else
			{
				// Without a header, records are read by fixed position. Keys and the "=" test come
				// from record 2, the "String" test from record 3, and the format from record 0.
				// Each lookup key is rebuilt from VpT.Y(index), so index must stay the position in
				// the sorted key list.
				int rowIndex = 2;
				int colname = 0;
				int numval = 3;
				string[] refs = data[rowIndex].on("excel:*");
				dN.TT(refs, new ColumnNameComparer());
				for (int index = 0; index < refs.Length; index++)
				{
					string reference = refs[index];
					string name = reference.ToUpper().Substring(6);
					if ("_".Equals(name))
					{
						continue;
					}
					if (index < this.firstColumn - 1)
					{
						columns.Add(new VfU.Qo(name, VfS.C("@"), "@"));
						continue;
					}
					string key = "excel:" + VpT.Y(index).ToLower();
					string type;
					if (dN.LA(data[rowIndex].of(key), "=", true) && this.dyx)
					{
						type = "string";
					}
					else
					{
						if (dN.Md(data[numval].of(key), "String"))
						{
							type = "@";
						}
						else
						{
							type = VfS.C(data[colname].of(key));
						}
					}
					columns.Add(new VfU.Qo(name, type, data[colname].of(key)));
				}
			}
		}

		/// <summary>
		/// Splits data into four equal quarters, one per requested repeat element, and maps each
		/// quarter's first repeatElementName to that quarter's start index. Example: 400 records
		/// map to 0, 100, 200 and 300. Integer division drops any remainder, and data must hold at
		/// least one record.
		/// </summary>
		private AKV<string, int> MapRepeatElements(VId[] data)
		{
			int i = 0;
			int valuesIndex = data.Length / 4;
			int numberFormatIndex = valuesIndex * 2;
			int formulasIndex = valuesIndex * 3;
			string valuesIndexName = data[i].of("json:repeatElementName");
			string textIndexName = data[valuesIndex].of("json:repeatElementName");
			string numberFormatIndexName = data[numberFormatIndex].of("json:repeatElementName");
			string formulasIndexName = data[formulasIndex].of("json:repeatElementName");
			AKV<string, int> fieldNameIndexMap = new AKV<string, int>();
			fieldNameIndexMap.g(valuesIndexName, i);
			fieldNameIndexMap.g(textIndexName, valuesIndex);
			fieldNameIndexMap.g(numberFormatIndexName, numberFormatIndex);
			fieldNameIndexMap.g(formulasIndexName, formulasIndex);
			return fieldNameIndexMap;
		}

		/// <summary>
		/// Builds RowScan columns from a header row. headerRowIndex moves to the start of the
		/// section named by t(dzc), then past records for which C is true, stopping at the last
		/// record. Names are trimmed and passed through dN.mc. Any row up to the end of the first
		/// quarter that is wider than the header adds columns named by GetColumnLetter; a 3-cell
		/// header and a 5-cell row, for example, add indices 3 and 4.
		/// </summary>
		private void AddHeaderColumns(VId[] data, VgT columns, AKV<string, int> fieldNameIndexMap)
		{
			ReadSheetDimensions(data);
			this.headerRowIndex += fieldNameIndexMap.d(VfU.t(this.dzc));
			while (this.headerRowIndex < data.Length - 1 && C(data[this.headerRowIndex]))
			{
				this.headerRowIndex++;
			}
			int formatColumnCount = data[this.headerRowIndex].oL("excel:_");
			int maxColumnCount = formatColumnCount;
			for (int index = 0; index < formatColumnCount; index++)
			{
				string name = data[this.headerRowIndex].Ju("excel:_", index).Trim();
				if (dN.mo(name))
				{
					name = GetColumnLetter(index);
				}
				AddColumn(columns, dN.mc(name));
			}
			for (int index = this.headerRowIndex; index < data.Length / 4; index++)
			{
				if (data[index].oL("excel:_") > maxColumnCount)
				{
					maxColumnCount = data[index].oL("excel:_");
				}
			}
			for (int index = formatColumnCount; index < maxColumnCount; index++)
			{
				AddColumn(columns, GetColumnLetter(index));
			}
		}

		/// <summary>
		/// Without a header, collects the sorted excel:* keys of every record in the first quarter.
		/// AddColumn drops names already present, so the result is the union of keys over those
		/// rows. headerRowIndex still gets the section offset because DetectRowScanTypes starts
		/// sampling from it.
		/// </summary>
		private void AddLetterColumns(VId[] data, VgT columns, AKV<string, int> fieldNameIndexMap)
		{
			ReadSheetDimensions(data);
			this.headerRowIndex += fieldNameIndexMap.d(VfU.t(this.dzc));
			for (int i = 0; i < data.Length / 4; i++)
			{
				string[] names = data[i].on("excel:*");
				dN.TT(names, new ColumnNameComparer());
				foreach (string reference in names)
				{
					string name = reference.ToUpper().Substring(6);
					AddColumn(columns, name);
				}
			}
		}

		/// <summary>
		/// Starts at the text section and steps past leading records through SkipEmptyRows. If the
		/// header row is itself followed by a text record, dyy grows by one more and SkipEmptyRows
		/// runs again, adding only to dyy; headerRowIndex keeps the earlier position.
		/// </summary>
		private void LocateHeaderRow(VId[] data, AKV<string, int> fieldNameIndexMap)
		{
			int limit = data.Length;
			this.headerRowIndex = fieldNameIndexMap.d("text");
			this.headerRowIndex = SkipEmptyRows(data, this.headerRowIndex, limit);
			if (this.dyw && this.IsFollowedByTextRow(data, this.headerRowIndex, limit))
			{
				dyy++;
				SkipEmptyRows(data, this.headerRowIndex + 1, limit);
			}
		}

		/// <summary>
		/// Advances while C accepts the current record and the next record is still a text record,
		/// which keeps the walk inside the text section. Each step adds one to dyy, and
		/// AddFormattedColumns later uses dyy to reach the same row in the other sections.
		/// </summary>
		private int SkipEmptyRows(VId[] data, int index, int limit)
		{
			while (C(data[index]) && this.IsFollowedByTextRow(data, index, limit))
			{
				dyy++;
				++index;
			}
			int result = index;
			return result;
		}

		private bool IsFollowedByTextRow(VId[] data, int index, int limit)
		{
			int next = index + 1;
			bool result = next < limit && dN.Md(data[next].of("json:repeatelementname"), "text");
			return result;
		}

		/// <summary>
		/// Reads the sheet size once from the first record, with -1 marking a value not yet read.
		/// The row count is rowcount plus rowindex, so 10 rows from index 2 give 12. A
		/// single-record 1×1 sheet whose excel:a passes dN.mo is rejected.
		/// </summary>
		private void ReadSheetDimensions(VId[] data)
		{
			if (this.sheetColumnCount < 0)
			{
				this.sheetColumnCount = dN.mR(data[0].of("rss:colcount"));
			}
			if (this.sheetRowCount < 0)
			{
				this.sheetRowCount = dN.mR(data[0].of("rss:rowcount")) + dN.mR(data[0].of("rss:rowindex"));
			}
			if (data.Length == 1 && this.sheetColumnCount == 1 && this.sheetRowCount == 1 && dN.mo(data[0].of("excel:a")))
			{
				throw VpI.t("500", "No columns exist on this worksheet.");
			}
		}

		/// <summary>
		/// With a header every name is added, duplicates included; without one, a column that
		/// Contains already finds is skipped.
		/// </summary>
		private void AddColumn(VgT columns, string name)
		{
			Sp column = new Sp(name);
			if (!(columns.Contains(column) && !this.dyw))
			{
				columns.Add(column);
			}
		}

		/// <summary>
		/// Shifts the index by A.W() − 1 when a range A is set and dzd is false, so with A.W() = 3,
		/// index 0 becomes VpT.s(2).
		/// </summary>
		private string GetColumnLetter(int i)
		{
			int index = 0;
			if (!(this.A == null || dzd))
			{
				index = this.A.W() - 1;
			}
			string result = VpT.s(i + index);
			return result;
		}

		/// <summary>
		/// Refines the type of each column not already "String" by feeding the Sp column every
		/// sampled cell, through p with the culture under a header or through g without one. Rows
		/// run from the one after the header (or from the header index without one) for a quarter
		/// of the records, capped at data.Length.
		/// </summary>
		private void DetectRowScanTypes(string culture, string valueRepetition, int rowScanDepth, VId[] data, VgT columns, int dataRangeOffset)
		{
			if (rowScanDepth > 0 && VSV.a(valueRepetition, "RowScan"))
			{
				int firstRow = dyw ? this.headerRowIndex + 1 : this.headerRowIndex;
				int lastRow = firstRow + data.Length / 4 - 1;
				if (lastRow > data.Length)
				{
					lastRow = data.Length;
				}
				for (int index = 0; index < columns.Y(); index++)
				{
					Sp column = (Sp)columns.v(index);
					string dataType = column.s();
					if (dN.Md(dataType, "String"))
					{
						continue;
					}
					for (int row = firstRow; row < lastRow; row++)
					{
						// With dyx set and a positive offset, a row whose matching formula starts
						// with "=" marks the column string, and that row's value is not fed in.
						if (this.dyx && dataRangeOffset > 0)
						{
							if (dN.LA(data[row + dataRangeOffset].Ju(dyw ? "excel:_" : "excel:" + column.g().ToLower(), dyw ? index : 0), "=", true))
							{
								column.M("string");
								continue;
							}
						}
						if (dyw)
						{
							column.p(data[row].Ju("excel:_", index), culture);
						}
						else
						{
							column.g(data[row].Ju("excel:" + column.g().ToLower(), 0));
						}
					}
				}
			}
		}

		/// <summary>
		/// Emits the key column first, with table-level metadata: the header index (A.N() under dzd
		/// with a range, dyz otherwise), the sheet column and row counts, g as maxrow, and dza as
		/// lastColumn. VfO reads other:headerindex and other:lastColumn back. Its name goes through
		/// t with usedNames, like the later columns.
		/// </summary>
		private void AddIdColumn()
		{
			string name = this.t("Id", this.usedNames, false);
			this.dyr.Jf("ColumnName", name);
			this.dyr.Jf("TableName", y.of("TableName"));
			this.dyr.Jf("BaseSchemaName", this.baseSchemaName);
			this.dyr.Jf("IsKey", "true");
			this.dyr.Jf("DataTypeName", "int");
			this.dyr.Jf("IsReadOnly", "true");
			this.dyr.Jf("Description", "The primary key of the table.");
			if (dzd && this.A != null)
			{
				this.dyr.Jf("other:headerindex", "" + this.A.N());
			}
			else
			{
				this.dyr.Jf("other:headerindex", "" + this.dyz);
			}
			this.dyr.Jf("other:columncount", "" + this.sheetColumnCount);
			this.dyr.Jf("other:rowcount", "" + this.sheetRowCount);
			this.dyr.Jf("other:maxrow", "" + base.g);
			this.dyr.Jf("other:lastColumn", this.dza);
			this.dyr.Vw();
		}

		private void AddColumns(bool useSimpleNames, VgT columns)
		{
			this.AddIdColumn();
			for (int index = 0; index < columns.Y(); index++)
			{
				// Under dzd with no header, columns before A.W() − 1 are skipped; A.W() = 3, for
				// example, drops indices 0 and 1.
				if (dzd && !dyw && this.A != null && (index + 1) < this.A.W())
				{
					continue;
				}
				string dataType;
				string name;
				object column = columns.v(index);
				string format = "";
				if (column is Sp)
				{
					name = this.t(((Sp)column).g(), this.usedNames, useSimpleNames);
					dataType = ((Sp)column).s();
				}
				else
				{
					name = this.t(((VfU.Qo)column).U(), this.usedNames, useSimpleNames);
					dataType = ((VfU.Qo)column).W();
					format = ((VfU.Qo)column).N();
				}
				if (dN.Md(name, "_"))
				{
					continue;
				}
				this.dyr.Jf("ColumnName", name);
				this.dyr.Jf("TableName", this.y.of("TableName"));
				this.dyr.Jf("BaseSchemaName", this.baseSchemaName);
				this.dyr.Jf("IsKey", "false");
				string[] values = new string[] {"FormattedValue", "Formula"};
				// ColumnFormat with dzc among FormattedValue and Formula, and None mode, report
				// string. Otherwise unknown maps to string and currency to decimal, while
				// other:calculateddatatype keeps the detected type.
				if ((dN.LD(values, this.dzc, true) && dN.Md(this.i, "ColumnFormat")) || dN.Md(this.i, "None"))
				{
					this.dyr.Jf("DataTypeName", "string");
				}
				else
				{
					if (VSV.a(dataType, "unknown"))
					{
						this.dyr.Jf("DataTypeName", "string");
					}
					else
					{
						if (VSV.a(dataType, "currency"))
						{
							this.dyr.Jf("DataTypeName", "decimal");
						}
						else
						{
							this.dyr.Jf("DataTypeName", dataType);
						}
					}
				}
				this.dyr.Jf("other:calculateddatatype", dataType);
				this.SetColumnIndex(index);
				this.SetColumnFormat(this.i, format);
				this.dyr.Jf("IsReadOnly", "false");
				this.dyr.Jf("Description", "This field is dynamic and maps to the corresponding spreadsheet column.");
				this.dyr.Vw();
			}
		}

		/// <summary>
		/// index counts the columns list without the Id row. Under dzd, without a header and with a
		/// range, it is shifted by A.W() − 1, so index 2 with A.W() = 3 gives 0. RowScan without a
		/// header subtracts one, and every other case writes index unchanged.
		/// </summary>
		private void SetColumnIndex(int index)
		{
			if (dzd)
			{
				if (dyw)
				{
					this.dyr.Jf("other:ColumnIndex", "" + index);
				}
				else
				{
					if (this.A == null)
					{
						this.dyr.Jf("other:ColumnIndex", "" + index);
					}
					else
					{
						this.dyr.Jf("other:ColumnIndex", "" + (index - this.A.W() + 1));
					}
				}
			}
			else
			{
				if (dN.Md("RowScan", this.i))
				{
					if (dyw)
					{
						this.dyr.Jf("other:ColumnIndex", "" + index);
					}
					else
					{
						this.dyr.Jf("other:ColumnIndex", "" + (index - 1));
					}
				}
				else
				{
					this.dyr.Jf("other:ColumnIndex", "" + index);
				}
			}
		}

		/// <summary>
		/// Only ColumnFormat mode keeps the column's own number format; every other mode writes
		/// "@".
		/// </summary>
		private void SetColumnFormat(string valueFormat, string columnFormat)
		{
			if (dN.Md("ColumnFormat", valueFormat))
			{
				this.dyr.Jf("other:columnformat", columnFormat);
			}
			else
			{
				this.dyr.Jf("other:columnformat", "@");
			}
		}

		public string wm()
		{
			string result = "";
			return result;
		}

		/// <summary>
		/// Passed to t for the Id column and for every data column in AddColumns.
		/// </summary>
		private VgJ usedNames = new VgJ();

		/// <summary>
		/// Record index of the header row in data, moved by LocateHeaderRow, AddHeaderColumns and
		/// AddLetterColumns.
		/// </summary>
		private int headerRowIndex = 0;

		/// <summary>
		/// -1 marks a size not yet read by ReadSheetDimensions.
		/// </summary>
		private int sheetColumnCount = -1;

		private int sheetRowCount = -1;

		/// <summary>
		/// Taken from usedRange.W(); columns below index firstColumn − 1 get the fixed "@" format.
		/// </summary>
		private int firstColumn = 0;
	}

}
