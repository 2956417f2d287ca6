/*
 * Configures this provider's shared static state and turns a parsed SQL statement into the clause
 * text the remote query language expects. XRC's static constructor fills the options in v, passes
 * an XRT to Ye.w and a COUNT function to Rp.N, and maps operation keys in U to handler classes.
 * XRT creates XRF mappings, and each XRF forwards every request to its own XRO. XRO answers three
 * extra names, QBOSelect, QBOWhere and QBOOrderBy, by rebuilding those clauses from the statement
 * and the table's includable column rows; every other name goes to the base mapping. Column
 * metadata under other:* keys drives renaming, US-edition checks and value formatting.
 */
using System;
using System.Data.Common;

using evdefen.util;
using evdefen.util.data;
using evdefen.util.odbc;
using evdefen.util.net;

using evdefen.provider;
using evdefen.provider.extensions;

using evdefen.provider.ipp;

namespace rno150J
{
	internal class XRC
	{
		public static bool X;
		public static bool u;

		public static Dv v;
		
		/// <summary>
		/// Holds the same name as the only function that the static constructor creates.
		/// </summary>
		public static string[] cce = new string[] { "COUNT" };

		public static string[] q =
		{
			"CreateAPAgingDetailReport.RSB", "CreateAPAgingSummaryReport.RSB", "CreateARAgingDetailReport.RSB", "CreateARAgingSummaryReport.RSB", 
			"CreateBalanceSheetSummaryReport.RSB", "CreateCustomerBalanceDetailReport.RSB", "CreateCustomerBalanceReport.RSB", "CreateCustomerIncomeReport.RSB", 
			"CreateCustomerSalesReport.RSB", "CreateExpensesByVendorReport.RSB", "CreateGeneralLedgerDetailReport.RSB", 
			"CreateInventoryValuationSummaryReport.RSB", "CreateProfitAndLossDetailReport.RSB", "CreateProfitAndLossSummaryReport.RSB", "CreateSalesByClassReport.RSB", 
			"CreateSalesByDepartmentReport.RSB", "CreateSalesByProductReport.RSB", "CreateStatementOfCashFlowReport.RSB", "CreateTrialBalanceReport.RSB", 
			"CreateVendorBalanceDetailReport.RSB", "CreateVendorBalanceReport.RSB"
		};

		/// <summary>
		/// Maps uppercase operation keys to handler types. The update, search and test-connection
		/// keys lead to XRJ, XRq and XRe, whose ht methods build and send those requests.
		/// </summary>
		public static XFF<string, System.Type> U = new XFF<string, System.Type>();
		public static XFF<string, System.Type> V;

		/// <summary>
		/// Runs once, before any static member of XRC is first used, so v, the XRT and the COUNT
		/// function are set up before U is read.
		/// </summary>
		static XRC()
  		{ 
 			v = new Dv();
			// Each option goes in as one name=value string, the same form a connection string
			// uses.
			v.Q("UseOAuth=*");
			v.Q("HasEmbeddedOAuthToken=False");
			v.Q("ReplicationTimeCheckColumn=MetaData_LastUpdatedTime");
			v.Q("ReplicationSupportDeleted=true");
			v.Q("ReplicationGetDeletedBuffer=false");
  			Ye.w(new XRT());


			// Creates COUNT with 1 as both the minimum and maximum argument count, so it takes
			// exactly one argument. The final true makes XRA read its value under the column key
			// string rather than the lowercased column name.
			Rp.N(new XRA("COUNT", "int", 1, 1, true));


			U.c("MELMETRO.QUICKBOOKSONLINEADOOPS.ONLINEADD", typeof(XDR));
			U.c("MELMETRO.QUICKBOOKSONLINEADOOPS.ONLINECREATEREPORTSCHEMA", typeof(XDM));
			U.c("MELMETRO.QUICKBOOKSONLINEADOOPS.ONLINEDELETE", typeof(XDS));
			U.c("MELMETRO.QUICKBOOKSONLINEADOOPS.ONLINEEXECUTEREPORT", typeof(XRW));
			U.c("MELMETRO.QUICKBOOKSONLINEADOOPS.ONLINEGETDELETED", typeof(XRG));
			U.c("MELMETRO.QUICKBOOKSONLINEADOOPS.ONLINESEARCH", typeof(XRq));
			U.c("MELMETRO.QUICKBOOKSONLINEADOOPS.ONLINETESTCONNECTION", typeof(XRe));
			U.c("MELMETRO.QUICKBOOKSONLINEADOOPS.ONLINEUPDATE", typeof(XRJ));
			U.c("MELMETRO.QUICKBOOKSONLINEADOOPS.ONLINEEXECUTESTOREDPROCEDURE", typeof(XRX));
			U.c("MELMETRO.QUICKBOOKSONLINEADOOPS.ONLINEEXECUTEOAUTHOP", typeof(XDZ));
		}
	}


