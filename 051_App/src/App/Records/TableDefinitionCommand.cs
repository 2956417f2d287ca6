using System.Data;

namespace App.Records {
	/*<summary>
 	* this class builds the request that reads the values of a sheet in order
 	* to define the structure of a table
	*</summary>
	*/
	internal class TableDefinitionCommand: ReadOperationBase, ICommandHandler {
		public override void ApplyQueryParameters() {
			string sheetName = this.SheetProperties.GetProperty("other:SheetName");

			//perform some validations
			string spreadsheetId = this.SheetProperties.GetProperty("other:SpreadsheetID");

			if (StringUtil.IsNullOrEmpty(spreadsheetId)) {
				throw ErrorMessages2.CreateException("500", "A worksheet could not be found that matches the definition of the define table [{0}]", new object[] {this.TableName});
			}

            RangeAddress range = this.GetRange();
			int n = StringUtil.ToInt(this.Settings.GetValue("RowScanDepth"), 100); //how many rows to scan for ID colum

			//decrement the sampling depth by 1 when there is no header row
			if (!this.HasHeaderRow) {
				// Without a header row every scanned row is data, so one fewer row is read.
				n--;
			}
					
			//only use the scan depth setting if the data range is greater than the set scan depth
			if (range.GetEndRow() > n) {
				// Caps the read at the scan depth counted from the start row, e.g. start 2 and
				// depth 100 ends at row 102.
				range.SetEndRow(n + range.GetStartRow());
			}

			this.RequestPath = "/json/values";
            this.Catalog = this.GetValuesUrl() + "?" + SpreadsheetOperation.BuildReadQueryString(this.Settings);

			//sheet in spreadsheet where table is pulled from
			this.Settings.SetValue("sheetname", sheetName);
			//range in sheet where table is pulled from
            this.Settings.SetValue("range", range.ToRangeString());

			//primary key identifier
			string primaryKey = StringUtil.Coalesce(this.Settings.GetValue("primaryKeyIdentifier"), "id");
			this.Settings.SetValue("PrimaryKey", primaryKey);
            this.Settings.SetValue("transform:pushdummy", "true");
			this.Settings.SetValue("transform:respectcase", "true");

            this.TypeRegistry.Register(new RangeOrdinalWriter(true));

            this.Session.GetCurrentRow().SetDirty(true);
		}

		public override void ProcessRow(HttpRequest row) {
            BatchBuilder.CopyRow(row, this.Session.GetCurrentRow());

			//clear the buffer
			this.Session.ClearBuffer();
		}
	}
}
