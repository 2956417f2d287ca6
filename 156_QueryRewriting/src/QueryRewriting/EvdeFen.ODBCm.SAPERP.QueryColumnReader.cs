/*
 * Builds the column list for a table that stands for an SAP query. Initialize reads the query's
 * internal name, user group and workspace from the stored table info and puts them into the
 * request context. It then runs two commands that each call back Visit once per result row, and
 * currentCall tells Visit which command is feeding it. The first command's rows are joined into a
 * comma-separated variant string. The second command's rows each become a QueryColumnInfo, which
 * WriteColumn then emits one metadata row at a time, followed by a Variant pseudo column.
 */
namespace QueryRewriting {
	using System;
	using System.Data;

	class QueryColumnReader: SapMetadataBase, IReportVisitor {
		public new void Initialize(RequestContext context) {
			base.Initialize(context);
			this.catalogName = Connection.oa();
			this.schemaName = Connection.oB();
			this.useSimpleNames = Connection.Po("UseSimpleNames",this.useSimpleNames);

			// The "other:" values read below are the ones QueryTableReader.WriteTables writes for
			// each query table, so the table must have been listed that way first.
			TableInfo he = ColumnMapRewriter.X(Connection,null,null,context.aa("tablename"));
			string queryNamed = he.vs("other:internaltablename");
			string userGroupd = he.vs("other:usergroup");
			string workspaced = he.vs("other:workspace");

			// A wildcard name is rejected before any SAP call is made.
			if( queryNamed.IndexOf("*")>-1 ) {
				throw SapMessages.CreateErrorWithCode(ErrorCode.InvalidArgument,"The query cannot contain a '*' when creating a schema for the query.",new object[0]);
			}

			this.RequestContext.sf("Query",queryNamed);
			this.RequestContext.sf("UserGroup",userGroupd);
			this.RequestContext.sf("Workspace",workspaced);
			// currentCall has to be set before each oM call, because Visit decides from it whether
			// a row is a variant or a field.
			this.currentCall = "sapListQueries";

			context.oM(new SapQueryVariantCommand(), this.RequestContext, this);

			// Get Column Metadata
			this.currentCall = "sapGetQueryInfo";
			context.oM(new QueryFieldReader(), this.RequestContext, this);

			// This is worked out once from the query name and applied to every real column.
			bool isStandard = this.IsSapStandardName(queryNamed);

			for (int i=0;i<this.columns.p();++i) {
				WriteColumn(context,(QueryColumnInfo)this.columns.F(i),this.useSimpleNames,isStandard);
			}

			// The Variant pseudo column comes after all fields and is marked standard whatever the
			// query name is.
			QueryColumnReader.QueryColumnInfo variantCol = new QueryColumnReader.QueryColumnInfo();
			variantCol.columnName = "Variant";
			variantCol.description = "The variant for the query.";
			variantCol.isPseudoColumn = true;
			WriteColumn(context,variantCol,this.useSimpleNames,true);
		}

		/// <summary>
		/// Each call writes one metadata row and closes it with ew(). A length of 0 leaves out
		/// precision and size. For example, an integer of length 10 gets NumericPrecision "10" and
		/// ColumnSize "10", and decimal always gets scale 2.
		/// </summary>
		private static void WriteColumn(RequestContext context, QueryColumnInfo cMeta, bool useSimpleNames, bool isStandard) {
			string dataType = cMeta.GetDataTypeName();
			context.rw("ColumnName",useSimpleNames?StringUtil2.vx(cMeta.columnName):cMeta.columnName);
			context.rw("DataTypeName",dataType);

			if( cMeta.length > 0 ) {
				if( "decimal".Equals(dataType) ) {
					context.rw("NumericPrecision",""+cMeta.length);
					context.rw("NumericScale","2");
				} else if( "integer".Equals(dataType) || "double".Equals(dataType) ) {
					context.rw("NumericPrecision",""+cMeta.length);
				} else if( "time".Equals(dataType) ) {
					context.rw("NumericScale","0");
				}
				context.rw("ColumnSize",""+cMeta.length);
			}

			// An empty description falls back to the column name.
			context.rw("Description",cMeta.description.Equals("")?cMeta.columnName:cMeta.description);
			if (cMeta.fieldClass.Equals("output")) {
				context.rw("other:reflectvalue","false");
			} else {
				context.rw("other:reflectvalue","true");
			}
			// A null input index is written as an empty string.
			context.rw("other:inputindex",cMeta.inputIndex==null?"":cMeta.inputIndex);
			context.rw("IsPseudoColumn",StringUtil2.CD(cMeta.isPseudoColumn));
			context.rw("IsReadOnly","true");
			context.rw("IsStandardColumn",isStandard?"true":"false");

			context.ew();
		}

