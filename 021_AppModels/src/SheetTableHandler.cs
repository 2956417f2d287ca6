/*
 * Prepares Google Sheets feed requests for table reads and writes and maps the replies back to
 * columns. PrepareRequest fills in the spreadsheet and sheet, then picks an operation name (g) and
 * reply handler (L) from the action K and the Header setting. MapResponseColumns later turns the
 * prefixed reply fields into column values. PrepareRequest must run first, since it stores
 * CurrentRequest and HasHeader, which MapResponseColumns reads. PendingUpdates and CurrencyColumns
 * are filled on first use and kept for the handler's lifetime.
 */
using System;
using System.Globalization;

using MelmeTro;

namespace App.Models
{
	internal class SheetTableHandler : UTZ
	{
		/// <summary>
		/// Reset from the header property at the start of each PrepareRequest, with true as the
		/// fallback passed to Nb.
		/// </summary>
		internal bool HasHeader = true;
		
		/// <summary>
		/// Maps upper-case column names to new values; built once by LoadUpdateValues and reused
		/// afterwards.
		/// </summary>
		internal QueryParameters PendingUpdates;
		
		/// <summary>
		/// Lower-cased names of columns whose calculated data type is currency; built on the first
		/// MapResponseColumns call.
		/// </summary>
		internal UdM<string> CurrencyColumns;
		
		internal UER CurrentRequest;
		
