/*
 * Sends one of two lead operations to a SOAP endpoint and turns the reply into records. Execute
 * reads its inputs and builds the request body. A multi-lead fetch uses BuildLeadSelector and
 * BuildIncludeAttributes, and a sync uses BuildLeadRecordList. It wraps the body in an envelope,
 * sends it unless ResponseXML is supplied, and hands the reply to a parser with a record root path
 * chosen per operation. FillRecords turns each record's parallel attribute name and value lists
 * into named values, renamed through columnMap, and adds a nextpage value when more leads remain.
 * Execute sets columnMap and the paging fields, so it must run before FillRecords.
 */
using System;



using System.Security;
using dk;
using dko050T;
using App.MarketoLeads;
using dko200x;
using primolib;
namespace App.MarketoLeads {
	/// <summary>
	/// Performs operations on Marketo Leads SOAP objects.
	/// </summary>
	internal class MarketoLeadsReader : MarketoSoapClient, IOperationInfo, IOperation
	{
		// MEMBER VARIABLES (prot)
			protected internal KeyValueMap<String,String> columnMap;

		/// <summary>
		/// Count of leads still available after this reply, taken from the reply in Execute;
		/// FillRecords emits nextpage only when it is above zero.
		/// </summary>
		protected internal int RemainingCount = 0;
		/// <summary>
		/// Position taken from the reply in Execute and handed back as the nextpage value so a
		/// later call can pass it as Offset.
		/// </summary>
		protected internal String NewStreamPosition = "";
		/// <summary>
		/// Index of the attribute-name column, with -1 meaning not yet looked up; FillRecords
		/// resolves it on its first record and reuses it for every later record.
		/// </summary>
		protected internal int attrNameIndex = -1;
		/// <summary>
		/// Same sentinel scheme as attrNameIndex, for the attribute-value column.
		/// </summary>
		protected internal int attrValueIndex = -1;

		// METHODS (pub)
		public String GetDescription()
		{
			// Returns a fixed info block listing the accepted inputs; the '#' suffix marks inputs
			// given as indexed collections that must pair up name-to-value.
			TextBuilder dataReturned;
			dataReturned = new TextBuilder();
			dataReturned.RJ("<rsb:info                                desc='Performs a SELECT, INSERT, and MERGE on Marketo Leads.' >");
			dataReturned.RJ(NamespaceDeclaration);
			dataReturned.RJ("<input name='UserID'                     desc='The User Id used to authenticate to the Marketo SOAP web service.' />");
			dataReturned.RJ("<input name='EncryptionKey'              desc='The encryption key used to authenticate to the Marketo SOAP web service.' />");
			dataReturned.RJ("<input name='SOAPEndpoint'               desc='The URL of the Marketo SOAP web service.' />");
			dataReturned.RJ("<input name='SOAPOperation'              desc='The Marketo SOAP operation to perform.' />");
			dataReturned.RJ("<input name='colAPIName#'                desc='Collection of column API name mappings, each name must have a colName matching it.' />");
			dataReturned.RJ("<input name='colName#'                   desc='Collection of column names that have an API name mapping, each value must have an colAPIName matching it.' />");
			dataReturned.RJ("<input name='XMLRequestAttrName#'        desc='Collection of request attribute names, each name must have a XMLRequestAttrValue matching it.' />");
			dataReturned.RJ("<input name='XMLRequestAttrValue#'       desc='Collection of request attribute values, each value must have an XMLRequestAttrName matching it.' />");
			dataReturned.RJ("<input name='ResponseXML'                desc='The response XML from a previous request, skips the request, and parses this as the response.' />");
			dataReturned.RJ("<output name='*'                         desc='Entities may be returned with many values.' />");
			dataReturned.RJ("</rsb:info>");
			return dataReturned.ToString();
		}

