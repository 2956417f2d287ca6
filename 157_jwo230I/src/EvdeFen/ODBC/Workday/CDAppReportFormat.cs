/*
 * Lists Workday custom reports as catalog tables. Consume checks that CustomReportURL lies under
 * the RaaS report URL and that an access token is present. It then streams the report index as
 * XML: bytes go through receiveTextChunk into a UTF-8 decoder, and characters go into a report
 * context mapped to Report_Entry fields. ProcessRecord turns each entry with a report namespace
 * and a system-user owner into a table keyed by its report URL. After parsing, errors are thrown.
 * Otherwise the tables get case-insensitively unique names and are emitted, filtered by TableName.
 */
using System;

namespace EvdeFen.ODBC.Workday
{
	internal class CDAppReportFormat : CDAppTextReader, ICDAppStorageReader, ICDXMLReceiver, ICDTextReceiver, ICDAppStreamConsumer
	{
		/// <summary>
		/// This buffer is set once the first nonzero error code arrives. After that, incoming bytes
		/// are treated as error text, not as report data.
		/// </summary>
		private CDMessageBuffer errors;
		private Exception failure;
		private CDCharDecoder decoder;
		/// <summary>
		/// This report context, built in Consume, must exist before any chunk is decoded, because
		/// the char overload of receiveTextChunk feeds it directly.
		/// </summary>
		private CDAppReportJobContext currentReport;
		private string reportURL;
		private string tableName;
		/// <summary>
		/// Tables keyed by report URL. A null value marks a URL seen more than once.
		/// </summary>
		private CDData<string, CDAppJobRecord> tablesAndFolders;

