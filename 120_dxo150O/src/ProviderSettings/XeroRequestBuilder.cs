/*
 * Turns one SQL-style Get, Post, Merge or Delete against a Xero table into parameters for a
 * request operation, runs it, and filters the rows that come back. BuildRequest reads the table's
 * column metadata and works out the target id, tenant, paging and filters. For each id pass it
 * picks an operation and hands it to the context, with this object as the row sink. Writes first
 * build xmlRequestPath/xmlRequestPathValue pairs through BuildRequestPaths and the table-specific
 * Prepare/Resolve helpers, send them, and then replay the response through a read operation.
 * ProcessResponse handles each returned row: it advances the paging cursor, assigns composite Id
 * values and decides what reaches the output. Fields such as resourceId, childIndex, rowOffset and
 * responseWritten are shared by these stages, so BuildRequest must set them before any row
 * arrives.
 */
using ProviderSettings;
using System;
using System.Data.Common;
using System.Reflection;
using System.Xml.Xsl;
using System.Xml.XPath;
using System.Globalization;

namespace ProviderSettings
{
	/// <summary>
	/// Get, Insert, Update, or Delete operations on the specified resource.
	/// </summary>
	internal class XeroRequestBuilder : XeroCommandBase, IOperation, IRequestSink
	{
		/// <summary>
		/// Column metadata for the target table, built in BuildRequest before any helper runs;
		/// every path, id and array lookup in this class indexes into it by column position or
		/// name.
		/// </summary>
		private SchemaMetadata schema;
		/// <summary>
		/// Column flagged other:xeroId, or the FindXeroIdKey fallback; it is the filter column for
		/// the resource id, the key written into request parameters, and the key that response rows
		/// must carry to be output.
		/// </summary>
		protected internal string xeroIdKey = "";
		/// <summary>
		/// Id of the targeted record, possibly composite: 'projectId/childId' for project tasks and
		/// time, '/objectId' for file associations, or 'index|id' for sub-repeat rows, where the
		/// part before '|' moves into childIndex.
		/// </summary>
		protected internal string resourceId = "";
		/// <summary>
		/// Appended after basePath for Accounting Post requests, both when building request paths
		/// and when matching line item paths in ResolveLineItemDiscounts.
		/// </summary>
		protected internal string parentSegment = "";
		protected internal string actionName;
		/// <summary>
		/// One-based position of a sub-repeat item, such as a contact within a group or a line
		/// item. It is taken from the id prefix or generated while building paths, and Get results
		/// are filtered by comparing it with contactGroupSequence.
		/// </summary>
		protected internal string childIndex = "";
		protected internal IOperation command;
		/// <summary>
		/// Position of the current row within a run of consecutive response rows that share the
		/// same xeroIdKey value; with lastContactId it forms the 'sequence|id' Id given to
		/// sub-repeat rows.
		/// </summary>
		protected internal int contactGroupSequence = 1;
		protected internal string lastContactId = "";
		/// <summary>
		/// Lower-cased array columns whose path lies outside the sub-repeat element; on writes
		/// their value is spread over indexed paths, and on reads they use the array response path
		/// keys.
		/// </summary>
		protected internal ItemList<string> arrayFieldNames = new ItemList<string>();
		/// <summary>
		/// Lower-cased array columns under subRepeatElementName; request building gives their
		/// entries a '#index' suffix so each item gets its own indexed path.
		/// </summary>
		protected internal ItemList<string> arrayPathFields = new ItemList<string>();
		/// <summary>
		/// Columns flagged Required; a Post without an insert aggregate must supply each one,
		/// either plain or as item '#1'.
		/// </summary>
		protected internal ItemList<string> requiredFields = new ItemList<string>();
		/// <summary>
		/// Distinct key values read from the INSERT source rows; each one drives a separate pass of
		/// the request loop.
		/// </summary>
		protected internal ItemList<string> resultIds = new ItemList<string>();
		/// <summary>
		/// Outcome rows (id or key, AffectedRows, Success) added by ProcessResponse for each write
		/// response and passed to SendRecords once every pass has finished.
		/// </summary>
		protected internal vpR<QueryParameters> resultRecords = new vpR<QueryParameters>();
		/// <summary>
		/// Row limit from the query when it can be pushed down, otherwise -1 for no limit;
		/// ProcessResponse stops output once rowOffset reaches totalRows + outputOffset.
		/// </summary>
		protected internal int totalRows = -1;
		/// <summary>
		/// Rows to skip before output starts, taken from the OutputOffset parameter or computed by
		/// ApplyTotalCountPaging.
		/// </summary>
		protected internal int outputOffset = 0;
		/// <summary>
		/// Rows counted so far across pages; restored from the rows@next cursor so that a continued
		/// read keeps numbering where the previous page stopped.
		/// </summary>
		protected internal int rowOffset = 0;
		protected internal int recordCount = 0;
		protected internal int affectedRows = 0;
		/// <summary>
		/// Set once a write has been sent, so that the next response row is handled as the write's
		/// result row before it is treated as data.
		/// </summary>
		protected internal bool responseWritten = false;
		/// <summary>
		/// Set when an unfiltered Assets read is split into three requests by status;
		/// ProcessResponse then copies each incoming row into the context's current row.
		/// </summary>
		protected internal bool isAssetStatusSweep = false;
		protected internal bool isSubResource = false;
		protected internal bool hasResourceDefinition = false;
		/// <summary>
		/// True for tables in PropertyDescriptor.BulkLimitedTables during an INSERT with a source
		/// query; result rows are then keyed by xeroIdKey instead of 'id', and responseWritten is
		/// not cleared between rows.
		/// </summary>
		protected internal bool isIdPathResource = false;
		/// <summary>
		/// True when one record is addressed; this suppresses the next-page cursor and switches to
		/// the singular repeat element names when these are configured.
		/// </summary>
		protected internal bool isSingleRecord = false;
		/// <summary>
		/// Page size sent with Accounting requests, kept between 1 and 1000 in BuildRequest.
		/// </summary>
		protected internal int pageSize = 100;
		/// <summary>
		/// When positive, ApplyTotalCountPaging turns this into a starting page and a skip inside
		/// that page.
		/// </summary>
		protected internal int totalCount = 0;
		/// <summary>
		/// Whole pages skipped because of totalCount; subtracted from the page number when
		/// ProcessResponse decides whether a rows@next cursor is due.
		/// </summary>
		private int pageOffset = 0;
		/// <summary>
		/// Line item ids sent with the current write, used as a set: response rows whose line item
		/// id is found here are not output.
		/// </summary>
		protected internal LookupTable<string, string> xmlPathByXeroKey = new LookupTable<string, string>();
		/// <summary>
		/// Root that request and response paths are relative to: '/' for Files, Assets and
		/// Projects, '/Response' for the other schemas.
		/// </summary>
		private string basePath;
		private string tenantId;
		/// <summary>
		/// Element path of one returned record; column paths without a leading '/' are resolved
		/// under it, and its part past basePath prefixes the request paths.
		/// </summary>
		protected internal string repeatElementName;
		protected internal string subRepeatElementName;
		protected internal GE resourceFactory;
		/// <summary>
		/// Query node taken from an NZQ statement; when present, its rows are read to supply ids or
		/// column values, and each pass adds a result record.
		/// </summary>
		protected internal QueryNode resourceDefinition;
		/// <summary>
		/// Name of the line item id column found by CollectLineItemIds, used to read that id from
		/// each response row.
		/// </summary>
		protected internal string lineItemXPath;

		public XeroRequestBuilder()
			: base()
		{
		}

		/// <summary>
		/// Returns an empty string in every case.
		/// </summary>
		public string GetDefaultValue()
		{
			string str = "";
			return str;
		}

