/*
 * Builds the parameters for an associate call, copies connection settings into a per-request
 * parameter set, and declares a plain record of string fields. CoE follows the same flow as Cos: a
 * count check, one of two layouts chosen by p, fV with the VA result of the CoB picked by CoB.r,
 * then a pass over the credentials that ci collected. Only the request names, the exception name
 * and the description text differ from Cos. CoN.u is a static copier from settings to target that
 * also resolves callerid and stsurl, and it may save a discovered stsurl back into settings. Coa
 * holds fields only.
 */
namespace welleFen
{
	internal class CoE : Coq, Vp, @do
	{
		/// <summary>
		/// Filled by ci and read after fV in cB; nothing here removes entries, so it keeps growing
		/// for the life of the instance.
		/// </summary>
		private Cid credentials = new Cid();

		public void cB(CRl request)
		{
			I(request);
			CoB cb = CoB.r(cmq);
			P(cb);
			// Same rule as in Cos: for example, 3 ids with 3 logical names passes, while 3 with 2,
			// or 0 with 0, throws AssociateRequestException.
			bool flag = request.VY("relatedentityid") == request.VY("relatedentitylogicalname") && request.VY("relatedentityid") != 0L;
			if (!flag)
			{
				throw CGG.g("AssociateRequestException", "The number of inputs for RelatedEntityId and RelatedEntityLogicalName must match and must be greater than 0.", new object[0]);
			}
			flag = this.p;
			if (!flag)
			{
				this.i.Yc("requestname", "AssociateRequest");
				this.i.Yc("crmsdk", "CRM 2011");
				string text = request.Vc("targetid");
				// A target id shaped like "{...}" goes through Cma.C with 1 and Length - 1; any
				// other shape is sent unchanged.
				flag = (!text.StartsWith("{") || !text.EndsWith("}"));
				if (!flag)
				{
					text = Cma.C(text, 1, text.Length - 1);
				}
				this.i.Yc("ParamName#1", "Target");
				this.i.Yc("ParamType#1", "Lookup");
				this.i.Yc("ParamValue#1", text);
				this.i.Yc("ParamLogicalName#1", request.Vc("targetlogicalname"));
				this.i.Yc("ParamName#2", "Relationship");
				this.i.Yc("ParamType#2", "Relationship");
				this.i.Yc("ParamValue#2", request.Vc("relationshipname"));
				string text2 = "            <c:value i:type=\"b:EntityReferenceCollection\" xmlns:i=\"http://www.w3.org/2001/XMLSchema-instance\" xmlns:b=\"http://schemas.microsoft.com/xrm/2011/Contracts\" xmlns:c=\"http://schemas.datacontract.org/2004/07/System.Collections.Generic\">\r\n";
				int i;
				// Both indexed inputs are read at the same i, which the equal counts checked above
				// allow for every index below the count.
				for (i = 0; i < request.VY("relatedentityid"); i++)
				{
					string str = request.wR("relatedentityid", i);
					bool flag2 = !str.StartsWith("{") || !str.EndsWith("}");
					if (!flag2)
					{
						str = Cma.C(str, 1, str.Length - 1);
					}
					string text3 = request.wR("relatedentitylogicalname", i);
					// Only the related logical names are lower-cased here; for example, "Contact"
					// is sent as "contact", while targetlogicalname keeps its case.
					text3 = text3.ToLower();
					string text4 = text2;
					// string.Concat appends one EntityReference per pass to the accumulated text;
					// the c:value element is closed only after the loop.
					text2 = string.Concat(new string[]
					{
						text4,
						"              <b:EntityReference>\r\n                <b:Id>",
						CEt.Ki(str),
						"</b:Id>\r\n                <b:LogicalName>",
						CEt.Ki(text3),
						"</b:LogicalName>\r\n                <b:Name i:nil=\"true\"/>\r\n              </b:EntityReference>\r\n"
					});
				}
				text2 += "            </c:value>\r\n";
				this.i.Yc("ParamName#3", "RelatedEntities");
				this.i.Yc("ParamType#3", "Rawxml");
				this.i.Yc("ParamValue#3", text2);
				this.i.Yc("EntityPath", "/Envelope/Body/ExecuteResponse/ExecuteResult");
			}
			else
			{
				// This layout has one slot per side, Moniker1 and Moniker2, so a count above 1
				// throws; the earlier check already rules out a count of 0.
				flag = (request.VY("relatedentityid") > 1L);
				if (flag)
				{
					throw CGG.g("AssociateRequestException", "Only one entity may be related at a time in the CRM 4.0 SDK.", new object[0]);
				}
				this.i.Yc("requestname", "AssociateEntitiesRequest");
				this.i.Yc("crmsdk", "CRM 4.0");
				string text = request.Vc("targetid");
				bool flag3 = !text.StartsWith("{") || !text.EndsWith("}");
				if (!flag3)
				{
					text = Cma.C(text, 1, text.Length - 1);
				}
				this.i.Yc("ParamName#1", "Moniker1");
				this.i.Yc("ParamType#1", "Rawxml");
				string text5 = "\r\n          <Id xmlns=\"http://schemas.microsoft.com/crm/2006/CoreTypes\">";
				string text6 = text5 + CEt.Ki(text) + "</Id>\r\n          <Name xmlns=\"http://schemas.microsoft.com/crm/2006/CoreTypes\">";
				string text7 = text6;
				string text8 = text7 + CEt.Ki(request.Vc("targetlogicalname")) + "</Name>\r\n";
				this.i.Yc("ParamValue#1", text8);
				// The related side reads its id with Vc and its logical name with wR at index 0,
				// then wraps both in Id and Name elements in the same way as Moniker1.
				string text9 = request.Vc("relatedentityid");
				bool flag4 = !text9.StartsWith("{") || !text9.EndsWith("}");
				if (!flag4)
				{
					text9 = Cma.C(text9, 1, text9.Length - 1);
				}
				this.i.Yc("ParamName#2", "Moniker2");
				this.i.Yc("ParamType#2", "Rawxml");
				text5 = "\r\n          <Id xmlns=\"http://schemas.microsoft.com/crm/2006/CoreTypes\">";
				text6 = text5 + CEt.Ki(text9) + "</Id>\r\n          <Name xmlns=\"http://schemas.microsoft.com/crm/2006/CoreTypes\">";
				text7 = text6;
				text8 = text7 + CEt.Ki(request.wR("relatedentitylogicalname", 0)) + "</Name>\r\n";
				this.i.Yc("ParamValue#2", text8);
				this.i.Yc("ParamName#3", "RelationshipName");
				this.i.Yc("ParamType#3", "Relationship");
				this.i.Yc("ParamValue#3", request.Vc("relationshipname"));
				this.i.Yc("EntityPath", "/Envelope/Body/ExecuteResponse/Response");
			}
			((CRX)request).fV(cb.VA(), this.i, (@do)this);
			// Each stored credential's P() value goes to v on the CyC from request.pS(), with
			// request.pi() called after each one.
			for (int index = 0; index < this.credentials.b(); index++)
			{
				CyC credential = (CyC)this.credentials.n(index);
				CyC target = ((CpG)request.pS()).b();
				target.v(credential.P());
				request.pi();
			}
		}