	/// <summary>
	/// Row function that computes nothing itself: its result is a value read from the row passed
	/// in.
	/// </summary>
	internal sealed class XRA : RG
	{
		private bool useColumnKey;

		public XRA(string name, string dataType, int minArguments, int maxArguments, bool useKey)

 			: base(name, dataType, minArguments, maxArguments)
		{
			useColumnKey = useKey;
		}

		///+ Returns the value of the function
		public override string W(XCW row, MO column, string[] arguments, string[] argumentTypes)
		{
			// With useColumnKey set, the row is read under the string HN.f returns for the column.
			// Otherwise it is read under the column's i in lower case, so an i of Total is read as
			// total.
			if (useColumnKey) {
				string strKey = HN.f(column);

				return row.LP(strKey);
			} else {
				return row.LP(column.i.ToLower());
			}
		}

		/// <summary>
		/// Returns true whatever the row, column or arguments.
		/// </summary>
		public override bool ek()
		{
			bool tmpValue = true;
			return tmpValue;
		}

		/// <summary>
		/// Returns the constructor flag, which is true for the COUNT instance.
		/// </summary>
		public override bool ex()
		{
			bool tmpValue = useColumnKey;
			return tmpValue;
		}
	}


	/// <summary>
	/// Mapping handed out by XRT. It has no logic of its own and passes both the name list and each
	/// lookup to a private XRO.
	/// </summary>
	internal class XRF : RA
	{
		/// <summary>
		/// Each XRF owns its own XRO, so the table name that XRO caches is not shared between
		/// mappings.
		/// </summary>
		private XRO mapping = new XRO();

		public override XFU<string> eW()
		{
			XFU<string> C = mapping.eW();

			return C;
		}

		public override string tt(string name, Hl context)
		{
			string strValue = mapping.tt(name, context);

			return strValue;
		}
	}

	/// <summary>
	/// Computes the three QBO* values on demand from the request context and adds their names to
	/// the base name list.
	/// </summary>
	internal class XRO : RF
	{
		/// <summary>
		/// These are the same names that XRq reads from its query settings to form the SELECT,
		/// WHERE and ORDERBY parts of its request.
		/// </summary>
		public static string r = "QBOOrderBy";
		public static string V = "QBOWhere";
		public static string M = "QBOSelect";

		/// <summary>
		/// Stays empty until the first resolve. It then holds the table name read from the context
		/// and is kept for later calls on this instance.
		/// </summary>
		private string tableName = "";

		public override XFU<string> eW()
		{
			XFU<string> eartifact = base.eW();
			eartifact.Add(XRO.r);
			eartifact.Add(XRO.V);
			eartifact.Add(XRO.M);

			return eartifact;
		}

		/// <summary>
		/// A computed value wins. An empty or null result falls through to the base mapping, and so
		/// does every name other than the three QBO* names, because resolveValue returns "" for
		/// them.
		/// </summary>
		public override string tt(string name, Hl context)
		{
				string strValue = this.resolveValue(name, context);
				if ((strValue == null || strValue.Length <= 0)) {
					strValue = base.tt(name, context);
				}
				return strValue;
		}