		/// <summary>
		/// Load the current action/resource from table metadata.
		/// </summary>
		/// <param name="a">The operation context.</param>
		public void BuildRequest(OperationContext a)
		{
			// Runs the base initialization before anything else, since every connectionParams read
			// below depends on it.
			base.Initialize(a);
			actionName = base.connectionParams.Uy("Action");
			repeatElementName = NameEncoder.cQ(base.connectionParams.Uy("RepeatElement"), "");
			subRepeatElementName = NameEncoder.cQ(base.connectionParams.Uy("SubRepeatElement"), "");
			// Files, Assets and Projects use the sub-resource operations and the '/' root; every
			// other schema kind uses the '/Response' root.
			isSubResource = schemaKind == XeroCommandBase.SchemaKind.Files || schemaKind == XeroCommandBase.SchemaKind.Assets || schemaKind == XeroCommandBase.SchemaKind.Projects;
			string text;
			if (isSubResource)
			{
				basePath = "/";
			}
			else
			{
				basePath = "/Response";
			}
			text = base.connectionParams.Uy("Resource");
			// A continued read carries the rows@next cursor that ProcessResponse writes as
			// 'rowOffset|next'. The first part restores rowOffset and the second becomes the
			// offset for Journals or the page for other resources, e.g. '200|3' resumes at row 200
			// on page 3.
			if (!NameEncoder.br(base.connectionParams.Uy("rows@next")))
			{
				string[] nextParams = NameEncoder.Oi(base.connectionParams.Uy("rows@next"), "|");
				if (NameEncoder.OT(text, "Journals"))
				{
					rowOffset = NameEncoder.cN(nextParams[0], 0);
					base.connectionParams.eQ("offset", nextParams[1]);
				}
				else
				{
					rowOffset = NameEncoder.cN(nextParams[0], 0);
					base.connectionParams.eQ("page", nextParams[1]);
				}
			}
			// The statement node's type decides later branches: NZQ carries a source query,
			// QueryWrapper carries ORDER BY, and QueryRequest, OJZ, NYG and NZi are each checked
			// for tenant and id handling.
			QueryNode owner = query.Y();
			NZQ insertSelect;
			if (owner is NZQ)
			{
				insertSelect = (NZQ)owner;
				resourceDefinition = insertSelect.u();
				hasResourceDefinition = resourceDefinition != null;
				if (hasResourceDefinition)
				{
					resultIds = new ItemList<string>();
					resourceFactory = base.connection.Fw();
					// Chooses key-based result rows for bulk-limited tables; this changes how
					// ProcessResponse builds result records and how request paths get item
					// suffixes.
					isIdPathResource = NameEncoder.Oy(PropertyDescriptor.BulkLimitedTables, query.Y().H());
				}
			}
			// Joins the ORDER BY terms into the order parameter, e.g. Name ascending then Date
			// descending gives 'Name,Date DESC'.
			if (owner is QueryWrapper)
			{
				QueryWrapper from = (QueryWrapper)owner;
				TenantList<OrderByClause> sort = from.Mw();
				if (sort != null)
				{
					QueryStringBuilder orderBy = new QueryStringBuilder();
					int i;
					for (i = 0; i < sort.u(); i++)
					{
						if (i > 0)
						{
							orderBy.UU(",");
						}
						OrderByClause field = from.Mw().B(i);
						orderBy.UU(field.L());
						if (NameEncoder.OT(field.o().ToString(), "Desc"))
						{
							orderBy.UU(" DESC");
						}
					}
					base.connectionParams.eQ("order", orderBy.ToString());
				}
				if (from.R() > 0)
				{
					totalCount = from.R();
				}
			}
			// Loads column metadata for the statement's table; the xeroIdKey and array lookups
			// that follow depend on it, and CollectArrayFields also needs the repeat element names
			// set above.
			QueryFilterPart stmtInfo = owner.MS();
			MetadataElement[] cols = XeroMetadata.q(base.connection, stmtInfo.E(), stmtInfo.I(), stmtInfo.C());
			schema = new SchemaMetadata(cols);
			xeroIdKey = FindXeroIdKey();
			CollectArrayFields();
			base.connectionParams.eQ("XeroKeyAttr", xeroIdKey);
			ConnectionContext conn = (ConnectionContext)a.Nl("connection");
			// For reads on tables with a slice column, the value filtered on that column becomes
			// the starting resourceId.
			if (owner is QueryRequest && TableDescriptor.HasSliceColumn(conn, stmtInfo.C()))
			{
				QueryTerm sourceQuery = (QueryTerm)a.Nl("query");
				resourceId = XeroMetadata.V(sourceQuery.Y().Me(), TableDescriptor.GetSliceColumn(conn, stmtInfo.C()));
			}
			// For these statement kinds the TenantId comes from the filter; for NZi statements it
			// comes from the first tenantid assignment that yields a value.
			if (owner is QueryRequest || owner is OJZ || owner is NYG)
			{
				tenantId = XeroMetadata.V(owner.Me(), "TenantId");
			}
			else
			{
				if (owner is NZi)
				{
					NYv<NBD> assignments = owner.MD().W();
					try
					{
						while (assignments.MoveNext())
						{
							NBD expressionNode = assignments.Current;
							if (NameEncoder.OT(expressionNode.o(), "tenantid") && expressionNode.Mr() != null)
							{
								string tenantValue = expressionNode.Mr().Ma().X("");
								if (!NameEncoder.br(tenantValue))
								{
									tenantId = tenantValue;
									break;
								}
							}
						}
					}
					finally
					{
						if (assignments != null)
						{
							((IDisposable)assignments).Dispose();
						}
					}
				}
			}
			// A supplied tenant must pass the GUID check before it is added to the request; with
			// no tenant, no TenantId parameter is set here.
			if (!NameEncoder.br(tenantId))
			{
				if (!XeroConnectionHelper.IsValidTenantGuid(tenantId))
				{
					throw new XeroException("Xero", "Provided TenantId value '" + tenantId + "' is not valid, check the Tenants view.");
				}
				base.connectionParams.eQ("TenantId", tenantId);
			}
			bool isHist = false;
			// Accounting history tables take their base resource from the History parameter and
			// are sent as 'History' plus that name, e.g. History 'Invoices' becomes Resource
			// 'HistoryInvoices'.
			if (schemaKind == XeroCommandBase.SchemaKind.Accounting && NameEncoder.OT(text, "History"))
			{
				isHist = true;
				text = base.connectionParams.Uy("History");
				base.connectionParams.eQ("Resource", "History" + text);
			}
			// Without a source query there is one pass and one record. With one, a filter on
			// xeroIdKey makes one pass per distinct source id; otherwise a single pass covers
			// every source row, and recordCount counts them.
			int passCount = 1;
			if (hasResourceDefinition && NameEncoder.br(resourceId))
			{
				if (owner.u(xeroIdKey, null).u() > 0)
				{
					resultIds = LoadResourceIds(owner, resourceFactory, xeroIdKey, schema, true);
					passCount = resultIds.Gx();
				}
				else
				{
					resultIds = LoadResourceIds(owner, resourceFactory, xeroIdKey, schema, false);
					passCount = 1;
				}
			}
			else
			{
				recordCount = 1;
			}
			// Snapshot of the prepared parameters; each pass starts from a fresh copy so settings
			// made in one pass do not leak into the next.
			QueryParameters baseParams = context.lF();
			NameEncoder.cZ(base.connectionParams, baseParams, false);
			for (int pass = 0; pass < passCount; pass++)
			{
				affectedRows = 0;
				base.connectionParams = context.lF();
				NameEncoder.cZ(baseParams, base.connectionParams, false);
				if (hasResourceDefinition)
				{
					childIndex = "";
					actionName = base.connectionParams.Uy("Action");
					if (resultIds.Gx() > 0)
					{
						resourceId = resultIds.er(pass);
					}
				}
				// Id lookup order: slice column or source id, then an 'Id' filter, then a filter
				// on xeroIdKey.
				if (NameEncoder.br(resourceId))
				{
					resourceId = vHA.FindFilterValue(owner, "Id");
				}
				if (NameEncoder.br(resourceId))
				{
					resourceId = vHA.FindFilterValue(owner, xeroIdKey);
				}
				// Any id on a non-Post action means a single record; Post with an id becomes an
				// update below.
				isSingleRecord = !NameEncoder.br(resourceId) && !actionName.Equals("Post");
				// File associations are addressed by the object id and get a leading '/' so the
				// request path reads '/objectId'.
				if (NameEncoder.br(resourceId) && schemaKind == XeroCommandBase.SchemaKind.Files && text.Equals("Associations"))
				{
					resourceId = vHA.FindFilterValue(owner, "ObjectId");
					if (!NameEncoder.br(resourceId))
					{
						resourceId = "/" + resourceId;
					}
				}
				// ContactGroups updates on NZi statements never address an id here; their target
				// comes from the request paths instead.
				if (schemaKind == XeroCommandBase.SchemaKind.Accounting && text.Equals("ContactGroups") && owner is NZi)
				{
					resourceId = null;
					isSingleRecord = true;
				}
				// Accounting page size comes from the connection's PageSize and is clamped, e.g. 0
				// becomes 100 and 5000 becomes 1000.
				if (schemaKind == XeroCommandBase.SchemaKind.Accounting)
				{
					pageSize = NameEncoder.cN(conn.FF("PageSize"), 100);
					if (pageSize < 1)
					{
						pageSize = 100;
					}
					else
					{
						if (pageSize > 1000)
						{
							pageSize = 1000;
						}
					}
					base.connectionParams.eQ("pageSize", NameEncoder.bh(pageSize));
					ApplyTotalCountPaging(base.connectionParams);
				}
				// Project tasks and time entries combine both filters as 'projectId/childId'. With
				// only ProjectId the project id is used, and a single record is assumed only when
				// the id holds a '/'.
				if (schemaKind == XeroCommandBase.SchemaKind.Projects && !(owner is NZi))
				{
					string projectId = vHA.FindFilterValue(owner, "ProjectId");
					string childResource = null;
					if (text.Equals("tasks"))
					{
						childResource = "TaskId";
					}
					else
					{
						if (text.Equals("time"))
						{
							childResource = "TimeEntryId";
						}
					}
					if (childResource != null)
					{
						string childId = vHA.FindFilterValue(owner, childResource);
						if (!NameEncoder.br(projectId) && !NameEncoder.br(childId))
						{
							resourceId = projectId + "/" + childId;
						}
						else
						{
							if (!NameEncoder.br(projectId) && NameEncoder.br(resourceId))
							{
								resourceId = projectId;
							}
						}
						isSingleRecord = (resourceId != null && resourceId.Contains("/"));
					}
				}
				// Project users are always read as a list, so any id found above is dropped.
				if (schemaKind == XeroCommandBase.SchemaKind.Projects && text.Equals("projectsusers"))
				{
					resourceId = null;
					isSingleRecord = false;
				}
				// History tables cannot be listed without the parent record's key.
				if (NameEncoder.br(resourceId) && isHist && actionName.Equals("Get"))
				{
					throw new XeroException("Xero", "A " + xeroIdKey + " is required when using this history table");
				}
				// Single-record responses may use different element names; when those are not
				// configured the list names remain.
				if (isSingleRecord)
				{
					repeatElementName = NameEncoder.cQ(base.connectionParams.Uy("SingularRepeatElement"), repeatElementName);
					subRepeatElementName = NameEncoder.cQ(base.connectionParams.Uy("SingularSubRepeatElement"), subRepeatElementName);
				}
				// With a sub-repeat element and an id, 'index|id' is split, e.g. '2|abc' gives
				// childIndex '2' and resourceId 'abc'. History ids of the form 'parent/child' keep
				// only the part after the first '/'.
				if (NameEncoder.br(subRepeatElementName) || NameEncoder.br(resourceId))
				{
					if (isHist && !NameEncoder.br(resourceId))
					{
						if (resourceId.Contains("/"))
						{
							int slashPos = resourceId.IndexOf("/");
							resourceId = IdHelpers.K(resourceId, slashPos + 1);
						}
					}
				}
				else
				{
					if (resourceId.Contains("|"))
					{
						int xpointer = resourceId.IndexOf("|");
						childIndex = IdHelpers.d(resourceId, 0, xpointer);
						resourceId = IdHelpers.K(resourceId, xpointer + 1);
					}
				}
				// Reads choose the sub-resource, history or paged read operation, then push down
				// filters according to schema kind.
				if (actionName.Equals("Get"))
				{
					if (isSubResource)
					{
						command = new ReceiveDataOperation();
					}
					else
					{
						if (isHist)
						{
							command = new HistoryDataRequest();
						}
						else
						{
							command = new PagedDataRequest();
						}
					}
					// SupportsWhere is honoured only for Accounting and Payroll; HasSpecialFilter
					// lets id-addressed reads still pass filters through.
					bool supportsWhere = (schemaKind == XeroCommandBase.SchemaKind.Accounting || schemaKind == XeroCommandBase.SchemaKind.Payroll) && NameEncoder.ck(base.connectionParams.Uy("SupportsWhere"), false);
					bool hasSpecialFilter = NameEncoder.ck(base.connectionParams.Uy("HasSpecialFilter"), false);
					// Each filter build rethrows XeroException unchanged and wraps any other
					// exception in one, keeping the original as the inner exception.
					if (!NameEncoder.br(resourceId))
					{
						base.connectionParams.eQ("ResourceId", resourceId);
						if (hasSpecialFilter)
						{
							try
							{
								base.sqlOptions.BuildFilterString(query.H(), schema, base.connectionParams);
							}
							catch (XeroException)
							{
								throw;
							}
							catch (Exception caught)
							{
								throw new XeroException("Xero", ErrorMessageFormatter.UQ(caught), caught);
							}
						}
					}
					else
					{
						if (supportsWhere)
						{
							// updateddateutc is cleared before the filter is built, so only the
							// current query can set it; the where clause and its OR flag are sent
							// only when a clause results.
							base.connectionParams.eQ("updateddateutc", "");
							string whereClause = "";
							try
							{
								whereClause = base.sqlOptions.BuildFilterString(query.H(), schema, base.connectionParams);
								base.connectionParams.eQ("isOrClause", base.sqlOptions.HasOrFilter().ToString());
							}
							catch (XeroException)
							{
								throw;
							}
							catch (Exception caught)
							{
								throw new XeroException("Xero", ErrorMessageFormatter.UQ(caught), caught);
							}
							if (!NameEncoder.br(whereClause))
							{
								base.connectionParams.eQ("where", whereClause);
							}
						}
						else
						{
							if (schemaKind == XeroCommandBase.SchemaKind.Accounting || schemaKind == XeroCommandBase.SchemaKind.Payroll)
							{
								// Without where support, modifiedafter and createddateutc are
								// cleared before the filter builder fills the parameters.
								base.connectionParams.eQ("modifiedafter", "");
								base.connectionParams.eQ("createddateutc", "");
								try
								{
									base.sqlOptions.BuildFilterString(query.H(), schema, base.connectionParams);
								}
								catch (XeroException)
								{
									throw;
								}
								catch (Exception caught)
								{
									throw new XeroException("Xero", ErrorMessageFormatter.UQ(caught), caught);
								}
							}
							else
							{
								if (schemaKind == XeroCommandBase.SchemaKind.Assets && text.Equals("Assets"))
								{
									try
									{
										base.sqlOptions.BuildFilterString(query.H(), schema, base.connectionParams);
									}
									catch (XeroException)
									{
										throw;
									}
									catch (Exception caught)
									{
										throw new XeroException("Xero", ErrorMessageFormatter.UQ(caught), caught);
									}
								}
							}
						}
					}
					// An explicit OutputOffset overrides the value computed by
					// ApplyTotalCountPaging.
					if (!NameEncoder.br(base.connectionParams.Uy("OutputOffset")))
					{
						outputOffset = NameEncoder.cN(base.connectionParams.Uy("OutputOffset"), -1);
					}
					// The query's row limit is applied locally only for non-sub-resource reads
					// whose query can be sent.
					if (!isSubResource && base.sqlOptions.CanSendQuery() && query.H().n() > 0)
					{
						totalRows = query.H().n();
					}
					// The response paths must be in place before the read runs, so ProcessResponse
					// can map elements to columns.
					AddResponsePaths(base.connectionParams);
					// Unfiltered Assets reads need a status, so they run once each for Registered,
					// Draft and Disposed; clearing command stops the shared dispatch below from
					// running a fourth read.
					if (schemaKind == XeroCommandBase.SchemaKind.Assets && text.Equals("Assets") && NameEncoder.br(resourceId) && NameEncoder.br(base.connectionParams.Uy("AssetStatusValue")))
					{
						isAssetStatusSweep = true;
						base.connectionParams.eQ("AssetStatusValue", "Registered");
						context.bQ(command, base.connectionParams, this);
						base.connectionParams.eQ("AssetStatusValue", "Draft");
						context.bQ(command, base.connectionParams, this);
						base.connectionParams.eQ("AssetStatusValue", "Disposed");
						context.bQ(command, base.connectionParams, this);
						// we've already finished so we don't need to pass it through the rest.
						command = null;
					}
				}
				else
				{
					// A Post with an id is sent as an update, except for file associations, which
					// stay inserts under the object id.
					if (actionName.Equals("Post"))
					{
						if (!NameEncoder.br(resourceId))
						{
							base.connectionParams.eQ(xeroIdKey, resourceId);
							if (schemaKind == XeroCommandBase.SchemaKind.Files && text.Equals("Associations"))
							{
								base.connectionParams.eQ("ResourceId", resourceId);
								base.connectionParams.eQ("Operation", "INSERT");
							}
							else
							{
								base.connectionParams.eQ("ResourceId", resourceId);
								base.connectionParams.eQ("Operation", "UPDATE");
								actionName = "Merge";
							}
						}
						else
						{
							base.connectionParams.eQ("Operation", "INSERT");
						}
						// Sub-resources are sent as JSON; other schemas use the history or
						// standard send operation.
						IOperation sender;
						if (isSubResource)
						{
							sender = new XeroSendJsonCommand();
						}
						else
						{
							if (isHist)
							{
								sender = new SendHistoryOperation();
							}
							else
							{
								sender = new SendDataOperation();
							}
						}
						try
						{
							// PaySlip on NYG statements takes its assignments from a different
							// query part than other inserts.
							if (text.Equals("PaySlip") && owner is NYG)
							{
								BuildRequestPaths(base.connectionParams, query.z().MD());
							}
							else
							{
								BuildRequestPaths(base.connectionParams, query.Le().MD());
							}
						}
						catch (XeroException)
						{
							throw;
						}
						catch (Exception caught)
						{
							throw new XeroException("Xero", ErrorMessageFormatter.UQ(caught), caught);
						}
						// Accounting inserts need table-specific reshaping of the built paths;
						// line item ids are then recorded so their echoed rows can be dropped from
						// the output.
						if (schemaKind == XeroCommandBase.SchemaKind.Accounting)
						{
							if (text.Equals("ContactGroups"))
							{
								PrepareContactGroupInsert(base.connectionParams, query.Le().MD());
							}
							else
							{
								if (text.Equals("Invoices") && !isHist)
								{
									ResolveLineItemDiscounts(base.connectionParams, query.Le().MD(), childIndex);
								}
							}
							CollectLineItemIds(base.connectionParams);
						}
						// The send returns its response XML, which is copied into the parameters
						// so the following read parses that response instead of sending a new
						// request.
						QueryParameters[] resultArray = context.eb(sender, base.connectionParams);
						if (!NameEncoder.br(resultArray[0].Uy("responseXML")))
						{
							base.connectionParams.eQ("responseXML", resultArray[0].Uy("responseXML"));
						}
						// Response paths are added after the send, and responseWritten is set so
						// the first row ProcessResponse receives is handled as the write result.
						AddResponsePaths(base.connectionParams);
						responseWritten = true;
						if (isSubResource)
						{
							command = new ReceiveDataOperation();
						}
						else
						{
							if (isHist)
							{
								command = new HistoryDataRequest();
							}
							else
							{
								command = new PagedDataRequest();
							}
						}
					}
					else
					{
						// Merge sends UPDATE with the id when known, then replays the response the
						// same way Post does.
						if (actionName.Equals("Merge"))
						{
							base.connectionParams.eQ("Operation", "UPDATE");
							if (!NameEncoder.br(resourceId))
							{
								base.connectionParams.eQ(xeroIdKey, resourceId);
								base.connectionParams.eQ("ResourceId", resourceId);
							}
							IOperation sender;
							if (isSubResource)
							{
								sender = new XeroSendJsonCommand();
							}
							else
							{
								sender = new SendDataOperation();
							}
							try
							{
								BuildRequestPaths(base.connectionParams, query.LY().MD());
							}
							catch (XeroException)
							{
								throw;
							}
							catch (Exception caught)
							{
								throw new XeroException("Xero", ErrorMessageFormatter.UQ(caught), caught);
							}
							// Accounting Accounts, ContactGroups and Invoices, and the Projects
							// projects table, each reshape the update paths before sending.
							if (schemaKind == XeroCommandBase.SchemaKind.Accounting)
							{
								if (text.Equals("Accounts"))
								{
									PrepareAccountStatusUpdate(base.connectionParams, query.LY().MD());
								}
								else
								{
									if (text.Equals("ContactGroups"))
									{
										PrepareContactGroupUpdate(base.connectionParams, query.LY().MD());
										// Only the first item of a contact group (childIndex '1')
										// sends the group update; later items return without
										// sending again.
										if (!childIndex.Equals("1"))
										{
											return;
										}
									}
									else
									{
										if (text.Equals("Invoices"))
										{
											ResolveLineItemDiscounts(base.connectionParams, query.LY().MD(), childIndex);
										}
									}
								}
							}
							if (schemaKind == XeroCommandBase.SchemaKind.Projects && text.Equals("projects"))
							{
								PrepareProjectStatusUpdate(base.connectionParams, query.LY().MD());
							}
							QueryParameters[] resultArray2 = context.eb(sender, base.connectionParams);
							if (!NameEncoder.br(resultArray2[0].Uy("responseXML")))
							{
								base.connectionParams.eQ("responseXML", resultArray2[0].Uy("responseXML"));
							}
							responseWritten = true;
							AddResponsePaths(base.connectionParams);
							if (isSubResource)
							{
								command = new ReceiveDataOperation();
							}
							else
							{
								command = new PagedDataRequest();
							}
						}
						else
						{
							// Delete reads the statement's assignments, but a failure is wrapped
							// without the inner exception.
							if (actionName.Equals("Delete"))
							{
								base.connectionParams.eQ("Operation", "DELETE");
								if (!NameEncoder.br(resourceId))
								{
									base.connectionParams.eQ(xeroIdKey, resourceId);
									base.connectionParams.eQ("ResourceId", resourceId);
								}
								try
								{
									BuildRequestPaths(base.connectionParams, query.z().MD());
								}
								catch (Exception caught)
								{
									throw new XeroException("Xero", ErrorMessageFormatter.UQ(caught));
								}
								// Removing a contact from a group needs the contact id, looked up
								// from the row addressed by 'childIndex|groupId'.
								if (schemaKind == XeroCommandBase.SchemaKind.Accounting && text.Equals("ContactGroups"))
								{
									try
									{
										PrepareContactGroupDelete(base.connectionParams, resourceId, childIndex);
									}
									catch (Exception caught)
									{
										throw new XeroException("Xero", "Could not get contact ID for ContactGroup ID: " + NameEncoder.xe(caught));
									}
								}
								// No request is sent here; the delete procedure runs in the shared
								// dispatch below, and its response is handled as a write result.
								responseWritten = true;
								if (isSubResource)
								{
									command = new SendDataProcedure();
								}
								else
								{
									command = new DeleteDataProcedure();
								}
							}
							else
							{
								throw new Rv("Only Get, Post, Merge, and Delete are valid actions.");
							}
						}
					}
				}
				// Every action that leaves a command runs it here, with this object receiving each
				// response row.
				if (command != null)
				{
					context.bQ(command, base.connectionParams, this);
				}
			}
			// Without a source query, results go through the normal output only; otherwise the
			// gathered per-record results are written as one result set.
			if (!hasResourceDefinition)
			{
				return;
			}
			// Bulk-limited tables report a key column named after xeroIdKey; other tables report
			// the default 'id' column.
			if (isIdPathResource)
			{
				MetadataElement[] idCols = new MetadataElement[1]
				{
					new MetadataElement(xeroIdKey, 16, 32)
				};
				SendRecords(idCols, resourceFactory, resultRecords);
			}
			else
			{
				SendRecords(null, resourceFactory, resultRecords);
			}
		}

