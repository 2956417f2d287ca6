/*
 * Requests Marketo GetChannels, or parses a supplied ResponseXML, and returns rows taken from the
 * tagStatus elements. Execute checks the colAPIName/colName pair, builds ColumnMap, and has
 * BuildTagWhereXml turn a TagValue filter into tag XML before posting. The progressionStatus path
 * is passed to fGu.V before the parse, alongside the tagStatus row path. MapStatusAttributes then
 * turns each progression-status name/value pair on the context into its own lower-case attribute,
 * renamed through ColumnMap.
 */
using System;
using System.Security;
using System.Web;
namespace CertificateHelpers
{
	// (PROD) Marketo Channels Executer
	internal class MarketoChannelsSelect : SoapRequestBuilder, ConnectorBase, IRequestContext
	{
		/// <summary>
		/// Cached attribute indexes; -1 means not yet looked up, and later MapStatusAttributes
		/// calls reuse them.
		/// </summary>
		protected internal int NameAttrIndex = -1;

		protected internal int ValueAttrIndex = -1;

		/// <summary>
		/// Keys are looked up with ContainsKey against progression-status names; values replace
		/// those names.
		/// </summary>
		protected internal StringMap<string, string> ColumnMap;

		public string Describe()
		{
			TextBuilder fjO = new TextBuilder();
			fjO.mN("<rsb:info                                desc='Performs a SELECT on Marketo Channels.' >");
			fjO.mN(SoapRequestBuilder.NamespaceDeclaration);
			fjO.mN("<input name='UserID'                     desc='The User Id used to authenticate to the Marketo SOAP web service.' />");
			fjO.mN("<input name='EncryptionKey'              desc='The encryption key used to authenticate to the Marketo SOAP web service.' />");
			fjO.mN("<input name='SOAPEndpoint'               desc='The URL of the Marketo SOAP web service.' />");
			fjO.mN("<input name='SOAPOperation'              desc='The Marketo SOAP operation to perform.' />");
			fjO.mN("<input name='colAPIName#'                desc='Collection of column API name mappings, each name must have a colName matching it.' />");
			fjO.mN("<input name='colName#'                   desc='Collection of column names that have an API name mapping, each value must have an colAPIName matching it.' />");
			fjO.mN("<input name='ResponseXML'                desc='The response XML from a previous request, skips the request, and parses this as the response.' />");
			fjO.mN("<output name='TagValue'                  desc='The tag value of the channel (such as Webinar, Blog, Tradeshow, etc).' />");
			fjO.mN("<output name='Status'                    desc='The progression status of the channel.' />");
			fjO.mN("<output name='Step'                      desc='The step number of each progression status used to sequence the order of the channel.' />");
			fjO.mN("<output name='Success'                   desc='Specifies whether the progression status results in a success.' />");
			fjO.mN("<output name='CheckInStatus'             desc='The check-in status for a roadshow event.  Valid values are: None, Registered, Attended.' />");
			fjO.mN("<output name='WebinarBehavior'           desc='The behavior performed during a webinar event.' />");
			fjO.mN("</rsb:info>");
			string result = fjO.ToString();
			return result;
		}

