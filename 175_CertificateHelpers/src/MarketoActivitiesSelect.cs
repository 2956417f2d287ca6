/*
 * Builds and posts a Marketo GetLeadChanges SOAP request, or takes a caller-supplied ResponseXML
 * instead, and turns each leadChangeRecord in the reply into an output row. Execute checks the
 * paired column and XML-path inputs and composes a WHERE string that BuildWhereXml converts into
 * selector, startPosition and filter XML. It then posts the envelope and reads the next offset and
 * remaining count from the reply before handing it to a ResponseProcessor. MapResponseAttributes
 * then reworks the attributes of the context it is given. It renames columns through ColumnMap,
 * flattens activity attribute pairs and echoes the filter values and paging state that Execute and
 * BuildWhereXml stored on the instance, so it depends on Execute having run first.
 */
using System;
using System.Security;
using System.Web;
namespace CertificateHelpers
{
	// (PROD) Marketo Activities Executer
	internal class MarketoActivitiesSelect : SoapRequestBuilder, ConnectorBase, IRequestContext
	{
		/// <summary>
		/// Set from the ActivityType input; when non-empty, Execute adds it to the WHERE string as
		/// ActivityNameFilter, and MapResponseAttributes skips building the activityattributes
		/// summary.
		/// </summary>
		private string activityType = "";

		/// <summary>
		/// Raw filter values captured by BuildWhereXml (this field and the next two) so
		/// MapResponseAttributes can echo them as the email, activitynamefilter and
		/// excludeactivities attributes; empty means the filter was not used.
		/// </summary>
		private string email = "";

		private string activityNameFilter = "";

		private string excludeActivities = "";

		/// <summary>
		/// Parsed from remainingCount in the reply; a value above zero makes MapResponseAttributes
		/// publish nextpage.
		/// </summary>
		protected internal int RemainingCount = 0;

		/// <summary>
		/// Holds the incoming Offset input while the request is built, then is replaced by
		/// newStartPosition/offset from the reply.
		/// </summary>
		protected internal string NextOffset = "";

		protected internal int BatchSize = 0;

		/// <summary>
		/// Keys are matched against response attribute names and values give the names those
		/// attributes are copied to.
		/// </summary>
		protected internal StringMap<string, string> ColumnMap;

		/// <summary>
		/// -1 means not yet looked up; the first MapResponseAttributes call caches the index, and
		/// later calls on the same instance reuse it.
		/// </summary>
		protected internal int AttrNameIndex = -1;

		protected internal int AttrValueIndex = -1;

		public string Describe()
		{
			TextBuilder fjO = new TextBuilder();
			fjO.mN("<rsb:info                                desc='Performs a SELECT on Marketo Activities.' >");
			fjO.mN(SoapRequestBuilder.NamespaceDeclaration);
			fjO.mN("<input name='UserID'                     desc='The User Id used to authenticate to the Marketo SOAP web service.' />");
			fjO.mN("<input name='EncryptionKey'              desc='The encryption key used to authenticate to the Marketo SOAP web service.' />");
			fjO.mN("<input name='SOAPEndpoint'               desc='The URL of the Marketo SOAP web service.' />");
			fjO.mN("<input name='SOAPOperation'              desc='The Marketo SOAP operation to perform.' />");
			fjO.mN("<input name='ActivityType'               desc='The specific type of activity to query.' />");
			fjO.mN("<input name='colAPIName#'                desc='Collection of column API name mappings, each name must have a colName matching it.' />");
			fjO.mN("<input name='colName#'                   desc='Collection of column names that have an API name mapping, each value must have an colAPIName matching it.' />");
			fjO.mN("<input name='XMLResponsePath#'           desc='Collection of XML Paths to be renamed, each path must have an XMLResponseAttrName matching it.' />");
			fjO.mN("<input name='XMLResponseAttrName#'       desc='Collection of XML Path attribute names (the attribute name the XMLResponsePath will be output as), each path must have an XMLResponsePath matching it.' />");
			fjO.mN("<input name='ResponseXML'                desc='The response XML from a previous request, skips the request, and parses this as the response.' />");
			fjO.mN("<output name='*'                         desc='Entities may be returned with many values.' />");
			fjO.mN("</rsb:info>");
			string result = fjO.ToString();
			return result;
		}

