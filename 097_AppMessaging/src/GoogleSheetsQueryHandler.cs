/*
 * Routes one table action to a Google Sheets operation, choosing by action and by the Header
 * setting, then reshapes the result attributes. ConfigureRequest fills in a missing spreadsheet
 * and splits the "sheet#range" form of Table. It then picks commandName and proxy: a row query or
 * a cell range for Get, add-row or cell updates for Post, row update or cell updates for Merge,
 * and row delete for Delete. It also stores hasHeader and requestAttributes, which ProcessResponse
 * reads, so it must run first on the same instance. ProcessResponse turns row markers into id,
 * loads the currency columns once, and copies prefixed result attributes to plain names.
 * updateValues is built once from the _update object and is shared by ApplyNewIds and
 * BuildCellUpdates.
 */
using System;

namespace App.Messaging {
	internal class GoogleSheetsQueryHandler : RequestHandlerBase {
		#region Execute commands

		/// <summary>
		/// Holds the lower-case names of the columns detected as currency.
		/// </summary>
		internal ResultList<string> currencyColumns;
		/// <summary>
		/// Holds the parameter names and their value assocations.
		/// </summary>
		internal QueryParameters updateValues;
		/// <summary>
		/// Holds a reference to the request attributes.
		/// This is used when processing the response to look up the table, the connection and the type detection scheme.
		/// </summary>
		internal AttributeBag requestAttributes;
		/// <summary>
		/// Starts as true and is replaced in ConfigureRequest by the parsed "header" attribute,
		/// with true passed as the ParseBool default.
		/// </summary>
		internal bool hasHeader = true;
		protected internal override void ConfigureRequest(AttributeBag P) {
			// The same bag is read again in ProcessResponse for Table, connectionobject and
			// TypeDetectionScheme.
			this.requestAttributes = P;
			hasHeader = FormatHelpers.ParseBool(P.GetAttr("header"), true);

			// With no Spreadsheet given, the handler queries the available fields for the current
			// query's table and takes other:feedlink from the first row. It throws when that value
			// is empty.
			if (FormatHelpers.IsNullOrEmpty(P.GetAttr("Spreadsheet"))) {
				LanguageService ls = (LanguageService)this.context.GetService("language.service");
				AttributeBag c = this.context.CloneDataBag();
				AttributeBag ff = ls.GetObject("_query");
				c.SetAttr("query:table", FormatHelpers.Coalesce(ff.GetAttr("Table"), ""));
				c.SetAttr("connectionobject", FormatHelpers.Coalesce(P.GetAttr("connectionobject"), ""));
				AttributeBag[] r = ((QueryEngine)context).ExecuteQuery(new GoogleSheetAvailableFields(), c);
				AttributeBag result = r[0];

				if (FormatHelpers.IsNullOrEmpty(result.GetAttr("other:feedlink")))
					throw ErrorFactory2.Create("Google Exception", "The feedlink for the spreadsheet was null or empty. Specify the spreadsheet you wish to access in the Spreadsheet connection property.");
				string s = result.GetAttr("other:feedlink");
				// The same feedlink value goes into both Spreadsheet and feedlink.
				P.SetAttr("Spreadsheet", s);
				P.SetAttr("feedlink", s);
			}

			//Here we need to resolve the range if it has been requested, because "Google Sheets" uses
			//a combination of params to set a range.

			if (!FormatHelpers.IsNullOrEmpty(P.GetAttr("Table"))) {
				// Example: Table "Sheet1#A1:C3" gives sheetname "Sheet1" and range "A1:C3". A
				// plain "Sheet1" sets only sheetname. Any range combined with Header=true throws.
				String[] values = FormatHelpers.Split(P.GetAttr("Table"), "#");
				P.SetAttr("sheetname", values[0]);
				if (values.Length >= 2) {
					if (hasHeader) {
						throw ErrorFactory2.Create("Google Exceptions", "Ranges cannot use headers. When specifying a " +
							"range, set the Header property to false.");
					}
					P.SetAttr("range", values[1]);
				}
			}

			if (action.Equals("Get")) {
				if (hasHeader) {
					// With a header, an id is moved into rowid and cleared, so the lookup goes by
					// row. The pseudo columns are read only when no id is given.
					if (!FormatHelpers.IsNullOrEmpty(P.GetAttr("id"))) {
						P.SetAttr("rowid", P.GetAttr("id"));
						P.SetAttr("id", "");
					}
					else {
						PseudoColumnReader.Read(this.context, P, new string[] { "GSheetCriteria", "MaxResults", "Start", "OrderBy" });
					}
					// ShowFormula is checked after the pseudo columns are read and is rejected
					// whenever a header is in use.
					if (FormatHelpers.ParseBool(P.GetAttr("ShowFormula"), false)) {
						throw ErrorFactory2.Create("Google Exception", "Invalid pseudo column: The ShowFormula pseudo column cannot be used when Header is set to True.");
					}
					// Criteria from the GSheetCriteria pseudo column are passed on as the query
					// attribute.
					if (!FormatHelpers.IsNullOrEmpty(P.GetAttr("GSheetCriteria"))) {
						P.SetAttr("query", P.GetAttr("GSheetCriteria"));
					}
					commandName = "googleSheetQuery";
					proxy = new GoogleSheetQuery();
				} else {
					// Any range is re-parsed and written back normalized, so "a1:c3" becomes "A1:C3".
					// An Id narrows it to that one row first.
					if (!FormatHelpers.IsNullOrEmpty(P.GetAttr("range"))) {
						CellRange o = new CellRange(P.GetAttr("range"));
						if (!FormatHelpers.IsNullOrEmpty(P.GetAttr("id"))) {
							string rid = P.GetAttr("id");
							// Example: range "A1:C10" with id "4" becomes "A4:C4", and id is then
							// cleared.
							o.SetStartRow(FormatHelpers.ToInt(rid));
							o.SetEndRow(FormatHelpers.ToInt(rid));
							P.SetAttr("range", o.ToRangeString());
							P.SetAttr("id", "");
						}
						else {
							P.SetAttr("range", o.ToRangeString());

						}
					}
					else {
						// With no range, an id selects one row because minrow and maxrow both get
						// the same value.
						if (!FormatHelpers.IsNullOrEmpty(P.GetAttr("id"))) {
							string rid = P.GetAttr("id");
							P.SetAttr("minrow", rid);
							P.SetAttr("maxrow", rid);
							P.SetAttr("id", "");
						}
						else {
							PseudoColumnReader.Read(this.context, P, new string[] { "GSheetCriteria", "MaxResults", "Start" });
							if (!FormatHelpers.IsNullOrEmpty(P.GetAttr("Start"))) {
								P.SetAttr("minrow", P.GetAttr("Start"));
							}
							if (!FormatHelpers.IsNullOrEmpty(P.GetAttr("MaxResults"))) {
								if (!FormatHelpers.IsNullOrEmpty(P.GetAttr("Start"))) {
									// Example: Start 5 and MaxResults 10 give maxrow 5 + 10 - 1 =
									// 14, so exactly ten rows starting at row 5. If a value can't
									// be parsed, the defaults passed to ParseInt apply: 100 and 0.
									P.SetAttr("maxrow", FormatHelpers.FormatInt(FormatHelpers.ParseInt(P.GetAttr("MaxResults"), 100) + FormatHelpers.ParseInt(P.GetAttr("Start"), 0) - 1));
								} else {
									P.SetAttr("maxrow", P.GetAttr("MaxResults"));

								}

							}
							// Any gsheetcriteria value left in the bag causes a throw, since only
							// Id may filter when there is no header.
							if (!FormatHelpers.IsNullOrEmpty(P.GetAttr("gsheetcriteria"))) {
								throw ErrorFactory2.Create("Google Exception", "The WHERE clause only supports Id when " +
										 "Header=False. Remove any additional columns.");
							}
						}
					}
					commandName = "googleSheetGetRange";
					proxy = new SheetRangeOperation();
				}
			} else if (action.Equals("Post")) {
				if (hasHeader) {
					// Column values from the _update object are copied in as new: attributes
					// before any id is cleared.
					ApplyNewIds(P);
					if (!FormatHelpers.IsNullOrEmpty(P.GetAttr("id"))) {
						P.SetAttr("id", "");
					}
					commandName = "googleSheetAddRow";
					proxy = new AddRowOperation();
				} else {
					// Without a header, id is the target row number. BuildCellUpdates later uses
					// it as row#, which may overwrite an existing row.
					if (FormatHelpers.IsNullOrEmpty(P.GetAttr("id"))) {
						throw ErrorFactory2.Create("Google Exception", "To add new table rows when Header=False, " +
								"set Id to the row number you want. Note that if you specify an Id already in use, " +
								"it will overwrite existing data.");
					}
					BuildCellUpdates(P);
					commandName = "googleSheetUpdateMultiCells";
					proxy = new GoogleSheetUpdateRange();
				}
			} else if (action.Equals("Merge")) {
				if (hasHeader) {
					if (!FormatHelpers.IsNullOrEmpty(P.GetAttr("id"))) {
						// For a headered Merge, the id is copied into rowlink. Unlike Get and
						// Delete, id itself is left in place.
						P.SetAttr("rowlink", P.GetAttr("id"));
					}
					ApplyNewIds(P);
					commandName = "googleSheetUpdateRow";
					proxy = new SheetRowUpdate();
				} else {
					BuildCellUpdates(P);
					commandName = "googleSheetUpdateMultiCells";
					proxy = new GoogleSheetUpdateRange();
				}
			} else if (action.Equals("Delete")) {
				// Delete moves any id into rowlink. Without a header it always throws, whatever
				// the id.
				if (!FormatHelpers.IsNullOrEmpty(P.GetAttr("id"))) {
					P.SetAttr("rowlink", P.GetAttr("id"));
					P.SetAttr("id", "");
				}
				if (hasHeader) {
					commandName = "googleSheetDeleteRow";
					proxy = new DeleteRowOperation();
				} else {
					throw ErrorFactory2.Create("Google Exceptions", "To add new table rows when Header=False, " +
							"set Id to the row number you want. Note that if you specify an Id already in use, " +
							"it will overwrite existing data.");
				}
			} else {
				// Any action other than Get, Post, Merge or Delete is rejected here.
				throw ErrorFactory2.Create("Google Exceptions", "Action not supported. You must " +
							"execute SELECT, UPDATE, INSERT, or DELETE.");
			}
		}