		private string resolveValue(string name, Hl context)
		{
			try
			{
				// The table name is read once per instance. Any failure while reading it is
				// rethrown as an XeW with code 500, carrying XUG.Wx of the original exception.
				if ((this.tableName.Equals("")))
				{		
					this.tableName = context.X(true).LP("tablename");
				}
			}
			catch (Exception ex)
			{
				throw new XeW("500", XUG.Wx(ex));
			}

			// All three branches set the country code to US under the XUG.DB test. Only a code
			// equal to us in any case changes the output: it drops or rejects columns whose
			// other:countrycode does not contain us.
			if ((XFY.i(name, XRO.r)))
			{	
				string countryCode = context.o.l("countrycode");
				if ((XUG.DB(countryCode))) {
					countryCode = "US";
				}

				XOW eartifact = new XOW();
				// With no order list Y in the statement, the result is empty and tt falls back to
				// the base mapping.
				if ((context.w.bcn.Y != null)) {
					buildOrderBy(eartifact, context.w.bcn.Y, context.F, countryCode);
				}

				return eartifact.ToString();
			}
			else if ((XFY.i(name, XRO.V)))
			{
				string countryCode = context.o.l("countrycode");
				if ((XUG.DB(countryCode))) {
					countryCode = "US";
				}

				XFU<XCW> includable_columns = context.F;
				XOW eartifact = new XOW();
				// A clause is built only when the statement has a condition. context.U supplies
				// the relations used for some values, and u supplies the artifact maps used to
				// rename columns.
				if ((((YY) context.w.K()).o != null)) {
					buildWhere(((YY) context.w.K()).o, eartifact, context.U, includable_columns, ((YY) context.w.K()).u, countryCode);
				}
				return eartifact.ToString();
			}
			else if ((XFY.i(name, XRO.M)))
			{
				string countryCode = context.o.l("countrycode");
				if ((XUG.DB(countryCode))) {
					countryCode = "US";
				}
				XFU<XCW> includable_columns = context.F;
				XOW eartifact = new XOW();

				// Reads SelectColumns from the base mapping and splits it on commas. An empty
				// setting yields an empty QBOSelect.
				string selectColumns = base.tt("SelectColumns", context);
				if ((selectColumns.Length > 0)) {
					string[] columns = XUG.Cr(selectColumns, ",");
					buildSelect(eartifact, columns, includable_columns, countryCode);
				}
				return eartifact.ToString();
			}
			else
			{
				return "";
			}
		}

