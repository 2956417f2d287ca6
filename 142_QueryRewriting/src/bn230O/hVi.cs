using System;

namespace bn230O {
	// --------------------------------------------
	//
	//    hVi (ColumnValues)
	//
	//       Use the given Connection to gather possible
	//       values for a given column.
	//
	// --------------------------------------------

	internal class hVi : hVn, SGV {

		// Initializes the object with the given connection and request. Depending on the
		// given ColumnValues request, possible values will be returned.
		public hVi(CtZ connection, string tableName) {

			s(connection);

			this.tableName = lk.fx(tableName);

			//Check if values are already in the map
			SBG session = oj.RF(a);
			object stored = oj.SG(session, "ColumnValuesStoredItem");

			// Initialize if not in memory
			if (stored == null) {
				storedValues = new CEX<string, CEX<string, hCo>>();
			} else {
				storedValues = ((CEX<string, CEX<string, hCo>>) stored);

				// When a session cache exists, a table already loaded is reused without any new
				// request.
				if (storedValues.ContainsKey(this.tableName)) {
					columnValues = storedValues.O(this.tableName);
				}
			}

		}

		//Prepares the object to run.  This gets ready to run before the query or metadata request so
		//that we can verify the table name and column before running the other request and come
		//back to the current state after.
		protected internal void E() {

			// Loading happens once per table per session. The empty map is stored before the
			// request runs, so a failed load still counts as loaded.
			if (!(this.storedValues == null) && this.storedValues.ContainsKey(tableName)) {

				//Already loaded for this table in this session.
				return;
			}

			columnValues = new CEX<string, hCo>();
			storedValues.aK(tableName, columnValues);

			oj.F(oj.RF(a), "ColumnValuesStoredItem", storedValues);

			//Determine what to select.
			includeValues = (ehe == hVn.Bh.Actual) || (ehe == hVn.Bh.Raw) || (ehe == hVn.Bh.All);
			includeLabels = (ehe == hVn.Bh.Display) || (ehe == hVn.Bh.All);

			string baseUrl = u.KB("baseurl");

			// Everything from "/table" onward is cut off so the ui/meta endpoint is built from the
			// instance root.
			int tableIndex = baseUrl.IndexOf("/table");

			if (tableIndex != -1) {
				baseUrl = hhh.R(baseUrl, 0, tableIndex);
			}

			string metaUrl = baseUrl + "/ui/meta/" + tableName;

			u.fh("url", metaUrl);
			u.fh("baseurl", baseUrl);
			u.fh("requesttype", "get");
			u.fh("jsonPath", "/json/result/columns/*");

			a.gt(new han(a), u, this);

		}

		//Adds values as they are returned.  Used for actual query (this is a prepare function for table/metadata query).
		public void dj(hGk row) {

			if (row.KB("choices_value") == null) {
				return;
			}

			// Setup column names
			if (valueColumns == null) {
				// The value and label column names are read once, from the first row that has
				// choices, and reused for every later row by index.
				valueColumns = lk.Ho(row.Kd("choices*_value"));
				labelColumns = lk.Ho(row.Kd("choices*_label"));
			}

			string name = lk.fx(row.KB("name"));

			// Construct key value pairs
			for (int i = 0; i < valueColumns.Length; i++) {

				string col = null;

				//Only place value in value column.
				if (includeValues) {
					col = row.KB(valueColumns[i]);
					AddValue(name, lk.fx(col));
				}

				//Only place label in text column.
				if (includeLabels) {

					string label = row.KB(labelColumns[i]);

					// A label equal to its value is not added again. col stays null when values
					// are excluded, so every label is added then.
					if (!lk.Ns(col, label)) {
						AddValue(name, label);
					}

				}

			}
		}

		//Adds key-value to map of all columns and their possible values
		private void AddValue(string name, string value) {

			// Create new value container
			hCo values = columnValues.O(name);

			if (values == null) {
				values = new hCo();
				columnValues.aK(name, values);
			}

			if (value != null && !values.ContainsKey(value)) {
				values.X(value, true);
			}

		}

		//Ensures that a valid value is being passed to the metadata/query request.
		protected internal void O(string columnLabel, string columnName, string value) {

			// Don't validate if values don't apply to that column, just let it run
			if (columnValues == null || !columnValues.ContainsKey(columnName)) {
				return;
			}

			hCo values = columnValues.O(columnName);
			// The value matches either exactly or in its lower-cased form. A column with an empty
			// set of choices accepts any value.
			if (values == null || values.D() <= 0 || values.ContainsKey(value) || values.ContainsKey(lk.fx(value))) {
				return;
			}

			throw haY.E("Core", "['{0}'] is not a valid value for '{1}'. Possible values include, [{2}].", value, columnLabel, FormatValues(values));
		}

		//Creates string of possible values for a given column that are included in error message.
		private string FormatValues(hCo values) {

			string[] allValues = lk.G(values, true);

			hhY sb = new hhY();

			foreach (string value1 in allValues)
			{

				if (sb.T() > 0) {
					sb.KY(",");
				}

				sb.KY("'").KY(value1).KY("'");

			}

			return sb.ToString();
		}

		private readonly CEX<string, CEX<string, hCo>> storedValues;
		private readonly String tableName;
		private CEX<string, hCo> columnValues;

		//Where value/text and ordering are stored.
		private string[] valueColumns;
		private string[] labelColumns;

		private bool includeValues;
		private bool includeLabels;
	}
}