		protected internal override void ProcessResponse(AttributeBag P) {
			if (hasHeader) {
				// Only the first rowlink value is used as id.
				if (!FormatHelpers.IsNullOrEmpty(P.GetAttr("rowlink", 0))) {
					P.SetAttr("id", P.GetAttr("rowlink", 0));
				}
			} else {
				if (StringHelper.EqualsIgnoreCase(commandName, "googleSheetGetRange")) {
					if (!FormatHelpers.IsNullOrEmpty(P.GetAttr("rss:title"))) {
						// The id is the second piece of rss:title when split on ":".
						string[] titles = FormatHelpers.Split(P.GetAttr("rss:title"), ":");
						P.SetAttr("id", titles[1]);
					}
				} else if(StringHelper.EqualsIgnoreCase(commandName, "googleSheetUpdateMultiCells")) {
					// After cell updates, the response's row value becomes the id.
					if (!FormatHelpers.IsNullOrEmpty(P.GetAttr("row"))) {
						P.SetAttr("id", P.GetAttr("row"));
					}
				}
			}

			// The lookup happens only on the first response this instance handles, and later
			// responses reuse the list. Names are stored lower-cased.
			if (this.currencyColumns == null) {
				this.currencyColumns = new ResultList<string>();

				////grab the columns for the table.
				AttributeBag queryBag = context.CloneDataBag();
				queryBag.SetAttr("query:table", requestAttributes.GetAttr("Table"));
				queryBag.SetAttr("connectionobject", requestAttributes.GetAttr("connectionobject"));

				AttributeBag[] columns = ((QueryEngine)context).ExecuteQuery(new GoogleSheetAvailableFields(), queryBag);
				foreach (AttributeBag col in columns) {
					string colName = col.GetAttr("columnName");
					string currency = FormatHelpers.Coalesce(col.GetAttr("other:CalculatedDataType"), "");
					if (StringHelper.EqualsIgnoreCase(currency, "currency")) {
						this.currencyColumns.Add(colName.ToLower());
					}
				}
			}

			//result bags with gsx: come from a query with the "Header" pseudocolumn set to true.
			string prefix = hasHeader ? "gsx:" : "ggl:";
			// Headered results carry gsx: keys and range results carry ggl: keys, so only the
			// prefix that matches hasHeader is copied.
			string[] keys = P.ListAttrs(prefix + "*");
			string typeDetectScheme = requestAttributes.GetAttr("TypeDetectionScheme");
			foreach (string key in keys) {
				// Example: "gsx:price" becomes "price". The prefixed id key becomes "_id", so it
				// does not overwrite the id set above.
				string newKey = key.Substring(prefix.Length, key.Length - prefix.Length);
				if (StringHelper.EqualsIgnoreCase(key, prefix + "id"))
					newKey = "_id";
				string paramValue = null;
				// For a vector item, the value is read by the key's position rather than by name.
				if (P.IsVectorItem()) {
					int index = P.GetAttrIndex(key);
					paramValue = P.GetAttr(index);
				}
				else {
					paramValue = P.GetAttr(key);
				}
				// Symbols are stripped only under the RowScan scheme and only for columns found to
				// be currency.
				if (StringHelper.EqualsIgnoreCase(typeDetectScheme, "RowScan") && currencyColumns.Contains(newKey)) {
					P.SetAttr(newKey, StripCurrencySymbols(paramValue));
				} else {
					P.SetAttr(newKey, paramValue);
				}
			}
		}