		/// <summary>
		/// Record the values sent for the line item id column so that the matching response rows are not output.
		/// </summary>
		/// <param name="a">Output row</param>
		private void CollectLineItemIds(QueryParameters a)
		{
			// Uses the first column flagged other:xeroLineItemId; without one, nothing is recorded
			// and no rows are filtered by line item.
			string xpFilter = "";
			int i;
			for (i = 0; i < schema.E(); i++)
			{
				string flagVal = schema.Ov(i, "other:xeroLineItemId");
				if (NameEncoder.ck(flagVal, false))
				{
					xpFilter = schema.Ov(i, "other:xpath");
					lineItemXPath = schema.X(i);
					break;
				}
			}
			if (NameEncoder.br(xpFilter))
			{
				return;
			}
			// Drops the first '[n]' from each indexed path and records the sent value when the
			// remainder ends with the line item xpath, e.g.
			// '/Invoices/Invoice/LineItems/LineItem[0]/LineItemID' is compared as
			// '/Invoices/Invoice/LineItems/LineItem/LineItemID'.
			for (i = 0; i < a.UT("xmlRequestPath"); i++)
			{
				string xpath = a.ev("xmlRequestPath", i);
				int focusPos = xpath.IndexOf('[');
				if (focusPos == -1)
				{
					continue;
				}
				int indexPos = xpath.IndexOf(']');
				string newpath = IdHelpers.d(xpath, 0, focusPos) + IdHelpers.K(xpath, indexPos + 1);
				string ovalue = a.ev("xmlRequestPathValue", i);
				if (newpath.EndsWith(xpFilter))
				{
					xmlPathByXeroKey.s(ovalue, ovalue);
				}
			}
		}

