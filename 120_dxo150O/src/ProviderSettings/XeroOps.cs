using System;

namespace ProviderSettings
{
	/// <summary>
	/// Reads records from the Files, Assets and Projects APIs. The fields below are set while the
	/// URL is built and read again by LoadResponse, so they carry state from ExecuteOperation into
	/// each row.
	/// </summary>
	internal class ReceiveDataOperation : XeroOperationBase, IErrorHandler, IOperation
	{
		/// <summary>
		/// Stays at -1 unless the Page input gives another value; LoadResponse adds a nextPage
		/// column only when this is above 0.
		/// </summary>
		protected internal int PageNumber = -1;

		/// <summary>
		/// Selects how LoadResponse builds the composite id column: 0 adds none, 1 is file/object
		/// associations, 2 is project tasks, 3 is project time entries.
		/// </summary>
		protected internal int IdSource = 0;

		/// <summary>
		/// Set when the URL targets one item, so ExecuteOperation uses SingularRepeatElement in
		/// place of RepeatElement.
		/// </summary>
		protected internal bool IsSingleResource = false;

		/// <summary>
		/// Every operation in this file returns an empty prefix.
		/// </summary>
		public string GetPathPrefix()
		{
			var prefix = "";
			return prefix;
		}

		/// <summary>
		/// The ResourceId field (the endpoint name) and the resourceId parameter (the item id from
		/// input) are different values; the checks below switch on the first and append the second.
		/// </summary>
		private void BuildRequestUrl(OperationContext requestContext, QueryStringBuilder url, string resourceId, ItemList<string> queryParams)
		{
			if (NameEncoder.br(ResourceId))
			{
				throw new XeroException("XeroOpsReceiveData", "Resource must be set.");
			}

			if (this.schema == SchemaKind.Files)
			{
				// Each branch writes the API base for its schema; for any other schema no base is
				// written before the resource name.
				url.UU("https://api.xero.com/").UU("files.xro/1.0/");
			}
			else if (this.schema == SchemaKind.Assets)
			{
				url.UU("https://api.xero.com/").UU("assets.xro/1.0/");
			}
			else if (this.schema == SchemaKind.Projects)
			{
				url.UU("https://api.xero.com/").UU("projects.xro/2.0/");
			}

			string fileId = null;
			string objectId = null;
			// Associations accept three id forms: "/objectId" looks up by object,
			// "fileId/anything" and a bare "fileId" look up by file.
			bool isAssociations = (this.schema == SchemaKind.Files && ResourceId.Equals("Associations"));
			if (isAssociations)
			{
				int slashIndex;
				slashIndex = resourceId.IndexOf('/');
				// A slash at position 0 takes objectId from offset 1; a slash further on, for
				// example at 3 in "abc/def", passes bounds 0 and 3 for fileId.
				if (slashIndex == 0)
				{
					objectId = IdHelpers.K(resourceId, 1);
				}
				else if (slashIndex > 0)
				{
					fileId = IdHelpers.d(resourceId, 0, slashIndex);
				}
				else
				{
					fileId = resourceId;
				}
				IdSource = 1;
			}

			// File lookups go to Files/{fileId}/Associations, so the path segment here is "Files"
			// rather than the resource name.
			if (isAssociations && fileId != null)
			{
				url.UU("Files");
			}
			else if (this.schema == SchemaKind.Projects)
			{
				// Tasks and time entries sit under a project, so the segment is "projects" and the
				// endpoint name is appended after the project id below.
				if (ResourceId.Equals("tasks"))
				{
					url.UU("projects");
					IdSource = 2;
				}
				else if (ResourceId.Equals("time"))
				{
					url.UU("projects");
					IdSource = 3;
				}
				else
				{
					url.UU(ResourceId.ToLower());
				}
			}
			else
			{
				url.UU(ResourceId);
			}

			if (isAssociations)
			{
				if (fileId != null)
				{
					url.UU("/").UU(fileId).UU("/Associations");
				}
				else if (objectId != null)
				{
					url.UU("/").UU(objectId);
				}
				else
				{
					throw new XeroException("Xero", "One of the Id fields given to Associations is invalid");
				}
			}
			else if (this.schema == SchemaKind.Projects && (ResourceId.Equals("tasks") || ResourceId.Equals("time")))
			{
				string projectId;
				string itemId;
				if (resourceId.Contains("/"))
				{
					string[] idParts;
					idParts = NameEncoder.Ok(resourceId, '/');
					projectId = idParts[0];
					itemId = idParts[1];
				}
				else
				{
					projectId = resourceId;
					itemId = null;
				}

				ValidateResourceId(projectId);
				url.UU("/").UU(projectId).UU("/").UU(ResourceId.ToLower());

				if (!NameEncoder.br(itemId))
				{
					ValidateResourceId(itemId);
					url.UU("/").UU(itemId);
					IsSingleResource = true;
				}
			}
			else if ((this.schema != SchemaKind.Assets || !ResourceId.Equals("AssetTypes"))
					&& (this.schema != SchemaKind.Projects || !ResourceId.Equals("projectsusers")))
			{
				if (!NameEncoder.br(resourceId))
				{
					ValidateResourceId(resourceId);
					url.UU("/").UU(resourceId);
					IsSingleResource = true;
				}
			}

			// These parameters are only collected here; ExecuteOperation joins them into the query
			// string after this method returns.
			if (!NameEncoder.br(requestContext.Na("page")))
			{
				queryParams.Add("page=" + NameEncoder.bl(requestContext.Na("page")));
			}
			if (!NameEncoder.br(requestContext.Na("order")))
			{
				queryParams.Add("order=" + NameEncoder.bl(requestContext.Na("order")));
			}
			if (!NameEncoder.br(requestContext.Na("AssetStatusValue")))
			{
				// AssetStatusValue is upper-cased and sent under the name "status".
				queryParams.Add("status=" + NameEncoder.bl(requestContext.Na("AssetStatusValue").ToUpper()));
			}
		}

