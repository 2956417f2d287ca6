/*
 * Builds, sends and reads a Marketo SOAP request for either GetMultipleLeads or SyncMultipleLeads,
 * then reshapes the returned lead rows into flat columns. ExecuteRequest reads its inputs from the
 * execution context and checks that paired collections have matching sizes. It then builds the
 * body with this class's BuildEnvelope and BuildIncludeAttributes for reads, or with
 * BuildLeadRecordList for syncs, and sends it wrapped by the inherited base.BuildEnvelope unless a
 * ResponseXML is given. It keeps the stream position and remaining count from the reply and hands
 * the reply to a ReportWriter along with the operation's result path. ProcessPagedRows relies on
 * the ParameterMap, StreamPosition and RemainingCount that ExecuteRequest leaves behind.
 */
using MarketoConnector;
using System;
using System.Security;

namespace MarketoConnector
{
	internal class MarketoOpsConnector : SoapRequestBuilder, ActionBase, ISoapHandler
	{
		/// <summary>
		/// Set on each ExecuteRequest from the column mapping inputs; ProcessPagedRows looks up
		/// returned attribute names here to rename them.
		/// </summary>
		protected internal ParameterMap<string, string> ParameterMap;

		/// <summary>
		/// The # suffix in the input names marks indexed collections, which ExecuteRequest checks
		/// in pairs.
		/// </summary>
		public string BuildConnectorDescription()
		{
			var description = new StringAccumulator();
			description.fD("<rsb:info                                desc='Performs a SELECT, INSERT, and MERGE on Marketo Leads.' >");
			description.fD(SoapRequestBuilder.NamespaceDeclaration);
			description.fD("<input name='UserID'                     desc='The User Id used to authenticate to the Marketo SOAP web service.' />");
			description.fD("<input name='EncryptionKey'              desc='The encryption key used to authenticate to the Marketo SOAP web service.' />");
			description.fD("<input name='SOAPEndpoint'               desc='The URL of the Marketo SOAP web service.' />");
			description.fD("<input name='SOAPOperation'              desc='The Marketo SOAP operation to perform.' />");
			description.fD("<input name='colAPIName#'                desc='Collection of column API name mappings, each name must have a colName matching it.' />");
			description.fD("<input name='colName#'                   desc='Collection of column names that have an API name mapping, each value must have an colAPIName matching it.' />");
			description.fD("<input name='XMLRequestAttrName#'        desc='Collection of request attribute names, each name must have a XMLRequestAttrValue matching it.' />");
			description.fD("<input name='XMLRequestAttrValue#'       desc='Collection of request attribute values, each value must have an XMLRequestAttrName matching it.' />");
			description.fD("<input name='ResponseXML'                desc='The response XML from a previous request, skips the request, and parses this as the response.' />");
			description.fD("<output name='*'                         desc='Entities may be returned with many values.' />");
			description.fD("</rsb:info>");
			string result = description.ToString();
			return result;
		}

