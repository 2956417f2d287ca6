/*
 * Builds column metadata for an SAP dictionary table. Initialize resolves the table name and
 * resets columns, then calls DDIF_FIELDINFO_GET through RfcFunctionCaller. Visit receives the
 * DFIES_TAB rows as name/value pairs and fills one ColumnMetadata per row index through GetColumn.
 * Next, DD05Q is read to map columns to the fields they reference. Each column is then written
 * with its size and a computed initial value. Last, a TCDOB check may add a replication pseudo
 * column.
 */
namespace QueryRewriting {
	using System;

	class TableColumnReader : SapMetadataBase, IReportVisitor {
		public new void Initialize(RequestContext context) {
			base.Initialize(context);
			string useLabelsProp = this.Connection.rx("UseLabels");
			// Labels are turned on by Columns or TablesAndColumns, and IncludeMetadataDescription
			// below takes the same two values.
			if (StringUtil2.uQ(useLabelsProp, "Columns") || StringUtil2.uQ(useLabelsProp, "TablesAndColumns")) {
				this.useLabels = true;
			}

			String includeMetadataDescriptionProp = this.Connection.rx("IncludeMetadataDescription");
			if (StringUtil2.uQ(includeMetadataDescriptionProp, "Columns") || StringUtil2.uQ(includeMetadataDescriptionProp, "TablesAndColumns")) {
				this.includeDescriptions = true;
			}

			this.useSimpleNames = this.Connection.Po("UseSimpleNames",this.useSimpleNames);
			this.useInternalNames = this.Connection.Po("UseInternalNames",this.useInternalNames);
			string tableNamed = context.aa("tablename");

			// With labels on, the incoming name may be a label, so the stored internal name
			// replaces it when one exists.
			if( this.useLabels == true ) {
				string internalName = ColumnMapRewriter.X(this.Connection,null,null,tableNamed).vs("other:internaltablename");
				if( !StringUtil2.CZ(internalName) ) {
					tableNamed = internalName;
				}
			}
			this.RequestContext.sf("param:tabname",tableNamed);
			this.RequestContext.sf("Function","DDIF_FIELDINFO_GET");
			// columns is reset before the RFC call because GetColumn indexes it by the row number
			// that Visit receives.
			this.columns = new RowValues();
			context.oM(new RfcFunctionCaller(),this.RequestContext,this);

			// For any read function other than RFC_READ_TABLE, sizes and initial-value widths come
			// from OUTPUTLEN (MaxWidth) rather than LENG (Precision).
			bool useOutputLength = !StringUtil2.uQ("RFC_READ_TABLE", this.RequestContext.Br("ReadTableFunction"));

			// Every column gets the same IsNullable, which is true only when InitialValueMode is
			// Null.
			bool checkIsNullable = StringUtil2.uQ(this.InitialValueMode, "Null");

			PropertyDictionary<string, string> referencesHT = new PropertyDictionary<string, string>();

			//Figure out the key field to value field mappings
			this.RequestContext.sf("Cols","FORKEY,FIELDNAME,CHECKTABLE,CHECKFIELD");
			this.RequestContext.sf("table","DD05Q");
			// The table name is escaped because it is placed inside a quoted literal.
			this.RequestContext.sf("Query","( FORTABLE <> '*' AND TABNAME = '"+EscapeLiteral(tableNamed)+"' )");
			this.RequestContext.sf("GET_SORTED","false");
			ResultRow[] tableResults = context.rz(new SapTableRowReader(), this.RequestContext);

			foreach (ResultRow referencesRow in tableResults) {
				// Values are trimmed before comparing and storing.
				string references_KeyTrimmed = referencesRow.Br("FORKEY").Trim();
				string references_FieldnameTrimmed = referencesRow.Br("FIELDNAME").Trim();

				//if this is a foreign key represented as a real column in the table
				if(  references_KeyTrimmed.Equals(references_FieldnameTrimmed) ) {

					string references_CheckTableTrimmed = referencesRow.Br("CHECKTABLE").Trim();
					string references_CheckFieldTrimmed = referencesRow.Br("CHECKFIELD").Trim();
					// Only rows where FORKEY equals FIELDNAME are kept, because those describe a
					// real column. Check table A and field B become "[A].[B]".
					referencesHT.W(references_FieldnameTrimmed,"["+references_CheckTableTrimmed+"].["+references_CheckFieldTrimmed+"]");
				}
			}

			//Generate the mapping of columns
			for (int i=0;i<this.columns.p();++i) {
				ColumnMetadata fieldInfo = (ColumnMetadata)this.columns.F(i);

				string initialValue = "";
				// Decimal domains get "0" followed by scale zeros, so scale 3 gives "0.000" and
				// scale 0 gives "0". Domain checks come before ABAP type checks, and the first
				// match wins.
				if ( fieldInfo.DomainName.Equals("QUAN")
					 || fieldInfo.DomainName.Equals("DEC")
					 || fieldInfo.DomainName.Equals("D34D")
					 || fieldInfo.DomainName.Equals("D34R")
					 || fieldInfo.DomainName.Equals("D34S")
					 || fieldInfo.DomainName.Equals("D16D")
					 || fieldInfo.DomainName.Equals("D16R")
					 || fieldInfo.DomainName.Equals("D16S")) {
					initialValue = "0";
					for (int j = 0; j < fieldInfo.GetScale(); ++j) {
						if (j == 0 ) {
							initialValue += ".";
						}
						initialValue += "0";
					}
				} else if (fieldInfo.GetDataTypeName().Equals("int")){
					initialValue += "0";
				} else if (fieldInfo.DomainName.Equals("TIMS")) {
					// TIMS and DATS get six and eight zeros.
					initialValue = "000000";
				} else if (fieldInfo.DomainName.Equals("DATS")) {
					initialValue = "00000000";
				} else if (fieldInfo.AbapType.Equals("N")) {
					// Type N is zero-filled to its width when TypeMapping.D() is true, and gets a
					// single "0" otherwise.
					int ccsidLeng = fieldInfo.Precision;
					if (useOutputLength) {
						ccsidLeng = fieldInfo.MaxWidth;
					}
					if (this.TypeMapping.D()) {
						for (int j = 0; j < ccsidLeng; ++j) {
							initialValue += "0";
						}
					} else {
						initialValue += "0";
					}
				} else if (fieldInfo.AbapType.Equals("P") || fieldInfo.AbapType.Equals("X")
						   || fieldInfo.AbapType.Equals("D") || fieldInfo.AbapType.Equals("T")) {
					// P, X, D and T get zeros to the chosen width, so a width of 5 gives "00000".
					int packedLeng = fieldInfo.Precision;

					if (useOutputLength) {
						packedLeng = fieldInfo.MaxWidth;
					}

					for (int j = 0; j < packedLeng; ++j) {
						initialValue += "0";
					}
				} else if (fieldInfo.AbapType.Equals("C")) {

					// C gets spaces to the width. Any type not matched by the branches keeps an
					// empty initial value.
					int spacesLeng = fieldInfo.Precision;

					if (useOutputLength) {
						spacesLeng = fieldInfo.MaxWidth;
					}

					for (int j = 0; j < spacesLeng; ++j) {
						initialValue += " ";
					}
				}
				else if (fieldInfo.AbapType.Equals("F")) {
					// F gets this fixed text.
					initialValue = "0.000000000E+00";
				}


				string fieldNamed = fieldInfo.GetDataTypeName();

				string colName = "";
				// UseInternalNames picks the dictionary FIELDNAME, and otherwise the alias (a
				// label or the stripped field name) is used. UseSimpleNames passes either one
				// through StringUtil2.vx.
				if( this.useInternalNames ) {
					if( this.useSimpleNames ) {
						colName = StringUtil2.vx(fieldInfo.SourceType);
					} else {
						colName = fieldInfo.SourceType;
					}
				} else {
					if( this.useSimpleNames ) {
						colName = StringUtil2.vx(fieldInfo.Alias);
					} else {
						colName = fieldInfo.Alias;
					}
				}

				context.rw("ColumnName",colName);
				context.rw("DataTypeName",fieldNamed);
				context.rw("IsKey",fieldInfo.IsKey+"");
				context.rw("IsNullable",StringUtil2.CD(checkIsNullable));

				// For strings, the size is MaxWidth when useOutputLength is set. Otherwise it is
				// Precision for C and N, Precision for g with the SSTR domain, -1 for other g and
				// for y, u, v and h, and INTLEN for anything else.
				if( fieldNamed.Equals("string") ) {
					int theStrLength = fieldInfo.DisplayWidth;
					if( useOutputLength ) {
						theStrLength = fieldInfo.MaxWidth;
					} else if( fieldInfo.AbapType.Equals("C") || fieldInfo.AbapType.Equals("N")  ) {
						theStrLength = fieldInfo.Precision;
					} else if( fieldInfo.AbapType.Equals("g")  ) {
						if( StringUtil2.uQ(fieldInfo.DomainName, "SSTR") ) {
							theStrLength = fieldInfo.Precision;
						} else {
							theStrLength = -1;
						}
					} else if( fieldInfo.AbapType.Equals("y") || fieldInfo.AbapType.Equals("u") || fieldInfo.AbapType.Equals("v") || fieldInfo.AbapType.Equals("h") ) {
						theStrLength = -1;
					}
					context.rw("ColumnSize",""+theStrLength);
				} else if( "decimal".Equals(fieldNamed) || "int".Equals(fieldNamed) || "double".Equals(fieldNamed) ) {
					context.rw("NumericScale",""+fieldInfo.GetScale());
					context.rw("NumericPrecision",""+fieldInfo.Precision);
				} else if( "time".Equals(fieldNamed) ) {
					context.rw("NumericScale","0");
				}

				if( this.includeDescriptions ) {
					// An empty field text falls back to the alias.
					context.rw("Description",StringUtil2.CZ(fieldInfo.ShortType)?fieldInfo.Alias:fieldInfo.ShortType);
				}
				context.rw("other:internalname",fieldInfo.SourceType);
				// Only fields found in the DD05Q pass get References.
				if( referencesHT != null && referencesHT.ContainsKey(fieldInfo.SourceType) ) {
					context.rw("References",(string)referencesHT.Y(fieldInfo.SourceType));
				}
				context.rw("other:datatype",fieldInfo.DomainName);
				context.rw("other:abaptype",fieldInfo.AbapType);
				context.rw("other:leng",""+fieldInfo.Precision);
				context.rw("other:outputlen",""+fieldInfo.MaxWidth);
				context.rw("other:initialvalue",initialValue);
                context.rw("IsReadOnly","true");
                // Set in Visit from the PRECFIELD check.
                context.rw("IsStandardColumn",fieldInfo.IsIncluded?"true":"false");

				context.ew();
			}

			// UseAdvancedReplication defaults to true. A single-row TCDOB lookup decides whether
			// to add the ReplicateDateTimeColumn pseudo column.
			if( this.Connection.Po("UseAdvancedReplication",true) ) {
				this.RequestContext.sf("Cols","TABNAME");
				this.RequestContext.sf("Query","( TABNAME = '"+EscapeLiteral(tableNamed)+"' )");
				this.RequestContext.sf("RowCount","1");
				this.RequestContext.sf("Table","TCDOB");
				ResultRow[] couldBeTimeCheck = context.rz(new SapTableRowReader(),this.RequestContext);
				if( couldBeTimeCheck.Length > 0 ) {
					context.rw("ColumnName","ReplicateDateTimeColumn");
					context.rw("IsPseudoColumn","true");
					context.rw("DataTypeName","datetime");
					context.rw("other:IsTimeCheckColumn","true");
					context.rw("other:CanOrderTimeCheckColumn","false");
					context.rw("IsStandardColumn","true");
					context.ew();
				}
			}
		}