		public void ExecuteOperation(OperationContext requestContext)
		{
			LoadContext(requestContext);
			PageNumber = NameEncoder.cN(requestContext.Na("Page"), -1);

			// resourceId is read from input here and passed to BuildRequestUrl, where it is kept
			// apart from the ResourceId field set by LoadContext.
			string resourceId = NameEncoder.cQ(requestContext.Na("ResourceId"), "");
			string operation = NameEncoder.cQ(requestContext.Na("operation"), "");
			string responseXml = requestContext.Na("responseXml");
			string contentType = "application/json";

			// The HTTP request runs only on this branch; otherwise the responseXml given in input
			// is parsed directly, with contentType left as application/json.
			if (NameEncoder.br(responseXml))
			{
				var queryParams = new ItemList<string>();
				var url = new QueryStringBuilder();

				BuildRequestUrl(requestContext, url, resourceId, queryParams);
				// The first parameter is preceded by "?" and later ones by "&", so ["page=2",
				// "order=Name"] becomes "?page=2&order=Name".
				if (queryParams.Gx() > 0)
				{
					url.UU("?");
					for (int index = 0; index < queryParams.Gx(); index++)
					{
						if (index > 0)
						{
							url.UU("&");
						}
						url.UU(queryParams.er(index));
					}
				}

				QueryParameters parameters = requestContext.lF();
				parameters.Ub(requestContext.lc());
				SetUserAgentHeader(parameters);

				var request = new XeroRequest(parameters, XeroMetadata.hK(requestContext));
				request.rl(url.ToString());
				request.cc(BuildAuthorizationHeader());
				ApplyTenantHeader(request, ResourceId, true);

				var client = new XeroHttpClient(request);
				var collector = new ResponseCollector();
				client.K(collector);
				try
				{
					client.Q();
				}
				catch (XeroException ex)
				{
					// Returning right after HandleErrorResponse skips parsing; the finally block
					// still records rate limits and calls Tc before the return completes.
					hasRetried = false;
					HandleErrorResponse(requestContext, ex, collector, client.TO());
					return;
				}
				finally
				{
					RateLimitTracker.RecordRateLimits(requestContext, client.TO());
					client.Tc();
				}

				responseXml = collector.v();
				contentType = client.Tb();
			}

			// An INSERT on Projects or Assets is treated as a single-item response even though no
			// item id was appended to the URL.
			if ((this.schema == SchemaKind.Projects || this.schema == SchemaKind.Assets) && IdHelpers.I(operation, "INSERT"))
			{
				IsSingleResource = true;
			}

			string repeatElement = NameEncoder.cQ(requestContext.Na("RepeatElement"), "");
			if (IsSingleResource)
			{
				repeatElement = NameEncoder.cQ(requestContext.Na("SingularRepeatElement"), repeatElement);
			}

			var responsePaths = new HeaderCollection();
			// Response paths and attribute names are paired by index, so their counts must match
			// before any pair is added.
			if (requestContext.NM("xmlResponsePath") != requestContext.NM("xmlResponseAttrName"))
			{
				throw new XeroException("XeroOpsReceiveData", "You must specify an xmlResponsePath for each xmlResponseAttrName, and vice versa.");
			}
			for (int index = 0; index < requestContext.NM("xmlResponsePath"); index++)
			{
				responsePaths.g(requestContext.DZ("xmlResponsePath", index), requestContext.DZ("xmlResponseAttrName", index));
			}

			// The mapper is given this operation through I, and the per-row hook it uses is not
			// shown here; the pushed rows end up in LoadResponse below.
			var mapper = new ResultMapper(requestContext);
			mapper.n(contentType);
			mapper.I(this);
			mapper.Tw(responsePaths);
			mapper.g(true);
			try
			{
				mapper.u(responseXml, repeatElement);
			}
			catch (XeroException ex)
			{
				if (NameEncoder.xe(ex).Contains("Unbalanced element tag"))
				{
					return; // Xero sends back an invalid occasional XML response. Ignore this error, but throw any other error
				}
				throw;
			}
		}