		public void Execute(RequestContext V)
		{
			this.Context = V;
			string text = ValueHelper.G(V.pJ("ResponseXML"), "");
			// Paths are set up front so a supplied ResponseXML is parsed against the same
			// elements.
			string text2 = "/Envelope/Body/successGetChannels/result/tags/tagStatus";
			string text3 = "/Envelope/Body/successGetChannels/result/tags/tagStatus/statusList/progressionStatusItem/progressionStatus";
			// Throws when the pv results for colAPIName and colName differ.
			if (V.pv("colAPIName") != V.pv("colName"))
			{
				throw new MarketoException2("MarketoOpsChannels", "You must specify a colName for each colAPIName, and vice versa.");
			}
			this.ColumnMap = this.BuildColumnMap(V);
			if (ValueHelper.xD(text))
			{
				base.UserId = ValueHelper.G(V.pJ("UserID"), "");
				base.EncryptionKey = ValueHelper.G(V.pJ("EncryptionKey"), "");
				string soapOperation = V.pJ("SOAPOperation");
				string soapEndpoint = ValueHelper.G(V.pJ("SOAPEndpoint"), "");
				this.Handler = new HttpConnection(V.pS());
				this.Handler.SetUrl(soapEndpoint);
				this.Handler.SetRawHeader("application/xml");
				this.Handler.SetCharset("UTF-8");
				TextBuilder fjO = new TextBuilder();
				// Only GetChannels writes params; other operations post an envelope built from an
				// empty body string.
				if (soapOperation.Equals("GetChannels"))
				{
					fjO.mN("<ns1:params").mN(soapOperation).mN(">");
					fjO.mN(this.BuildTagWhereXml(ValueHelper.G(V.pJ("SOAPWhere"), "")));
					fjO.mN("</ns1:params").mN(soapOperation).mN(">");
					text2 = "/Envelope/Body/successGetChannels/result/tags/tagStatus";
					text3 = "/Envelope/Body/successGetChannels/result/tags/tagStatus/statusList/progressionStatusItem/progressionStatus";
				}
				string lsS = this.BuildEnvelope(fjO.ToString());
				this.Handler.SetPostData(lsS);
				try
				{
					text = this.Handler.Post();
				}
				catch (MarketoException2 rsbException)
				{
					this.ThrowFault(this, rsbException, this.Handler.ResponseText(), "MarketoOpsChannels");
				}
			}
			ResponseProcessor fGu = new ResponseProcessor(V);
			fGu.O(this);
			fGu.H(true);
			fGu.j(false);
			fGu.V(text3);
			fGu.O(text, new ColumnMap(), text2, true);
			// Reset after every call, whether the reply was posted or supplied.
			HttpConnection.ResetSequence();
		}

		/// <summary>
		/// An empty WHERE yields an empty string, so GetChannels is sent without a tag filter.
		/// Otherwise TagValue is the only key read, and its operator must upper-case to EQ.
		/// </summary>
		public string BuildTagWhereXml(string lsS)
		{
			TextBuilder fjO = new TextBuilder();
			if (lsS.Length > 0)
			{
				StringMap<string, string> fxR = new StringMap<string, string>();
				StringMap<string, string> fxR2 = new StringMap<string, string>();
				this.SplitNestedValues(lsS, fxR, fxR2);
				string[] array = new string[0];
				if (fxR.ContainsKey("TagValue"))
				{
					array = ValueHelper.Fd(fxR.G("TagValue"), "|");
				}
				// A WHERE without TagValue, or one whose Fd split gives no items, is rejected.
				if (array.Length > 0)
				{
					if (!fxR2.G("TagValue").ToUpper().Equals("EQ"))
					{
						throw new MarketoException2("MarketoOpsChannels", "Invalid operator. TagValue must be specified using the '=' operator.");
					}
					fjO.mN("<tag>");
					fjO.mN("<values>");
					for (int num = 0; num < array.Length; num++)
					{
						fjO.mN("<stringItem>").mN(SecurityElement.Escape(array[num])).mN("</stringItem>");
					}
					fjO.mN("</values>");
					fjO.mN("</tag>");
				}
				else
				{
					throw new MarketoException2("MarketoOpsChannels", "Invalid filter columns specified. Only the TagValue column is allowed for filtering.");
				}
			}
			string result = fjO.ToString();
			return result;
		}

		public void MapStatusAttributes(RequestContext __RS_p0)
		{
			// After a fault, attributes are stored in FaultAttributes and pm is not called.
			if (this.FaultOccurred)
			{
				this.FaultAttributes = __RS_p0.pd();
				return;
			}
			AttributeBag fqi = __RS_p0.pd();
			if (this.NameAttrIndex < 0)
			{
				this.NameAttrIndex = fqi.GetAttrIndex("statuslist_progressionstatusitem_progressionstatus_attrib_name");
			}
			if (this.ValueAttrIndex < 0)
			{
				this.ValueAttrIndex = fqi.GetAttrIndex("statuslist_progressionstatusitem_progressionstatus_attrib_value");
			}
			// The name and value entries are read at the same position i.
			for (int i = 0; i < fqi.GetAttrCount(this.NameAttrIndex); i++)
			{
				string text = fqi.GetAttr(this.NameAttrIndex, i);
				// Renamed through ColumnMap, stripped of spaces and lower-cased, e.g. an unmapped
				// "Check In Status" becomes "checkinstatus".
				if (this.ColumnMap.ContainsKey(text))
				{
					text = this.ColumnMap.G(text);
				}
				text = text.Replace(" ", "");
				fqi.SetAttr(text.ToLower(), fqi.GetAttr(this.ValueAttrIndex, i));
			}
			__RS_p0.pm();
		}
	}
}