		public void Execute(RequestContext V)
		{
			this.Context = V;
			// A non-empty ResponseXML skips building and posting the request; only the parsing
			// steps below run.
			string text = ValueHelper.G(V.pJ("ResponseXML"), "");
			// Row path for the parse, used both for posted replies and for supplied ResponseXML.
			string text2 = "/Envelope/Body/successGetLeadChanges/result/leadChangeRecordList/leadChangeRecord";
			// Throws when the pv results for the two collections differ, before any request is
			// built.
			if (V.pv("colAPIName") != V.pv("colName"))
			{
				throw new MarketoException2("MarketoOpsActivities", "You must specify a colName for each colAPIName, and vice versa.");
			}
			this.ColumnMap = this.BuildColumnMap(V);
			// Collects path renames: a path starting with "/" is used as given, otherwise it is
			// joined under text2, e.g. "activityType" becomes
			// ".../leadChangeRecordList/leadChangeRecord/activityType".
			ColumnMap fxw = new ColumnMap();
			if (V.pv("XMLResponsePath") != V.pv("XMLResponseAttrName"))
			{
				throw new MarketoException2("MarketoOpsActivities", "You must specify a XMLResponsePath for each XMLResponseAttrName, and vice versa.");
			}
			for (int i = 0; i < V.pv("XMLResponsePath"); i++)
			{
				string text3 = V.Sp("XMLResponsePath", i);
				if (text3.StartsWith("/"))
				{
					fxw.k(V.Sp("XMLResponsePath", i), V.Sp("XMLResponseAttrName", i));
				}
				else
				{
					fxw.k(text2 + "/" + V.Sp("XMLResponsePath", i), V.Sp("XMLResponseAttrName", i));
				}
			}
			if (ValueHelper.xD(text))
			{
				base.UserId = ValueHelper.G(V.pJ("UserID"), "");
				base.EncryptionKey = ValueHelper.G(V.pJ("EncryptionKey"), "");
				string soapOperation = V.pJ("SOAPOperation");
				string soapEndpoint = ValueHelper.G(V.pJ("SOAPEndpoint"), "");
				this.activityType = ValueHelper.G(V.pJ("ActivityType"), "");
				this.Handler = new HttpConnection(V.pS());
				this.Handler.SetUrl(soapEndpoint);
				this.Handler.SetRawHeader("application/xml");
				this.Handler.SetCharset("UTF-8");
				TextBuilder fjO = new TextBuilder();
				// Only GetLeadChanges writes params; for any other SOAPOperation fjO stays empty
				// and BuildEnvelope receives an empty string.
				if (soapOperation.Equals("GetLeadChanges"))
				{
					fjO.mN("<ns1:params").mN(soapOperation).mN(">");
					string text4 = ValueHelper.G(V.pJ("SoapWhere"), "");
					this.NextOffset = ValueHelper.G(V.pJ("Offset"), "");
					if (this.NextOffset.Length > 0)
					{
						text4 = text4 + ((text4.Length > 0) ? ";" : "") + "Offset<EQ>" + this.NextOffset;
					}
					// Because ActivityType arrives as ActivityNameFilter, combining it with
					// ExcludeActivities in SoapWhere triggers the mutual-exclusion error in
					// BuildWhereXml.
					if (this.activityType.Length > 0)
					{
						text4 = text4 + ((text4.Length > 0) ? ";" : "") + "ActivityNameFilter<EQ>" + this.activityType;
					}
					fjO.mN(this.BuildWhereXml(text4));
					this.BatchSize = ValueHelper.O(V.pJ("BatchSize"), 0);
					// batchSize is left out of the params unless the BatchSize input yields a
					// value above zero.
					if (this.BatchSize > 0)
					{
						fjO.mN("<batchSize>");
						fjO.mN(ValueHelper.xR(this.BatchSize));
						fjO.mN("</batchSize>");
					}
					fjO.mN("</ns1:params").mN(soapOperation).mN(">");
					text2 = "/Envelope/Body/successGetLeadChanges/result/leadChangeRecordList/leadChangeRecord";
				}
				// Only a first-page request, one with no Offset, calls
				// HttpConnection.ResetSequence; continuation pages skip it.
				if (this.NextOffset.Length == 0)
				{
					HttpConnection.ResetSequence();
				}
				string lsS = this.BuildEnvelope(fjO.ToString());
				this.Handler.SetPostData(lsS);
				try
				{
					text = this.Handler.Post();
				}
				catch (MarketoException2 rsbException)
				{
					this.ThrowFault(this, rsbException, this.Handler.ResponseText(), "MarketoOpsActivities");
				}
			}
			// Paging values are read after either branch, so a supplied ResponseXML also drives
			// nextpage.
			this.NextOffset = this.ReadXmlValue(text, "/Envelope/Body/successGetLeadChanges/result/newStartPosition/offset");
			this.RemainingCount = ValueHelper.O(this.ReadXmlValue(text, "/Envelope/Body/successGetLeadChanges/result/remainingCount"), 0);
			ResponseProcessor fGu = new ResponseProcessor(V);
			fGu.O(this);
			fGu.H(true);
			fGu.j(false);
			fGu.O(text, fxw, text2, true);
		}

