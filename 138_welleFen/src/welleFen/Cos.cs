/*
 * Builds the parameters for a disassociate call, hands them to the request's fV, and then walks
 * the collected credentials. cB checks the related-entity counts and picks one of two parameter
 * layouts based on the inherited flag p. It passes keys such as requestname, ParamName#n,
 * ParamType#n, ParamValue#n and EntityPath to i.Yc. It then calls fV with the VA result of the CoB
 * that CoB.r picks for cmq. ci adds one CyC to credentials per call, and cB reads that list after
 * fV returns. Yh returns a fixed XML description of the inputs and outputs.
 */
namespace welleFen
{
	internal class Cos : Coq, Vp, @do
	{
		/// <summary>
		/// Grows through ci and is read by the loop at the end of cB; it lives as long as this
		/// instance, and nothing here removes entries.
		/// </summary>
		private Cid credentials = new Cid();

		public void cB(CRl request)
		{
			I(request);
			CoB coB = CoB.r(cmq);
			P(coB);
			// Both inputs are counted with VY, and the counts must match and be nonzero: 2 ids
			// with 2 logical names passes, 2 with 1 throws, and 0 with 0 throws.
			bool condition = request.VY("relatedentityid") == request.VY("relatedentitylogicalname") && request.VY("relatedentityid") != 0L;
			if (!condition)
			{
				throw CGG.g("DisassociateRequestException", "The number of inputs for RelatedEntityId and RelatedEntityLogicalName must match and must be greater than 0.", new object[0]);
			}
			// When p is false, the layout with an EntityReference per related entity is used;
			// otherwise the branch that accepts only one related entity runs.
			condition = p;
			if (!condition)
			{
				i.Yc("requestname", "DisassociateRequest");
				i.Yc("crmsdk", "CRM 2011");
				string text = request.Vc("targetid");
				// Only a value that both starts with "{" and ends with "}" goes through Cma.C with
				// 1 and Length - 1; a value with one brace or none is kept as given.
				condition = (!text.StartsWith("{") || !text.EndsWith("}"));
				if (!condition)
				{
					text = Cma.C(text, 1, text.Length - 1);
				}
				i.Yc("ParamName#1", "Target");
				i.Yc("ParamType#1", "Lookup");
				i.Yc("ParamValue#1", text);
				i.Yc("ParamLogicalName#1", request.Vc("targetlogicalname"));
				i.Yc("ParamName#2", "Relationship");
				i.Yc("ParamType#2", "Relationship");
				i.Yc("ParamValue#2", request.Vc("relationshipname"));
				// The related entities travel as one raw XML fragment: this opening element, one
				// EntityReference per index, then the closing tag added after the loop.
				string text2 = "            <c:value i:type=\"b:EntityReferenceCollection\" xmlns:i=\"http://www.w3.org/2001/XMLSchema-instance\" xmlns:b=\"http://schemas.microsoft.com/xrm/2011/Contracts\" xmlns:c=\"http://schemas.datacontract.org/2004/07/System.Collections.Generic\">\r\n";
				int num = 0;
				// num walks both indexed inputs in step, which the equal counts checked above
				// allow; for example, ids "{x}" and "y" with names "Account" and "contact" give
				// two references, with logical names "account" and "contact".
				while (num < request.VY("relatedentityid"))
				{
					string str = request.wR("relatedentityid", num);
					bool flag = !str.StartsWith("{") || !str.EndsWith("}");
					if (!flag)
					{
						str = Cma.C(str, 1, str.Length - 1);
					}
					string text3 = request.wR("relatedentitylogicalname", num);
					// Only the related logical names are lower-cased; the target's logical name in
					// ParamLogicalName#1 is passed as given.
					text3 = text3.ToLower();
					string text4 = text2;
					text2 = text4 + "              <b:EntityReference>\r\n                <b:Id>" + CEt.Ki(str) + "</b:Id>\r\n                <b:LogicalName>" + CEt.Ki(text3) + "</b:LogicalName>\r\n                <b:Name i:nil=\"true\"/>\r\n              </b:EntityReference>\r\n";
					num++;
				}
				text2 += "            </c:value>\r\n";
				i.Yc("ParamName#3", "RelatedEntities");
				i.Yc("ParamType#3", "Rawxml");
				i.Yc("ParamValue#3", text2);
				i.Yc("EntityPath", "/Envelope/Body/ExecuteResponse/ExecuteResult");
			}
			else
			{
				// This layout has a single related slot, so a count above 1 throws rather than
				// silently dropping entries.
				condition = (request.VY("relatedentityid") > 1L);
				if (condition)
				{
					throw CGG.g("DisassociateRequestException", "Only one entity may be related at a time in the CRM 4.0 SDK.", new object[0]);
				}
				i.Yc("requestname", "DisassociateEntitiesRequest");
				i.Yc("crmsdk", "CRM 4.0");
				string text = request.Vc("targetid");
				bool flag2 = !text.StartsWith("{") || !text.EndsWith("}");
				if (!flag2)
				{
					text = Cma.C(text, 1, text.Length - 1);
				}
				i.Yc("ParamName#1", "Moniker1");
				i.Yc("ParamType#1", "Rawxml");
				string text3 = "\r\n          <Id xmlns=\"http://schemas.microsoft.com/crm/2006/CoreTypes\">";
				string text5 = text3 + CEt.Ki(text) + "</Id>\r\n          <Name xmlns=\"http://schemas.microsoft.com/crm/2006/CoreTypes\">";
				string text6 = text5;
				string value = text6 + CEt.Ki(request.Vc("targetlogicalname")) + "</Name>\r\n";
				i.Yc("ParamValue#1", value);
				// The related id is read with Vc, the same call used for single-valued inputs,
				// while its logical name is read with wR at index 0.
				string text7 = request.Vc("relatedentityid");
				bool flag3 = !text7.StartsWith("{") || !text7.EndsWith("}");
				if (!flag3)
				{
					text7 = Cma.C(text7, 1, text7.Length - 1);
				}
				i.Yc("ParamName#2", "Moniker2");
				i.Yc("ParamType#2", "Rawxml");
				string text4 = "\r\n          <Id xmlns=\"http://schemas.microsoft.com/crm/2006/CoreTypes\">";
				text3 = text4 + CEt.Ki(text7) + "</Id>\r\n          <Name xmlns=\"http://schemas.microsoft.com/crm/2006/CoreTypes\">";
				text5 = text3;
				text6 = text5 + CEt.Ki(request.wR("relatedentitylogicalname", 0)) + "</Name>\r\n";
				i.Yc("ParamValue#2", text6);
				i.Yc("ParamName#3", "RelationshipName");
				i.Yc("ParamType#3", "Relationship");
				i.Yc("ParamValue#3", request.Vc("relationshipname"));
				i.Yc("EntityPath", "/Envelope/Body/ExecuteResponse/Response");
			}
			((CRX) request).fV(coB.VA(), i, (@do)this);
			// For each stored credential, its P() value is passed to v on the CyC taken from
			// request.pS(), and request.pi() is called once per credential.
			for (int index = 0; index < credentials.b(); index++)
			{
				CyC credential = (CyC)credentials.n(index);
				CyC target = ((CpG) request.pS()).b();
				target.v(credential.P());
				request.pi();
			}
		}