		public void ExecuteRequest(ExecutionContext context)
		{
			Context2 = context;
			// A non-empty ResponseXML skips only the HTTP send further down; the body is still
			// built and validated, so an invalid operation fails even when ResponseXML is
			// supplied.
			string response = StringSplitter.Y(context.Dk("ResponseXML"), "");
			string resultPath = "";
			if (context.DW("colAPIName") != context.DW("colName"))
			{
				throw new ConnectorException("MarketoOpsMObjects", "You must specify a colName for each colAPIName, and vice versa.");
			}
			ParameterMap = base.BuildColumnMap(context);
			UserId = StringSplitter.Y(context.Dk("UserID"), "");
			EncryptionKey = StringSplitter.Y(context.Dk("EncryptionKey"), "");
			string operation = StringSplitter.Y(context.Dk("SoapOperation"), "");
			string endpoint = StringSplitter.Y(context.Dk("SOAPEndpoint"), "");
			// A new client is created on every call, so no transport settings carry over between
			// executions.
			this.SoapClient = new HttpRequestClient(context.DB());
			SoapClient.u(endpoint);
			SoapClient.I("application/xml");
			SoapClient.K("UTF-8");
			var body = new StringAccumulator();
			// Stays empty for SyncMultipleLeads, so the later offset check treats every sync as a
			// first page.
			string offset = "";
			if (operation.Equals("GetMultipleLeads"))
			{
				// The element name is built from the operation, so GetMultipleLeads produces the
				// opening tag <ns1:paramsGetMultipleLeads>, and it is closed the same way.
				body.fD("<ns1:params").fD(operation).fD(">");
				// This unqualified call resolves to this class's BuildEnvelope, which produces the
				// lead selector, not the inherited version used for the outer wrapping.
				body.fD(BuildEnvelope(StringSplitter.Y(context.Dk("SOAPWhere"), "")));
				body.fD(BuildIncludeAttributes(StringSplitter.Y(context.Dk("SOAPIncludeAttributes"), "")));
				string batchSize = StringSplitter.Y(context.Dk("BatchSize"), "");
				if (batchSize.Length > 0)
				{
					body.fD("<batchSize>");
					// User-supplied values are XML-escaped before they go into the body; the same
					// applies to the Offset value that follows.
					body.fD(SecurityElement.Escape(batchSize));
					body.fD("</batchSize>");
				}
				offset = StringSplitter.Y(context.Dk("Offset"), "");
				if (offset.Length > 0)
				{
					body.fD("<streamPosition>");
					body.fD(SecurityElement.Escape(offset));
					body.fD("</streamPosition>");
				}
				body.fD("</ns1:params").fD(operation).fD(">");
				// Each leadRecord node under this path becomes one output row.
				resultPath = "/Envelope/Body/successGetMultipleLeads/result/leadRecordList/leadRecord";
			}
			else if (operation.Equals("SyncMultipleLeads"))
			{
				if (context.DW("XMLRequestAttrName") != context.DW("XMLRequestAttrValue"))
				{
					throw new ConnectorException("MarketoOpsLeads", "You must specify a XMLRequestAttrName for each XMLRequestAttrValue, and vice versa.");
				}
				body.fD("<ns1:params").fD(operation).fD(">");
				body.fD(BuildLeadRecordList(context.DB()));
				body.fD("</ns1:params").fD(operation).fD(">");
				// Each syncStatus node under this path becomes one output row.
				resultPath = "/Envelope/Body/successSyncMultipleLeads/result/syncStatusList/syncStatus";
			}
			else
			{
				throw new ConnectorException("MarketoOpsLeads", "Invalid SoapOperation.");
			}
			// This runs only when no Offset was given, that is for the first GetMultipleLeads page
			// and for every SyncMultipleLeads call.
			if (offset.Length == 0)
			{
				HttpRequestClient.T();
			}
			// The base qualifier picks the inherited method with the same signature, so the body
			// is wrapped there rather than parsed as a filter.
			string envelope = base.BuildEnvelope(body.ToString());
			SoapClient.R(envelope);
			// The if statement governs only the try block, so with ResponseXML supplied the send
			// and its fault handling are both skipped.
			if (response.Length == 0)
			try
			{
				response = SoapClient.b();
			}
			catch (ConnectorException error)
			{
				// A ConnectorException from the send goes to ThrowFault instead of being rethrown
				// here; if ThrowFault returns, response keeps the value it had before the send.
				ThrowFault(this, error, SoapClient.F(), "MarketoOpsLeads");
			}
			// Both values come from the GetMultipleLeads result path regardless of operation;
			// ProcessPagedRows uses them to decide the nextpage value.
			StreamPosition = EncryptValue(response, "/Envelope/Body/successGetMultipleLeads/result/newStreamPosition");
			RemainingCount = StringSplitter.h(EncryptValue(response, "/Envelope/Body/successGetMultipleLeads/result/remainingCount"), 0);
			var writer = new ReportWriter(context);
			writer.n(this);
			writer.A(true);
			writer.b(false);
			writer.A(response, new JsonPathMap(), resultPath, true);
		}