		/// <summary>
		/// Adding contacts to a group must name the group and only its contacts: ContactGroupID
		/// plus Contact_ContactId or contactaggregate columns, with no other fields. The built
		/// paths are then replaced by one Contacts aggregate, posted against the group, that lists
		/// each ContactID and ends with any existing aggregate value.
		/// </summary>
		private void PrepareContactGroupInsert(QueryParameters a, TenantList<NBD> owner)
		{
			bool hasId = false;
			bool hasContactId = false;
			bool hasContactFields = false;
			NYv<NBD> assignments = owner.W();
			try
			{
				NBD next;
				while (assignments.MoveNext())
				{
					next = assignments.Current;
					string name = next.o().ToLower();
					if (name.Equals("tenantid"))
					{
						continue;
					}
					if (name.Equals("contactgroupid"))
					{
						hasId = true;
					}
					else
					{
						if (name.StartsWith("contact_contactid"))
						{
							hasContactId = true;
						}
						else
						{
							if (name.StartsWith("contactaggregate"))
							{
								hasContactId = true;
							}
							else
							{
								hasContactFields = true;
							}
						}
					}
				}
			}
			finally
			{
				if (assignments != null)
				{
					((IDisposable)assignments).Dispose();
				}
			}
			if (hasContactId && !hasId)
			{
				throw new XeroException("Xero", "ContactGroupID must be provided when inserting contacts into a group");
			}
			if (hasContactId && hasContactFields)
			{
				throw new XeroException("Xero", "Xero does does not allow contacts to be inserted with other fields. Please insert just the fields starting with [Contact_].");
			}
			// Plain group inserts without contacts keep their built paths unchanged.
			if (!hasContactId)
			{
				return;
			}
			string contactGroupId = null;
			ItemList<string> contactIds = new ItemList<string>();
			for (int i = 0; i < a.UT("xmlRequestPath"); i++)
			{
				string xpath = a.ev("xmlRequestPath", i);
				string xpathValue = a.ev("xmlRequestPathValue", i);
				if (xpath.EndsWith("ContactGroupID"))
				{
					contactGroupId = xpathValue;
					continue;
				}
				if (xpath.EndsWith("ContactID"))
				{
					contactIds.Add(xpathValue);
					continue;
				}
			}
			if (NameEncoder.br(contactGroupId))
			{
				throw new XeroException("Xero", "ContactGroupID cannot be NULL or empty when inserting contacts.");
			}
			// The per-field paths are removed so that only the aggregate is sent.
			a.UO("xmlRequestPath");
			a.UO("xmlRequestPathValue");
			QueryStringBuilder aggregateStr = new QueryStringBuilder();
			for (int i = 0; i < contactIds.Gx(); i++)
			{
				aggregateStr.UU("<Contact><ContactID>");
				aggregateStr.UU(NameEncoder.bQ(contactIds.er(i)));
				aggregateStr.UU("</ContactID></Contact>");
			}
			string otherAggregate = a.Uy("xmlRequestAggregateValue");
			if (!NameEncoder.br(otherAggregate))
			{
				aggregateStr.UU(otherAggregate);
			}
			a.eQ("xmlRequestAggregateValue", aggregateStr.ToString());
			a.eQ("xmlRequestAggregatePath", "/Contacts");
			a.eQ("Operation", "INSERT");
			a.eQ("Resource", "ContactGroup#Contacts");
			a.eQ("ResourceId", contactGroupId);
		}

		/// <summary>
		/// Group updates may only change the group itself. The built paths are rebuilt in a fixed
		/// order (ContactGroupID, Name, Status), skipping blank values, and any attempt to change a
		/// member contact is rejected.
		/// </summary>
		private void PrepareContactGroupUpdate(QueryParameters a, TenantList<NBD> owner)
		{
			NYv<NBD> assignments = owner.W();
			try
			{
				while (assignments.MoveNext())
				{
					NBD assignment = assignments.Current;
					if (assignment.o().ToLower().StartsWith("contact_contactid"))
					{
						throw new XeroException("Xero", "Contacts already within a group cannot be updated, please delete them and re-insert them");
					}
				}
			}
			finally
			{
				if (assignments != null)
				{
					((IDisposable)assignments).Dispose();
				}
			}
			string groupId = null;
			string groupName = null;
			string groupStatus = null;
			for (int i = 0; i < a.UT("xmlRequestPath"); i++)
			{
				string xpath = a.ev("xmlRequestPath", i);
				string xpathValue = a.ev("xmlRequestPathValue", i);
				if (xpath.EndsWith("ContactGroupID"))
				{
					groupId = xpathValue;
					continue;
				}
				if (xpath.EndsWith("Name"))
				{
					groupName = xpathValue;
					continue;
				}
				if (xpath.EndsWith("Status"))
				{
					groupStatus = xpathValue;
					continue;
				}
			}
			a.UO("xmlRequestPath");
			a.UO("xmlRequestPathValue");
			int index = 0;
			if (!NameEncoder.br(groupId))
			{
				a.Fc("xmlRequestPath", "/ContactGroups/ContactGroup/ContactGroupID", index);
				a.Fc("xmlRequestPathValue", groupId, index++);
			}
			if (!NameEncoder.br(groupName))
			{
				a.Fc("xmlRequestPath", "/ContactGroups/ContactGroup/Name", index);
				a.Fc("xmlRequestPathValue", groupName, index++);
			}
			if (!NameEncoder.br(groupStatus))
			{
				a.Fc("xmlRequestPath", "/ContactGroups/ContactGroup/Status", index);
				a.Fc("xmlRequestPathValue", groupStatus, index++);
			}
			a.eQ("ResourceId", resourceId);
		}

		/// <summary>
		/// Looks up the contact id stored at 'index|groupId' in ContactGroups, with both parts
		/// quote-escaped. It fails when the row is missing or holds no contact, and otherwise
		/// directs the delete at the group's Contacts with that contact id.
		/// </summary>
		private void PrepareContactGroupDelete(QueryParameters a, string groupId, string contactIndex)
		{
			string sql = NameEncoder.bh("SELECT Contact_ContactId FROM ContactGroups WHERE Id = '{0}|{1}'", new string[] { EscapeSqlLiteral(contactIndex), EscapeSqlLiteral(groupId) });
			EvdeFenStatement stmtInfo = base.connection.FS().OS(base.connection, 1, sql);
			ProcessResult rdr = stmtInfo.Gp(base.parameters);
			try
			{
				string deleteId;
				if (!rdr.bi())
				{
					throw new XeroException("Xero", "ContactGroup ID '" + contactIndex + "|" + groupId + "' does not exist");
				}
				deleteId = (string)rdr.Fc(0);
				if (NameEncoder.br(deleteId))
				{
					throw new XeroException("Xero", "ContactGroup ID '" + contactIndex + "|" + groupId + "' does not refer to a contact");
				}
				a.eQ("Resource", "ContactGroups#Contacts");
				a.eQ("ResourceId", groupId);
				a.eQ("DeleteContactId", deleteId);
			}
			finally
			{
				// The reader is released even when a lookup error is thrown.
				rdr.bk();
			}
		}

