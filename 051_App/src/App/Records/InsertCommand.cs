using System;

namespace App.Records {
	/*<summary>
 	* This class builds the payload that the Google Sheets web services expect
 	* in order to append the rows of an INSERT statement to a spreadsheet.
 	*</summary>
	*/
	internal class InsertCommand: WriteOperationBase, ICommandHandler, IResponseHandler, IJsonResultListener {
		/*<summary>
	 	* the rows of field values used in creating the payload to insert.
	 	*</summary>
		*/
		private RowData[] rows;

		/// <summary>
		/// Shared with the response pipeline: ReadUpdatedRange fills it from the append response
		/// and AddResultRow and WriteResponseRows read its FirstRow and UpdatedRows to number the
		/// rows.
		/// </summary>
		private readonly RangeWriteState writeState = new RangeWriteState();

		/*<summary>
	 	* initialize the class with nothing
	 	*</summary>
		*/
		public InsertCommand(): base() {
		}

		/*<summary>
	 	* initialize this object with the given rows of field values
	 	*</summary>
		*/
		public InsertCommand(RowData[] Vals):	base() {
			rows = Vals;
		}

		 /// <summary>
		 /// INSERT only appends whole rows, so a COLUMNS orientation is rejected before the base
		 /// checks run.
		 /// </summary>
		 public override void ValidateDimension() {
			if (StringUtil.EqualsIgnoreCase(this.Settings.GetValue("Orientation"), "COLUMNS")) {
				throw ErrorMessages2.CreateException("500", "[{0}] statement does not support [{1}] dimension", new object[] {"INSERT", "COLUMNS"});
			}

			base.ValidateDimension();
		 }

		public override void ExecuteWithRows() {
			this.WriteRows(BatchBuilder.BuildRows(this.Query, this.PrimaryKeyName, ""));
		}

		public override void ExecuteCommand(IRowSource source) {
			this.WriteRows(this.rows);
		}

		public void WriteRows(RowData[] values) {
			//sets the container of column names to column indexes
            this.TypeRegistry = new BatchRequestHandler();
            // Registering the write state on the new handler lets it capture the updated range
            // from the append response before result rows are numbered.
            this.TypeRegistry.Register(this.writeState);

            SpreadsheetOperation.AddPipelineSteps(null, (BatchRequestHandler)this.TypeRegistry, this.TableName);

			//this builder is used to generate the payload to be passed in when adding rows to the given spreadsheet
			JsonBuilder payload = new JsonBuilder();

            // The sheet name is quoted so names with spaces or punctuation still form a valid A1
            // range such as 'My Sheet'!A1:D.
            payload.SetField("/json/range", "'" + this.GetSheetName() + "'!" + this.GetRange().ToRangeString(), JsonFieldType<JsonFieldKind>.Text);

			int rowIndex = 0;

			//get if we are updating a row or column
            this.CurrentColumnCount = this.GetColumnCount();
            this.CurrentRowCount = this.GetRowCount();
			this.SpreadsheetFilter = this.Settings.GetValue("Orientation");

            bool autoAdjust = StringUtil.ToBool(this.Settings.GetValue("AutoAdjustRange"), false);

			//get if we should force the format of the date and datetime columns
            bool forceDateFormat = this.Connection.GetBool("ForceDateFormat", true);

            //keep track of the number of columns before we start adding data to the spreadsheet
            //this way, we can avoid adding new columns to the sheet with the query values if
            //AutoAdjustRange is false.
            int columnCount = this.GetRange().GetEndColumn() - this.GetRange().GetStartColumn();

            //get the dimension for each column in the spreadsheet
            ColumnDefinition[] columns = this.ColumnSchema.GetColumns();

            //now loop through the value set, column value
            foreach (RowData row in values) {

				//pad the columns before the start of the range with empty values
                if (this.Range.GetStartColumn() > 1) {
					// When the range starts past the first column, the cells ahead of it are
					// written as empty strings so the values line up with their sheet columns.
					for (int i = 0; i < this.Range.GetStartColumn(); i++) {
                        payload.SetField("/json/values[" + rowIndex + "][" + i + "]", "", JsonFieldType<JsonFieldKind>.Text);
                    }
                }

                int columnsSeen = 0;

				// Width of the target range; zero or less means no width limit applies to the
				// select-list columns.
				int rangeWidth = this.Range.GetEndColumn() - this.Range.GetStartColumn();

                foreach (ColumnDefinition column in columns) {
					//don't want to let the select-list columns exceed the number of 
					//pre-existing columns in the spreadsheet
					if (!autoAdjust && rangeWidth > 0 && columnsSeen > rangeWidth) {
						break;
					}

                    columnsSeen++;

					//the user might only want to insert values into certain columns,not
					//into all the columns in the spreadsheet.  The 'ordinal' hash contained
					//within's a column's 'dimension' represents that column's position in the worksheet.
					//The query will have column names like "column1, column3, column4".  This means
					//that those columns shouldn't have the value placed in them.
                    int ordinal = StringUtil.ToInt(column.GetProperty("ordinal"), column.GetIndex() + 1) - 2;
					//the condition below is true if the user has not specified all the columns in the
					//spreadsheet AND a column is to be added.
                    if (ordinal <= -1 || ordinal > columnCount && columnCount != -1) {
						continue;
                    }

					// Moves the ordinal from sheet position to an offset within the requested
					// range.
					ordinal += this.Range.GetStartColumn() - 1;
					//get the name of the column and find its value
                    string columnName = column.GetName().ToLower();
					//if column wasn't specified in query, enter an empty string in order
					//to preserve the column format 
                    string value = row.ContainsKey(columnName) ? StringUtil.Coalesce((string)row.Get(columnName), "") : "";

					//if we should expand the number of columns "AutoAdjustRange === true", then expand
					//this sheet's column count
                    if (autoAdjust) {
                        this.EnsureRangeSize(StringUtil.ToInt("", 0), column.GetName());
                    }

                    int dataType = column.GetDataType();

                    //make the date format consistent with the client-specified format?
                    if (forceDateFormat && (dataType == 5 || dataType == 6)) {
                        value = BatchBuilder.NormalizeDate(this.Settings, value);
                        value = this.FormatDateValue(column, value);
                    }

					payload.SetField("/json/values[" + rowIndex + "][" + ordinal + "]", value, JsonFieldType<JsonFieldKind>.Text);
                }

                // One payload row per input row, in the same order, so the response range maps
                // back to the input order.
                rowIndex++;
            }

            // Appends through the values :append endpoint; insertDataOption is passed through from
            // the settings unchanged.
            this.Catalog = this.GetValuesUrl() + ":append?" + SpreadsheetOperation.BuildWriteQueryString(this.Settings) + "&insertDataOption=" + this.Settings.GetValue("InsertDataOption");

            this.Settings.SetValue("postdata", payload.ToString());
            // When values are echoed back, each returned row becomes a result row; otherwise only
            // the updated range summary comes back.
            if (this.ShouldIncludeValuesInResponse()) {
                this.RequestPath = "/json/updates/updatedData/values";
                this.Settings.SetValue("elementpath#", "json/updates/updatedData/range");
            } else {
                this.RequestPath = "/json/updates";
                this.Settings.SetValue("elementpath#", "json/updates/updatedRange");
            }


            // The range from the chosen element path is stored under __responserange, which
            // RangeWriteState reads to find the first written row.
            this.Settings.SetValue("elementname#", "__responserange");
            this.Settings.SetValue("header", "false");
        }