		/// <summary>
		/// Turns a WHERE-style filter into a leadSelector element, picking one selector family by
		/// priority: Id or Email first, then StaticListId or StaticListName, then OldestUpdatedAt
		/// or LatestUpdatedAt. Every handled column must use the EQ operator. Within the first two
		/// families the two columns exclude each other, so giving both Id and Email throws. Both
		/// update-time bounds may be given together.
		/// </summary>
		public string BuildEnvelope(string filter)
		{
			var selector = new StringAccumulator();
			if (filter.Length > 0)
			{
				var filters = new ParameterMap<string, string>();
				var operators = new ParameterMap<string, string>();
				ParseColumnSpec(filter, filters, operators);
				if (filters.ContainsKey("Id") || filters.ContainsKey("Email"))
				{
					selector.fD("<leadSelector xsi:type=\"ns1:LeadKeySelector\">");
					string[] keys;
					if (filters.ContainsKey("Id"))
					{
						if (!operators.A("Id").Equals("EQ"))
						{
							throw new ConnectorException("MarketoOpsLeads", "Invalid operator. Id must be specified using the '=' operator.");
						}
						if (filters.ContainsKey("Email"))
						{
							throw new ConnectorException("MarketoOpsLeads", "Id and Email cannot both be specified in WHERE clause.");
						}
						selector.fD("<keyType>IDNUM</keyType>");
						keys = StringSplitter.Ki(filters.A("Id"), "|");
						filters.b("Id");
					}
					else
					{
						if (!operators.A("Email").Equals("EQ"))
						{
							throw new ConnectorException("MarketoOpsLeads", "Invalid operator. Email must be specified using the '=' operator.");
						}
						selector.fD("<keyType>EMAIL</keyType>");
						keys = StringSplitter.Ki(filters.A("Email"), "|");
						filters.b("Email");
					}
					selector.fD("<keyValues>");
					// Each key becomes its own escaped stringItem, in input order.
					for (int index = 0; index < keys.Length; index++)
					{
						selector.fD("<stringItem>").fD(SecurityElement.Escape(keys[index])).fD("</stringItem>");
					}
					selector.fD("</keyValues>");
					selector.fD("</leadSelector>");
				}
				else if (filters.ContainsKey("StaticListId") || filters.ContainsKey("StaticListName"))
				{
					selector.fD("<leadSelector xsi:type=\"ns1:StaticListSelector\">");
					if (filters.ContainsKey("StaticListId"))
					{
						if (!operators.A("StaticListId").Equals("EQ"))
						{
							throw new ConnectorException("MarketoOpsLeads", "Invalid operator. StaticListId must be specified using the '=' operator.");
						}
						if (filters.ContainsKey("StaticListName"))
						{
							throw new ConnectorException("MarketoOpsLeads", "StaticListId and StaticListName cannot both be specified in WHERE clause.");
						}
						selector.fD("<staticListId>").fD(SecurityElement.Escape(filters.A("StaticListId"))).fD("</staticListId>");
						filters.b("StaticListId");
					}
					else
					{
						if (!operators.A("StaticListName").Equals("EQ"))
						{
							throw new ConnectorException("MarketoOpsLeads", "Invalid operator. StaticListName must be specified using the '=' operator.");
						}
						selector.fD("<staticListName>").fD(SecurityElement.Escape(filters.A("StaticListName"))).fD("</staticListName>");
						filters.b("StaticListName");
					}
					selector.fD("</leadSelector>");
				}
				else if (filters.ContainsKey("OldestUpdatedAt") || filters.ContainsKey("LatestUpdatedAt"))
				{
					selector.fD("<leadSelector xsi:type=\"ns1:LastUpdateAtSelector\">");
					if (filters.ContainsKey("OldestUpdatedAt"))
					{
						if (!operators.A("OldestUpdatedAt").Equals("EQ"))
						{
							throw new ConnectorException("MarketoOpsLeads", "Invalid operator. OldestUpdatedAt must be specified using the '=' operator.");
						}
						selector.fD("<oldestUpdatedAt>").fD(SecurityElement.Escape(filters.A("OldestUpdatedAt"))).fD("</oldestUpdatedAt>");
						filters.b("OldestUpdatedAt");
					}
					if (filters.ContainsKey("LatestUpdatedAt"))
					{
						if (!operators.A("LatestUpdatedAt").Equals("EQ"))
						{
							throw new ConnectorException("MarketoOpsLeads", "Invalid operator. LatestUpdatedAt must be specified using the '=' operator.");
						}
						selector.fD("<latestUpdatedAt>").fD(SecurityElement.Escape(filters.A("LatestUpdatedAt"))).fD("</latestUpdatedAt>");
						filters.b("LatestUpdatedAt");
					}
					selector.fD("</leadSelector>");
				}
				// A non-empty filter that names columns outside the handled families ends here
				// with an error that lists the offending columns.
				if (filters.S() > 0)
				{
					throw new ConnectorException("MarketoOpsLeads", "Invalid filter columns specified: " + JoinKeys(filters));
				}
			}
			else
			{
				// With no filter, every lead updated after this fixed early oldestUpdatedAt is
				// selected.
				selector.fD("<leadSelector xsi:type=\"ns1:LastUpdateAtSelector\">");
				selector.fD("<oldestUpdatedAt>1000-01-01T00:00:00-05:00</oldestUpdatedAt>");
				selector.fD("</leadSelector>");
			}
			string result = selector.ToString();
			return result;
		}

		/// <summary>
		/// An empty string or "*" yields no includeAttributes element at all; otherwise each listed
		/// name becomes an escaped stringItem.
		/// </summary>
		public string BuildIncludeAttributes(string attributes)
		{
			if (attributes.Length == 0 || attributes.Equals("*"))
			{
				return "";
			}
			StringAccumulator includes = new StringAccumulator();
			string[] names = StringSplitter.S(attributes, true, ";");
			includes.fD("<includeAttributes>");
			for (int index = 0; index < names.Length; index++)
			{
				includes.fD("<stringItem>");
				includes.fD(SecurityElement.Escape(names[index]));
				includes.fD("</stringItem>");
			}
			includes.fD("</includeAttributes>");
			return includes.ToString();
		}