		public string Yh()
		{
			CmV info = new CmV();
			info.Jk("<rsb:info                     desc='Executes an associate request.'>");
			info.Jk("<input name='relationshipname'       desc='Name of the relationship to be used for the association.'   required='true' />");
			info.Jk("<input name='targetid'               desc='Id of the target to add associations to.'                   required='true'/>");
			info.Jk("<input name='targetlogicalname'      desc='The logical name of the target to add associations to.'     required='true' />");
			info.Jk("<input name='relatedentityid#'              desc='Id of an entity to relate to the target.'            required='true' />");
			info.Jk("<input name='relatedentitylogicalname#'     desc='Logical name of the entity to relate to the target.' required='true' />");
			info.Jk("<input name='*'               desc='Inputs may vary for various operations.' />");
			info.Jk("<output name='id'             desc='Id of the returned entity.' />");
			info.Jk("<output name='*'              desc='Entities may be returned with many values.' />");
			info.Jk("</rsb:info>");
			return info.ToString();
		}

		public void ci(Cpt connection)
		{
			// The cast to CpG throws InvalidCastException for any other Cpt, leaving credentials
			// unchanged.
			CyC credential = ((CpG)connection).b();
			this.credentials.Add(credential);
		}
	}

	internal class CoN
	{
		public static string cms = "UseNameForPickListValue";