		private static string EscapeLiteral(string value) {
			return value == null ? null : value.Replace("'", "''");
		}

		public void Visit(ResultRow row) {
			// Only DFIES_TAB rows are handled. Each one carries a Row index and matching Name and
			// Value lists.
			if( ! StringUtil2.CZ(row.Br("Table")) && "DFIES_TAB".Equals(row.Br("Table")) ) {
				for (int i = 0; i < row.Bs("Name"); ++i) {
					// Values for a row are applied only after currentRow has moved to it. The
					// first name that arrives for a new row moves the pointer, and that name is
					// then read again.
					if (StringUtil2.CG(row.Br("Row")) == this.currentRow) {
						string columnName = row.sh("Name",i);
						string theValue = row.sh("Value",i);

						if( "FIELDNAME".Equals(columnName) ) {
							// FIELDNAME sets the internal name, and it sets the alias only if no
							// label has been stored yet, so a label wins whichever one arrives
							// first.
							ColumnMetadata fieldMeta = this.GetColumn(this.currentRow);
							string referencesTablename = SapMetadataBase.StripNonIdentifierChars(theValue);
							fieldMeta.SourceType=theValue;
							if (StringUtil2.CZ(fieldMeta.Alias)) {
								fieldMeta.Alias = referencesTablename;
							}
						} else if( this.useLabels && "SCRTEXT_M".Equals(columnName) ) {
							ColumnMetadata fieldMeta = this.GetColumn(this.currentRow);
							if (!StringUtil2.CZ(theValue)) {
								// Duplicate labels are numbered so that column names stay unique.
								fieldMeta.Alias = MakeUniqueLabel(theValue);
							}
						} else if( "INTLEN".Equals(columnName) ) {
							ColumnMetadata fieldMeta = this.GetColumn(this.currentRow);
							fieldMeta.DisplayWidth = StringUtil2.CG(theValue);
						} else if( "LENG".Equals(columnName) ) {
							ColumnMetadata fieldMeta = this.GetColumn(this.currentRow);
							fieldMeta.Precision = StringUtil2.CG(theValue);
						} else if( "OUTPUTLEN".Equals(columnName) ) {
							int outputleng = StringUtil2.CG(theValue);
							ColumnMetadata fieldMeta = this.GetColumn(this.currentRow);
							fieldMeta.MaxWidth = outputleng;
						} else if( "INTTYPE".Equals(columnName) ) {
							ColumnMetadata fieldMeta = this.GetColumn(this.currentRow);
							fieldMeta.AbapType = theValue;
						} else if( "DATATYPE".Equals(columnName) ) {
							ColumnMetadata fieldMeta = this.GetColumn(this.currentRow);
							fieldMeta.DomainName = theValue;
						} else if( "FIELDTEXT".Equals(columnName) ) {
							ColumnMetadata fieldMeta = this.GetColumn(this.currentRow);
							fieldMeta.ShortType = theValue;
						} else if( "DECIMALS".Equals(columnName) ) {
							ColumnMetadata fieldMeta = this.GetColumn(this.currentRow);
							fieldMeta.LengthText = theValue;
						} else if( "KEYFLAG".Equals(columnName) ) {
							ColumnMetadata fieldMeta = this.GetColumn(this.currentRow);

							// KEYFLAG "X" marks a key field, and any other value clears the flag.
							if( StringUtil2.uQ(theValue, "X") ) {
								fieldMeta.IsKey = true;
							} else {
								fieldMeta.IsKey = false;
							}
						} else if( "PRECFIELD".Equals(columnName) ) {
							ColumnMetadata fieldMeta = this.GetColumn(this.currentRow);
							// A field counts as standard when its PRECFIELD passes
							// IsSapSystemName.
							fieldMeta.IsIncluded = this.IsSapSystemName(theValue);
						}
					} else {
						// After moving the pointer, i-- replays the same index, and it now
						// matches, so the loop moves on.
						this.currentRow = StringUtil2.CG(row.Br("Row"));
						i--;
					}
				}
			}
		}