		public void LoadResponse(OperationContext requestContext)
		{
			// While isExecuting is set, the base class handles the row unchanged.
			if (isExecuting)
			{
				base.LoadResponse(requestContext);
			}
			else
			{
				var row = requestContext.lO();

				// Advertises the following page, so PageNumber 3 writes nextPage "4".
				if (PageNumber > 0)
				{
					row.ew("nextPage", (PageNumber + 1) + "");
				}
				if (this.schema == SchemaKind.Projects)
				{
					// Project date and deadline values are cut at the position of their first 'T',
					// passing bounds 0 and that index.
					string date = row.Uy("date");
					string deadline = row.Uy("deadline");

					if (!NameEncoder.br(date))
					{
						int timeIndex;
						timeIndex = date.IndexOf('T');
						row.eQ("date", IdHelpers.d(date, 0, timeIndex));
					}
					if (!NameEncoder.br(deadline))
					{
						int timeIndex;
						timeIndex = deadline.IndexOf('T');
						row.eQ("deadline", IdHelpers.d(deadline, 0, timeIndex));
					}
				}

				// Composite ids mirror the forms BuildRequestUrl accepts as resourceId, for
				// example "fileid/objectid" or "projectId/taskId".
				if (IdSource == 1)
				{
					row.ew("id", row.Uy("fileid") + "/" + row.Uy("objectid"));
				}
				else if (IdSource == 2)
				{
					row.ew("id", row.Uy("projectId") + "/" + row.Uy("taskId"));
				}
				else if (IdSource == 3)
				{
					row.ew("id", row.Uy("projectId") + "/" + row.Uy("timeEntryId"));
				}
				requestContext.lx();
			}
		}
	}

	/// <summary>
	/// Reads a named report from the Accounting API as XML, then pushes one title row followed by
	/// one row per report line, each spread into indexed column_value entries.
	/// </summary>
	internal class ReceiveReportOperation : XeroOperationBase, IOperation, IOperationContext
	{
		/// <summary>
		/// Set by CountColumns from the first title row and read by PushColumnValues; -1 means not
		/// yet counted.
		/// </summary>
		protected internal int ColumnCount;

		/// <summary>
		/// Counts the LoadResponse calls made outside isExecuting.
		/// </summary>
		protected internal int RequestCount = 0;

		protected internal int PageNumber = -1;
		/// <summary>
		/// When 0 or above, LoadResponse takes nextPage from the row's JournalNumber instead of
		/// from PageNumber.
		/// </summary>
		protected internal int JournalOffset = -1;

		/// <summary>
		/// Report filters copied into the query string when set; the three date keys are formatted
		/// separately and skipped in the loop over this list.
		/// </summary>
		public static string[] ReportFilterKeys =
		{
			"Date", "fromDate", "toDate",
			"PaymentsOnly", "contactId", "bankAccountId",
			"periods", "timeframe", "standardlayout",
			"trackingOptionID", "trackingOptionID1",
			"trackingOptionID2", "trackingCategoryID",
			"trackingCategoryID2"
		};

		public string GetPathPrefix()
		{
			var prefix = "";
			return prefix;
		}