		/// <summary>
		/// Without a Status assignment, any Status path is blanked so that the status is not
		/// resent. With one, Status must be the only assignment, and every path except AccountID
		/// and Status is blanked.
		/// </summary>
		private void PrepareAccountStatusUpdate(QueryParameters a, TenantList<NBD> owner)
		{
			bool hasStatus = false;
			NYv<NBD> assignments = owner.W();
			try
			{
				NBD next;
				while (assignments.MoveNext())
				{
					next = assignments.Current;
					if (NameEncoder.OT(next.o(), "Status"))
					{
						hasStatus = true;
					}
				}
			}
			finally
			{
				if (assignments != null)
				{
					((IDisposable)assignments).Dispose();
				}
			}
			if (!hasStatus)
			{
				for (int i = 0; i < a.UT("xmlRequestPath"); i++)
				{
					string xpath = a.ev("xmlRequestPath", i);
					if (xpath.EndsWith("/Status"))
					{
						a.Fc("xmlRequestPath", "", i);
					}
				}
				return;
			}
			if (owner.u() > 1)
			{
				throw new XeroException("Xero", "Xero does not allow Accounts.Status to be set with other fields. Please update only the Status field.");
			}
			for (int i = 0; i < a.UT("xmlRequestPath"); i++)
			{
				string xpath = a.ev("xmlRequestPath", i);
				if (!xpath.EndsWith("/AccountID") && !xpath.EndsWith("/Status"))
				{
					a.Fc("xmlRequestPath", "", i);
				}
			}
		}

		/// <summary>
		/// Same rule as for Accounts, but with Projects' lower-case element names '/status' and
		/// '/projectId'.
		/// </summary>
		private void PrepareProjectStatusUpdate(QueryParameters a, TenantList<NBD> owner)
		{
			bool hasStatus = false;
			NYv<NBD> assignments = owner.W();
			try
			{
				NBD next;
				while (assignments.MoveNext())
				{
					next = assignments.Current;
					if (NameEncoder.OT(next.o(), "Status"))
					{
						hasStatus = true;
					}
				}
			}
			finally
			{
				if (assignments != null)
				{
					((IDisposable)assignments).Dispose();
				}
			}
			if (!hasStatus)
			{
				for (int i = 0; i < a.UT("xmlRequestPath"); i++)
				{
					string xpath = a.ev("xmlRequestPath", i);
					if (xpath.EndsWith("/status"))
					{
						a.Fc("xmlRequestPath", "", i);
					}
				}
				return;
			}
			if (owner.u() > 1)
			{
				throw new XeroException("Xero", "Xero does not allow Projects.Status to be set with other fields. Please update only the Status field.");
			}
			for (int i = 0; i < a.UT("xmlRequestPath"); i++)
			{
				string xpath = a.ev("xmlRequestPath", i);
				if (!xpath.EndsWith("/projectId") && !xpath.EndsWith("/status"))
				{
					a.Fc("xmlRequestPath", "", i);
				}
			}
		}

		/// <summary>
		/// Keeps one pricing field per line item. The line being written (idx, one-based) keeps
		/// whichever of line amount, discount amount or discount rate the statement set. Other
		/// lines keep their stored discount amount, or else their discount rate, over the line
		/// amount.
		/// </summary>
		private void ResolveLineItemDiscounts(QueryParameters a, TenantList<NBD> owner, string idx)
		{
			int lineItemNumber = NameEncoder.cN(idx, -1);
			// for this SubRepeat representation we can have either percentage, dollar or line amount discount (mutually exclusive)
			int amtCount = 0;
			bool hasDiscountRate = false;
			bool hasDiscountAmount = false;
			bool hasLineAmount = false;
			NYv<NBD> assignments = owner.W();
			try
			{
				NBD at;
				while (assignments.MoveNext())
				{
					at = assignments.Current;
					// Values copied from other columns do not count as explicitly set.
					FilterValueKind valueKind = at.Mr().Ma().H();
					if (valueKind == FilterValueKind.ColumnReference)
					{
						continue;
					}
					if (NameEncoder.OT(at.o(), "LineItem_DiscountRate")) // discount rate
					{
						hasDiscountRate = true;
						++amtCount;
					}
					else
					{
						if (NameEncoder.OT(at.o(), "LineItem_DiscountAmount")) // discount amount
						{
							hasDiscountAmount = true;
							++amtCount;
						}
						else
						{
							if (NameEncoder.OT(at.o(), "LineItem_LineAmount")) // line amount
							{
								hasLineAmount = true;
								++amtCount;
							}
						}
					}
				}
			}
			finally
			{
				if (assignments != null)
				{
					((IDisposable)assignments).Dispose();
				}
			}
			if (amtCount > 1)
			{
				throw new XeroException("Xero", "Can only set one of LineItem_DiscountAmount, LineItem_DiscountRate or LineItem_LineAmount");
			}
			int maxLineItemIndex = 0;
			LookupTable<string, int> paths = new LookupTable<string, int>();
			// Drops the base path used for the request paths, so it can be compared with them.
			string root = (schemaKind == XeroCommandBase.SchemaKind.Accounting && actionName.Equals("Post"))
				? basePath + "/" + parentSegment : basePath;
			// Path of the repeating line item element relative to the request root, the form the
			// built paths use.
			string comparePath = IdHelpers.K(subRepeatElementName, root.Length);
			int i;
			// Indexes matching paths and finds the item count, e.g.
			// 'LineItems/LineItem[2]/LineAmount' makes maxLineItemIndex 3.
			for (i = 0; i < a.UT("xmlRequestPath"); i++)
			{
				string xpath = a.ev("xmlRequestPath", i);
				if (!xpath.StartsWith(comparePath))
				{
					continue;
				}
				int focusPosStart = xpath.IndexOf('[');
				int focusPosEnd = xpath.IndexOf(']');
				int itemIdx = NameEncoder.cN(IdHelpers.d(xpath, focusPosStart + 1, focusPosEnd), -1);
				if (itemIdx + 1 > maxLineItemIndex)
				{
					maxLineItemIndex = itemIdx + 1;
				}
				paths.s(xpath, i);
			}
			int k;
			for (k = 0; k < maxLineItemIndex; k++)
			{
				string xpathLineAmt = comparePath + "[" + k + "]/LineAmount";
				string xpathDiscRate = comparePath + "[" + k + "]/DiscountRate";
				string xpathDiscAmt = comparePath + "[" + k + "]/DiscountAmount";
				int lineAmtKeyIdx = paths.ContainsKey(xpathLineAmt) ? paths.L(xpathLineAmt) : -1;
				int discRateKeyIdx = paths.ContainsKey(xpathDiscRate) ? paths.L(xpathDiscRate) : -1;
				int discAmtKeyIdx = paths.ContainsKey(xpathDiscAmt) ? paths.L(xpathDiscAmt) : -1;
				// Item k is zero-based in paths while idx is one-based, so item k corresponds to
				// line k+1.
				if (k + 1 == lineItemNumber)
				{
					if (hasLineAmount)
					{
						if (discAmtKeyIdx > -1)
						{
							a.Fc("xmlRequestPath", "", discAmtKeyIdx);
						}
						if (discRateKeyIdx > -1)
						{
							a.Fc("xmlRequestPath", "", discRateKeyIdx);
						}
					}
					else
					{
						if (hasDiscountAmount)
						{
							if (lineAmtKeyIdx > -1)
							{
								a.Fc("xmlRequestPath", "", lineAmtKeyIdx);
							}
							if (discRateKeyIdx > -1)
							{
								a.Fc("xmlRequestPath", "", discRateKeyIdx);
							}
						}
						else
						{
							if (hasDiscountRate)
							{
								if (lineAmtKeyIdx > -1)
								{
									a.Fc("xmlRequestPath", "", lineAmtKeyIdx);
								}
								if (discAmtKeyIdx > -1)
								{
									a.Fc("xmlRequestPath", "", discAmtKeyIdx);
								}
							}
						}
					}
				}
				else
				{
					// Lines not being edited keep existing values by priority: DiscountAmount
					// first, then DiscountRate over LineAmount.
					if (discAmtKeyIdx > -1)
					{
						if (lineAmtKeyIdx > -1)
						{
							a.Fc("xmlRequestPath", "", lineAmtKeyIdx);
						}
						if (discRateKeyIdx > -1)
						{
							a.Fc("xmlRequestPath", "", discRateKeyIdx);
						}
					}
					else
					{
						if (discRateKeyIdx > -1 && lineAmtKeyIdx > -1)
						{
							a.Fc("xmlRequestPath", "", lineAmtKeyIdx);
						}
					}
				}
			}
		}

		/// <summary>
		/// Handles a row of the response and writes it to the output.
		/// </summary>
		/// <param name="a">The response row</param>
		public void ProcessResponse(QueryParameters a)
		{
			// Each incoming row is cast to vLp and its J() result's lS() is called before any
			// other handling.
			vLp response = (vLp)a;
			response.J().lS();
			// The first row after a write becomes the write's result: @affectedrows is set (0 when
			// CaughtNotFound is true), a result record is stored when a source query exists, and
			// the row's values are then copied back into the context's current row.
			if (responseWritten)
			{
				QueryParameters updates = context.lF();
				updates.UF(a.lM());
				NameEncoder.cZ(a, updates, true);
				string s = context.lO().Uy(xeroIdKey);
				if (NameEncoder.OT(updates.Uy("CaughtNotFound"), "true"))
				{
					affectedRows = 0;
				}
				context.lO().UO("*");
				context.ey("@affectedrows", NameEncoder.bh(affectedRows));
				if (hasResourceDefinition)
				{
					QueryParameters r = context.lF();
					if (!isIdPathResource)
					{
						r.eQ("id", s);
					}
					else
					{
						r.eQ(xeroIdKey, s);
						affectedRows = 1;
					}
					r.eQ("AffectedRows", NameEncoder.bh(affectedRows));
					r.eQ("Success", "true");
					resultRecords.Add(r);
				}
				context.lx();
				// Bulk-limited tables keep treating every row as a write result; other tables
				// handle later rows as data.
				if (!isIdPathResource)
				{
					responseWritten = false;
				}
				a = context.lO();
				a.UF(updates.lM());
				NameEncoder.cZ(updates, a, true);
			}
			// For the Assets status sweep each row's values are copied into the context's current
			// row, which is then processed in place of the incoming row.
			if (isAssetStatusSweep)
			{
				context.lO().UF(false);
				string[] evs = a.lh();
				int i;
				for (i = 0; i < evs.Length; i++)
				{
					string evName = evs[i];
					context.ey(evName, a.Uy(evName));
				}
				a = context.lO();
			}
			// When a key column exists, rows lacking its value are never output.
			if (!NameEncoder.br(xeroIdKey) && NameEncoder.br(a.Uy(xeroIdKey)))
			{
				return;
			}
			// Rows past the limit are ignored without counting.
			if (totalRows >= 0 && rowOffset >= totalRows + outputOffset)
			{
				return;
			}
			rowOffset++;
			string nextpage = a.Uy("nextPage");
			string journalOffset = a.Uy("journalOffset");
			// A cursor is written only while more data exists, the limit is not reached and the
			// read is not for a single record. Journals always write 'rowOffset|journalOffset'.
			// Other resources wait for the page to fill, e.g. nextPage 3, pageOffset 0 and
			// pageSize 100 write '200|3' once rowOffset reaches 200.
			if (!(NameEncoder.br(nextpage) && NameEncoder.br(journalOffset) || rowOffset >= totalRows + outputOffset && totalRows >= 0 || isSingleRecord))
			{
				int pageCount = NameEncoder.cN(nextpage, 1) - 1 - pageOffset;
				if (!NameEncoder.br(journalOffset))
				{
					a.eQ("rows@next", rowOffset + "|" + journalOffset);
				}
				else
				{
					if (rowOffset >= pageSize * pageCount)
					{
						a.eQ("rows@next", rowOffset + "|" + nextpage);
					}
				}
			}
			if (!NameEncoder.br(tenantId))
			{
				a.eQ("TenantId", tenantId);
			}
			// Sub-repeat rows get 'sequence|id' Ids, e.g. three consecutive rows for contact X
			// become '1|X', '2|X' and '3|X', and a new id restarts at 1.
			if (!NameEncoder.br(subRepeatElementName))
			{
				string currentId = NameEncoder.cQ(a.Uy(xeroIdKey), "");
				if (currentId.Equals(lastContactId))
				{
					contactGroupSequence++;
				}
				else
				{
					contactGroupSequence = 1;
					lastContactId = currentId;
				}
				a.eQ("Id", contactGroupSequence + "|" + lastContactId);
			}
			// Line items echoed from the write just sent are hidden.
			if (!NameEncoder.br(lineItemXPath))
			{
				string lineItemId = a.Uy(lineItemXPath);
				if (xmlPathByXeroKey.ContainsKey(lineItemId))
				{
					return;
				}
			}
			// A Get addressing 'index|id' outputs only the item at that sequence.
			if (IdHelpers.I(actionName, "Get") && !NameEncoder.br(childIndex) && NameEncoder.cN(childIndex, 1) != contactGroupSequence)
			{
				return;
			}
			// Rows up to outputOffset are counted but not output.
			if (rowOffset > outputOffset)
			{
				context.lx();
			}
		}