		/// <summary>
		/// Each key is copied from settings into target only when CEt.Kj is false for its value, so
		/// a key for which Kj is true leaves target untouched. request supplies callerId, and
		/// version becomes crmversion and decides whether stsurl discovery runs.
		/// </summary>
		public static void u(CRl request, Cpt settings, Cpt target, string version)
		{
			if (!CEt.Kj(settings.Vi("user")))
			{
				target.Yc("user", settings.Vi("user"));
			}
			if (!CEt.Kj(settings.Vi("password")))
			{
				target.Yc("password", settings.Vi("password"));
			}
			if (!CEt.Kj(settings.Vi("url")))
			{
				target.Yc("url", settings.Vi("url"));
			}
			if (!CEt.Kj(settings.Vi("AuthScheme")))
			{
				// The scheme is upper-cased before the comparison, so kerberosdelegation in any
				// case is sent as PROPRIETARY; every other value is sent upper-cased, for example
				// ntlm as NTLM.
				string scheme = settings.Vi("").ToUpper();
				if (scheme.Equals("KERBEROSDELEGATION"))
				{
					scheme = "PROPRIETARY";
				}
				target.Yc("authscheme", scheme);
			}
			if (!CEt.Kj(settings.Vi("organizationname")))
			{
				target.Yc("organizationname", settings.Vi("organizationname"));
			}
			if (!CEt.Kj(settings.Vi("urnaddress")))
			{
				target.Yc("urnaddress", settings.Vi("urnaddress"));
			}
			if (!CEt.Kj(settings.Vi("RecordToFile")))
			{
				// RecordToFile is sent under the lower-case key recordtofile.
				target.Yc("recordtofile", settings.Vi("RecordToFile"));
			}
			if (!CEt.Kj(settings.Vi("CaseSensitiveTableNames")))
			{
				target.Yc("CaseSensitiveTableNames", settings.Vi("CaseSensitiveTableNames"));
			}
			if (!CEt.Kj(settings.Vi("devicename")))
			{
				target.Yc("devicename", settings.Vi("devicename"));
			}
			if (!CEt.Kj(settings.Vi("devicepassword")))
			{
				target.Yc("devicepassword", settings.Vi("devicepassword"));
			}
			// A callerId on the request takes precedence over the settings value: request "A" with
			// setting "B" sends "A", and "B" is used only when Kj is true for the request value.
			string defaultCaller = settings.Vi("callerid");
			string caller = request.Vc("callerId");
			if (!CEt.Kj(caller))
			{
				target.Yc("callerid", caller);
			}
			else if (!CEt.Kj(defaultCaller))
			{
				target.Yc("callerid", defaultCaller);
			}
			if (!CEt.Kj(settings.Vi("GetLookUpFields")))
			{
				target.Yc("getlookupfields", settings.Vi("getlookupfields"));
			}
			if (!CEt.Kj(settings.Vi("defaultprecision")))
			{
				// The settings key defaultprecision is sent under a different name,
				// pricingdecimalprecision.
				target.Yc("pricingdecimalprecision", settings.Vi("defaultprecision"));
			}
			if (!CEt.Kj(settings.Vi("devicecredentiallocation")))
			{
				target.Yc("devicecredentiallocation", settings.Vi("devicecredentiallocation"));
			}
			if (!CEt.Kj(settings.Vi("devicecredentialpassword")))
			{
				target.Yc("devicecredentialpassword", settings.Vi("devicecredentialpassword"));
			}
			if (!CEt.Kj(settings.Vi("pagesize")))
			{
				target.Yc("pagesize", settings.Vi("pagesize"));
			}
			if (!CEt.Kj(version))
			{
				target.Yc("crmversion", version);
			}
			// Charset is skipped when Kj is true for it and also when it equals default ignoring
			// case, for example "Default"; any other value is copied.
			if (!(CEt.Kj(settings.Vi("Charset")) || settings.Vi("Charset").ToLower().Equals("default")))
			{
				target.Yc("charset", settings.Vi("charset"));
			}
			if (!CEt.Kj(settings.Vi("CRM4.0Services")))
			{
				// CRM4.0Services is sent as usev4services.
				target.Yc("usev4services", settings.Vi("CRM4.0Services"));
			}
			CEt.JI(target, settings);
			// stsurl is resolved in this order: an explicit stsurl, then a _persist_stsurl saved
			// by an earlier call, then discovery for the five listed versions; any other version
			// gets no stsurl.
			if (!CEt.Kj(settings.Vi("stsurl")))
			{
				target.Yc("stsurl", settings.Vi("stsurl"));
			}
			else if (!CEt.Kj(settings.Vi("_persist_stsurl")))
			{
				target.Yc("stsurl", settings.Vi("_persist_stsurl"));
			}
			else if (!CEt.Kj(version))
			{
				if (version.Equals("CRMOnline") || version.Equals("CRMOnlineWLID") || version.Equals("CRMOnlineOffice365") || version.Equals("CRM2011IFD") || version.Equals("CRM2013IFD"))
				{
					// By now target holds url, user and every other value copied above when it is
					// given to CsH.u. The discovered W is saved in settings as _persist_stsurl, so
					// a later call with the same settings takes the second branch and skips
					// discovery.
					CsH discovery = new CsH();
					discovery.u(request, target);
					settings.Yc("_persist_stsurl", discovery.W);
					target.Yc("stsurl", discovery.W);
				}
			}
			// The key name comes from dG.m and is used unchanged on both the read and the write.
			string value = settings.Vi(dG.m);
			if (!CEt.Kj(value))
			{
				target.Yc(dG.m, value);
			}
			// _userconnection is sent as connectionid.
			if (!CEt.Kj(settings.Vi("_userconnection")))
			{
				target.Yc("connectionid", settings.Vi("_userconnection"));
			}
			if (!CEt.Kj(settings.Vi("")))
			{
				target.Yc("__httptestfile", settings.Vi(""));
			}
		}
	}

	/// <summary>
	/// Thirteen public string fields, each starting as the empty string rather than null; the class
	/// has no methods.
	/// </summary>
	internal sealed class Coa
	{
		public string g = "";
		public string Y = "";
		public string j = "";
		public string a = "";
		public string q = "";
		public string X = "";
		public string F = "";
		public string L = "";
		public string T = "";
		public string u = "";
		public string b = "";
		public string d = "";
		public string m = "";
	}
}