		public void ExecuteOperation(OperationContext requestContext)
		{
			base.LoadContext(requestContext);
			var queryParams = new ItemList<string>();

			if (NameEncoder.br(ResourceId))
			{
				throw new XeroException("XeroOpsReceiveReport", "Resource must be set.");
			}

			string url = "https://api.xero.com/api.xro/2.0/Reports/" + ResourceId;

			var parameters = requestContext.lF();
			parameters.Ub(requestContext.lc());

			// ProfitAndLoss gets the full period check; BalanceSheet below checks only that
			// periods and timeframe come together.
			if (NameEncoder.OT(ResourceId, "ProfitAndLoss"))
			{
				ValidateReportPeriods(parameters);
			}

			if (NameEncoder.OT(ResourceId, "BalanceSheet"))
			{
				bool hasPeriods = !NameEncoder.br(parameters.Uy("periods"));
				bool hasTimeframe = !NameEncoder.br(parameters.Uy("timeframe"));
				// Throws when exactly one of periods and timeframe is set; both or neither passes.
				if ((hasPeriods && !hasTimeframe) || (hasTimeframe && !hasPeriods))
				{
					throw new XeroException("ReceiveReport", "Periods and Timeframe must be provided together");
				}
			}

			if (!NameEncoder.br(requestContext.Na("Date")))
			{
				// Each date is parsed and written as yyyy-MM-dd before being added.
				queryParams.Add("Date=" + NameEncoder.bl(DateTimeParser.f(parameters.Uy("Date"), false, true).cp("yyyy-MM-dd")));
			}
			if (!NameEncoder.br(parameters.Uy("fromDate")))
			{
				queryParams.Add("fromDate=" + NameEncoder.bl(DateTimeParser.f(parameters.Uy("fromDate"), false, true).cp("yyyy-MM-dd")));
			}
			if (!NameEncoder.br(parameters.Uy("toDate")))
			{
				queryParams.Add("toDate=" + NameEncoder.bl(DateTimeParser.f(parameters.Uy("toDate"), false, true).cp("yyyy-MM-dd")));
			}

			foreach (var key in ReportFilterKeys)
			{
				var upperKey = key.ToUpper();
				// Skips the date keys, which were already added above in their formatted form, so
				// none of them is sent twice.
				if (upperKey.Equals("DATE") || upperKey.Equals("FROMDATE") || upperKey.Equals("TODATE"))
				{
					continue;
				}
				if (!NameEncoder.br(parameters.Uy(key)))
				{
					queryParams.Add(key + "=" + NameEncoder.bl(parameters.Uy(key)));
				}
			}

			if (queryParams.Gx() > 0)
			{
				url += "?";
				for (int index = 0; index < queryParams.Gx(); index++)
				{
					if (index > 0)
					{
						url += "&";
					}
					url += queryParams.er(index);
				}
			}

			base.SetUserAgentHeader(parameters);
			var request = new XeroRequest(parameters, XeroMetadata.hK(requestContext));
			request.rl(url);
			request.u("application/xml");
			request.cc(BuildAuthorizationHeader());
			ApplyTenantHeader(request, ResourceId, true);

			var client = new XeroHttpClient(request);
			var collector = new ResponseCollector();
			client.K(collector);
			try
			{
				client.Q();
			}
			catch (XeroException ex)
			{
				// No return follows here, so when HandleErrorResponse returns the collector's
				// content is still read as a report.
				hasRetried = true;
				HandleErrorResponse(requestContext, ex, collector, client.TO());
			}
			finally
			{
				RateLimitTracker.RecordRateLimits(requestContext, client.TO());
				client.Tc();
			}

			var response = collector.v();

			// Title rows must be read first, because they set ColumnCount, which ReadDataRows uses
			// for every line.
			ReadTitleRows(response, requestContext);
			this.ReadDataRows(response, requestContext);
		}

		/// <summary>
		/// Left empty; this type's IOperationContext members are not used for rows here.
		/// </summary>
		public void SetResponseHandler(ItemList<QueryParameters> rows)
		{
		}

		public void LoadResponse(OperationContext requestContext)
		{
			if (isExecuting)
			{
				base.LoadResponse(requestContext);
			}
			else
			{
				this.RequestCount++;
				if (PageNumber > 0)
				{
					// If JournalOffset is also 0 or above, the JournalNumber written next replaces
					// this value, so journal paging wins.
					requestContext.ey("nextPage", NameEncoder.bh(PageNumber + 1));
				}
				if (this.JournalOffset >= 0)
				{
					requestContext.ey("nextPage", requestContext.lO().Uy("JournalNumber"));
				}
				requestContext.lx();
			}
		}

		/// <summary>
		/// Pushes at most one row: the first row whose rowtype is "Header", after which the loop
		/// breaks.
		/// </summary>
		private void ReadTitleRows(string response, OperationContext requestContext)
		{
			string titleElement = NameEncoder.cQ(requestContext.Na("TitleRepeatElement"), "");

			var reader = new XmlResponseReader(requestContext);
			reader.u(this);
			reader.v(response, null, titleElement, true);

			// Reset so the column count is taken from the first title row read, whether or not it
			// is the header.
			ColumnCount = -1;
			using (RecordEnumerator<QueryParameters> rows = reader.P().W())
			{
				while (rows.MoveNext())
				{
					var row = rows.Current;

					if (ColumnCount == -1)
					{
						CountColumns(row);
					}

					if (NameEncoder.OT(row.Uy("rowtype"), "Header"))
					{
						PushColumnValues(row);
						requestContext.ey("rowtype", "TitleData");
						// The header row is marked for output only when SkipReportHeader is
						// "false".
						if (NameEncoder.OT(requestContext.Na("SkipReportHeader"), "false"))
						{
							requestContext.ey("pushRow", "true");
						}

						// CopyInputColumn names an input whose value is echoed into the output
						// under the same name.
						string copyColumn = requestContext.Na("CopyInputColumn");
						if (!NameEncoder.br(copyColumn))
						{
							requestContext.ey(copyColumn, requestContext.Na(copyColumn));
						}
						requestContext.lx();

						break;
					}
				}
			}
		}

