/*
 * Generates an RSD schema for a custom Profit and Loss report whose number of label columns
 * depends on tracking categories or on periods. Execute reads the inputs and decides where the
 * schema goes: the caller's stream, a file in an ACCOUNTING folder under the connection's
 * Location, or the FileData output. With tracking categories, getColumnCount queries the
 * TrackingCategories table through the connection to size the report; otherwise periods plus
 * timeframe decide the size. getSchema then writes one Label attribute and one value mapping per
 * column, and the text is delivered to the chosen target.
 */
using System;
using System.IO;

namespace ProviderSettings
{
	/// <summary>
	/// A process for creating custom Profit and Loss reports using Tracking Category names or IDs and optional date and period parameters.
	/// </summary>
	internal class ProfitAndLossReportProcedure : XeroOperationBase, IOperation
	{
		public string GetRequestSuffix()
		{
			string rv = "";
			return rv;
		}

		public void Execute(OperationContext data)
		{
			LoadContext(data);

			QueryContext conn = (QueryContext)data.Nl("connection");
			int colCount = 1;
			string tCatId1 = "";
			string tCatId2 = "";
			string timeframe = "";
			int periods = 0;
			string reportPath = "";
			string tenantId = "";

			tCatId1 = NameEncoder.cQ(data.Na("trackingCategoryID"), "");
			tCatId2 = NameEncoder.cQ(data.Na("trackingCategoryID2"), "");
			timeframe = NameEncoder.cQ(data.Na("Timeframe"), "");
			periods = NameEncoder.cN(data.Na("periods"), 0);
			tenantId = NameEncoder.cQ(data.Na("tenantId"), "");
			// When NameEncoder.OT pairs tenantId with ignore, tenantId is cleared, so it is
			// handled as if no tenant were given.
			if (NameEncoder.OT(tenantId, "ignore"))
				tenantId = "";

			string reportName = NameEncoder.cQ(data.Na("ReportName"), "");

			reportPath = conn.FF("Location");
			FileContent fileStream = (FileContent)data.Nl("stream:FileStream");
			int reportOperation;
			// A stream takes priority over Location; only without a stream is the report written
			// to disk.
			if (fileStream != null)
				reportOperation = 1;
			else if (!NameEncoder.br(reportPath))
			{
				// e.g. Location base and ReportName PL give base\ACCOUNTING\PL.rsd.
				string reportFolder = reportPath + "\\ACCOUNTING\\";
				reportPath = reportFolder + reportName + ".rsd";
				// Names such as ..\x that resolve outside the ACCOUNTING folder are rejected
				// before any file is written.
				if (!IsInsideFolder(reportFolder, reportPath))
				{
					throw new XeroException("XeroOpsCreateReport", "ReportName must name a file inside the report folder.");
				}
				reportOperation = 0;
			}
			else
			{
				reportOperation = 2;
			}

			if (reportOperation == 0)
			{
				conn.d(ConnectionAction.S, "CreateReportSchema");
			}

			// Tracking categories take precedence: periods and timeframe only set the count when
			// neither category id is given.
			if ((!NameEncoder.br(tCatId1)) || (!NameEncoder.br(tCatId2)))
			{
				colCount = getColumnCount(tCatId1, tCatId2, tenantId);
			}
			else
			{
				// periods must be 1 to 11 and a timeframe must be given; e.g. periods 3 gives 5
				// columns.
				if ((periods > 0) && (periods < 12) && (!NameEncoder.br(timeframe)))
				{
					colCount = periods + 2;
				}
				else
					throw new XeroException("XeroOpsCreateReport", "Must set a valid value for one of the following: trackingCategoryId, trackingCategoryId2, Periods + Timeframe");
			}

			string schema = getSchema(colCount, tCatId1, tCatId2, periods, timeframe, reportName, tenantId);

			if (reportOperation == 0)
			{
				FileContentFactory.J(data, schema, reportPath, 2);
			}
			else if (reportOperation == 2)
			{
				data.ey("FileData", schema);
			}
			else if (fileStream != null)
			{
				// An IOException from fileStream.NS becomes a XeroException with code 500; any
				// exception from ly in the finally block is discarded.
				try
				{
					fileStream.NS(NameEncoder.xF(schema));
				}
				catch (System.IO.IOException ex)
				{
					throw new XeroException("500", NameEncoder.xe(ex));
				}
				finally
				{
					try
					{
						fileStream.ly();
					}
					catch (Exception)
					{
					}
				}
			}

			data.ey("Success", "true");
			data.lx();
			return;
		}