		/// <summary>
		/// Always builds exactly one leadRecord. Names are matched case-insensitively: Id, Email,
		/// ForeignSysType and ForeignSysPersonId become fixed child elements, and every other name
		/// becomes an attribute entry. For example, the names EMAIL and City with the values a and
		/// b produce &lt;Email&gt;a&lt;/Email&gt; plus an attribute with attrName City and
		/// attrValue b.
		/// </summary>
		public static string BuildLeadRecordList(JsonResponse rows)
		{
			if (rows.CU("XMLRequestAttrName") != rows.CU("XMLRequestAttrValue"))
			{
				throw new ConnectorException("MarketoOpsLeads", "You must specify an XMLRequestAttrName for each XMLRequestAttrValue, and vice versa.");
			}
			StringAccumulator record = new StringAccumulator();
			record.fD("<leadRecordList>");
			record.fD("<leadRecord>");
			// Attributes are collected separately and appended after the loop, so the fixed fields
			// come before leadAttributeList whatever order the names were given in. An empty list
			// is still emitted.
			StringAccumulator attributeList = new StringAccumulator();
			attributeList.fD("<leadAttributeList>");
			for (int index = 0; index < rows.CU("XMLRequestAttrName"); index++)
			{
				string name = rows.JJ("XMLRequestAttrName", index);
				string value = rows.JJ("XMLRequestAttrValue", index);
				string lowerName = name.ToLower();
				if (lowerName.Equals("id"))
				{
					record.fD("<Id>");
					record.fD(SecurityElement.Escape(value));
					record.fD("</Id>");
				}
				else if (lowerName.Equals("email"))
				{
					record.fD("<Email>");
					record.fD(SecurityElement.Escape(value));
					record.fD("</Email>");
				}
				else if (lowerName.Equals("foreignsystype"))
				{
					record.fD("<ForeignSysType>");
					record.fD(SecurityElement.Escape(value));
					record.fD("</ForeignSysType>");
				}
				else if (lowerName.Equals("foreignsyspersonid"))
				{
					record.fD("<ForeignSysPersonId>");
					record.fD(SecurityElement.Escape(value));
					record.fD("</ForeignSysPersonId>");
				}
				else
				{
					attributeList.fD("<attribute>");
					attributeList.fD("<attrName>");
					attributeList.fD(SecurityElement.Escape(name));
					attributeList.fD("</attrName>");
					attributeList.fD("<attrValue>");
					attributeList.fD(SecurityElement.Escape(value));
					attributeList.fD("</attrValue>");
					attributeList.fD("</attribute>");
				}
			}
			attributeList.fD("</leadAttributeList>");
			record.fD(attributeList.ToString());
			record.fD("</leadRecord>");
			record.fD("</leadRecordList>");
			string result = record.ToString();
			return result;
		}

		public void ProcessPagedRows(ExecutionContext context)
		{
			// Once a fault has been reported, the current row set is kept as FaultData and no
			// reshaping or paging happens.
			if (FaultReported)
			{
				FaultData = context.DJ();
			}
			else
			{
				JsonResponse table = context.DJ();
				// The -1 sentinel makes the column lookup happen only on the first call; later
				// calls reuse the cached position, which assumes the layout does not change.
				if (AttributeNameIndex < 0)
				{
					AttributeNameIndex = table.fr("leadattributelist_attribute_attrname");
				}
				if (AttributeValueIndex < 0)
				{
					AttributeValueIndex = table.fr("leadattributelist_attribute_attrvalue");
				}
				// Each attrName/attrValue pair becomes a column of its own: the name is renamed
				// through ParameterMap if it is mapped there, then spaces are removed and the
				// result is lower-cased, so an unmapped "First Name" becomes "firstname".
				for (int row = 0; row < table.CU(AttributeNameIndex); row++)
				{
					string columnName = table.JJ(AttributeNameIndex, row);
					if (ParameterMap.ContainsKey(columnName))
					{
						columnName = ParameterMap.A(columnName);
					}
					columnName = columnName.Replace(" ", "");
					table.Jv(columnName.ToLower(), table.JJ(AttributeValueIndex, row));
				}
				// The nextpage value carries the stream position and is supplied only while the
				// last reply reported a positive remaining count.
				if (RemainingCount > 0)
				{
					context.BC("nextpage", StreamPosition);
				}
				context.DC();
			}
		}

		/// <summary>
		/// Taken from the last reply; it stays 0 unless that reply reported a remaining count.
		/// </summary>
		protected internal int RemainingCount = 0;

		protected internal string StreamPosition = "";

		/// <summary>
		/// The value -1 means the position has not been looked up yet; ProcessPagedRows fills it on
		/// first use.
		/// </summary>
		protected internal int AttributeNameIndex = -1;

		protected internal int AttributeValueIndex = -1;
	}
}
