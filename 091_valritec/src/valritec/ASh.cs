/*
 * Runs a disassociate operation in one of two request shapes chosen by r, then copies the response
 * rows back onto the request. fT validates the related-entity inputs and fills the settings object
 * o with numbered parameter triples (name, type, value). It then passes o and itself to Xg,
 * together with the Vy handler of the provider that ASB.j picked. Rows handed to fb are kept in
 * results, and only after Xg returns does fT turn each stored result into a row taken from
 * request.NP().
 */
using System;

namespace valritec
{
	internal class ASh : AWW, VV, eU
	{
		/// <summary>
		/// Q and G run before o and r are read below; sdk is kept so that its Vy handler can be
		/// used at the end.
		/// </summary>
		public void fT(Amj request)
		{
			this.Q(request);
			ASB sdk = ASB.j(cjj);
			G(sdk);
			string targetId;
			int index;
			int resultIndex;
			// The Vw values for ids and logical names must be equal and nonzero. For example,
			// values 2 and 1, or 0 for both, throw before anything is written to o.
			bool inputsMatch = request.Vw("relatedentityid") == request.Vw("relatedentitylogicalname") && request.Vw("relatedentityid") != 0;
			if (!inputsMatch)
			{
				throw AWp.a("DisassociateRequestException", "The number of inputs for RelatedEntityId and RelatedEntityLogicalName must match and must be greater than 0.");
			}
			// When r is false, the "CRM 2011" form DisassociateRequest is built with Target,
			// Relationship and RelatedEntities. Otherwise the "CRM 4.0" form
			// DisassociateEntitiesRequest is built with two monikers and a relationship name.
			if (!r)
			{
				o.SetAttr("requestname", "DisassociateRequest");
				o.SetAttr("crmsdk", "CRM 2011");
				targetId = request.Vf("targetid");
				// Only an id that both starts with "{" and ends with "}" goes to AUB.k with bounds
				// 1 and Length - 1; for "{abcd}" those are 1 and 5. An id carrying just one brace
				// passes through unchanged.
				if (targetId.StartsWith("{") && targetId.EndsWith("}"))
				{
					targetId = AUB.k(targetId, 1, targetId.Length - 1);
				}
				o.SetAttr("ParamName#1", "Target");
				o.SetAttr("ParamType#1", "Lookup");
				o.SetAttr("ParamValue#1", targetId);
				o.SetAttr("ParamLogicalName#1", request.Vf("targetlogicalname"));
				o.SetAttr("ParamName#2", "Relationship");
				o.SetAttr("ParamType#2", "Relationship");
				o.SetAttr("ParamValue#2", request.Vf("relationshipname"));
				// The related entities are sent as raw XML: this opening element, then one
				// EntityReference per index, then the closing element added after the loop.
				string relatedXml = "            <c:value i:type=\"b:EntityReferenceCollection\" xmlns:i=\"http://www.w3.org/2001/XMLSchema-instance\" xmlns:b=\"http://schemas.microsoft.com/xrm/2011/Contracts\" xmlns:c=\"http://schemas.datacontract.org/2004/07/System.Collections.Generic\">\r\n";
				index = 0;
				while (index < request.Vw("relatedentityid"))
				{
					// Ids and logical names are read with the same index, which is why their Vw
					// values had to match.
					string relatedId = request.Mr("relatedentityid", index);
					if (relatedId.StartsWith("{") && relatedId.EndsWith("}"))
					{
						relatedId = AUB.k(relatedId, 1, relatedId.Length - 1);
					}
					string relatedLogicalName = request.Mr("relatedentitylogicalname", index);
					// Logical names are lower-cased only in this branch; the 4.0 branch sends its
					// related logical name as given.
					relatedLogicalName = relatedLogicalName.ToLower();
					string text = relatedXml;
					// Every id and logical name spliced into the XML passes through Any.Ru first,
					// and each Name element is written as nil.
					string[] array = new string[]
					{
						text,
						"              <b:EntityReference>\r\n                <b:Id>",
						Any.Ru(relatedId),
						"</b:Id>\r\n                <b:LogicalName>",
						Any.Ru(relatedLogicalName),
						"</b:LogicalName>\r\n                <b:Name i:nil=\"true\"/>\r\n              </b:EntityReference>\r\n"
					};
					relatedXml = string.Concat(array);
					index++;
				}
				relatedXml += "            </c:value>\r\n";
				o.SetAttr("ParamName#3", "RelatedEntities");
				o.SetAttr("ParamType#3", "Rawxml");
				o.SetAttr("ParamValue#3", relatedXml);
				// The two branches read their result from different paths in the response
				// envelope.
				o.SetAttr("EntityPath", "/Envelope/Body/ExecuteResponse/ExecuteResult");
			}
			else
			{
				// The 4.0 form relates only one entity, so a Vw value above 1 throws; 1 is the
				// only value that gets through, since 0 was already rejected.
				if (request.Vw("relatedentityid") > 1)
				{
					throw AWp.a("DisassociateRequestException", "Only one entity may be related at a time in the CRM 4.0 SDK.");
				}
				o.SetAttr("requestname", "DisassociateEntitiesRequest");
				o.SetAttr("crmsdk", "CRM 4.0");
				targetId = request.Vf("targetid");
				if (targetId.StartsWith("{") && targetId.EndsWith("}"))
				{
					targetId = AUB.k(targetId, 1, targetId.Length - 1);
				}
				o.SetAttr("ParamName#1", "Moniker1");
				o.SetAttr("ParamType#1", "Rawxml");
				string moniker = string.Concat(new string[]
				{
					"\r\n          <Id xmlns=\"http://schemas.microsoft.com/crm/2006/CoreTypes\">",
					Any.Ru(targetId),
					"</Id>\r\n          <Name xmlns=\"http://schemas.microsoft.com/crm/2006/CoreTypes\">",
					Any.Ru(request.Vf("targetlogicalname")),
					"</Name>\r\n"
				});
				o.SetAttr("ParamValue#1", moniker);
				// Here the related id is read with Vf rather than by index, while its logical name
				// is read with Mr at index 0.
				string relatedId = request.Vf("relatedentityid");
				if (relatedId.StartsWith("{") && relatedId.EndsWith("}"))
				{
					relatedId = AUB.k(relatedId, 1, relatedId.Length - 1);
				}
				o.SetAttr("ParamName#2", "Moniker2");
				o.SetAttr("ParamType#2", "Rawxml");
				moniker = string.Concat(new string[]
				{
					"\r\n          <Id xmlns=\"http://schemas.microsoft.com/crm/2006/CoreTypes\">",
					Any.Ru(relatedId),
					"</Id>\r\n          <Name xmlns=\"http://schemas.microsoft.com/crm/2006/CoreTypes\">",
					Any.Ru(request.Mr("relatedentitylogicalname", 0)),
					"</Name>\r\n"
				});
				o.SetAttr("ParamValue#2", moniker);
				o.SetAttr("ParamName#3", "RelationshipName");
				o.SetAttr("ParamType#3", "Relationship");
				o.SetAttr("ParamValue#3", request.Vf("relationshipname"));
				o.SetAttr("EntityPath", "/Envelope/Body/ExecuteResponse/Response");
			}
			((Ami)request).Xg(sdk.Vy(), o, this);
			// For each stored result, a row is taken from request.NP(), filled by G with
			// result.o(), and then request.Nb() is called. When there are no results, this loop
			// does nothing.
			resultIndex = 0;
			while (resultIndex < results.Y())
			{
				Amo result = (Amo)results.c(resultIndex);
				Ayy row = ((Ayp)request.NP()).Y();
				row.G(result.o());
				request.Nb();
				resultIndex++;
			}
		}
		/// <summary>
		/// Returns a fixed description of the inputs and outputs. The two inputs ending in # are
		/// the ones fT reads by index.
		/// </summary>
		public string wD()
		{
			AUm builder = new AUm();
			builder.gE("<rsb:info                            desc='Executes a disassociate request.'>");
			builder.gE("<input name='relationshipname'       desc='Name of the relationship to be used for the disassociation.'        required='true' />");
			builder.gE("<input name='targetid'               desc='Id of the target to remove associations from.'                      required='true'/>");
			builder.gE("<input name='targetlogicalname'      desc='The logical name of the target to remove associations from.'        required='true' />");
			builder.gE("<input name='relatedentityid#'              desc='Id of an entity to disassociate from the target.'            required='true' />");
			builder.gE("<input name='relatedentitylogicalname#'     desc='Logical name of the entity to disassociate from the target.' required='true' />");
			builder.gE("<input name='*'                      desc='Inputs may vary for various operations.' />");
			builder.gE("<output name='id'                    desc='Id of the returned entity.' />");
			builder.gE("<output name='*'                     desc='Entities may be returned with many values.' />");
			builder.gE("</rsb:info>");
			return builder.ToString();
		}
		/// <summary>
		/// Stores each row's Y() in arrival order. A row that is not an Ayp makes the cast throw
		/// InvalidCastException.
		/// </summary>
		public void fb(Ayy row)
		{
			Amo result = ((Ayp)row).Y();
			results.Add(result);
		}
		/// <summary>
		/// Filled by fb during Xg and read by fT after Xg returns.
		/// </summary>
		private AhD results = new AhD();
	}
}