		public void Consume(CDAppJobContext jContext)
		{
			this.Prepare(jContext);
			jobContext = jContext;
			if (!CDAppReportCatalog.IsReports(jContext))
				return;
			string customURL = connection.getProperty("CustomReportURL");
			reportURL = getReportURL();
			if (!customURL.StartsWith(reportURL))
			{
				throw CDExceptionFactory.create("", "CustomReportURL does not look like a report. {0} must start with RaaS API URL {1}.", new object[] { customURL, reportURL });
			}
			string token = requestParams.get("token");
			if (StringFunctions.isEmpty(token))
			{
				throw CDExceptionFactory.create("", "No access token could be found. Please set InitiateOAuth=GETANDREFRESH or provide an OAuthAccessToken.", new object[0]);
			}
			tableName = jContext.getProperty("TableName");
			CDStreamSource textSource = createTextSource(customURL, false, null);
			CDXMLReader reader = new CDXMLReader(textSource);
			reader.setReceiver(this);
			decoder = new CDCharDecoder("utf-8", this);
			currentReport = new CDAppReportJobContext(jContext);
			currentReport.init(this);
			CDDataMapper mapper = new CDDataMapper();
			mapper.put("/Report_Data/Report_Entry/Report_Name", "Report");
			mapper.put("/Report_Data/Report_Entry/Web_Service_Namespace", "Namespace");
			mapper.put("/Report_Data/Report_Entry/Brief_Description", "BriefDesc");
			mapper.put("/Report_Data/Report_Entry/Report_Owner/ID", "OwnerIDs");
			// OwnerIDs and OwnerTypes are collected as parallel lists, so index i of one belongs
			// to index i of the other.
			mapper.put("/Report_Data/Report_Entry/Report_Owner/ID@type", "OwnerTypes");
			currentReport.setMapping(mapper);
			currentReport.collectRecords(false);
			currentReport.setBaseXPath("/Report_Data/Report_Entry");
			tablesAndFolders = new CDData<string, CDAppJobRecord>();
			try {
				reader.parse();
			} catch (Exception ex) {
				// An earlier failure recorded in receiveTextChunk takes precedence over the parse
				// exception.
				if (failure == null)
					failure = ex;
			} finally {
				reader.close();
			}
			string error = null;
			if (errors != null)
				error = errors.collect();
			// Buffered error text is preferred. The failure's message is used only when no error
			// text was buffered.
			if (failure != null)
				error = StringFunctions.coalesce(error, StringFunctions.messageOf(failure));
			if (!StringFunctions.isEmpty(error))
			{
				if (failure != null)
					throw new CDException("Workday", error, failure);
				throw new CDException("Workday", error);
			}
			CDData<string, string> usedNames = new CDData<string, string>();
			string[] keys = StringFunctions.keys(tablesAndFolders, true);
			for (int index = 0; index < keys.Length; index++)
			{
				string key = keys[index];
				CDAppJobRecord table = tablesAndFolders.get(key);
				// URLs reported more than once hold null and are left out entirely, not just
				// deduplicated.
				if (table == null)
					continue;
				string lowerName = table.get("TableName").ToLower();
				if (usedNames.ContainsKey(lowerName))
				{
					int m;
					// This finds the smallest suffix of 2 or more that is not yet taken. Names A,
					// a, A become A, a_2 and A_3.
					for (m = 2; usedNames.ContainsKey(lowerName + "_" + m); m++)
					{
					}
					string uniqueName = table.get("TableName") + "_" + m;
					table.set("TableName", uniqueName);
				}
				lowerName = table.get("TableName").ToLower();
				usedNames.set(lowerName, lowerName);
				// A TableName filter is matched case-insensitively, after the renaming, against
				// the unique name.
				if (StringFunctions.isEmpty(tableName) || StringFunctions.eqic(lowerName, tableName))
				{
					jContext.getTarget().reset(false);
					StringFunctions.copyRecord(table, jContext.getTarget(), false);
					jContext.collect();
				}
			}
		}
		public string getName()
		{
			string name = null;
			return name;
		}
		public void error(int code, string message)
		{
			// Code 0 is not an error, and only the first error is recorded.
			bool skip = code == 0 || errors != null;
			if (!skip)
			{
				errors = new CDMessageBuffer();
				try {
					errors.add("[").add(code.ToString()).add("] ").add(message);
				} catch (CDException) {
				}
			}
		}
		public void receiveTextChunk(int id, byte[] buffer, int offset, int count)
		{
			// Once decoding has failed, the remaining bytes are dropped.
			if (failure != null)
				return;
			if (errors != null)
			{
				try {
					// The third argument passed is offset + count, an end position, not a length.
					errors.add(buffer, offset, offset + count);
				} catch (CDException) {
				}
				return;
			}
			try {
				decoder.receiveChunk(buffer, offset, count);
			} catch (Exception ex) {
				failure = ex;
			}
		}
		public void receiveTextChunk(char[] chars, int offset, int count)
		{
			currentReport.consume(chars, offset, count);
		}
		private string serverBasedURL(string urn, string owner)
		{
			// The report name is the part after the last slash of the URN. For a URN with no slash
			// the result is null and the entry is skipped.
			int slash = urn.LastIndexOf('/');
			string result;
			if (slash == -1)
			{
				result = null;
			}
			else
			{
				string name = CDStreaming.safeSubstring(urn, slash + 1);
				// Owner and name are URL-encoded. URN "urn:com.workday.report/R" with owner O
				// gives reportURL + "/O/R".
				result = reportURL + "/" + StringFunctions.encode(owner) + "/" + StringFunctions.encode(name);
			}
			return result;
		}
		public void ProcessRecord(CDAppJobContext jContext)
		{
			CDAppJobRecord report = jContext.getTarget();
			string urn = report.get("Namespace");
			if (StringFunctions.isEmpty(urn) || !urn.StartsWith("urn:com.workday.report/"))
				return;
			string reportName = report.get("Report");
			string owner = null;
			// Only the first owner of type System_User_ID is used. Reports without one are
			// skipped.
			for (int index = 0; index < report.count("OwnerIDs"); index++)
			{
				string ownerType = report.getAt("OwnerTypes", index);
				if (!StringFunctions.eqic(ownerType, "System_User_ID"))
					continue;
				owner = report.getAt("OwnerIDs", index);
				break;
			}
			if (StringFunctions.isEmpty(owner))
				return;
			string url = serverBasedURL(urn, owner);
			if (StringFunctions.isEmpty(url))
				return;
			if (tablesAndFolders.ContainsKey(url))
			{
				// The second occurrence of a URL turns the entry into null, and later ones leave
				// it null.
				if (tablesAndFolders.get(url) != null)
				{
					tablesAndFolders.set(url, null);
				}
				return;
			}
			// A missing brief description is replaced by a fixed placeholder text.
			string description = StringFunctions.coalesce(report.get("BriefDesc"), "This report did not provide a description");
			CDAppJobRecord table = jobContext.createRecord();
			table.set("TableName", reportName);
			table.set("ReportURL", url);
			table.set("ReportURN", urn);
			table.set("Description", description);
			table.set("TableType", "VIEW");
			table.set("BaseCatalogName", connection.getCatalog());
			table.set("BaseSchemaName", "Reports");
			tablesAndFolders.set(url, table);
		}
		/// <summary>
		/// The XML receiver callbacks from here on do nothing. Report data arrives only through the
		/// text-chunk path.
		/// </summary>
		public void startTag(int depth, string name)
		{
		}
		public void endTag(string name, int depth, string text)
		{
		}
		public void comment(int depth, string text)
		{
		}
		public void attribute(string name, string value)
		{
		}
		public void processingInstruction(int depth, string target, string data)
		{
		}
		public void receiveEVDEFENValue(string text, bool[] flags)
		{
		}
		public void declaration(string version, string encoding, string standalone, string docType, string systemId, bool external)
		{
		}
		public void binaryValue(byte[] data, string name, string type, string encoding, bool[] flags)
		{
		}
		public void setEncoding(string encoding)
		{
		}
		public void startDocument(int depth)
		{
		}
		public void endDocument(int depth)
		{
		}
		public void emptyTag(string name, int depth, string text)
		{
		}
		public CDAppReportFormat()
		{
		}
	}
}