		/// <summary>
		/// The connection is stored first so later steps in this call work against the same
		/// context.
		/// </summary>
		public void Execute(ActivityContext boSP)
		{
			this.connection2 = boSP;
			// When ResponseXML is non-empty, no request is sent below and this text is parsed as
			// the reply instead.
			string strResp = Strings.uL(boSP.YD("ResponseXML"), "");
			string strRespRootPath = "";
			string strOffset = "";
			string strBatchSize = "";

			// Column API names and column names must come in equal numbers, because
			// BuildColumnNameMap pairs them.
			if ( boSP.Yo("colAPIName") != boSP.Yo("colName") )
				throw new MarketoException("MarketoOpsMObjects", "You must specify a colName for each colAPIName, and vice versa.");

			// Built before parsing because FillRecords uses it to rename attributes on every
			// record.
			columnMap = this.BuildColumnNameMap(boSP);

			userId = Strings.uL(boSP.YD("UserID"), "");
			this.encryptionKey = Strings.uL(boSP.YD("EncryptionKey"), "");
			String strSoapOp = boSP.YD("SoapOperation");
			requestBuilder = new SoapClient(boSP.Yb());
			String strSoapEp = Strings.uL(boSP.YD("SOAPEndpoint"), "");
			requestBuilder.B(strSoapEp);
			requestBuilder.r("application/xml");
			requestBuilder.V("UTF-8");

			TextBuilder strSoap = new TextBuilder();

			// Operation names are compared case-sensitively; only GetMultipleLeads and
			// SyncMultipleLeads are accepted and anything else throws below.
			if ( strSoapOp.Equals("GetMultipleLeads"))
			{
				strSoap.RJ("<ns1:params").RJ(strSoapOp).RJ(">");
				strSoap.RJ(BuildLeadSelector(Strings.uL(boSP.YD("SOAPWhere"), "")));
				strSoap.RJ(this.BuildIncludeAttributes(Strings.uL(boSP.YD("SOAPIncludeAttributes"), "")));
				strBatchSize = Strings.uL(boSP.YD("BatchSize"), "");
				// BatchSize and Offset are written only when non-empty, and are XML-escaped so
				// user text cannot break the request body.
				if(strBatchSize.Length > 0)
				{
					strSoap.RJ("<batchSize>");
					strSoap.RJ(SecurityElement.Escape(strBatchSize));
					strSoap.RJ("</batchSize>");
				} // if
				strOffset = Strings.uL(boSP.YD("Offset"), "");
				if(strOffset.Length > 0)	
				{
					strSoap.RJ("<streamPosition>");
					strSoap.RJ(SecurityElement.Escape(strOffset));
					strSoap.RJ("</streamPosition>");
				} // if
				strSoap.RJ("</ns1:params").RJ(strSoapOp).RJ(">");
				// The parser emits one record per node at this path, so each leadRecord of the
				// fetch reply becomes a record.
				strRespRootPath = "/Envelope/Body/successGetMultipleLeads/result/leadRecordList/leadRecord";
			} // if
			else if ( strSoapOp.Equals("SyncMultipleLeads") )
			{
				// Name and value collections are paired by position, so unequal counts are
				// rejected before any XML is built.
				if ( boSP.Yo("XMLRequestAttrName") != boSP.Yo("XMLRequestAttrValue") )
					throw new MarketoException("MarketoOpsLeads", "You must specify a XMLRequestAttrName for each XMLRequestAttrValue, and vice versa.");

				strSoap.RJ("<ns1:params").RJ(strSoapOp).RJ(">");
				strSoap.RJ(BuildLeadRecordList(boSP.Yb()));
				strSoap.RJ("</ns1:params").RJ(strSoapOp).RJ(">");
				// For a sync, each syncStatus node in the reply becomes a record instead.
				strRespRootPath = "/Envelope/Body/successSyncMultipleLeads/result/syncStatusList/syncStatus";
			} // if
			else
				throw new MarketoException("MarketoOpsLeads", "Invalid SoapOperation.");

			// This call runs only when no Offset was given, that is, for a first page rather than
			// a continuation.
			if ( strOffset.Length == 0 )
			{
				SoapClient.i();
			}

			String strSoapMsg = BuildEnvelope(strSoap.ToString());
			requestBuilder.O(strSoapMsg);

			// GET RESPONSE XML FROM SERVER
			if ( strResp.Length == 0 )
			try {
				// The try is governed by the preceding if, so the request is sent only when no
				// ResponseXML was supplied.
				strResp = requestBuilder.E();
			} // try
			catch(MarketoException ex)
			{
				// Faults from the send are passed to ThrowSoapFault together with this operation
				// and the error name used throughout this class.
				ThrowSoapFault(this, ex, requestBuilder.H(), "MarketoOpsLeads");
			}

			// PARSE RESPONSE INTO DATABOX
			this.NewStreamPosition = this.ExtractXmlValue(strResp, "/Envelope/Body/successGetMultipleLeads/result/newStreamPosition");
			// These two values are read from the fetch result path whatever the operation, and
			// FillRecords reads them, so they are set before parsing starts.
			this.RemainingCount = Strings.c(this.ExtractXmlValue(strResp, "/Envelope/Body/successGetMultipleLeads/result/remainingCount"), 0);
			ResponseParser rpc = new ResponseParser(boSP);
			rpc.B(this);
			rpc.a(true);
			rpc.c(false);
			rpc.U(strResp, new RecordSink(), strRespRootPath, true);
		}


