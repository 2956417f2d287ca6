/*
 * Posts a Marketo GetCampaignsForSource or RequestCampaign SOAP request and parses campaign
 * records or the request result into output rows. Execute reads credentials and the operation, has
 * BuildCampaignWhereXml turn SOAPWhere into params XML, and posts it unless ResponseXML was
 * supplied. When a GetCampaignsForSource reply has a zero returnCount and CampaignSource is still
 * empty, Execute sets CampaignSource to SALES and calls itself again. ApplyCampaignSource later
 * writes source and nextpage onto the context from the same SoapOperation and CampaignSource
 * fields.
 */
using System;
using System.Security;
using System.Web;
namespace CertificateHelpers
{
	// (PROD) Marketo Campaigns Executer
	internal class MarketoCampaignsSelect : SoapRequestBuilder, ConnectorBase, IRequestContext
	{
		/// <summary>
		/// Set in Execute and read by BuildCampaignWhereXml and ApplyCampaignSource, so Execute
		/// must run before either.
		/// </summary>
		public string SoapOperation = "";

		/// <summary>
		/// Empty until a Source filter or the SALES retry sets it; once non-empty it is the default
		/// source and blocks the retry.
		/// </summary>
		public string CampaignSource = "";

		public string Describe()
		{
			TextBuilder fjO = new TextBuilder();
			fjO.mN("<rsb:info                                desc='Performs a SELECT on Marketo Campaigns.' >");
			fjO.mN(SoapRequestBuilder.NamespaceDeclaration);
			fjO.mN("<input name='UserID'                     desc='The User Id used to authenticate to the Marketo SOAP web service.' />");
			fjO.mN("<input name='EncryptionKey'              desc='The encryption key used to authenticate to the Marketo SOAP web service.' />");
			fjO.mN("<input name='SOAPEndpoint'               desc='The URL of the Marketo SOAP web service.' />");
			fjO.mN("<input name='SOAPOperation'              desc='The Marketo SOAP operation to perform.' />");
			fjO.mN("<input name='XMLRequestAttrName#'        desc='Collection of request attribute names, each name must have a XMLRequestAttrValue matching it.' />");
			fjO.mN("<input name='XMLRequestAttrValue#'       desc='Collection of request attribute values, each value must have an XMLRequestAttrName matching it.' />");
			fjO.mN("<input name='ResponseXML'                desc='The response XML from a previous request, skips the request, and parses this as the response.' />");
			fjO.mN("<output name='*'                         desc='Entities may be returned with many values.' />");
			fjO.mN("</rsb:info>");
			string result = fjO.ToString();
			return result;
		}

		public void Execute(RequestContext V)
		{
			this.Context = V;
			string text = ValueHelper.G(V.pJ("ResponseXML"), "");
			string path = "";
			base.UserId = ValueHelper.G(V.pJ("UserID"), "");
			base.EncryptionKey = ValueHelper.G(V.pJ("EncryptionKey"), "");
			this.SoapOperation = V.pJ("SOAPOperation");
			string soapEndpoint = ValueHelper.G(V.pJ("SOAPEndpoint"), "");
			this.Handler = new HttpConnection(V.pS());
			this.Handler.SetUrl(soapEndpoint);
			this.Handler.SetRawHeader("application/xml");
			this.Handler.SetCharset("UTF-8");
			TextBuilder fjO = new TextBuilder();
			if (this.SoapOperation.Equals("GetCampaignsForSource"))
			{
				fjO.mN("<ns1:params").mN(this.SoapOperation).mN(">");
				fjO.mN(this.BuildCampaignWhereXml(ValueHelper.G(V.pJ("SOAPWhere"), "")));
				fjO.mN("</ns1:params").mN(this.SoapOperation).mN(">");
				path = "/Envelope/Body/successGetCampaignsForSource/result/campaignRecordList/campaignRecord";
			}
			else
			{
				// Any operation other than these two throws before anything is posted.
				if (!this.SoapOperation.Equals("RequestCampaign"))
				{
					throw new MarketoException2("MarketoOpsCampaigns", "Invalid SoapOperation.");
				}
				fjO.mN("<ns1:params").mN(this.SoapOperation).mN(">");
				fjO.mN(this.BuildCampaignWhereXml(ValueHelper.G(V.pJ("SOAPWhere"), "")));
				fjO.mN("</ns1:params").mN(this.SoapOperation).mN(">");
				path = "/Envelope/Body/successRequestCampaign/result";
			}
			// The envelope is built even when ResponseXML is supplied; only the post is skipped.
			string lsS = this.BuildEnvelope(fjO.ToString());
			this.Handler.SetPostData(lsS);
			if (ValueHelper.xD(text))
			{
				try
				{
					text = this.Handler.Post();
				}
				catch (MarketoException2 rsbException)
				{
					this.ThrowFault(this, rsbException, this.Handler.ResponseText(), "MarketoOpsCampaigns");
				}
			}

			ResponseProcessor fGu = new ResponseProcessor(V);
			fGu.O(this);
			fGu.H(true);
			fGu.j(false);
			// An empty ColumnMap means no response paths are renamed.
			fGu.O(text, new ColumnMap(), path, true);
			// For example, a first call with no source sends MKTOWS; if returnCount is 0,
			// CampaignSource becomes SALES and the nested Execute sends <source>SALES</source>.
			// That second call skips this branch when nothing resets the field.
			if (this.SoapOperation.Equals("GetCampaignsForSource") && ValueHelper.O(this.ReadXmlValue(text, "/Envelope/Body/successGetCampaignsForSource/result/returnCount"), 0) == 0 && this.CampaignSource.Length == 0)
			{
				this.CampaignSource = "SALES";
				this.Execute(V);
			}
			// Runs at the end of every Execute, including the nested retry.
			HttpConnection.ResetSequence();
		}