		/// <summary>
		/// Gets the number of columns that will be in the ProfitAndLossStandard report.
		/// </summary>
		/// <returns></returns>
		private int getColumnCount(string trackingCategoryId1, string trackingCategoryId2, string tenantId)
		{
			QueryContext conn = (QueryContext)this.context.Nl("connection");
			// The IN list is opened here and closed below with one or two ids, e.g. ids A and B
			// give IN ('A', 'B'), and id A alone gives IN ('A').
			string selectColumnCount = "SELECT TrackingCategoryId FROM TrackingCategories WHERE TrackingCategoryId IN ('{0}'";
			QueryStringBuilder sqlQuery = new QueryStringBuilder(NameEncoder.bh(selectColumnCount, new string[] { EscapeSqlLiteral(trackingCategoryId1) }));
			if (!NameEncoder.br(trackingCategoryId2))
			{
				sqlQuery.UU(", '" + EscapeSqlLiteral(trackingCategoryId2) + "')");
			}
			else
			{
				sqlQuery.UU(")");
			}
			// A tenant filter is added only when a tenant is given; quotes in every value are
			// doubled by EscapeSqlLiteral first.
			if (!NameEncoder.br(tenantId))
			{
				sqlQuery.UU(" AND TenantId='" + EscapeSqlLiteral(tenantId) + "'");
			}

			EvdeFenStatement cat;
			MetadataElement[] catRow;
			ProcessResult catRes;
			try
			{
				cat = conn.FS().OS(conn, 1, sqlQuery.ToString());
				ProcessingState parameters = (ProcessingState)context.Nl("parameters");
				catRes = cat.Gp(parameters);
				catRow = catRes.bv();
			}
			catch (System.Exception ex)
			{
				throw new XeroException("XeroOpsCreateReport", NameEncoder.xe(ex));
			}

			// Rows whose id NameEncoder.OT pairs with the first category count as matched; all
			// other rows count as unmatched.
			int matchedCount = 0;
			int unmatchedCount = 0;
			try
			{
				while (catRes.bi())
				{
					string mId = catRes.Fc(0).ToString();
					if (NameEncoder.OT(mId, trackingCategoryId1))
					{
						matchedCount++;
					}
					else
						unmatchedCount++;
				}
			}
			catch (System.Exception ex)
			{
				throw new XeroException("XeroOpsCreateReport", NameEncoder.xe(ex));
			}

			// One row for each of two ids gives (1+1)*(1+1)+2 = 6; a single matching row gives
			// 2*1+2 = 4.
			int total_count = ((matchedCount + 1) * (unmatchedCount + 1)) + 2;

			return total_count;
		}

		/// <summary>
		/// Compares fully resolved paths, ignoring case. A trailing separator is added to the
		/// folder so that a sibling such as ACCOUNTINGX does not count as inside ACCOUNTING.
		/// </summary>
		private static bool IsInsideFolder(string folder, string path)
		{
			string folderFull = Path.GetFullPath(folder);
			if (!folderFull.EndsWith(Path.DirectorySeparatorChar.ToString()))
			{
				folderFull += Path.DirectorySeparatorChar;
			}
			string pathFull = Path.GetFullPath(path);
			return pathFull.StartsWith(folderFull, StringComparison.OrdinalIgnoreCase);
		}

		/// <summary>
		/// Doubles single quotes so a value cannot end the SQL string literal early, e.g. O'Neil
		/// becomes O''Neil; null stays null.
		/// </summary>
		private static string EscapeSqlLiteral(string value)
		{
			return value == null ? null : value.Replace("'", "''");
		}