		/// <summary>
		/// Returns the entry at rowNum or appends one new entry, which lands at index Count. Rows
		/// must therefore arrive in order starting at 0, so row 0 on an empty list creates entry 0.
		/// </summary>
		private ColumnMetadata GetColumn(int rowNum) {
			ColumnMetadata fieldInfo;

			if (this.columns.p() > rowNum) {
				fieldInfo = (ColumnMetadata)this.columns.F(rowNum);
			} else {
				fieldInfo = new ColumnMetadata(this.TypeMapping);
				this.columns.Add(fieldInfo);
			}

			return fieldInfo;
		}

		/// <summary>
		/// Matching ignores case. Labels "Name", "name" and "NAME" come out as "Name", "name2" and
		/// "NAME3".
		/// </summary>
		private string MakeUniqueLabel(string name) {
			string ret = name;
			int i = 2;

			while (this.usedLabels.ContainsKey(ret.ToLower())) {
				ret = name + i;
				++i;
			}

			this.usedLabels.W(ret.ToLower(), ret);
			return ret;
		}

		private RowValues columns = new RowValues();
		/// <summary>
		/// The row number whose values Visit is applying. It starts at 0 to match the first
		/// DFIES_TAB row.
		/// </summary>
		private int currentRow = 0;
		private bool useSimpleNames = false;
		private bool useInternalNames = false;
		private bool useLabels = false;
		private bool includeDescriptions = false;
		/// <summary>
		/// Keyed by the lower-cased label so that MakeUniqueLabel ignores case.
		/// </summary>
		private PropertyDictionary<string, string> usedLabels = new PropertyDictionary<string, string>();
	}
}