		/// <summary>
		/// Every line becomes an output row. If no title row was found, ColumnCount stays -1 and no
		/// column values are pushed.
		/// </summary>
		private void ReadDataRows(string response, OperationContext requestContext)
		{
			string rowsElement = NameEncoder.cQ(requestContext.Na("RowsRepeatElement"), "");

			var reader = new XmlResponseReader(requestContext);
			reader.u(this);
			reader.v(response, null, rowsElement, true);

			using (RecordEnumerator<QueryParameters> rows = reader.P().W())
			{
				while (rows.MoveNext())
				{
					var row = rows.Current;
					PushColumnValues(row);
					requestContext.ey("attribute_id", row.Uy("cells_cell_attributes_attribute_id"));
					requestContext.ey("attribute_value", row.Uy("cells_cell_attributes_attribute_value"));
					requestContext.ey("rowtype", row.Uy("rowtype"));
					requestContext.ey("pushRow", "true");

					string copyColumn = requestContext.Na("CopyInputColumn");
					if (!NameEncoder.br(copyColumn))
					{
						requestContext.ey(copyColumn, requestContext.Na(copyColumn));
					}
					requestContext.lx();
				}
			}
		}

		/// <summary>
		/// Column names look like "cells_cell_3_value"; the bounds passed are 11, the length of
		/// "cells_cell_", and the last underscore's position, which for that name are 11 and 12
		/// around the "3".
		/// </summary>
		private void CountColumns(QueryParameters row)
		{
			string[] columnNames = row.Uc("cells_cell_*_value");

			int maxIndex = 0;

			foreach (var columnName in columnNames)
			{
				int underscoreIndex = columnName.LastIndexOf('_');
				string indexText = IdHelpers.d(columnName, 11, underscoreIndex);
				int columnIndex;
				try
				{
					columnIndex = NameEncoder.cN(indexText, 0);
					if (columnIndex > maxIndex)
					{
						maxIndex = columnIndex;
					}
				}
				catch (XeroException)
				{
				}
			}

			// Indexes start at 0, so a highest index of 3 gives 4 columns; with no numbered
			// columns the count is 1.
			ColumnCount = maxIndex + 1;
		}

		private void PushColumnValues(QueryParameters row)
		{
			for (int column = 0; column < ColumnCount; column++)
			{
				// Column 0 has no number in its name, so ColumnCount 3 reads cells_cell_value,
				// cells_cell_1_value and cells_cell_2_value.
				string key = column == 0 ? "cells_cell_value" : ("cells_cell_" + column + "_value");
				string value = row.Uy(key);
				context.bv("column_value", value, column);
			}
		}

		/// <summary>
		/// Rules: periods and timeframe must come together, and toDate without fromDate is allowed
		/// only when periods is given. These use null checks, unlike the br checks in
		/// ExecuteOperation.
		/// </summary>
		private void ValidateReportPeriods(QueryParameters parameters)
		{
			string fromDate = parameters.Uy("fromDate");
			string toDate = parameters.Uy("toDate");
			string periods = parameters.Uy("periods");
			string timeframe = parameters.Uy("timeframe");

			bool hasFromDate = fromDate != null;
			bool hasToDate = toDate != null;
			bool hasPeriods = periods != null;
			bool hasTimeframe = timeframe != null;

			if ((hasPeriods && !hasTimeframe) || (hasTimeframe && !hasPeriods))
			{
				throw new XeroException("XeroReceiveReport", "Periods and Timeframe must be provided together.");
			}

			if (!hasFromDate && hasToDate && !hasPeriods)
			{
				throw new XeroException("XeroReceiveReport", "When using ToDate, FromDate must be provided too");
			}
		}
	}

	/// <summary>
	/// Sends an insert or update to the Accounting or Payroll API. The XML body is either taken
	/// from PostData or built from paired request paths and values.
	/// </summary>
	internal class SendDataOperation : XeroOperationBase, IOperation
	{
		public string GetPathPrefix()
		{
			var prefix = "";
			return prefix;
		}

		/// <summary>
		/// Overridden by SendHistoryOperation. Special cases in ExecuteOperation skip this method,
		/// so they never get a unitdp parameter.
		/// </summary>
		protected internal virtual string BuildUrl(OperationContext requestContext, ItemList<string> queryParams)
		{
			if (NameEncoder.br(ResourceId))
			{
				throw new XeroException("XeroOpsSendData", "Resource must be set.");
			}

			string url = "https://api.xero.com/";

			// For schemas other than Payroll and Accounting, the URL stays at the bare host.
			if (this.schema == SchemaKind.Payroll)
			{
				url += "payroll.xro/1.0/" + ResourceId;
			}
			else if (this.schema == SchemaKind.Accounting)
			{
				url += "api.xro/2.0/" + ResourceId;
			}
			if (!NameEncoder.br(requestContext.Na("unitdp")))
			{
				int decimalPlaces;
				decimalPlaces = NameEncoder.cN(requestContext.Na("unitdp"), 2);
				// unitdp is added only when NameEncoder.cN gives something other than 2.
				if (decimalPlaces != 2)
				{
					queryParams.Add("unitdp=" + NameEncoder.bl(requestContext.Na("unitdp")));
				}
			}

			return url;
		}

		/// <summary>
		/// Builds two lists kept in step by index; an entry whose path fails the br check is
		/// dropped together with its value, so the pairing holds.
		/// </summary>
		private void CollectRequestPaths(ItemList<string> paths, ItemList<string> values)
		{
			for (int index = 0; index < context.NM("xmlRequestPath"); index++)
			{
				if (!NameEncoder.br(context.DZ("xmlRequestPath", index)))
				{
					paths.Add(context.DZ("xmlRequestPath", index));
					values.Add(context.DZ("xmlRequestPathValue", index));
				}
			}
		}