		protected internal override void PrepareRequest(UER request)
		{
			CurrentRequest = request;
			HasHeader = ValidationHelper.Nb(request.EG("header"), true);
			// With no Spreadsheet property, the feed link of the first table returned for the
			// query's Table is used and stored under both Spreadsheet and feedlink.
			var check = !ValidationHelper.dn(request.EG("Spreadsheet"));
			
			if (!check)
			{
				var languageService = (UnU)cgw.Eh("language.service");
				var lookup = cgw.hV();
				var query = languageService.hI("_query");
				lookup.nh("query:table", ValidationHelper.NL(query.EG("Table"), ""));
				lookup.nh("connectionobject", ValidationHelper.NL(request.EG("connectionobject"), ""));
				var tables = ((ULA)cgw).jy(new qb(), lookup);
				var table = tables[0];
				check = !ValidationHelper.dn(table.EG("other:feedlink"));
				
				if (!check)
				{
					throw ErrorFactory.i("Google Exception", "The feedlink for the spreadsheet was null or empty. Specify the spreadsheet you wish to access in the Spreadsheet connection property.", new object[]{});
				}
				
				var feedLink = table.EG("other:feedlink");
				request.nh("Spreadsheet", feedLink);
				request.nh("feedlink", feedLink);
			}
			
			check = ValidationHelper.dn(request.EG("Table"));
			
			if (!check)
			{
				// A Table such as Sheet1#A1:C4 is split at #: the first part names the sheet and
				// the second is a cell range, which only works with Header false.
				var tableParts = ValidationHelper.NG(request.EG("Table"), "#");
				request.nh("sheetname", tableParts[0]);
				check = tableParts.Length < 2;
				
				if (!check)
				{
					check  = !HasHeader;
					
					if (!check)
					{
						throw ErrorFactory.i("Google Exceptions", "Ranges cannot use headers. When specifying a range, set the Header property to false.", new object[]{});
					}
					
					request.nh("range", tableParts[1]);
				}
			}
			
			check = !K.Equals("Get");
			
			if (!check)
			{
				check  = !HasHeader;
				
				if (!check)
				{
					// With headers, an id value targets one row through rowid; otherwise the
					// pseudo columns, including OrderBy, shape the query.
					var rowId = TakeMappedValue(request, "id", true);
					check = ValidationHelper.dn(rowId);
					
					if (!check)
					{
						request.nh("rowid", rowId);
					}
					else
					{
						var context = cgw;
						var input = request;
						var pseudoColumns = new string[4];
						pseudoColumns[0] = "GSheetCriteria";
						pseudoColumns[1] = "MaxResults";
						pseudoColumns[2] = "Start";
						pseudoColumns[3] = "OrderBy";
						PseudoColumnMapper.ApplyPseudoColumns(context, input, pseudoColumns);
					}
					
					check = !ValidationHelper.Nb(request.EG("ShowFormula"), false);
					
					if (!check)
					{
						throw ErrorFactory.i("Google Exception", "Invalid pseudo column: The ShowFormula pseudo column cannot be used when Header is set to True.", new object[]{});
					}
					
					check = ValidationHelper.dn(request.EG("GSheetCriteria"));
					
					if (!check)
					{
						request.nh("query", request.EG("GSheetCriteria"));
					}
					
					g = "googleSheetQuery";
					L = new UTb();
				}
				else
				{
					check = ValidationHelper.dn(request.EG("range"));
					
					if (!check)
					{
						// CellRange normalizes the range to A1 form, and an id narrows it to that
						// row, so A1:C4 with id 7 becomes A7:C7.
						var range = new CellRange(request.EG("range"));
						var rowId = TakeMappedValue(request, "id", true);
						check = ValidationHelper.dn(rowId);
						
						if (!check)
						{
							range.SetStartRow(ValidationHelper.dR(rowId));
							range.SetEndRow(ValidationHelper.dR(rowId));
						}
						
						request.nh("range", range.FormatRange());
					}
					else
					{
						var rowId = TakeMappedValue(request, "id", true);
						check = ValidationHelper.dn(rowId);
						
						if (!check)
						{
							request.nh("minrow", rowId);
							request.nh("maxrow", rowId);
						}
						else
						{
							var context = cgw;
							var input = request;
							var pseudoColumns = new string[3];
							pseudoColumns[0] = "GSheetCriteria";
							pseudoColumns[1] = "MaxResults";
							pseudoColumns[2] = "Start";
							PseudoColumnMapper.ApplyPseudoColumns(context, input, pseudoColumns);
							check = ValidationHelper.dn(request.EG("Start"));
							
							if (!check)
							{
								request.nh("minrow", request.EG("Start"));
							}
							
							check = ValidationHelper.dn(request.EG("MaxResults"));
							
							if (!check)
							{
								check = ValidationHelper.dn(request.EG("Start"));
								
								if (!check)
								{
									// maxrow is the last row to read: Start 11 with MaxResults 5
									// gives 11+5-1 = 15; 100 is the fallback passed to Nf for
									// MaxResults.
									request.nh("maxrow", ValidationHelper.du(ValidationHelper.Nf(request.EG("MaxResults"),100) + ValidationHelper.Nf(request.EG("Start"),0) - 1));
								}
								else
								{
									request.nh("maxrow", request.EG("MaxResults"));
								}
							}
							
							// Without headers only Id may filter rows, so any other criteria text
							// is refused.
							check = ValidationHelper.dn(request.EG("gsheetcriteria"));
							
							if (!check)
							{
								throw ErrorFactory.i("Google Exception", "The WHERE clause only supports Id when Header=False. Remove any additional columns.", new object[]{});
							}
						}
					}
					
					g = "googleSheetGetRange";
					L = new UPP();
				}
			}
			else
			{
				check = !K.Equals("Post");
				
				if (!check)
				{
					check  = !HasHeader;
					
					// Inserting with headers adds a row; without headers the Id picks the target
					// row and the write becomes a multi-cell update.
					if (!check)
					{
						LoadUpdateValues(request);
						g = "googleSheetAddRow";
						L = new UPq();
					}
					else
					{
						var rowId = TakeMappedValue(request, "id", true);
						check = !ValidationHelper.dn(rowId);
						
						if (!check)
						{
							throw ErrorFactory.i("Google Exception", "To add new table rows when Header=False, set Id to the row number you want. Note that if you specify an Id already in use, it will overwrite existing data.", new object[]{});
						}
						
						request.nh("id", rowId);
						ApplyCellUpdates(request);
						g = "googleSheetUpdateMultiCells";
						L = new UTj();
					}
				}
				else
				{
					check = !K.Equals("Merge");
					
					if (!check)
					{
						check  = !HasHeader;
						
						// Updates with headers address the row through the rowlink taken from the
						// mapped id.
						if (!check)
						{
							request.nh("rowlink", TakeMappedValue(request, "id", true));
							LoadUpdateValues(request);
							g = "googleSheetUpdateRow";
							L = new UTn();
						}
						else
						{
							ApplyCellUpdates(request);
							g = "googleSheetUpdateMultiCells";
							L = new UTj();
						}
					}
					else
					{
						check = !K.Equals("Delete");
						
						if (!check)
						{
							// The rowlink is taken from the mapped id before the Header check, so
							// it is removed from the mapped inputs even when the delete is
							// refused.
							request.nh("rowlink", TakeMappedValue(request, "id", true));
							
							check  = !HasHeader;
							
							if (!check)
							{
								g = "googleSheetDeleteRow";
								L = new UPS();
							}
							else
							{
								throw ErrorFactory.i("Google Exceptions", "To add new table rows when Header=False, set Id to the row number you want. Note that if you specify an Id already in use, it will overwrite existing data.", new object[]{});
							}
						}
						else
						{
							throw ErrorFactory.i("Google Exceptions", "Action not supported. You must execute SELECT, UPDATE, INSERT, or DELETE.", new object[]{});
						}
					}
				}
			}
			
		}
		