		/// <summary>
		/// Turns the requested columns into a de-duplicated select list of dotted paths that also
		/// holds every parent path. Example: Line_Amount with no matching column row becomes
		/// Line.Amount, and the list is written as "Line, Line.Amount". A later Line_Id adds only
		/// Line.Id.
		/// </summary>
		private static void buildSelect(XOW output, string[] columns, XFU<XCW> includableColumns, string countryCode)
		{
			XAZ selectNames = new XAZ();
			for (int i = 0; i < columns.Length; i++)
			{
				string strColumn = columns[i];
				string strName = strColumn;
				// A * anywhere in the list ends the method with a select list of just *. Names
				// gathered from earlier columns are never written, because they are only emitted
				// after the loop.
				if ((strName.Equals("*")))
				{
					output.N(0, output.j());
					output.CB("*");
					return;
				}

				using (XFN<XCW> tmpRowEnumerator = includableColumns.D())
				{
					while (tmpRowEnumerator.MoveNext())
					{
						var tmpRow = tmpRowEnumerator.get_Current();
						// Column names match rows ignoring case, and the row's other:selectname
						// then replaces the name. Under the US edition, a row whose
						// other:countrycode lacks us blanks the name, so it adds no path.
						if ((tmpRow.LP("ColumnName").ToLower().Equals(strName.ToLower())))
						{
							strName = tmpRow.LP("other:selectname");
							if ((countryCode.ToLower().Equals("us")))
							{
								string tmpCountryCode = tmpRow.LP("other:countrycode").ToLower();
								if ((!tmpCountryCode.ToLower().Contains("us"))) {
									strName = "";
								}
							}

							break;
						}
					}
				}

				// Underscores become dots, so MetaData_LastUpdatedTime selects
				// MetaData.LastUpdatedTime.
				strName = strName.Replace("_", ".");
				string[] parts = XFY.u(strName, ".");
				for (int j = 0; j < parts.Length; j++)
				{
					// Builds the path made of parts 0 to j. For parts A, B and C this yields A,
					// then A.B, then A.B.C.
					string strPath = "";
					if ((j > 0))
					{
						for (int k = 0; k < j; k++)
						{
							strPath = strPath + parts[k] + ".";
						}

					}

					strPath = strPath + parts[j];
					if ((!strPath.Equals("") && !selectNames.Contains(strPath)))
					{
						selectNames.Add(strPath);
					}

				}


			}

			// Paths are written in first-seen order, separated by a comma and a space.
			for (int m = 0; m < selectNames.c(); m++)
			{
				string strName = (string)selectNames.D(m);
				if ((output.j() > 0))
				{
					output.CB(", ");
				}

				output.CB(strName);
		    }	

		}