		/// <summary>
		/// In the variant pass, rows with values A then B leave variants as "A,B".
		/// </summary>
		public void Visit(ResultRow row) {
			if( this.currentCall.Equals("sapListQueries") ) {
				if( this.variants.Length > 0 )	{
					this.variants = this.variants + "," + row.Br("Variant");
				} else {
					this.variants = row.Br("Variant");
				}
			} else {
				QueryColumnReader.QueryColumnInfo colMeta = new QueryColumnInfo();
				colMeta.description = row.Br("FieldDescription");
				colMeta.fieldClass = row.Br("FieldClass");
				// Fields whose class is not output are input fields and are marked as pseudo
				// columns.
				if( StringUtil2.uQ(colMeta.fieldClass,"output") ) {
					colMeta.isPseudoColumn = false;
				} else {
					colMeta.isPseudoColumn = true;
				}
				colMeta.inputIndex = row.Br("FieldInputIndex");
				if( ! StringUtil2.CZ(row.Br("FieldApiName")) ) {
					colMeta.columnName = StringUtil2.vv(row.Br("FieldApiName"));
				} else {
					colMeta.columnName = StringUtil2.vv(row.Br("FieldName"));
				}
				colMeta.SetAbapType(row.Br("FieldType"));
				// Decimals and length stay 0 when StringUtil2.CZ flags their text, and a length of
				// 0 makes WriteColumn skip the size properties.
				if( ! StringUtil2.CZ(row.Br("FieldDecimals")) ) {
					colMeta.decimals = StringUtil2.CG(row.Br("FieldDecimals"));
				}
				if( ! StringUtil2.CZ(row.Br("FieldLength")) ) {
					colMeta.length = StringUtil2.CG(row.Br("FieldLength"));
				}
				this.columns.Add(colMeta);
			}
		}

		/// <summary>
		/// Holds QueryColumnInfo entries in the order the rows arrive, and WriteColumn emits them
		/// in that order.
		/// </summary>
		private RowValues columns = new RowValues();
		private string variants = "";
		private string currentCall = "";
		private bool useSimpleNames = false;


		private string catalogName = null;
		private string schemaName = null;

		/// <summary>
		/// Holds the fields read from one query row. dataType is set only through SetAbapType.
		/// </summary>
		internal sealed class QueryColumnInfo {
			public string description = "";
			public string columnName = "";
			public string fieldClass = "";
			public string inputIndex = "";
			public int length = 0;
			public int decimals = 0;
			public bool isPseudoColumn = false;

			private string dataType = "";

			public QueryColumnInfo() {

			}

			public string GetDataTypeName() {
				string theDataType = this.dataType;
				return theDataType;
			}

			public void SetAbapType(string dataType) {
				this.dataType = this.MapType(dataType);
			}

			/// <summary>
			/// Lower-cases the type before matching, so "PackedDecimal" maps to "double", and any
			/// unknown type maps to "string". The argument must not be null because of the ToLower
			/// call.
			/// </summary>
			private string MapType(string rsptype) {
				string retDataType = "";

				rsptype = rsptype.ToLower();

				if( rsptype.Equals("date") ) {
					retDataType = "date";
				} else if( rsptype.Equals("time") ) {
					retDataType = "time";
				} else if( rsptype.Equals("integer") ) {
					retDataType = "integer";
				} else if( rsptype.Equals("packeddecimal") || rsptype.Equals("float") ) {
					retDataType = "double";
				} else {
					retDataType = "string";
				}

				return retDataType;
			}
		}
	}
}