		/// <summary>
		/// Emits params XML in a fixed order: an optional leadSelector, an always-present
		/// startPosition, then an optional activity filter. Each supported key requires the EQ
		/// operator. Handled keys are passed to fxR.I, and a final fxR.e() result above zero
		/// throws, listing the rest through JoinKeys. An empty string yields only a startPosition
		/// with the default activityCreatedAt.
		/// </summary>
		public string BuildWhereXml(string lsS)
		{
			TextBuilder fjO = new TextBuilder();
			if (lsS.Length > 0)
			{
				StringMap<string, string> fxR = new StringMap<string, string>();
				StringMap<string, string> fxR2 = new StringMap<string, string>();

				// fxR receives the values and fxR2 the operators, both keyed by column name, as
				// the lookups below use them.
				this.SplitNestedValues(lsS, fxR, fxR2);
				// LeadId takes precedence over Email; specifying both throws instead of choosing
				// one.
				if (fxR.ContainsKey("LeadId") || fxR.ContainsKey("Email"))
				{
					string[] array;

					fjO.mN("<leadSelector xsi:type=\"ns1:LeadKeySelector\">");
					if (fxR.ContainsKey("LeadId"))
					{
						if (!fxR2.G("LeadId").Equals("EQ"))
						{
							throw new MarketoException2("MarketoOpsActivities", "Invalid operator. LeadId must be specified using the '=' operator.");
						}
						if (fxR.ContainsKey("Email"))
						{
							throw new MarketoException2("MarketoOpsActivities", "LeadId and Email cannot both be specified in WHERE clause.");
						}
						fjO.mN("<keyType>IDNUM</keyType>");
						// Each item returned by ValueHelper.Fd for the "|" separator becomes one
						// escaped stringItem under keyValues.
						array = ValueHelper.Fd(fxR.G("LeadId"), "|");
						fxR.I("LeadId");
					}
					else
					{
						if (!fxR2.G("Email").Equals("EQ"))
						{
							throw new MarketoException2("MarketoOpsActivities", "Invalid operator. Email must be specified using the '=' operator.");
						}
						// The unescaped Email text is kept for MapResponseAttributes before the
						// escaped items are written.
						this.email = fxR.G("Email");
						fjO.mN("<keyType>EMAIL</keyType>");
						array = ValueHelper.Fd(fxR.G("Email"), "|");
						fxR.I("Email");
					}
					fjO.mN("<keyValues>");
					for (int num = 0; num < array.Length; num++)
					{
						fjO.mN("<stringItem>").mN(SecurityElement.Escape(array[num])).mN("</stringItem>");
					}
					fjO.mN("</keyValues>");
					fjO.mN("</leadSelector>");
				}
				else if (fxR.ContainsKey("StaticListId") || fxR.ContainsKey("StaticListName"))
				{
					// A static list selector is reached only when neither LeadId nor Email is
					// present; its value is written whole, not passed through Fd.
					fjO.mN("<leadSelector xsi:type=\"ns1:StaticListSelector\">");
					if (fxR.ContainsKey("StaticListId"))
					{
						if (!fxR2.G("StaticListId").Equals("EQ"))
						{
							throw new MarketoException2("MarketoOpsActivities", "Invalid operator. StaticListId must be specified using the '=' operator.");
						}
						if (fxR.ContainsKey("StaticListName"))
						{
							throw new MarketoException2("MarketoOpsActivities", "StaticListId and StaticListName cannot both be specified in WHERE clause.");
						}
						fjO.mN("<staticListId>").mN(SecurityElement.Escape(fxR.G("StaticListId"))).mN("</staticListId>");
						fxR.I("StaticListId");
					}
					else
					{
						if (!fxR2.G("StaticListName").Equals("EQ"))
						{
							throw new MarketoException2("MarketoOpsActivities", "Invalid operator. StaticListName must be specified using the '=' operator.");
						}
						fjO.mN("<staticListName>").mN(SecurityElement.Escape(fxR.G("StaticListName"))).mN("</staticListName>");
						fxR.I("StaticListName");
					}
					fjO.mN("</leadSelector>");
				}
				fjO.mN("<startPosition>");
				// OldestCreatedAt and ActivityCreatedAt may both be written; Offset only ever
				// appears inside startPosition.
				if (fxR.ContainsKey("OldestCreatedAt") || fxR.ContainsKey("ActivityCreatedAt") || fxR.ContainsKey("Offset"))
				{
					bool flag = false;
					if (fxR.ContainsKey("OldestCreatedAt"))
					{
						if (!fxR2.G("OldestCreatedAt").Equals("EQ"))
						{
							throw new MarketoException2("MarketoOpsActivities", "Invalid operator. OldestCreatedAt must be specified using the '=' operator.");
						}
						fjO.mN("<oldestCreatedAt>").mN(SecurityElement.Escape(fxR.G("OldestCreatedAt"))).mN("</oldestCreatedAt>");
						fxR.I("OldestCreatedAt");
						flag = true;
					}
					if (fxR.ContainsKey("ActivityCreatedAt"))
					{
						if (!fxR2.G("ActivityCreatedAt").Equals("EQ"))
						{
							throw new MarketoException2("MarketoOpsActivities", "Invalid operator. ActivityCreatedAt must be specified using the '=' operator.");
						}
						fjO.mN("<activityCreatedAt>").mN(SecurityElement.Escape(fxR.G("ActivityCreatedAt"))).mN("</activityCreatedAt>");
						fxR.I("ActivityCreatedAt");
						flag = true;
					}
					// With only Offset given, the default 1000-01-01 activityCreatedAt is still
					// written ahead of the offset.
					if (!flag)
					{
						fjO.mN("<activityCreatedAt>1000-01-01T00:00:00-05:00</activityCreatedAt>");
					}
					if (fxR.ContainsKey("Offset"))
					{
						fjO.mN("<offset>").mN(SecurityElement.Escape(fxR.G("Offset"))).mN("</offset>");
						fxR.I("Offset");
					}
				}
				else
				{
					fjO.mN("<activityCreatedAt>1000-01-01T00:00:00-05:00</activityCreatedAt>");
				}
				fjO.mN("</startPosition>");
				// ActivityNameFilter is checked first, so the ExcludeActivities conflict is
				// detected only in this branch.
				if (fxR.ContainsKey("ActivityNameFilter"))
				{
					if (!fxR2.G("ActivityNameFilter").Equals("EQ"))
					{
						throw new MarketoException2("MarketoOpsActivities", "Invalid operator. ActivityNameFilter must be specified using the '=' operator.");
					}
					if (fxR.ContainsKey("ExcludeActivities"))
					{
						throw new MarketoException2("MarketoOpsActivities", "ActivityNameFilter and ExcludeActivities cannot both be specified in WHERE clause.");
					}
					this.activityNameFilter = fxR.G("ActivityNameFilter");
					string[] array = ValueHelper.Fd(fxR.G("ActivityNameFilter"), "|");
					fjO.mN("<activityNameFilter>");
					for (int num = 0; num < array.Length; num++)
					{
						fjO.mN("<stringItem>").mN(SecurityElement.Escape(array[num])).mN("</stringItem>");
					}
					fjO.mN("</activityNameFilter>");
					fxR.I("ActivityNameFilter");
				}
				else if (fxR.ContainsKey("ExcludeActivities"))
				{
					if (!fxR2.G("ExcludeActivities").Equals("EQ"))
					{
						throw new MarketoException2("MarketoOpsActivities", "Invalid operator. ExcludeActivities must be specified using the '=' operator.");
					}

					this.excludeActivities = fxR.G("ExcludeActivities");
					string[] array = ValueHelper.Fd(fxR.G("ExcludeActivities"), "|");
					fjO.mN("<activityFilter>");
					fjO.mN("<excludeTypes>");
					for (int num = 0; num < array.Length; num++)
					{
						string value = array[num];
						// Spaces are removed from each excluded type, e.g. "New Lead" is sent as
						// "NewLead".
						fjO.mN("<activityType>").mN(SecurityElement.Escape(value.Replace(" ", ""))).mN("</activityType>");
					}
					fjO.mN("</excludeTypes>");
					fjO.mN("</activityFilter>");
					fxR.I("ExcludeActivities");
				}
				// Any key left unhandled, such as an unsupported column, ends the build with an
				// error.
				if (fxR.e() > 0)
				{
					throw new MarketoException2("MarketoOpsActivities", "Invalid filter columns specified: " + this.JoinKeys(fxR));
				}
			}
			else
			{
				// No WHERE clause still needs a startPosition, so the default date is emitted
				// alone.
				fjO.mN("<startPosition><activityCreatedAt>1000-01-01T00:00:00-05:00</activityCreatedAt></startPosition>");
			}
			string result = fjO.ToString();
			return result;
		}