		/// <summary>
		/// Writes the order list first and runs the column checks afterwards. Example: ordering by
		/// MetaData_LastUpdatedTime descending and then Id ascending gives
		/// "MetaData.LastUpdatedTime DESC, Id ASC".
		/// </summary>
		private static void buildOrderBy(XOW output, XFU<MH> orderBys, XFU<XCW> columns, string countryCode)
		{
			XAZ orderByColumns = new XAZ();
			using (XFN<MH> tmpOrderByEnumerator = orderBys.D())
			{
				while (tmpOrderByEnumerator.MoveNext())
				{
					MH tmpOrderBy = tmpOrderByEnumerator.get_Current();
					string strColumnName = tmpOrderBy.P;
					// Names are rejected by suffix before any column lookup, so a name ending in
					// Aggregate or Ref_Name fails even if its column row allows ordering.
					if (strColumnName.EndsWith("Aggregate"))
					{
						throw new XeW("Error", "It is not possible to order by an aggregate column.");
					}
					else if (strColumnName.EndsWith("Ref_Name")) {
						throw new XeW("Error", "QuickBooks will not allow reference name columns to be used in the ORDER BY statement.");
					}
					// The lowercased, still-underscored name is kept for matching against
					// ColumnName in the check loop below.
					orderByColumns.Add(strColumnName.ToLower());
					strColumnName = strColumnName.Replace("_", ".");
					if (output.j() > 0)
					{
						output.CB(", ");
					}
					if (tmpOrderBy.l == YR.Ascending)
					{
						output.CB(strColumnName + " ASC");
					}
					else {
						output.CB(strColumnName + " DESC");
					}
				}
			}

			// Only ordered columns that appear among the includable rows are checked. They must
			// have other:orderby true and, under the US edition, an other:countrycode containing
			// us.
			using (XFN<XCW> tmpColumnEnumerator = columns.D())
			{
				while (tmpColumnEnumerator.MoveNext())
				{
					XCW tmpColumn = tmpColumnEnumerator.get_Current();
					if (orderByColumns.Contains(tmpColumn.LP("ColumnName").ToLower()))
					{
						bool boolIsAvailableForOrderBy = XUG.Ce(((string)tmpColumn.LP("other:orderby")), false);
						if (!boolIsAvailableForOrderBy) {
							throw new XeW("Error", "The column " + tmpColumn.LP("ColumnName") + " cannot be used in the ORDER BY clause.");
						}
						if (countryCode.ToLower().Equals("us"))
						{
							string strCountryCode = tmpColumn.LP("other:countrycode").ToLower();
							if (!strCountryCode.ToLower().Contains("us"))
							{
								throw new XeW("Error", "The column " + tmpColumn.LP("ColumnName") + " is not available for use in the U.S. edition of QuickBooks Online.");
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Recursively turns a parsed condition tree into where-clause text. Binary nodes join both
		/// sides with AND or OR. Any other node is one comparison: it is renamed to the service
		/// field name, checked against the column rows, formatted by data type and escaped.
		/// Example: Name = O'Brien on a plain text column gives "Name = 'O\'Brien'".
		/// </summary>
		private static void buildWhere(MG condition, XOW output, XFU<HK> relations, XFU<XCW> columns, XFU<YZ> artifactMaps, string countryCode)
		{
			if (condition is Mq)
			{
				Mq tmpBinary = (Mq)condition;
				string strOperation = "";
				switch (tmpBinary.r)
				{
					case MK.com_jnetdirect_jsql_syntax_Fs:
						strOperation = "AND";
						break;
					case MK.com_jnetdirect_jsql_syntax_Fr:
						strOperation = "OR";
						break;
				}

				XOW strLeft = new XOW();
				buildWhere(tmpBinary.V, strLeft, relations, columns, artifactMaps, countryCode);
				XOW strRight = new XOW();
				buildWhere(tmpBinary.R, strRight, relations, columns, artifactMaps, countryCode);

				// A side that produced no text is dropped, so a skipped key comparison turns A AND
				// B into the other side alone, with no dangling operator. The right side's text
				// comes first in the joined result.
				if (strRight.j() > 0 && strLeft.j() > 0)
				{
					output.CB(strRight.ToString() + " " + strOperation + " " + strLeft.ToString());
				}
				else if (strRight.j() > 0)
				{
					output.CB(strRight);
				}
				else if (strLeft.j() > 0)
				{
					output.CB(strLeft);
				}
			}
			else
			{
				MJ tmpComparison = (MJ)condition;
				// Operator text is upper-cased and mapped: IS becomes =, and <> and IS NOT become
				// !=. BEGINSWITH, CONTAINS and ENDSWITH become markers that are turned into LIKE
				// patterns further down.
				string strOperator = tmpComparison.tormenex.ToUpper();
				string strOp = "";
				if (strOperator.Equals("=") || strOperator.Equals("IS"))
				{
					strOp = "=";
				}
				else if (strOperator.Equals(">="))
				{
					strOp = ">=";
				}
				else if (strOperator.Equals("<>") || strOperator.Equals("!=") || strOperator.Equals("IS NOT"))
				{
					strOp = "!=";
				}
				else if (strOperator.Equals("<="))
				{
					strOp = "<=";
				}
				else if (strOperator.Equals("<"))
				{
					strOp = "<";
				}
				else if (strOperator.Equals(">"))
				{
					strOp = ">";
				}
				else if (strOperator.Equals("LIKE"))
				{
					strOp = "LIKE";
				}
				else if (strOperator.Equals("BEGINSWITH"))
				{
					strOp = "StartsWith";
				}
				else if (strOperator.Equals("CONTAINS"))
				{
					strOp = "Contains";
				}
				else if (strOperator.Equals("ENDSWITH"))
				{
					strOp = "EndsWith";
				}
				else if (strOperator.Equals("IN"))
				{
					strOp = "IN";
				}

				// Starts from the name as written in the statement. An MO artifact map whose i
				// matches it, ignoring case, replaces it with the map's C, and a later match wins.
				string strName = tmpComparison.R.F;
				using (XFN<YZ> tmpArtifactmapEnumerator = artifactMaps.D())
				{
					while (tmpArtifactmapEnumerator.MoveNext())
					{
						YZ tmpArtifactMap = tmpArtifactmapEnumerator.get_Current();
						if (!(tmpArtifactMap is MO))
						{
						}
						else if (tmpArtifactMap.i.ToLower().Equals(strName.ToLower()))
						{
							strName = tmpArtifactMap.C;
						}
					}
				}

				// Now we ensure it's an includable column.
				string strDataSourceDataType = "";
				// The first column row whose ColumnName matches through XTK.ap decides the name. A
				// key column uses other:selectname, other columns use other:filtername when it is
				// set, and otherwise the row's column name is used; the row's
				// other:datasourcedatatype is also captured.
				using (XFN<XCW> tmpColumnEnumerator = columns.D())
				{
					while (tmpColumnEnumerator.MoveNext())
					{
						XCW tmpColumn = tmpColumnEnumerator.get_Current();
						if (tmpColumn.LP("ColumnName") == null || !XTK.ap(tmpColumn.LP("ColumnName"), strName))
						{
						}
						else
						{
							strName = tmpColumn.LP("columnname");
							bool boolIsKey = XUG.Ce(((string)tmpColumn.LP("iskey")), false);
							if (XUG.Ce(((string)tmpColumn.LP("iskey")), false))
							{
								strName = tmpColumn.LP("other:selectname");

							}
							else if (!XUG.DB(tmpColumn.LP("other:filtername")))
							{
								strName = tmpColumn.LP("other:filtername");
							}

							strDataSourceDataType = tmpColumn.LP("other:datasourcedatatype");
							bool boolIsInWhereClause = XUG.Ce(((string)tmpColumn.LP("other:whereclause")), false);
							// For a column not marked other:whereclause, a key column makes this
							// comparison produce no text, which the parent's AND/OR then drops;
							// any other column throws. If no row matches at all, none of these
							// checks run and the data type stays empty, so values are handled as
							// text.
							if (!boolIsInWhereClause)
							{
								if (boolIsKey)
								{
									return;
								}
								else {
									throw new XeW("Error", "The column " + tmpColumn.LP("ColumnName") + " cannot be used in the WHERE clause.");
								}
							}
							else if (countryCode.ToLower().Equals("us"))
							{
								string strCountryCode = tmpColumn.LP("other:countrycode").ToLower();
								if (!strCountryCode.ToLower().Contains("us"))
								{
									throw new XeW("Error", "The column " + tmpColumn.LP("ColumnName") + " is not available for use in the U.S. edition of QuickBooks Online.");
								}
							}

							if ((strDataSourceDataType != null) && strDataSourceDataType.Length > 0)
							{
								strDataSourceDataType = strDataSourceDataType.ToLower();
								break;
							}

							break;
						}
					}
				}

				// Uses the same dotted form as the select and order-by lists.
				strName = strName.Replace("_", ".");

				XAZ strValues = new XAZ();
				// IN takes every item of the value list, and other operators take the single
				// value. Items for which o() is true are looked up in relations with HN.v and
				// replaced by that relation's j when one exists.
				if (strOp.Equals("IN"))
				{
					SW items = (SW)tmpComparison.a;
					for (int i = 0; i < items.c(); i++)
					{
						if (items.N(i).o() && relations != null) {
							HK tmpRelation = HN.v(relations, items.N(i).F);
							if (tmpRelation != null && tmpRelation.j != null)
							{
								strValues.Add(tmpRelation.j + "");
							}
						}
						else
						{
							strValues.Add(items.N(i).F ?? "");
						}
					}
				}
				else
				{
					strValues.Add(tmpComparison.a.F);
					if (tmpComparison.a.o() && relations != null)
					{
						HK tmpRelation = HN.v(relations, tmpComparison.a.F);
						if (tmpRelation != null && tmpRelation.j != null)
						{
							strValues.r(0, tmpRelation.j + "");
						}
					}
				}

				// Formats each value by its lowercased data type: datetime as
				// yyyy-MM-dd'T'HH:mm:ss plus Z, date as yyyy-MM-dd, boolean as bare true or false,
				// and anything else escaped by c. Every type except boolean is then wrapped in
				// single quotes, and aggregate columns throw here.
				for (int i = 0; i < strValues.c(); i++)
				{
					if (strDataSourceDataType.Equals("datetime"))
					{
						string strFormat = "yyyy-MM-dd'T'HH:mm:ss";

						XbS valueDateTime = XbS.Q((string)strValues.D(i)).f();

						strValues.r(i, valueDateTime.X(strFormat) + "Z");
					}
					else if (strDataSourceDataType.Equals("date"))
					{
						string strFormat = "yyyy-MM-dd";
						XbS valueDateTime = XbS.Q((string)strValues.D(i)).f();

						strValues.r(i, valueDateTime.X(strFormat));
					}
					else if (strDataSourceDataType.Equals("boolean"))
					{
						strValues.r(i, XMi.Q((string)strValues.D(i)) ? "true" : "false");
					}
					else
					{
						strValues.r(i, XRO.c((string)strValues.D(i)));
					}

					if (strDataSourceDataType.Equals("boolean"))
					{
					}
					else if (strDataSourceDataType.Equals("aggregate"))
					{
						throw new XeW("Error", "The " + strName + " may not be used as criteria in the SELECT statement.");
					}
					else
					{
						strValues.r(i, "'" + strValues.D(i) + "'");
					}
				}

				// Pattern operators rely on the quotes added above, because % goes just inside
				// them. A value 'abc' becomes '%abc' for EndsWith, 'abc%' for StartsWith and
				// '%abc%' for Contains, and the operator becomes LIKE. Only the first value is
				// changed.
				if (strOp.Equals("EndsWith"))
				{
					if (!(((string)strValues.D(0))).StartsWith("%") && !(((string)strValues.D(0))).StartsWith("*"))
					{
						strValues.r(0, ((string)strValues.D(0)).Insert(1, "%"));
					}
					strOp = "LIKE";
				}
				else if (strOp.Equals("StartsWith"))
				{
					if (!(((string)strValues.D(0))).EndsWith("%") && !(((string)strValues.D(0))).EndsWith("*"))
					{
						strValues.r(0, ((string)strValues.D(0)).Insert(((string)strValues.D(0)).Length - 1, "%"));
					}
					strOp = "LIKE";
				}
				else if (strOp.Equals("Contains"))
				{
					if (!(((string)strValues.D(0))).StartsWith("%") && !(((string)strValues.D(0))).StartsWith("*"))
					{
						strValues.r(0, ((string)strValues.D(0)).Insert(1, "%"));
					}
					if (!(((string)strValues.D(0))).EndsWith("%") && !(((string)strValues.D(0))).EndsWith("*"))
					{
						strValues.r(0, ((string)strValues.D(0)).Insert(((string)strValues.D(0)).Length - 1, "%"));
					}
					strOp = "LIKE";
				}

				// IN writes the quoted values separated by bare commas, as in Id IN ('1','2').
				// Other operators use only the first value, as in Amount >= '10'.
				if (strOp.Equals("IN"))
				{
					output.CB(strName + " " + strOp + " (");
					for (int i = 0; i < strValues.c(); i++)
					{
						if (i > 0)
						{
							output.CB(",");
						}
						output.CB((string)strValues.D(i));
					}
					output.CB(")");
				}
				else {
					output.CB(strName + " " + strOp + " " + ((string)strValues.D(0)));
				}
			}
		}

		/// <summary>
		/// Escapes text for single-quoted literals. Backslashes are doubled first, so the
		/// backslashes added before quotes are not doubled again: a\b'c becomes a\\b\'c.
		/// </summary>
		public static string c(string a)
		{
			a = a.Replace("\\", "\\\\");
			a = a.Replace("'", "\\'");
			return a;
		}
	}


	/// <summary>
	/// Each call to eq builds a new XRF, and so a new XRO with its own cached table name.
	/// </summary>
	internal sealed class XRT : YG
	{
		public override RA eq()
		{
			RA tmpMapping = new XRF();
			return tmpMapping;
		}
	}
}