		/// <summary>
		/// The two related-entity inputs carry a # suffix in this description, while cB reads those
		/// two by index with wR.
		/// </summary>
		public string Yh()
		{
			CmV cmV = new CmV();
			cmV.Jk("<rsb:info                            desc='Executes a disassociate request.'>");
			cmV.Jk("<input name='relationshipname'       desc='Name of the relationship to be used for the disassociation.'        required='true' />");
			cmV.Jk("<input name='targetid'               desc='Id of the target to remove associations from.'                      required='true'/>");
			cmV.Jk("<input name='targetlogicalname'      desc='The logical name of the target to remove associations from.'        required='true' />");
			cmV.Jk("<input name='relatedentityid#'              desc='Id of an entity to disassociate from the target.'            required='true' />");
			cmV.Jk("<input name='relatedentitylogicalname#'     desc='Logical name of the entity to disassociate from the target.' required='true' />");
			cmV.Jk("<input name='*'                      desc='Inputs may vary for various operations.' />");
			cmV.Jk("<output name='id'                    desc='Id of the returned entity.' />");
			cmV.Jk("<output name='*'                     desc='Entities may be returned with many values.' />");
			cmV.Jk("</rsb:info>");
			return cmV.ToString();
		}

		/// <summary>
		/// The cast to CpG throws InvalidCastException for a connection of any other type, and
		/// nothing is added in that case.
		/// </summary>
		public void ci(Cpt connection)
		{
			CyC item = ((CpG)connection).b();
			credentials.Add(item);
		}
	}
}