		/// <summary>
		/// Removes every character whose Unicode category is CurrencySymbol. Example: "$1,234.50"
		/// becomes "1,234.50", and "€5" becomes "5".
		/// </summary>
		protected internal string StripCurrencySymbols(string val) { 
			string retVal = "";
			for(int c = 0;c < val.Length; c++) {
				char current = val[c];
				if (System.Char.GetUnicodeCategory(current) != System.Globalization.UnicodeCategory.CurrencySymbol) {
					retVal = retVal + current;
				}
			}
			return retVal;
		}

		/// <summary>
		/// Fills the updateValues table so that we can perform dynamic updating.
		/// </summary>
		/// <param name="P"></param>
		protected internal void LoadColumnUpdates(AttributeBag P) {
			// Built once per instance, so later calls reuse the first table's values even if P
			// changes.
			if (this.updateValues == null) {
				this.updateValues = new QueryParameters();
				////grab the columns for the table.
				AttributeBag queryBag = this.context.CloneDataBag();
				queryBag.SetAttr("query:table", P.GetAttr("Table"));
				queryBag.SetAttr("connectionobject", P.GetAttr("connectionobject"));
				AttributeBag[] columns = ((QueryEngine)context).ExecuteQuery(new GoogleSheetAvailableFields(), queryBag);

				LanguageService ls1 = (LanguageService)this.context.GetService("language.service");
				AttributeBag queryBag1 = ls1.GetObject("_update");
				foreach (AttributeBag col in columns) {
					string colName = col.GetAttr("columnName");
					// A column is kept when the _update object has a non-null value for it, except
					// id. Keys are stored upper-cased, so "price" becomes "PRICE".
					if (queryBag1.GetAttr(colName) != null && !StringHelper.EqualsIgnoreCase(colName, "id"))
						this.updateValues.Put(colName.ToUpper(), queryBag1.GetAttr(colName));
				}
			}
		}