		/// <summary>
		/// Returns the values of the map:* entries, lower-cased, in place of the entry names.
		/// </summary>
		private string[] GetMappedColumnNames(UER request)
		{
			var mappedNames = request.EI("map:*");
			var index = 0;
			
			while (index < mappedNames.Length)
			{
				var columnName = request.EG(mappedNames[index]).ToLower();
				mappedNames[index] = columnName;
				index++;
			}
			
			string[] result = mappedNames;
			return result;
		}
		
		/// <summary>
		/// Finds the first map:* entry whose lower-cased value equals column, which must therefore
		/// be lower-case, and returns the input named by the entry without its four-character map:
		/// prefix. With remove set, both entries are nulled. Returns null when nothing matches.
		/// </summary>
		private string TakeMappedValue(UER request, string column, bool remove)
		{
			string found = null;
			var mappedNames = request.EI("map:*");
			var index = 0;
			
			while (index < mappedNames.Length)
			{
				var mappedColumn = request.EG(mappedNames[index]).ToLower();
				var check = !mappedColumn.Equals(column);
				
				if (!check)
				{
					found = request.EG(mappedNames[index].Substring(4));
					check = !remove;
					
					if (!check)
					{
						request.nh(mappedNames[index], null);
						request.nh(mappedNames[index].Substring(4), null);
					}
					
					break;
				}
				
				index++;
			}
			
			string result = found;
			return result;
		}
		
		protected internal override void MapResponseColumns(UER response)
		{
			// With headers the row link becomes id; without headers the id comes from the second
			// colon-separated piece of rss:title for range reads, or from row for multi-cell
			// updates.
			bool check = !HasHeader;
			
			if (!check)
			{
				check = ValidationHelper.dn(response.nL("rowlink", 0));
				
				if (!check)
				{
					response.nh("id", response.nL("rowlink", 0));
				}
			}
			else
			{
				check = !StringSplitter.B(g, "googleSheetGetRange");
				
				if (!check)
				{
					check = ValidationHelper.dn(response.EG("rss:title"));
					
					if (!check)
					{
						var titleParts = ValidationHelper.NG(response.EG("rss:title"), ":");
						response.nh("id", titleParts[1]);
					}
				}
				else
				{
					check = !StringSplitter.B(g, "googleSheetUpdateMultiCells");
					
					if (!check)
					{
						check = ValidationHelper.dn(response.EG("row"));
						
						if (!check)
						{
							response.nh("id", response.EG("row"));
						}
					}
				}
			}
			
			check = !(CurrencyColumns == null);
			
			// The currency column list is read from the table's schema only once and reused for
			// later replies.
			if (!check)
			{
				CurrencyColumns = new UdM<string>();
				var lookup = cgw.hV();
				lookup.nh("query:table", CurrentRequest.EG("Table"));
				lookup.nh("connectionobject", CurrentRequest.EG("connectionobject"));
				var columns = ((ULA)cgw).jy(new qb(), lookup);
				var columnList = columns;
				for (int i = 0; i < columnList.Length; i++)
				{
					var column = columnList[i];
					var columnName = column.EG("columnName");
					var dataType = ValidationHelper.NL(column.EG("other:CalculatedDataType"), "");
					
					var isCurrency = StringSplitter.B(dataType, "currency");
					
					if (isCurrency)
					{
						CurrencyColumns.Add(columnName.ToLower());
					}
				}
			}
			
			// Header reads deliver fields with gsx:, others with ggl:; the prefix is removed to
			// get the column name, and the id field goes to _id so it does not overwrite the id
			// set above.
			var prefix = HasHeader ? "gsx:" : "ggl:";
			var fields = response.EI(prefix + "*");
			var typeDetection = CurrentRequest.EG("TypeDetectionScheme");
			var fieldNames = fields;
			for (int j = 0; j < fieldNames.Length; j++)
			{
				var field = fieldNames[j];
				var columnName = StringSplitter.e(field, prefix.Length, field.Length);
				check = StringSplitter.B(field, prefix + "id");
				
				if (check)
				{
					columnName = "_id";
				}
				
				string value = null;
				// When Eb() is true the value is read by the field's position rather than its
				// name.
				check = response.Eb();
				
				if (check)
				{
					var position = response.Eq(field);
					value = response.EG(position);
				}
				else
				{
					value = response.EG(field);
				}
				
				// Currency symbols are stripped only under the RowScan scheme and only for
				// currency columns.
				check = StringSplitter.B(typeDetection, "RowScan") && CurrencyColumns.Contains(columnName);
				
				if (check)
				{
					response.nh(columnName, StripCurrencySymbols(value));
				}
				else
				{
					response.nh(columnName, value);
				}
			}
			
		}
		