		/// <summary>
		/// Turns a WHERE string into one leadSelector element. Key selectors (Id or Email) take
		/// priority, then static list selectors, then update-time selectors. Every column a branch
		/// uses is removed from the map. Any column left over throws, so mixing kinds is rejected.
		/// For example, Id and StaticListId together use the Id branch and then fail on the
		/// leftover StaticListId.
		/// </summary>
		public String BuildLeadSelector(String strWhere)
		{
			TextBuilder sb = new TextBuilder();
			if( strWhere.Length > 0 )
			{
				KeyValueMap<String,String> SOAPWhereColVals = new KeyValueMap<String,String>();
				KeyValueMap<String,String> SOAPWhereOperators = new KeyValueMap<String,String>();
				this.SplitNestedFields(strWhere, SOAPWhereColVals, SOAPWhereOperators);

				// Each supported column accepts only the EQ operator; any other operator throws.
				if( SOAPWhereColVals.ContainsKey("Id") || SOAPWhereColVals.ContainsKey("Email") )
				{	
					sb.RJ("<leadSelector xsi:type=\"ns1:LeadKeySelector\">");
					if( SOAPWhereColVals.ContainsKey("Id") )
					{
						if( !SOAPWhereOperators.m("Id").Equals("EQ") )
							throw new MarketoException("MarketoOpsLeads", "Invalid operator. Id must be specified using the '=' operator.");
						// Email is read only when Id is absent, so naming both is an error rather
						// than a silent choice.
						if ( SOAPWhereColVals.ContainsKey("Email") )
							throw new MarketoException("MarketoOpsLeads", "Id and Email cannot both be specified in WHERE clause.");

						sb.RJ("<keyType>IDNUM</keyType>");
						// Several ids can be given in one value with '|' between them; each
						// resulting item is escaped and written as its own stringItem.
						String[] arrIds = Strings.um(SOAPWhereColVals.m("Id"), "|"); 
						SOAPWhereColVals.a("Id");
						sb.RJ("<keyValues>");
							for(int i= 0; i < arrIds.Length; i++ )
							{
								sb.RJ("<stringItem>").RJ(SecurityElement.Escape(arrIds[i])).RJ("</stringItem>");
							} // for
						sb.RJ("</keyValues>");
					} // if
					else
					{
						if( !SOAPWhereOperators.m("Email").Equals("EQ"))
							throw new MarketoException("MarketoOpsLeads", "Invalid operator. Email must be specified using the '=' operator.");

						sb.RJ("<keyType>EMAIL</keyType>");
						String[] arrEmails = Strings.um(SOAPWhereColVals.m("Email"), "|"); 
						SOAPWhereColVals.a("Email");
						sb.RJ("<keyValues>");
							for(int i = 0; i < arrEmails.Length; i++ )
							{
								sb.RJ("<stringItem>").RJ(SecurityElement.Escape(arrEmails[i])).RJ("</stringItem>");
							} // for
						sb.RJ("</keyValues>");
					} // else			

					sb.RJ("</leadSelector>");
				} // if
				else if( SOAPWhereColVals.ContainsKey("StaticListId") || SOAPWhereColVals.ContainsKey("StaticListName"))
				{
					sb.RJ("<leadSelector xsi:type=\"ns1:StaticListSelector\">");
					if( SOAPWhereColVals.ContainsKey("StaticListId") )
					{
						if( !SOAPWhereOperators.m("StaticListId").Equals("EQ"))
							throw new MarketoException("MarketoOpsLeads", "Invalid operator. StaticListId must be specified using the '=' operator.");
						if ( SOAPWhereColVals.ContainsKey("StaticListName") )
							throw new MarketoException("MarketoOpsLeads", "StaticListId and StaticListName cannot both be specified in WHERE clause.");

						sb.RJ("<staticListId>").RJ(SecurityElement.Escape(SOAPWhereColVals.m("StaticListId"))).RJ("</staticListId>");
						SOAPWhereColVals.a("StaticListId");
					} // if
					else
					{
						if( !SOAPWhereOperators.m("StaticListName").Equals("EQ"))
							throw new MarketoException("MarketoOpsLeads", "Invalid operator. StaticListName must be specified using the '=' operator.");

						sb.RJ("<staticListName>").RJ(SecurityElement.Escape(SOAPWhereColVals.m("StaticListName"))).RJ("</staticListName>");
						SOAPWhereColVals.a("StaticListName");
					} // else
					sb.RJ("</leadSelector>");
				} // else if
				else if( SOAPWhereColVals.ContainsKey("OldestUpdatedAt") || SOAPWhereColVals.ContainsKey("LatestUpdatedAt"))
				{
					sb.RJ("<leadSelector xsi:type=\"ns1:LastUpdateAtSelector\">");
					// Unlike the other selectors, both update-time bounds may appear together,
					// each optional.
					if( SOAPWhereColVals.ContainsKey("OldestUpdatedAt") )
					{
						if( !SOAPWhereOperators.m("OldestUpdatedAt").Equals("EQ"))
							throw new MarketoException("MarketoOpsLeads", "Invalid operator. OldestUpdatedAt must be specified using the '=' operator.");

						sb.RJ("<oldestUpdatedAt>").RJ(SecurityElement.Escape(SOAPWhereColVals.m("OldestUpdatedAt"))).RJ("</oldestUpdatedAt>");
						SOAPWhereColVals.a("OldestUpdatedAt");
					} // if
					if( SOAPWhereColVals.ContainsKey("LatestUpdatedAt") )
					{
						if( !SOAPWhereOperators.m("LatestUpdatedAt").Equals("EQ"))
							throw new MarketoException("MarketoOpsLeads", "Invalid operator. LatestUpdatedAt must be specified using the '=' operator.");

						sb.RJ("<latestUpdatedAt>").RJ(SecurityElement.Escape(SOAPWhereColVals.m("LatestUpdatedAt"))).RJ("</latestUpdatedAt>");
						SOAPWhereColVals.a("LatestUpdatedAt");
					} // if
					sb.RJ("</leadSelector>");
				} // else if


				// Columns not removed by the branch above are reported by name in the error.
				if( SOAPWhereColVals.w() > 0  )
				{
					throw new MarketoException("MarketoOpsLeads", "Invalid filter columns specified: " + JoinKeys(SOAPWhereColVals));
				} // if
			} // if
			else
			{
				// With no WHERE clause, an update-time selector with a fixed early bound is sent,
				// so the fetch is not narrowed by a filter.
				sb.RJ("<leadSelector xsi:type=\"ns1:LastUpdateAtSelector\">");
				sb.RJ("<oldestUpdatedAt>1000-01-01T00:00:00-05:00</oldestUpdatedAt>");
				sb.RJ("</leadSelector>");
			} // else
			return sb.ToString();
		}