		public void MapResponseAttributes(RequestContext __RS_p0)
		{
			// After a fault the attributes are kept in FaultAttributes, and the method returns
			// without calling pm.
			if (this.FaultOccurred)
			{
				this.FaultAttributes = __RS_p0.pd();
				return;
			}
			AttributeBag fqi = __RS_p0.pd();
			// Copies each mapped column to its new name, skipping source values that
			// ValueHelper.xD flags.
			KeyEnumerator fxe = this.ColumnMap.A();
			while (fxe.pg())
			{
				string text = (string)fxe.pU();
				if (!ValueHelper.xD(fqi.GetAttr(text)))
				{
					fqi.SetAttr(this.ColumnMap.G(text), fqi.GetAttr(text));
				}
			}
			if (this.AttrNameIndex < 0)
			{
				this.AttrNameIndex = fqi.GetAttrIndex("activityattributes_attribute_attrname");
			}
			if (this.AttrValueIndex < 0)
			{
				this.AttrValueIndex = fqi.GetAttrIndex("activityattributes_attribute_attrvalue");
			}
			TextBuilder fjO = new TextBuilder();
			// Iterates the activity attribute name entries; the name and value indexes are read at
			// the same position i.
			for (int i = 0; i < fqi.GetAttrCount(this.AttrNameIndex); i++)
			{
				string text2 = fqi.GetAttr(this.AttrNameIndex, i);
				// The comma-separated name=value summary is built only without an ActivityType;
				// each value passes through ValueHelper.c with "," and "%2C" before it is
				// appended.
				if (this.activityType.Length == 0)
				{
					if (fjO.w() > 0)
					{
						fjO.mN(",");
					}
					fjO.mN(text2);
					fjO.mN("=");
					fjO.mN(ValueHelper.c(fqi.GetAttr(this.AttrValueIndex, i), ",", "%2C"));
				}
				string text3 = text2;
				// Names match ColumnMap keys case-insensitively; the last matching key wins, and
				// an unmatched name is kept as is.
				fxe = this.ColumnMap.A();
				while (fxe.pg())
				{
					string text = (string)fxe.pU();
					if (text.ToLower().Equals(text2.ToLower()))
					{
						text3 = this.ColumnMap.G(text);
					}
				}
				// Spaces are removed and only names that pass IsAllLetters become attributes, e.g.
				// "Lead Score" becomes "LeadScore".
				text3 = text3.Replace(" ", "");
				if (this.IsAllLetters(text3))
				{
					fqi.SetAttr(text3, fqi.GetAttr(this.AttrValueIndex, i));
				}
			}
			if (fjO.w() > 0)
			{
				fqi.SetAttr("activityattributes", fjO.ToString());
			}
			if (this.email.Length > 0)
			{
				fqi.SetAttr("email", this.email);
			}
			if (this.activityNameFilter.Length > 0)
			{
				fqi.SetAttr("activitynamefilter", this.activityNameFilter);
			}
			if (this.excludeActivities.Length > 0)
			{
				fqi.SetAttr("excludeactivities", this.excludeActivities);
			}
			// nextpage is set only while the reply reports remaining records.
			if (this.RemainingCount > 0)
			{
				__RS_p0.Sm("nextpage", this.NextOffset);
			}
			__RS_p0.pm();
		}
	}
}