		/// <summary>
		/// Drops every character in the Unicode CurrencySymbol category, so "$1,234.50" becomes
		/// "1,234.50"; other characters stay in order.
		/// </summary>
		protected internal string StripCurrencySymbols(string value)
		{
			var result = "";
			var index = 0;
			
			while (index < value.Length)
			{
				var character = value[index];
				var isCurrency = Char.GetUnicodeCategory(character) == UnicodeCategory.CurrencySymbol;
				
				if (!isCurrency)
				{
					result = result + character;
				}
				
				index++;
			}
			
			string stripped = result;
			return stripped;
		}
		
		protected internal void LoadUpdateValues(UER request)
		{
			// Only the first call loads values; later calls keep the earlier PendingUpdates, even
			// if the _update item has changed.
			bool check = !(PendingUpdates == null);
			
			if (!check)
			{
				PendingUpdates = new QueryParameters();
				var lookup = cgw.hV();
				lookup.nh("query:table", request.EG("Table"));
				lookup.nh("connectionobject", request.EG("connectionobject"));
				var columns = ((ULA)cgw).jy(new qb(), lookup);
				var languageService = (UnU)cgw.Eh("language.service");
				var updates = languageService.hI("_update");
				var columnList = columns;
				for (int i = 0; i < columnList.Length; i++)
				{
					var column = columnList[i];
					var columnName = column.EG("columnName");
					// Columns with no _update value, and the id column, are skipped.
					check = updates.EG(columnName) == null || StringSplitter.B(columnName, "id");
					
					if (!check)
					{
						PendingUpdates.Q(columnName.ToUpper(), updates.EG(columnName));
					}
				}
			}
			
		}
		
		protected internal void ApplyCellUpdates(UER request)
		{
			var columnNames = GetMappedColumnNames(request);
			LoadUpdateValues(request);
			var index = 0;
			
			while (index < columnNames.Length)
			{
				var languageService = (UnU)cgw.Eh("language.service");
				var whereValues = languageService.hI("_where");
				var updateValues = languageService.hI("_update");
				// Only mapped columns that have a pending update are written; the row comes from
				// the WHERE id first, then from the update id.
				var check = PendingUpdates.ContainsKey(columnNames[index].ToUpper());
				
				if (check)
				{
					var columnName = columnNames[index].ToUpper();
					check = ValidationHelper.dn(whereValues.EG("id"));
					
					if (!check)
					{
						request.nh("row#", whereValues.EG("id"));
					}
					else
					{
						check = ValidationHelper.dn(updateValues.EG("id"));
						
						if (!check)
						{
							request.nh("row#", updateValues.EG("id"));
						}
					}
					
					// The column name is read as a letter name and made one-based: column C gives
					// index 2, so col# is 3.
					var columnNumber = CellRange.ColumnNameToIndex(columnName) + 1;
					request.nh("col#", ValidationHelper.du(columnNumber));
					request.nh("value#", (string)PendingUpdates.t(columnName));
				}
				
				index++;
			}
			
			// id is cleared once all cells are set, including the row id that a Post without
			// headers stored before calling this.
			request.nh("id", "");
		}
	}
}