		/// <summary>
		/// Only ContactPerson[0] to [3] are looked at. Persons with a first name, last name or
		/// email are renumbered to close gaps, and an IncludeInEmails with no such details is
		/// removed.
		/// </summary>
		private void RenumberContactPersons(ItemList<string> paths, ItemList<string> values)
		{
			if (!ResourceId.Equals("Contacts"))
			{
				return;
			}

			int nextIndex = 0;
			for (int index = 0; index < 4; index++)
			{
				string personPath = "/Contacts/Contact/ContactPersons/ContactPerson[" + index + "]";
				bool hasDetails = paths.Contains(personPath + "/FirstName") || paths.Contains(personPath + "/LastName") || paths.Contains(personPath + "/EmailAddress");
				int includeIndex = paths.IndexOf(personPath + "/IncludeInEmails");
				if (!hasDetails && includeIndex != -1)
				{
					// Removes from both lists at the same position, so paths and values stay
					// paired. Later lookups use IndexOf again, so the shifted positions do not
					// matter.
					paths.RemoveAt(includeIndex);
					values.RemoveAt(includeIndex);
				}
				else if (hasDetails)
				{

					// For example, details only at [1] and [3] move to [0] and [1]. Only the paths
					// are rewritten at their current positions, so each value stays beside its
					// path.
					if (nextIndex != index)
					{
						string newPersonPath;
						newPersonPath = "/Contacts/Contact/ContactPersons/ContactPerson[" + nextIndex + "]";

						int firstNameIndex = paths.IndexOf(personPath + "/FirstName");
						if (firstNameIndex != -1)
						{
							paths.o(firstNameIndex, newPersonPath + "/FirstName");
						}

						int lastNameIndex = paths.IndexOf(personPath + "/LastName");
						if (lastNameIndex != -1)
						{
							paths.o(lastNameIndex, newPersonPath + "/LastName");
						}

						int emailIndex = paths.IndexOf(personPath + "/EmailAddress");
						if (emailIndex != -1)
						{
							paths.o(emailIndex, newPersonPath + "/EmailAddress");
						}

						if (includeIndex != -1)
						{
							paths.o(includeIndex, newPersonPath + "/IncludeInEmails");
						}
					}
					nextIndex++;
				}

			}
		}