		/// <summary>
		/// An empty value or "*" returns an empty string, which leaves includeAttributes out of the
		/// request entirely.
		/// </summary>
		public String BuildIncludeAttributes(String soapIncludeAttributes)
		{
			TextBuilder attributes;

			if ( soapIncludeAttributes.Length == 0 || soapIncludeAttributes.Equals("*"))
			{
				return "";
			} // if
			attributes = new TextBuilder();

			// The list uses ';' as separator; each entry is escaped into its own stringItem.
			String[] rgAttributes = Strings.m(soapIncludeAttributes, true, ";");

			attributes.RJ("<includeAttributes>");
			for(int i = 0; i < rgAttributes.Length; i++)
			{
				attributes.RJ("<stringItem>");
				attributes.RJ(SecurityElement.Escape(rgAttributes[i]));
				attributes.RJ("</stringItem>");
			} // for
			attributes.RJ("</includeAttributes>");
			return attributes.ToString();
		}

		/// <summary>
		/// Builds a single leadRecord from the paired XMLRequestAttrName and XMLRequestAttrValue
		/// collections. Id, Email, ForeignSysType and ForeignSysPersonId, matched
		/// case-insensitively, become direct child elements of leadRecord. Every other name becomes
		/// an attribute entry. For example, Email and FirstName give an Email element, then a
		/// leadAttributeList holding one FirstName attribute.
		/// </summary>
		public static String BuildLeadRecordList(IAttributeSource boXMLIn)
		{
			if (boXMLIn.RG("XMLRequestAttrName") != boXMLIn.RG("XMLRequestAttrValue") )
				throw new MarketoException("MarketoOpsLeads", "You must specify an XMLRequestAttrName for each XMLRequestAttrValue, and vice versa.");

			TextBuilder strLeads = new TextBuilder();

			strLeads.RJ("<leadRecordList>");
			strLeads.RJ("<leadRecord>");
			// Kept in a separate builder so all direct fields are written before the attribute
			// list, whatever order the names arrive in.
			TextBuilder leadAttributes = new TextBuilder();
			leadAttributes.RJ("<leadAttributeList>");
			for(int i = 0; i < boXMLIn.RG("XMLRequestAttrName"); i++)
			{
				String attrName = boXMLIn.lA("XMLRequestAttrName", i);
				// Values are escaped once here for every branch; names are escaped only where they
				// are written as text, in the generic attribute branch.
				String attrValue = SecurityElement.Escape(boXMLIn.lA("XMLRequestAttrValue", i));

				if(attrName.ToLower().Equals("id"))
				{
					strLeads.RJ("<Id>").RJ(attrValue).RJ("</Id>");
				} // if
				else if (attrName.ToLower().Equals("email"))
				{
					strLeads.RJ("<Email>").RJ(attrValue).RJ("</Email>");
				} // else if
				else if (attrName.ToLower().Equals("foreignsystype"))
				{
					strLeads.RJ("<ForeignSysType>").RJ(attrValue).RJ("</ForeignSysType>");
				} // else if
				else if (attrName.ToLower().Equals("foreignsyspersonid"))
				{
					strLeads.RJ("<ForeignSysPersonId>").RJ(attrValue).RJ("</ForeignSysPersonId>");
				} // else if
				else
				{ 
					leadAttributes.RJ("<attribute>");
					leadAttributes.RJ("<attrName>").RJ(SecurityElement.Escape(attrName)).RJ("</attrName>");
					leadAttributes.RJ("<attrValue>").RJ(attrValue).RJ("</attrValue>");
					leadAttributes.RJ("</attribute>");
				} // else

			} // for
			leadAttributes.RJ("</leadAttributeList>");
			strLeads.RJ(leadAttributes.ToString());
			strLeads.RJ("</leadRecord>");
			strLeads.RJ("</leadRecordList>");
			return strLeads.ToString();
		}