		/// <summary>
		/// This method adds all of the column values from the headered update request to the 
		/// bag as "new:" parameters so the event handler can get to those values. It also fills the column-cell hashmap.
		/// </summary>
		/// <param name="P"> the headered update cmd parameter. </param>
		protected internal void ApplyNewIds(AttributeBag P) {
			LoadColumnUpdates(P);

			KeyEnumerator en = updateValues.GetKeys();
			while (en.HasMoreElements()) {
				string key = (string)en.NextElement();
				// Keys are upper-case here, so "_ID" matches and becomes new:id. Every other key
				// becomes "new:" plus its name, for example new:PRICE.
				if (StringHelper.EqualsIgnoreCase(key, "_id")) {
					P.SetAttr("new:id", (string)updateValues.Get(key));
				}
				else {
					P.SetAttr("new:" + key, (string)updateValues.Get(key));
				}
			}
		}

		/// <summary>
		/// This method takes the unheadered update-range parameter and converts it from column values
		/// to ggl cell coodinates
		/// </summary>
		/// <param name="P"> the unheadered update cmd parameter. </param>
		protected internal void BuildCellUpdates(AttributeBag P) {
			// The key list is taken before row#, col# and value# are added, so those new
			// attributes are not scanned again.
			string[] keys = P.ListAttrs();
			LoadColumnUpdates(P);
			for (int i = 0; i < keys.Length; i++) {
				LanguageService ls = (LanguageService)this.context.GetService("language.service");
				AttributeBag myQueryDataBag = ls.GetObject("_where");
				AttributeBag myUpdateDataBag = ls.GetObject("_update");
				// Each request attribute that names a column with an update value adds one row#,
				// col#, value# entry. The row comes from the _where id, or else from the _update
				// id.
				if (updateValues.ContainsKey(keys[i].ToUpper())) {
					string key = keys[i].ToUpper();
					//now construct the ggl string
					if (!FormatHelpers.IsNullOrEmpty(myQueryDataBag.GetAttr("id")))
						P.SetAttr("row#", myQueryDataBag.GetAttr("id"));
					else
						if (!FormatHelpers.IsNullOrEmpty(myUpdateDataBag.GetAttr("id")))
							P.SetAttr("row#", myUpdateDataBag.GetAttr("id"));
					// The column name is read as letters and made 1-based. For example, "C" gives
					// index 2 and then col# 3, and "AA" gives (1*26 + 1) - 1 = 26 and then col#
					// 27.
					int position = CellRange.ColumnNameToIndex(key) + 1;
					P.SetAttr("col#", FormatHelpers.FormatInt(position));
					P.SetAttr("value#", (string)updateValues.Get(key));
				}
			}
			// The id is cleared once the cell coordinates carry the row.
			P.SetAttr("id", "");
		}
		#endregion
	}
}