        private string FormatDateValue(ColumnDefinition column, string value) {
            // Type 5 uses DateFormat and any other type uses DateTimeFormat; an empty format
            // leaves the value as normalized.
            string formatName = column.GetDataType() == 5 ? "DateFormat" : "DateTimeFormat";
            string format = this.Connection.GetProperty(formatName);

            if (!StringUtil.IsNullOrEmpty(format)) {
                value = DateParser.Parse(value).ToFormat(format);
            }

            return value;
        }

        public override void AddResultRow(HttpRequest row) {
            // Without echoed values every pending row carries the first written row number as its
            // Id.
            row.SetValue("Id", this.writeState.FirstRow + "");
			this.PendingItems.Add(row);
        }

        public override void WriteResponseRows(HttpRequest row) {
			//increment the row updated count
			if (this.ShouldIncludeValuesInResponse()) {
				// Ids run from the first written row, one per updated row, e.g. FirstRow 12 with 3
				// updated rows gives 12, 13, 14.
				for (int i = 0; i < this.writeState.UpdatedRows; i++) {
                    this.WriteResponseRow(row, this.writeState.FirstRow + i);
                }
			} else {
                this.WriteResponseRow(row, this.writeState.FirstRow);
            }
                
        }

        public void WriteResponseRow(HttpRequest row, int id) {
            row.SetValue("Id", id + "");
            row.SetValue("ErrorMessage", row.GetValue("message"));
            // A row counts as a success only when the response has no message.
            row.SetValue("Success", row.GetValueLength("message") == 0 ? "True" : "False");

			this.Session.ClearBuffer();
        }

        public void ApplyOptions(ICommandContext context) {
        }
	}

    /// <summary>
    /// Holds the first row (or column) and count from the last append response; FirstRow stays -1
    /// until a range is read.
    /// </summary>
    internal sealed class RangeWriteState : ValueSourceBase {
        public override void ReadOrientation(ICommandContext context) {
            this.isColumns = StringUtil.EqualsIgnoreCase(context.GetString("Orientation"), "COLUMNS");
        }
        
        public override void ReadUpdatedRange(HttpRequest response) {
			//where updateRange is updateData.updatedData.range for a POST
			string range = response.GetValue("__responserange");

			// Only ranges of the form Sheet!A1:B2 are parsed; anything else leaves the earlier
			// values in place.
			if (!StringUtil.IsNullOrEmpty(range) && range.Contains(value : "!")) {
				RangeAddress address = new RangeAddress(TextHelper.Substring(range, range.LastIndexOf(value : "!") + 1));

				// In COLUMNS orientation the written records are columns, so the start column is
				// used as the first id.
				this.FirstRow = this.isColumns ? address.GetStartColumn() : address.GetStartRow();

				// UpdatedRows is -1 when the response omits updatedRows.
				this.UpdatedRows =  StringUtil.ToInt(response.GetValue("updatedRows"), -1);
			}
        }
        
        public override bool IsEmpty() {
            return this.FirstRow == -1;
        }

        public int FirstRow = -1;
        public int UpdatedRows = -1;
        private bool isColumns = false;
    }
}