		public void FillRecords(ActivityContext boSP)
		{
			// While a fault is flagged, the record is kept as the fault record instead of being
			// emitted.
			if(faultRaised == true)
			{
				faultRecord = boSP.Yl();
			} 
			else
			{
				IAttributeSource boXMLIn = boSP.Yl();
				if(this.attrNameIndex < 0)
					this.attrNameIndex = boXMLIn.RM("leadattributelist_attribute_attrname");
				if(attrValueIndex < 0)
					attrValueIndex = boXMLIn.RM("leadattributelist_attribute_attrvalue");

				for(int i = 0; i < boXMLIn.RG(this.attrNameIndex); i++)
				{
					String attrName = boXMLIn.lA(this.attrNameIndex, i);
					// A name found as a key in columnMap is replaced by its mapped value, then
					// spaces are removed and it is lowercased, so "First Name" without a mapping
					// is stored as "firstname".
					if(columnMap.ContainsKey(attrName))
						attrName = columnMap.m(attrName);
					attrName = attrName.Replace(" ", "");
					boXMLIn.lu(attrName.ToLower(), boXMLIn.lA(attrValueIndex, i));
				} // for

				// nextpage is added only while leads remain, so its absence marks the last page.
				if(this.RemainingCount > 0)
				{
					// Set next page information.
					boSP.bR("nextpage", this.NewStreamPosition);
				} // if
				boSP.YR();
			} // else
		}

		public MarketoLeadsReader()
		{ } // constructor 
	}
}