		/// <summary>
		/// Add the response path of every column to the parameters
		/// </summary>
		/// <param name="a"></param>
		private void AddResponsePaths(QueryParameters a)
		{
			// Adds response path entries for every column. Columns with an xPath use it, resolved
			// under repeatElementName when relative; array columns use the array keys. Columns
			// without an xPath map to repeatElementName/name, except Id, which is filled
			// elsewhere.
			for (int i = 0; i < schema.E(); i++)
			{
				string name = NameEncoder.cQ(schema.X(i), "");
				string xpath = NameEncoder.cQ(schema.Ov(i, "other:xPath"), "");
				string valueFormat = NameEncoder.cQ(schema.Ov(i, "other:valueformat"), "");
				if (!NameEncoder.br(xpath))
				{
					a.eQ("valueFormat#", valueFormat);
					if (!xpath.StartsWith("/"))
					{
						xpath = repeatElementName + "/" + xpath;
					}
					if (!arrayFieldNames.Contains(name.ToLower()))
					{
						a.eQ("xmlResponsePath#", xpath);
						a.eQ("xmlResponseAttrName#", name);
					}
					else
					{
						a.eQ("xmlArrayResponsePath#", xpath);
						a.eQ("xmlArrayResponseAttrName#", name);
					}
				}
				else
				{
					if (!NameEncoder.OT(name, "Id"))
					{
						a.eQ("valueFormat#", valueFormat);
						a.eQ("xmlResponsePath#", repeatElementName + "/" + name);
						a.eQ("xmlResponseAttrName#", name);
					}
				}
			}
		}

		/// <summary>
		/// Prefers a column flagged other:xeroId; otherwise takes the first column passing the
		/// schema's oH check; with neither, returns an empty string.
		/// </summary>
		private string FindXeroIdKey()
		{
			for (int i = 0; i < schema.E(); i++)
			{
				if (!NameEncoder.ck(schema.Ov(i, "other:xeroId"), false))
				{
					continue;
				}
				return schema.X(i);
			}
			for (int i = 0; i < schema.E(); i++)
			{
				if (!schema.oH(i))
				{
					continue;
				}
				return schema.X(i);
			}
			return "";
		}