		public void ExecuteOperation(OperationContext requestContext)
		{
			LoadContext(requestContext);

			if (NameEncoder.br(ResourceId))
			{
				throw new XeroException("XeroOpsSendData", "Resource must be set.");
			}

			string resourceId = requestContext.Na("ResourceId");
			var queryParams = new ItemList<string>();
			string url;

			// For this pseudo-resource the item id becomes the group in
			// ContactGroups/{id}/Contacts. ResourceId is then renamed, which changes the response
			// prefix and the tenant header key used later.
			if (ResourceId.Equals("ContactGroup#Contacts"))
			{
				url = "https://api.xero.com/api.xro/2.0/ContactGroups/" + NameEncoder.bj(resourceId) + "/Contacts";
				ResourceId = "ContactGroups";
			}
			else if (this.schema == SchemaKind.Accounting && ResourceId.Equals("ContactGroups") && !NameEncoder.br(resourceId))
			{
				url = "https://api.xero.com/api.xro/2.0/ContactGroups/" + NameEncoder.bj(resourceId);
			}
			else if (this.schema == SchemaKind.Payroll && ResourceId.Equals("PaySlip") && !NameEncoder.br(resourceId))
			{
				url = "https://api.xero.com/payroll.xro/1.0/PaySlip/" + NameEncoder.bj(resourceId);
			}
			else
			{
				url = BuildUrl(requestContext, queryParams);
			}

			string body;

			if (NameEncoder.br(requestContext.Na("PostData")))
			{
				var builder = new AllocationXmlBuilder();
				builder.cG(false);

				if (requestContext.NM("xmlRequestPath") != requestContext.NM("xmlRequestPathValue"))
				{
					throw new XeroException("XeroOpsSendData", "You must specify an xmlRequestPath for each xmlRequestPathValue, and vice versa.");
				}

				var paths = new ItemList<string>();
				var values = new ItemList<string>();

				CollectRequestPaths(paths, values);
				if (ResourceId.Equals("Contacts"))
				{
					RenumberContactPersons(paths, values);
				}

				// The aggregate path is given to the builder before any of the paired paths.
				string aggregatePath = requestContext.Na("xmlRequestAggregatePath");
				if (!NameEncoder.br(aggregatePath))
				{
					string aggregateValue = requestContext.Na("xmlRequestAggregateValue");
					builder.TO(aggregatePath, aggregateValue, false);
				}

				for (int index = 0; index < paths.Gx(); index++)
				{
					string path = paths.er(index);
					// Paths copied from a response start with "/Response/{ResourceId}", and that
					// prefix is cut off. For Invoices,
					// "/Response/Invoices/Invoices/Invoice/Reference" becomes
					// "/Invoices/Invoice/Reference".
					string responsePrefix = "/Response/" + ResourceId;
					if (path.StartsWith(responsePrefix))
					{
						path = IdHelpers.K(path, responsePrefix.Length);
					}

					string value = values.er(index);
					// For quotes, a LineAmountTypes value of NONE is sent as NOTAX.
					if (NameEncoder.OT(path, "/Quotes/Quote/LineAmountTypes") &&
						NameEncoder.OT(values.er(index), "NONE"))
					{
						value = "NOTAX";
					}

					builder.Tv(path, value);
				}

				body = builder.ToString();
			}
			else
			{
				body = requestContext.Na("PostData");
				// Raw bodies are sent with summarizeErrors=false.
				queryParams.Add("summarizeErrors=false");
			}

			if (queryParams.Gx() > 0)
			{
				url += "?";
				for (int index = 0; index < queryParams.Gx(); index++)
				{
					if (index > 0)
					{
						url += "&";
					}
					url += queryParams.er(index);
				}
			}

			var parameters = requestContext.lF();
			parameters.Ub(requestContext.lc());
			SetUserAgentHeader(parameters);

			var request = new XeroRequest(parameters,
							   XeroMetadata.hK(requestContext));
			request.rl(url);
			request.u("application/xml");
			request.cJ("application/xml");
			request.cg("UTF-8");

			string operation = requestContext.Na("Operation");
			if (NameEncoder.br(operation))
			{
				throw new XeroException("XeroOpsSendData", "Operation must be set");
			}
			// Payroll always takes the w call, whatever the operation; in other schemas UPDATE
			// takes w and INSERT takes Z. Any other operation throws before the request is sent.
			if (this.schema == SchemaKind.Payroll ||
				IdHelpers.I(operation, "UPDATE"))
			{
				request.cc(BuildAuthorizationHeader());
			}
			else if (IdHelpers.I(operation, "INSERT"))
			{
				request.cc(BuildAuthorizationHeader());
			}
			else
			{
				throw new XeroException("XeroOpsSendData", "Invalid operation type specified.");
			}

			ApplyTenantHeader(request, ResourceId, true);

			var client = new XeroHttpClient(request);
			client.u(body.Trim());

			var collector = new ResponseCollector();
			client.K(collector);

			try
			{
				if (this.schema == SchemaKind.Payroll ||
					IdHelpers.I(operation, "UPDATE"))
				{
					client.w();
				}
				else if (IdHelpers.I(operation, "INSERT"))
				{
					client.Z();
				}
			}
			catch (XeroException ex)
			{
				// INSERT failures set hasRetried to true and all others set it to false before
				// HandleErrorResponse.
				if (IdHelpers.I(operation, "INSERT"))
				{
					hasRetried = true;
				}
				else
				{
					hasRetried = false;
				}

				HandleErrorResponse(requestContext, ex, collector, client.TO());
			}
			finally
			{
				RateLimitTracker.RecordRateLimits(requestContext, client.TO());
				client.Tc();
			}

			// This test is the opposite of the PostData test above: raw PostData requests are
			// parsed through the reader, while builder-made requests push success and the raw
			// response text.
			if (!NameEncoder.br(requestContext.Na("PostData")))
			{
				string repeatElement = NameEncoder.cQ(requestContext.Na("RepeatElement"), "");

				var responsePaths = new HeaderCollection();
				for (int index = 0; index < requestContext.NM("xmlResponsePath"); index++)
				{
					responsePaths.g(requestContext.DZ("xmlResponsePath", index), requestContext.DZ("xmlResponseAttrName", index));
				}

				var reader = new XmlResponseReader(requestContext);
				reader.o(client.Tb());
				reader.Y(true);
				if (!NameEncoder.br(requestContext.Na("SubRepeatElement")))
				{
					reader.H(requestContext.Na("SubRepeatElement"));
				}

				reader.v(collector.v(), responsePaths, repeatElement, false);
			}
			else
			{
				requestContext.ey("success", "true");
				requestContext.ey("responseXml", collector.v());
				requestContext.lx();
			}
		}
	}

	/// <summary>
	/// Sends to the history endpoint of a record; the body, operation and response handling come
	/// from SendDataOperation.
	/// </summary>
	internal class SendHistoryOperation : SendDataOperation, IOperation
	{
		protected internal override string BuildUrl(OperationContext requestContext, ItemList<string> queryParams)
		{
			string resourceId = requestContext.Na("resourceid");
			// Removes "History" from the resource name, so "InvoicesHistory" with id X gives
			// api.xro/2.0/Invoices/X/history.
			string resourceName = ResourceId.Replace("History", "");

			ValidateResourceId(resourceId);

			string url = "https://api.xero.com/";

			if (this.schema == SchemaKind.Payroll)
			{
				url += "payroll.xro/1.0/" + resourceName + "/" + resourceId + "/history";
			}
			else if (this.schema == SchemaKind.Accounting)
			{
				url += "api.xro/2.0/" + resourceName + "/" + resourceId + "/history";
			}

			return url;
		}
	}