		/// <summary>
		/// Generates custom rsd schema for profit and loss report.
		/// </summary>
		private static string getSchema(int totalColumns, string trackingCategoryId1, string trackingCategoryId2, int periods, string timeframe, string reportName, string tenantId)
		{
			// The report name is XML-escaped with SecurityElement.Escape before it goes into the
			// title attribute.
			QueryStringBuilder sqlQuery = new QueryStringBuilder("<api:script xmlns:api=\"http://apiscript.com/ns?v1\" xmlns:xs=\"http://www.evdefen.com/ns/rsbscript/2\" xmlns:other=\"http://apiscript.com/other?v1\">\n" +
									"  <api:info desc=\"A dynamically generated Profit and Loss report.\" title=\"" + System.Security.SecurityElement.Escape(reportName) + "\">\n" +
									"    <attr  name=\"ID\"                  key=\"true\"                  readonly=\"true\"                                    xs:type=\"integer\"                        desc=\"The row number.\" />");
			// One Label attribute per column, numbered from 1, e.g. 5 columns give Label1 to
			// Label5.
			for (int k = 1; k <= totalColumns; k++)
			{
				sqlQuery.UU("\n    <attr  name=\"Label" + k +  "\"                                          readonly=\"true\"                                    xs:type=\"string\"                         desc=\"The Label column of the ProfitAndLossStandard report.\" />");
			}
			sqlQuery.UU("\n    <attr name=\"AccountId\"                              readonly=\"true\"    reference=\"[Accounts].[AccountId]\"    xs:type=\"string\"                             desc=\"The ID of the row's account from the ProfitAndLossStandard report.\" />\n" +
									"    <input name=\"FromDate\"                       required=\"false\"                                                  xs:type=\"datetime\"                         desc=\"Show all payable invoices from this date for contact.\" />\n" +
									"    <input name=\"ToDate\"                         required=\"false\"                                                  xs:type=\"datetime\"                         desc=\"Show all payable invoices to this date for the contact.\" />\n" +
									"    <input name=\"TrackingOptionID\"               required=\"false\"                                                  xs:type=\"string\"                           desc=\"If you specify this parameter in addition to the trackingCategoryID then just one option will be returned (i.e. 1 column only)\" />\n" +
									"    <input name=\"TrackingOptionID2\"              required=\"false\"                                                  xs:type=\"string\"                           desc=\"If you specify this parameter in addition to a second trackingCategoryID then just one option will be returned combined with the option/s from the first tracking category.\" />\n" +
									"    <input name=\"PaymentsOnly\"                   required=\"false\"                                                  xs:type=\"boolean\"                          desc=\"Set this to true to get cash transactions only.\" />\n" +
									"    <input name=\"StandardLayout\"                 required=\"false\"                                                  xs:type=\"boolean\"                          desc=\"If you set this parameter to true then no custom report layouts will be applied to response.\" />\n");

			// The TenantId pseudo column is declared only when neither tracking category is given.
			if (NameEncoder.br(trackingCategoryId1) && NameEncoder.br(trackingCategoryId2))
			{
				sqlQuery.UU("    <attr  name=\"TenantId\"                       required=\"false\"                                                  xs:type=\"string\" ispseudocolumn=\"true\"   desc=\"The ID of the tenant to query instead of the connection tenant\" />\n");
			}
			sqlQuery.UU("  </api:info>\n");

			sqlQuery.UU(
				"\n  <api:set attr=\"Resource\" value=\"ProfitAndLoss\" />\n" +
				"  <api:set attr=\"TitleRepeatElement\" value=\"Response/Reports/Report/Rows/Row\" />\n" +
				"  <api:set attr=\"RowsRepeatElement\" value=\"/Response/Reports/Report/Rows/Row/Rows/Row\" />");
			// Each value is XML-escaped before it is placed in an api:set attribute; periods is
			// set only when it is positive.
			if (!NameEncoder.br(trackingCategoryId1))
			{
				sqlQuery.UU("\n  <api:set attr=\"TrackingCategoryID\" value=\"" + System.Security.SecurityElement.Escape(trackingCategoryId1) + "\" />");
			}
			if (!NameEncoder.br(trackingCategoryId2))
			{
				sqlQuery.UU("\n  <api:set attr=\"TrackingCategoryID2\" value=\"" + System.Security.SecurityElement.Escape(trackingCategoryId2) + "\" />");
			}
			if (periods > 0)
			{
				sqlQuery.UU("\n  <api:set attr=\"Periods\" value=\"" + periods + "\" />");
			}
			if (!NameEncoder.br(timeframe))
			{
				sqlQuery.UU("\n  <api:set attr=\"Timeframe\" value=\"" + System.Security.SecurityElement.Escape(timeframe) + "\" />");
			}
			if (!NameEncoder.br(tenantId))
			{
				sqlQuery.UU("\n  <api:set attr=\"TenantId\" value=\"" + System.Security.SecurityElement.Escape(tenantId) + "\" />");
			}
			sqlQuery.UU("\n\n  <api:script method=\"GET\">\n" +
									"    <api:call op=\"xeroadoReports\" out=\"toout\">");
			// Each LabelN is mapped to ColumnValueN with the same loop bound as above, so the
			// declared attributes and their mappings always line up.
			for (int i = 1; i <= totalColumns; i++)
			{
				sqlQuery.UU("\n      <api:set attr=\"Label" + i + "\" value=\"[ColumnValue" + i + " | def()]\" />");
			}
			sqlQuery.UU("\n      <api:set attr=\"AccountId\" value=\"[AttributeValue | def()]\" />\n" +
									"      <api:push item=\"toout\" />\n    </api:call>\n  </api:script>\n</api:script>");

			string schema = sqlQuery.ToString();

			return schema;
		}
	}
}