		/// <summary>
		/// Builds the request path/value pairs for a write. When an id is known, the stored record
		/// is read first and its values form the base that assignments overwrite. For each source
		/// row, or once without a source query, the statement's assignments are resolved into
		/// values. These are then mapped to paths, with '#index' names becoming indexed sub-repeat
		/// paths and array or category columns expanded.
		/// </summary>
		private void BuildRequestPaths(QueryParameters a, TenantList<NBD> owner)
		{
			string path = basePath;
			string idCol = "";
			string subPath = "";
			// Journal-style numbering applies to new items: no childIndex, and either a Post or a
			// Merge on an Upsert query.
			bool validJournal = NameEncoder.br(childIndex) && (IdHelpers.I(actionName, "Post") || (IdHelpers.I(actionName, "Merge") && query.A() == FilterKind.Upsert));
			if (schemaKind == XeroCommandBase.SchemaKind.Accounting && actionName.Equals("Post"))
			{
				path = path + "/" + parentSegment;
			}
			// Lower-cased column name to position; the other:xeroId column also supplies the id
			// column name for the lookup query.
			LookupTable<string, int> cols = new LookupTable<string, int>();
			for (int i = 0; i < schema.E(); i++)
			{
				cols.s(schema.X(i).ToLower(), i);
				if (NameEncoder.ck(schema.Ov(i, "other:xeroId"), false))
				{
					idCol = schema.X(i);
				}
			}
			ItemList<string> levs = new ItemList<string>();
			ItemList<string> vals = new ItemList<string>();
			string xIdx = null;
			string xpFilter = null;
			string lastIndex = "1";
			int count = 0;
			string currentId = null;
			string currentIndex = null;
			int indexShift = 0;
			// With a known record, reads its current row, e.g. SELECT * FROM Invoices WHERE
			// InvoiceID='abc' AND TenantId='t'. PaySlip uses the statement's table and excludes
			// the row being edited.
			if (!NameEncoder.br(resourceId))
			{
				subPath = NameEncoder.br(subRepeatElementName) ? "" : IdHelpers.K(subRepeatElementName, path.Length);
				string rName = a.Uy("resource");
				bool isPaySlip = NameEncoder.OT(rName, "PaySlip");
				if (isPaySlip)
				{
					rName = query.Y().H();
				}
				string fq4 = NameEncoder.bh("SELECT * FROM {0} WHERE {1}='{2}'", new string[] { rName, idCol, EscapeSqlLiteral(resourceId) });
				if (!NameEncoder.br(tenantId))
				{
					fq4 = fq4 + " AND TenantId='" + tenantId + "'";
				}
				if (isPaySlip && query.Y() is NYG)
				{
					currentId = vHA.FindFilterValue(query.Y(), "Id");
					currentIndex = IdHelpers.d(currentId, 0, currentId.IndexOf("|"));
					fq4 = fq4 + " AND Id!='" + EscapeSqlLiteral(currentId) + "'";
				}
				EvdeFenStatement stmt = base.connection.FS().OS(base.connection, 1, fq4);
				ProcessResult rdr = stmt.Gp(base.parameters);
				try
				{
					MetadataElement[] cols1 = rdr.bv();
					// Tracks the item index from the row's 'index|id' Id; for PaySlip, rows after
					// the edited one are shifted down by one.
					while (rdr.bi())
					{
						count++;
						for (int j = 0; j < rdr.bQ(); j++)
						{
							if (NameEncoder.OT(cols1[j].q(), "Id"))
							{
								string val = rdr.Fc(j).ToString();
								if (val.Contains("|"))
								{
									int ip = val.IndexOf("|");
									lastIndex = IdHelpers.d(val, 0, ip);
									if (currentIndex != null)
									{
										int cnt = NameEncoder.bc(lastIndex);
										if (cnt > NameEncoder.bc(currentIndex))
										{
											lastIndex = NameEncoder.bh(cnt - 1);
										}
									}
								}
								break;
							}
						}
						for (int j = 0; j < rdr.bQ(); j++)
						{
							string name = cols1[j].q();
							object val = rdr.Fc(j);
							// For Quotes the stored status is kept only when the statement sets a
							// different one.
							if (NameEncoder.OT(query.Y().H(), "Quotes") && NameEncoder.OT(name, "status"))
							{
								string srcStatus = XeroMetadata.d(owner, "Status");
								if (NameEncoder.br(srcStatus) || NameEncoder.OT(srcStatus, (string)val))
								{
									continue;
								}
							}
							bool hasVal = val != null && !NameEncoder.br(val.ToString());
							if (hasVal && cols.ContainsKey(name.ToLower()))
							{
								int colIndex = cols.L(name.ToLower());
								string cPath = GetFieldPath(colIndex, path);
								if (arrayPathFields.Contains(name.ToLower()) && cPath.StartsWith(subPath))
								{
									levs.Add(name.ToLower() + "#" + lastIndex);
								}
								else
								{
									levs.Add(name.ToLower());
								}
								// Field type 3 is sent lower-cased, types 5 and 6 as
								// yyyy-MM-ddTHH:mm:ss, and other types as text.
								int fieldType = schema.s(name);
								if (fieldType == 3)
								{
									vals.Add(rdr.Fc(j).ToString().ToLower());
								}
								else
								{
									if (fieldType == 5 || fieldType == 6)
									{
										DateTimeParser dt = DateTimeParser.f(rdr.Fc(j).ToString(), false, true);
										vals.Add(dt.cp("yyyy-MM-dd'T'HH:mm:ss"));
									}
									else
									{
										vals.Add(string.Concat(rdr.Fc(j)));
									}
								}
							}
						}
					}
				}
				finally
				{
					rdr.bk();
				}
				// New items follow the existing ones, e.g. last stored index 2 gives childIndex
				// '3' and shifts incoming indexes by 2; with no stored rows both start from 0.
				if (validJournal)
				{
					if (count <= 0)
					{
						lastIndex = "0";
					}
					childIndex = NameEncoder.bh(NameEncoder.cN(lastIndex, 1) + 1);
					indexShift = NameEncoder.cN(lastIndex, 0);
				}
			}
			GR xpr = null;
			GU bm = null;
			// With a source query, each loop turn reads the next source row: the next row when no
			// id is set, or the next row whose key equals resourceId.
			if (hasResourceDefinition)
			{
				xpr = resourceFactory.R(resourceDefinition.MS());
				bm = new GU(xpr, resourceDefinition.MD(), query.Y().MD(), null, schema, null, true);
			}
			int k1 = 0;
			while (k1 < recordCount)
			{
				if (hasResourceDefinition)
				{
					if (NameEncoder.br(resourceId))
					{
						childIndex = NameEncoder.bh(int.Parse(NameEncoder.cQ(childIndex, "0")) + 1);
						if (!xpr.xZ())
						{
							break;
						}
					}
					else
					{
						if (k1 > 0)
						{
							childIndex = NameEncoder.bh(int.Parse(NameEncoder.cQ(childIndex, "0")) + 1);
						}
						if (!AdvanceToResource(xpr, bm, resourceId, xeroIdKey))
						{
							break;
						}
					}
				}
				// Tenant ids are never written as fields; insertAggregate columns are held aside
				// as the aggregate value and path.
				for (int j = 0; j < owner.u(); j++)
				{
					NBD at7 = owner.B(j);
					string name = at7.o();
					string levName = name;
					if (NameEncoder.OT(name, "tenantid"))
					{
						continue;
					}
					if (cols.ContainsKey(levName.ToLower()))
					{
						int colIndex = cols.L(levName.ToLower());
						bool insertAggregate = NameEncoder.ck(schema.Ov(colIndex, "other:insertAggregate"), false);
						if (insertAggregate)
						{
							xIdx = at7.g().X(null);
							xpFilter = schema.Ov(colIndex, "other:xpath");
							continue;
						}
						string cPath = GetFieldPath(colIndex, path);
						// Sub-repeat and bulk-limited columns get a '#childIndex' suffix, '#1'
						// when no index is set.
						if ((arrayPathFields.Contains(levName.ToLower()) && cPath.StartsWith(subPath)) || (hasResourceDefinition && NameEncoder.Oy(PropertyDescriptor.BulkLimitedTables, query.Y().H())))
						{
							levName = levName + "#" + NameEncoder.cQ(childIndex, "1");
						}
					}
					string newVal;
					try
					{
						// Names already carrying '#n' resolve against their base column; journal
						// numbering shifts n by indexShift.
						string cName = name;
						if (cName.Contains("#"))
						{
							int nIndex = cName.IndexOf('#');
							cName = IdHelpers.d(cName, 0, nIndex);
							if (validJournal)
							{
								int ci = NameEncoder.cN(IdHelpers.K(name, nIndex + 1), 0);
								levName = cName + "#" + (ci + indexShift);
							}
						}
						bool isDate = schema.s(cName) == 5;
						bool dateAsDateTime = NameEncoder.ck(schema.Ov(cName, "other:dateasdatetime"), false);
						bool isArray = NameEncoder.ck(schema.Ov(cName, "other:isarray"), false);
						FilterValue val = at7.g();
						// Column references take the matching source row value when a source query
						// exists and are null otherwise.
						if (val.H() == FilterValueKind.ColumnReference)
						{
							if (hasResourceDefinition)
							{
								newVal = val.X(null);
								for (int m = 0; m < bm.E.Length; m++)
								{
									int fieldNdx = bm.W[m];
									MetadataElement fieldDef = bm.E[m];
									if (NameEncoder.OT(fieldDef.q(), name) && xpr.xv(fieldNdx))
									{
										newVal = xpr.xQ(fieldNdx);
										break;
									}
								}
							}
							else
							{
								newVal = null;
							}
						}
						else
						{
							// Dates are sent as yyyy-MM-dd, with 'T00:00:00' added for columns
							// flagged other:dateasdatetime; array columns flagged as dates are
							// sent as text.
							if (isDate && dateAsDateTime)
							{
								newVal = val.L(null, CultureInfo.CurrentCulture).cp("yyyy-MM-dd");
								newVal += "T00:00:00";
							}
							else
							{
								if (!isArray && isDate)
								{
									newVal = val.L(null, CultureInfo.CurrentCulture).cp("yyyy-MM-dd");
								}
								else
								{
									newVal = val.X(null);
								}
							}
						}
					}
					catch (Exception ex)
					{
						throw new XeroException("", ErrorMessageFormatter.UQ(ex));
					}
					// Null values are skipped on Post; on Merge non-sub-resource columns of type
					// 16 are cleared with an empty string, while other types are skipped.
					if (newVal == null && actionName.Equals("Post"))
					{
						continue;
					}
					if (newVal == null && actionName.Equals("Merge"))
					{
						bool addNulls = true;
						if (!isSubResource)
						{
							for (int i = 0; i < schema.E(); i++)
							{
								if (schema.X(i).ToLower().Equals(name.ToLower()))
								{
									if (schema.g(i) == 16)
									{
										newVal = "";
									}
									else
									{
										addNulls = false;
									}
								}
							}
						}
						if (!addNulls)
						{
							continue;
						}
					}
					// An assignment replaces the stored value of the same name instead of adding a
					// duplicate.
					int loc5 = levs.IndexOf(levName.ToLower());
					if (loc5 >= 0)
					{
						vals.o(loc5, newVal);
					}
					else
					{
						levs.Add(levName.ToLower());
						vals.Add(newVal);
					}
				}
				affectedRows++;
				k1++;
			}
			// Required columns are checked only for Posts without an insert aggregate.
			if (IdHelpers.I(actionName, "Post") && xIdx == null)
			{
				RecordEnumerator<string> required = requiredFields.W();
				try
				{
					while (required.MoveNext())
					{
						string s = required.Current;
						if (!levs.Contains(s.ToLower()) && !levs.Contains(s.ToLower() + "#1"))
						{
							throw new XeroException("XeroADO", "Missing required column: " + s);
						}
					}
				}
				finally
				{
					if (required != null)
					{
						((IDisposable)required).Dispose();
					}
				}
			}
			// Without an other:xpath, the aggregate path is derived from subRepeatElementName
			// between the root and its last '/', after dropping a trailing '/'.
			bool isUpdateAgg = !NameEncoder.br(xIdx);
			if (isUpdateAgg)
			{
				if (NameEncoder.br(xpFilter))
				{
					if (subRepeatElementName.EndsWith("/"))
					{
						subRepeatElementName = IdHelpers.d(subRepeatElementName, 0, subRepeatElementName.Length - 1);
					}
					xpFilter = IdHelpers.d(subRepeatElementName, path.Length, subRepeatElementName.LastIndexOf('/'));
				}
			}
			// With a known record and an aggregate, journal inserts fold the indexed values into
			// one fragment per item, placed before the aggregate value; other writes drop indexed
			// values.
			if (!NameEncoder.br(resourceId) && isUpdateAgg)
			{
				if (validJournal)
				{
					ItemList<AllocationXmlBuilder> lineItems = new ItemList<AllocationXmlBuilder>();
					QueryStringBuilder aggPathValue = new QueryStringBuilder();
					int position = 0;
					int cnt = levs.Gx();
					// Removing an entry shifts later entries left, so position tracks how far the
					// loop index has to step back.
					for (int i = 0; i < cnt; i++)
					{
						string k2 = levs.er(i + position);
						int hinx = k2.IndexOf("#");
						if (hinx != -1)
						{
							int itemIdx = NameEncoder.cN(IdHelpers.K(k2, hinx + 1), 1) - 1;
							while (lineItems.Gx() <= itemIdx)
							{
								lineItems.Add(null);
							}
							if (lineItems.er(itemIdx) == null)
							{
								lineItems.o(itemIdx, new AllocationXmlBuilder());
								lineItems.er(itemIdx).cG(false);
							}
							string colName = IdHelpers.d(k2, 0, hinx);
							if (cols.ContainsKey(colName))
							{
								int colIndex = cols.L(colName);
								string cPath = GetFieldPath(colIndex, path).Replace(xpFilter, "");
								if (!cPath.StartsWith("/"))
								{
									cPath = "/" + cPath;
								}
								lineItems.er(itemIdx).Tv(cPath, vals.er(i + position));
								levs.RemoveAt(i + position);
								vals.RemoveAt(i + position);
								position--;
							}
						}
					}
					RecordEnumerator<AllocationXmlBuilder> items = lineItems.W();
					try
					{
						while (items.MoveNext())
						{
							AllocationXmlBuilder lip = items.Current;
							if (lip != null)
							{
								aggPathValue.UU(lip.ToString());
							}
						}
					}
					finally
					{
						if (items != null)
						{
							((IDisposable)items).Dispose();
						}
					}
					aggPathValue.UU(xIdx);
					xIdx = aggPathValue.ToString();
				}
				else
				{
					int position = 0;
					int cnt = levs.Gx();
					for (int i = 0; i < cnt; i++)
					{
						string k2 = levs.er(i + position);
						if (k2.Contains("#"))
						{
							levs.RemoveAt(i + position);
							vals.RemoveAt(i + position);
							position--;
						}
					}
				}
			}
			// The record's id path is sent first so the target record is identified.
			if (!NameEncoder.br(resourceId) && cols.ContainsKey(xeroIdKey.ToLower()))
			{
				int idIndex = cols.L(xeroIdKey.ToLower());
				string cPath = GetFieldPath(idIndex, path);
				a.eQ("xmlRequestPath#", cPath);
				a.eQ("xmlRequestPathValue#", resourceId);
			}
			if (isUpdateAgg)
			{
				if (NameEncoder.br(xpFilter))
				{
					if (subRepeatElementName.EndsWith("/"))
					{
						subRepeatElementName = IdHelpers.d(subRepeatElementName, 0, subRepeatElementName.Length - 1);
					}
					xpFilter = IdHelpers.d(subRepeatElementName, path.Length, subRepeatElementName.LastIndexOf('/'));
				}
				a.eQ("xmlRequestAggregatePath", xpFilter);
				a.eQ("xmlRequestAggregateValue", xIdx);
			}
			// Emits the final pairs. Values that were null become empty, and columns that are
			// unknown or rejected by the schema's Mz check are skipped.
			RecordEnumerator<string> names = levs.W();
			try
			{
				while (names.MoveNext())
				{
					string s = names.Current;
					string path1 = s;
					string alevval4 = vals.er(levs.IndexOf(s)) == null ? "" : vals.er(levs.IndexOf(s));
					int ndx = 0;
					int mx1 = path1.IndexOf("#");
					if (mx1 >= 0)
					{
						ndx = NameEncoder.cN(IdHelpers.K(path1, mx1 + 1), 0);
						path1 = IdHelpers.d(path1, 0, mx1);
					}
					if (!cols.ContainsKey(path1.ToLower()))
					{
						continue;
					}
					int colIndex = cols.L(path1.ToLower());
					int xpflag = schema.E(colIndex).Y();
					bool skipColumn = schema.E(colIndex).Mz();
					if (skipColumn)
					{
						continue;
					}
					string res = GetFieldPath(colIndex, path);
					// Category columns also emit a sibling element from their 'Name=Value'
					// setting: the path's parent plus '/Name', with value 'Value'.
					string cat = NameEncoder.cQ(schema.Ov(colIndex, "other:Category"), "");
					if (!NameEncoder.br(cat))
					{
						string rpath = IdHelpers.d(res, 0, res.LastIndexOf("/"));
						int idx14 = cat.LastIndexOf("=");
						string rstr = IdHelpers.K(cat, idx14 + 1);
						cat = IdHelpers.d(cat, 0, idx14);
						rpath = rpath + "/" + cat;
						a.eQ("xmlRequestPath#", rpath);
						a.eQ("xmlRequestPathValue#", rstr);
					}
					// Indexed values become zero-based paths, e.g. 'lineitem_quantity#2' under
					// 'LineItems/LineItem' becomes 'LineItems/LineItem[1]/Quantity'; they cannot
					// be combined with an insert aggregate.
					if (ndx > 0)
					{
						if (xIdx != null)
						{
							throw new XeroException("Xero", "Cannot provide both insert aggregate and line item values");
						}
						string sName;
						if (NameEncoder.Oy(PropertyDescriptor.BulkLimitedTables, query.Y().H()))
						{
							sName = IdHelpers.K(repeatElementName, path.Length);
						}
						else
						{
							sName = IdHelpers.K(subRepeatElementName, path.Length);
						}
						if (res.StartsWith(sName))
						{
							string ivres = IdHelpers.K(res, sName.Length + 1);
							string paths = sName + "[" + (ndx - 1) + "]/" + ivres;
							a.eQ("xmlRequestPath#", paths);
							if (xpflag == 3)
							{
								a.eQ("xmlRequestPathValue#", alevval4.ToLower());
							}
							else
							{
								if (xpflag == 6)
								{
									string dt2 = DateTimeParser.f(alevval4, false, true).cp("yyyy-MM-dd'T'HH:mm:ss");
									a.eQ("xmlRequestPathValue#", dt2);
								}
								else
								{
									a.eQ("xmlRequestPathValue#", alevval4);
								}
							}
						}
					}
					else
					{
						// Array values are split and written to successive indexes of the parent
						// element, e.g. 'A,B' gives '.../Tracking[0]/Name' = A and
						// '.../Tracking[1]/Name' = B.
						if (arrayFieldNames.Contains(s.ToLower()))
						{
							int xpi = res.LastIndexOf("/");
							string nstr = IdHelpers.d(res, 0, xpi);
							string idxstr = IdHelpers.K(res, xpi + 1);
							string[] vps = NameEncoder.cF(alevval4, true, ",");
							for (int i = 0; i < vps.Length; i++)
							{
								string paths = nstr + "[" + i + "]/" + idxstr;
								a.eQ("xmlRequestPath#", paths);
								a.eQ("xmlRequestPathValue#", vps[i]);
							}
						}
						else
						{
							a.eQ("xmlRequestPath#", res);
							if (xpflag == 3)
							{
								a.eQ("xmlRequestPathValue#", alevval4.ToLower());
							}
							else
							{
								if (xpflag == 6)
								{
									string dt2 = DateTimeParser.f(alevval4, false, true).cp("yyyy-MM-dd'T'HH:mm:ss");
									a.eQ("xmlRequestPathValue#", dt2);
								}
								else
								{
									a.eQ("xmlRequestPathValue#", alevval4);
								}
							}
						}
					}
				}
			}
			finally
			{
				if (names != null)
				{
					((IDisposable)names).Dispose();
				}
			}
		}