	/// <summary>
	/// Removes the connection for one tenant. The tenant id is first resolved to a connection id
	/// through a tenant list lookup.
	/// </summary>
	internal class RevokeTenantOperation : XeroOperationBase, IOperation
	{
		public string GetPathPrefix()
		{
			var prefix = "";
			return prefix;
		}

		public void ExecuteOperation(OperationContext requestContext)
		{
			LoadContext(requestContext);

			// RevokeTenantId takes priority, and the connection's TenantId is the fallback.
			string tenantId = requestContext.Na("RevokeTenantId");
			if (NameEncoder.br(tenantId))
			{
				tenantId = requestContext.Na("TenantId");
			}
			if (NameEncoder.br(tenantId))
			{
				throw new XeroException("RevokeTenant", "TenantId must be set in 'RevokeTenantId' param or on connection to complete operation.");
			}

			var parameters = requestContext.lF();
			parameters.Ub(requestContext.lc());

			var lookupParameters = requestContext.lF();
			lookupParameters.Ub(parameters);
			// The ResolveConnectionIds flag is set on the separate lookup parameters object, not
			// on the one later used for the connection request.
			lookupParameters.eQ("ResolveConnectionIds", "true");

			//Resolve the connection ID for the passed tenant ID
			QueryParameters[] connections = requestContext.eb(new TenantListRequest(), lookupParameters);
			string connectionId = null;
			// The first connection whose tenant id matches gives the connection id; later matches
			// are ignored.
			foreach (var connection in connections)
			{
				if (NameEncoder.OT(connection.Uy("tenantid"), tenantId))
				{
					connectionId = connection.Uy("connectionid");
					break;
				}
			}

			if (NameEncoder.br(connectionId))
			{
				throw new XeroException("RevokeTenant", "Could not find an active connection to tenant [" + tenantId + "]");
			}

			SetUserAgentHeader(parameters);

			var request = new XeroRequest(parameters, XeroMetadata.hK(requestContext));

			request.rl("https://api.xero.com/connections/" + connectionId);
			request.cc(BuildAuthorizationHeader());
			request.u("application/json");

			var client = new XeroHttpClient(request);
			var collector = new ResponseCollector();
			client.K(collector);
			try
			{
				// The finally block here only calls Tc, with no rate limit recording, and success
				// is pushed after the try block.
				client.TT();
			}
			catch (XeroException ex)
			{
				hasRetried = true;
				HandleErrorResponse(requestContext, ex, collector, client.TO());
			}
			finally
			{
				client.Tc();
			}

			requestContext.ey("success", "true");
			requestContext.lx();
		}
	}

	internal class SendInvoiceEmailOperation : XeroOperationBase, IOperation
	{
		public string GetPathPrefix()
		{
			var prefix = "";
			return prefix;
		}

		/// <summary>
		/// Accounting only. Sends the email call for one invoice and pushes a Success row.
		/// </summary>
		public void ExecuteOperation(OperationContext requestContext)
		{
			LoadContext(requestContext);

			if (this.schema != SchemaKind.Accounting)
			{
				throw new XeroException("XeroOpsAllocate", "Invoice emails are only supported with the Accounting API.");
			}

			string invoiceId = NameEncoder.cQ(requestContext.Na("InvoiceId"), "");
			if (NameEncoder.br(invoiceId))
			{
				throw new XeroException("XeroOpsSendInvoiceEmail", "InvoiceId must be set.");
			}
			// The id is passed through StripIdPrefix before it goes into the URL.
			invoiceId = StripIdPrefix(invoiceId);

			var url = "https://api.xero.com/api.xro/2.0//Invoices/" + NameEncoder.bj(invoiceId) + "/Email";
			var parameters = requestContext.lF();
			parameters.Ub(requestContext.lc());

			SetUserAgentHeader(parameters);

			var request = new XeroRequest(parameters, XeroMetadata.hK(requestContext));
			request.rl(url);

			request.cc(BuildAuthorizationHeader());

			request.u("application/xml");

			// Uses the fixed key "SendInvoiceEmail" rather than ResourceId for the tenant header.
			ApplyTenantHeader(request, "SendInvoiceEmail", true);

			var client = new XeroHttpClient(request);
			var collector = new ResponseCollector();

			client.K(collector);
			try
			{
				client.w();
			}
			catch (XeroException ex)
			{
				hasRetried = true;
				HandleErrorResponse(requestContext, ex, collector, client.TO());
			}
			finally
			{
				RateLimitTracker.RecordRateLimits(requestContext, client.TO());
				client.Tc();
			}

			requestContext.ey("Success", "true");
			requestContext.lx();
		}
	}
}
