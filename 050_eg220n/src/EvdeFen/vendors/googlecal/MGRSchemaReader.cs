/*
 * Emits column metadata for one table from a column definition file. Eu stores the table name and
 * base schema and catalog names, then loadColumnMetaData reads the file through JCQ. For each
 * column typed data or input, addParameter writes one row.
 */
using System;


using JCNS;

using evdefen.ijc;

using evdefen.hive;
using evdefen.jdbc;
using evdefen.jdbc.attunity;
using evdefen.jdbc.jdbc4;
using evdefen.util;
using evdefen.ssh;


namespace evdefen.vendors.googlecal {
	class MGRSchemaReader : MhO, JBg {

		private string _tableName;
		private string baseSchemaName;
		private string baseCatalogName;

		/// <summary>
		/// Set in loadColumnMetaData before any column is added; addParameter uses it to force
		/// calendarid to be a key.
		/// </summary>
		private bool isCalendarsTable = false;
		
		public string Ez() {
			string retVal = null;
			return retVal;
		}

		/// <summary>
		/// Maps the requested name to EventsInternal.rsd, so every table name resolves to that one
		/// file.
		/// </summary>
		private RZh loadMetaData() {
			RZh retVal = new RZh();
			retVal.k(_tableName.ToLower(), @"EventsInternal.rsd");
			return retVal;
		}
		

		public void Eu(RyO inElement) {
			base.V(inElement);
			this._tableName = inElement.jW(@"tablename");
			baseSchemaName = this.a.bT();
			baseCatalogName = this.a.bK();

			this.loadColumnMetaData();
		}

		private void loadColumnMetaData() {
			RZh metaData = this.loadMetaData();

			String fileName = (String) metaData.a(_tableName.ToLower());

			if (!JhI.JF(fileName)) {
				// Exceptions while reading the file are ignored, so a failure produces no column
				// rows instead of an error.
				try {
					JCQ sysNativeConn = new JCQ(base.a, null);
					gTR<RBZ> columns = sysNativeConn.B(sysNativeConn.d(fileName));
					this.isCalendarsTable = JhI.JL(_tableName, "AllCalendars");
					using (RZF<RBZ> colEnum = columns.c()) {
						while (colEnum.MoveNext()) {
							RBZ col = colEnum.Current;

							String infoType = col.AR("info:type");

							// Columns with no info:type, or with any type other than data or
							// input, are left out.
							if (string.ReferenceEquals(infoType, null) || !RZl.a(infoType, "data") && !RZl.a(infoType, "input")) {
								continue;
							}

							this.addParameter(col);
						}
					}
				} catch (System.Exception) {
				}
			}
		}

		private void addParameter(RBZ col) {
			String colName = col.AR("info:name");
			
			this.f.fK("ColumnName", colName);
			this.f.fK("TableName", _tableName);
			this.f.fK("BaseSchemaName", baseSchemaName);
			this.f.fK("BaseCatalogName", baseCatalogName);

			if (this.isCalendarsTable && JhI.JL(colName, "calendarid")) {
				this.f.fK("IsKey", "true");
			} else {
				// The boolean attributes pass false to JhI.Ji as their default, and DataTypeName
				// defaults to string.
				this.f.fK("IsKey", String.Concat(JhI.Ji(col.AR("info:iskey"), false)));
			}
			this.f.fK("IsReadOnly", String.Concat(JhI.Ji(col.AR("info:isreadonly"), false)));
			this.f.fK("IsRequired", String.Concat(JhI.Ji(col.AR("info:required"), false)));
			this.f.fK("DataTypeName", JhI.Jg(col.AR("info:datatype"), "string"));
			this.f.fK("IsPseudoColumn", String.Concat(JhI.Ji(col.AR("info:ispseudocolumn"), false)));
			this.f.fK("IsNullable", String.Concat(JhI.Ji(col.AR("info:isnullable"), false)));

			this.f.fK("Description", JhI.Jg(col.AR("info:description"), ""));
			this.f.fK("values", col.AR("info:values"));

			if (!JhI.JF(col.AR("info:columnsize"))) {
				this.f.fK("ColumnSize", col.AR("info:columnsize"));
			}

			// Every attribute matched by other:* is copied under its own name.
			String[] names = col.Al("other:*");

			for (int idx = 0; idx < names.Length; idx++) {
				String name = names[idx];
				this.f.fK(name, col.AR(name));
			}

			this.f.Du();
		}
	}
}