		/// <summary>
		/// Returns a column's path relative to the root b: an absolute other:xPath is cut by b's
		/// length, while relative paths and columns without an xPath are placed under the repeat
		/// element.
		/// </summary>
		private string GetFieldPath(int a, string b)
		{
			string xpath = NameEncoder.cQ(schema.Ov(a, "other:xPath"), "");
			string name = NameEncoder.cQ(schema.X(a), "");
			if (NameEncoder.br(xpath))
			{
				xpath = IdHelpers.K(repeatElementName, b.Length) + "/" + name;
			}
			else if (xpath.StartsWith("/"))
			{
				xpath = IdHelpers.K(xpath, b.Length);
			}
			else
			{
				xpath = IdHelpers.K(repeatElementName, b.Length) + "/" + xpath;
			}
			return xpath;
		}

		/// <summary>
		/// Collects Required columns, then sorts array columns by whether their resolved path lies
		/// under subRepeatElementName; array columns without an xPath are not listed.
		/// </summary>
		private void CollectArrayFields()
		{
			int i;
			for (i = 0; i < schema.E(); i++)
			{
				bool isArray = NameEncoder.ck(schema.Ov(i, "other:isarray"), false);
				bool required = NameEncoder.ck(schema.Ov(i, "Required"), false);
				string name = schema.X(i);
				if (required)
				{
					requiredFields.Add(name);
				}
				if (!isArray)
				{
					continue;
				}
				if (!NameEncoder.br(schema.Ov(i, "other:xPath")))
				{
					string xpath = NameEncoder.cQ(schema.Ov(i, "other:xPath"), "");
					if (!xpath.StartsWith("/"))
					{
						xpath = repeatElementName + "/" + xpath;
					}
					if (!NameEncoder.br(xpath) && !NameEncoder.br(subRepeatElementName))
					{
						if (xpath.StartsWith(subRepeatElementName))
						{
							arrayPathFields.Add(name.ToLower());
							continue;
						}
					}
					arrayFieldNames.Add(name.ToLower());
				}
			}
		}

		/// <summary>
		/// Reads every source row, counting them into recordCount; when collectIds is set it also
		/// returns the distinct key values in first-seen order. Any failure is reported as a single
		/// initialization error.
		/// </summary>
		private ItemList<string> LoadResourceIds(QueryNode owner, GE factory, string keyName, SchemaMetadata metadata, bool collectIds)
		{
			ItemList<string> ids = new ItemList<string>();
			QueryRequest source = ((NZQ)owner).u();
			try
			{
				GR xpr = factory.R(source.MS());
				GU bm = new GU(xpr, source.MD(), owner.MD(), null, metadata, null, true);
				while (xpr.xZ())
				{
					recordCount++;
					if (collectIds)
					{
						for (int i = 0; i < bm.E.Length; i++)
						{
							int fieldNdx = bm.W[i];
							MetadataElement fieldDef = bm.E[i];
							if (!NameEncoder.OT(fieldDef.q(), keyName))
							{
								continue;
							}
							string res = null;
							if (xpr.xv(fieldNdx))
							{
								res = xpr.xQ(fieldNdx);
							}
							if (!NameEncoder.br(res) && !ids.Contains(res))
							{
								ids.Add(res);
							}
						}
					}
				}
			}
			catch (Exception)
			{
				throw new XeroException("Xero", "Unable to initialize resource Id list.");
			}
			return ids;
		}

		/// <summary>
		/// Advances the source rows until one has keyName equal to id; returns false when the rows
		/// run out, which ends the record loop.
		/// </summary>
		private static bool AdvanceToResource(GR xpr, GU bm, string id, string keyName)
		{
			while (xpr.xZ())
			{
				for (int i = 0; i < bm.E.Length; i++)
				{
					int fieldNdx = bm.W[i];
					MetadataElement fieldDef = bm.E[i];
					if (NameEncoder.OT(fieldDef.q(), keyName) && xpr.xv(fieldNdx) && xpr.xQ(fieldNdx).Equals(id))
					{
						return true;
					}
				}
			}
			return false;
		}

		/// <summary>
		/// Writes one result row per collected record: a lone 'id' column by default or the given
		/// columns, each looked up by name in the record, with write failures wrapped in
		/// XeroException.
		/// </summary>
		public static void SendRecords(MetadataElement[] columns, GE factory, vpR<QueryParameters> rows)
		{
			if (columns == null || columns.Length == 0)
			{
				columns = new MetadataElement[]
				{
					new MetadataElement("id", 16, 32)
				};
			}
			ItemList<MetadataElement> cols = factory.E();
			foreach (MetadataElement column in columns)
			{
				cols.Add(column);
			}
			NiF writer = factory.A();
			writer.L(cols.t(typeof(MetadataElement)));
			int size = cols.Gx();
			foreach (QueryParameters r in rows)
			{
				vpU values = new vpU(size);
				RecordEnumerator<MetadataElement> colEnum = cols.W();
				try
				{
					while (colEnum.MoveNext())
					{
						MetadataElement col = colEnum.Current;
						string colName = col.q();
						string idv = r.Uy(colName);
						values.Add(idv);
					}
				}
				finally
				{
					if (colEnum != null)
					{
						((IDisposable)colEnum).Dispose();
					}
				}
				try
				{
					writer.o(values);
				}
				catch (Exception caught)
				{
					throw new XeroException("", ErrorMessageFormatter.UQ(caught), caught);
				}
			}
		}

		/// <summary>
		/// Converts totalCount into paging, e.g. totalCount 250, pageSize 100 and rowOffset 0 give
		/// pageOffset 2, skip 50 and page 3 when the requested page is 1.
		/// </summary>
		private void ApplyTotalCountPaging(QueryParameters a)
		{
			if (totalCount <= 0)
			{
				return;
			}
			pageOffset = (int)Math.Floor((double)totalCount / (double)pageSize);
			outputOffset = totalCount % pageSize - rowOffset;
			if (outputOffset < 0)
			{
				outputOffset = 0;
			}
			if (NameEncoder.OT(a.Uy("Page"), "1"))
			{
				a.eQ("Page", NameEncoder.bh(pageOffset + 1));
			}
		}

		/// <summary>
		/// Doubles each single quote so the value can sit inside a quoted SQL literal, e.g. it's
		/// becomes it''s; null is returned unchanged.
		/// </summary>
		private static string EscapeSqlLiteral(string value)
		{
			if (value == null)
			{
				return null;
			}
			return value.Replace("'", "''");
		}
	}
}