		/// <summary>
		/// Builds params XML: a source element for both operations, then either a name filter or a
		/// campaign id or name plus leadList. Handled keys are passed to fxR.I, and any remaining
		/// ones (fxR.e() above zero) throw.
		/// </summary>
		public string BuildCampaignWhereXml(string lsS)
		{
			TextBuilder fjO = new TextBuilder();
			if (this.SoapOperation.Equals("RequestCampaign") && lsS.Length == 0)
			{
				throw new MarketoException2("MarketoOpsCampaigns", "A WHERE clause must be specified.");
			}
			StringMap<string, string> fxR = new StringMap<string, string>();
			StringMap<string, string> fxR2 = new StringMap<string, string>();
			this.SplitNestedValues(lsS, fxR, fxR2);
			fjO.mN("<source>");
			// The source comes from the CampaignSource key first, then the Source key, then the
			// field, then "MKTOWS". Only the Source key updates the field, so a CampaignSource key
			// alone still allows the SALES retry.
			if (fxR.ContainsKey("CampaignSource"))
			{
				fjO.mN(SecurityElement.Escape(fxR.G("CampaignSource")));
				fxR.I("CampaignSource");
			}
			else if (fxR.ContainsKey("Source"))
			{
				this.CampaignSource = fxR.G("Source");
				fjO.mN(SecurityElement.Escape(this.CampaignSource));
				fxR.I("Source");
			}
			else if (this.CampaignSource.Length > 0)
			{
				fjO.mN(SecurityElement.Escape(this.CampaignSource));
			}
			else
			{
				fjO.mN("MKTOWS");
			}
			fjO.mN("</source>");
			if (this.SoapOperation.Equals("GetCampaignsForSource"))
			{
				if (fxR.ContainsKey("Name"))
				{
					fjO.mN("<name>");
					fjO.mN(SecurityElement.Escape(fxR.G("Name")));
					fjO.mN("</name>");
					// Operators are upper-cased first, so "like" and "eq" are accepted; LIKE sets
					// exactName false and EQ sets it true.
					if (fxR2.G("Name").ToUpper().Equals("LIKE"))
					{
						fjO.mN("<exactName>false</exactName>");
					}
					else if (fxR2.G("Name").ToUpper().Equals("EQ"))
					{
						fjO.mN("<exactName>true</exactName>");
					}
					else
					{
						throw new MarketoException2("MarketoOpsCampaigns", "Filtering by the Name column requires the use of the 'LIKE' or '=' operator.");
					}
					fxR.I("Name");
				}
			}
			else
			{
				// RequestCampaign needs CampaignId or CampaignName; CampaignId is used when both
				// are given.
				if (fxR.ContainsKey("CampaignId"))
				{
					fjO.mN("<campaignId>");
					fjO.mN(SecurityElement.Escape(fxR.G("CampaignId")));
					fjO.mN("</campaignId>");
					fxR.I("CampaignId");
				}
				else if (fxR.ContainsKey("CampaignName"))
				{
					fjO.mN("<campaignName>");
					fjO.mN(SecurityElement.Escape(fxR.G("CampaignName")));
					fjO.mN("</campaignName>");
					fxR.I("CampaignName");
				}
				else
				{
					throw new MarketoException2("MarketoOpsCampaigns", "CampaignId or CampaignName must be specified when performing a " + this.SoapOperation + " operation.");
				}
				// Id and Email can both add leadKey entries, e.g. two Id items plus one Email give
				// three leadKey elements, but at least one of them is required.
				bool flag = false;
				fjO.mN("<leadList>");
				if (fxR.ContainsKey("Id"))
				{
					flag = true;
					string[] array = ValueHelper.Fd(fxR.G("Id"), "|");
					for (int i = 0; i < array.Length; i++)
					{
						fjO.mN("<leadKey>");
						fjO.mN("<keyType>IDNUM</keyType>");
						fjO.mN("<keyValue>").mN(SecurityElement.Escape(array[i])).mN("</keyValue>");
						fjO.mN("</leadKey>");
					}
					fxR.I("Id");
				}
				if (fxR.ContainsKey("Email"))
				{
					flag = true;
					string[] array = ValueHelper.Fd(fxR.G("Email"), "|");
					for (int i = 0; i < array.Length; i++)
					{
						fjO.mN("<leadKey>");
						fjO.mN("<keyType>EMAIL</keyType>");
						fjO.mN("<keyValue>").mN(SecurityElement.Escape(array[i])).mN("</keyValue>");
						fjO.mN("</leadKey>");
					}
					fxR.I("Email");
				}
				if (!flag)
				{
					throw new MarketoException2("MarketoOpsCampaigns", "Id or Email must be specified when performing a RequestCampaign operation.");
				}
				fjO.mN("</leadList>");
			}
			if (fxR.e() > 0)
			{
				throw new MarketoException2("MarketoOpsCampaigns", "Invalid filter columns specified: " + this.JoinKeys(fxR));
			}
			string result = fjO.ToString();
			return result;
		}

		public void ApplyCampaignSource(RequestContext __RS_p0)
		{
			if (this.FaultOccurred)
			{
				this.FaultAttributes = __RS_p0.pd();
				return;
			}
			if (this.SoapOperation.Equals("GetCampaignsForSource"))
			{
				// With no source chosen, the result is labelled MKTOWS and nextpage carries SALES.
				if (this.CampaignSource.Length == 0)
				{
					__RS_p0.Sm("source", "MKTOWS");
					__RS_p0.Sm("nextpage", "SALES");
				}
				else
				{
					__RS_p0.Sm("source", this.CampaignSource);
				}
			}
			__RS_p0.pm();
		}
	}
}
