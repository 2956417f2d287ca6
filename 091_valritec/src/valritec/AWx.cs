/*
 * Runs an associate operation, mirroring the disassociate flow but with associate request names
 * and error labels. fT checks the related-entity inputs and writes three numbered parameters into
 * the settings object o, using either the "CRM 2011" or the "CRM 4.0" request shape depending on
 * r. It then calls Xg with the selected provider's Vy handler, o and itself. Rows reach fb during
 * that call and are buffered in results, and afterwards each buffered result is written into a row
 * obtained from request.NP().
 */
using System;

namespace valritec
{
	internal class AWx : AWW, VV, eU
	{
		/// <summary>
		/// Q and G run before o and r are read; sdk comes from ASB.j for cjj and is used again for
		/// Vy after the parameters are set.
		/// </summary>
		public void fT(Amj request)
		{
			this.Q(request);
			ASB sdk = ASB.j(cjj);
			G(sdk);
			string targetId;
			int index;
			int resultIndex;
			// Ids and logical names must report the same nonzero Vw value; for example, 3 ids with
			// 2 names, or none at all, raise AssociateRequestException before o is touched.
			bool inputsMatch = request.Vw("relatedentityid") == request.Vw("relatedentitylogicalname") && request.Vw("relatedentityid") != 0;
			if (!inputsMatch)
			{
				throw AWp.a("AssociateRequestException", "The number of inputs for RelatedEntityId and RelatedEntityLogicalName must match and must be greater than 0.");
			}
			// r false selects AssociateRequest with Target, Relationship and RelatedEntities. r
			// true selects AssociateEntitiesRequest with Moniker1, Moniker2 and RelationshipName.
			if (!r)
			{
				o.SetAttr("requestname", "AssociateRequest");
				o.SetAttr("crmsdk", "CRM 2011");
				targetId = request.Vf("targetid");
				// A braced id such as "{abcd}" is passed to AUB.k with bounds 1 and 5. An id
				// missing either brace is used as given.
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
				// RelatedEntities is raw XML made of this opening element, one EntityReference for
				// each index below the Vw value, and a closing element appended after the loop.
				string relatedXml = "            <c:value i:type=\"b:EntityReferenceCollection\" xmlns:i=\"http://www.w3.org/2001/XMLSchema-instance\" xmlns:b=\"http://schemas.microsoft.com/xrm/2011/Contracts\" xmlns:c=\"http://schemas.datacontract.org/2004/07/System.Collections.Generic\">\r\n";
				index = 0;
				while (index < request.Vw("relatedentityid"))
				{
					// The same index reads both the id and the logical name, which relies on the
					// equal Vw values checked above.
					string relatedId = request.Mr("relatedentityid", index);
					if (relatedId.StartsWith("{") && relatedId.EndsWith("}"))
					{
						relatedId = AUB.k(relatedId, 1, relatedId.Length - 1);
					}
					string relatedLogicalName = request.Mr("relatedentitylogicalname", index);
					// Lower-casing happens only in this branch; the moniker branch keeps the
					// related logical name's original case.
					relatedLogicalName = relatedLogicalName.ToLower();
					string text = relatedXml;
					// Both values pass through Any.Ru before being spliced in, and the Name
					// element is always written as nil.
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
				// This branch and the moniker branch point EntityPath at different nodes of the
				// response.
				o.SetAttr("EntityPath", "/Envelope/Body/ExecuteResponse/ExecuteResult");
			}
			else
			{
				// The moniker form carries a single related entity, so any Vw value above 1
				// throws; after the earlier check, only 1 reaches this point without an exception.
				if (request.Vw("relatedentityid") > 1)
				{
					throw AWp.a("AssociateRequestException", "Only one entity may be related at a time in the CRM 4.0 SDK.");
				}
				o.SetAttr("requestname", "AssociateEntitiesRequest");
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
				// The related id is read with Vf here, while its logical name is read with Mr at
				// index 0.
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
			// Each stored result is copied through G into a fresh row from request.NP(), followed
			// by request.Nb(). If fb was never called, no rows are added.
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
		/// Returns a fixed description of the inputs and outputs. The # suffix marks the two inputs
		/// fT reads by index.
		/// </summary>
		public string wD()
		{
			AUm builder = new AUm();
			builder.gE("<rsb:info                     desc='Executes an associate request.'>");
			builder.gE("<input name='relationshipname'       desc='Name of the relationship to be used for the association.'   required='true' />");
			builder.gE("<input name='targetid'               desc='Id of the target to add associations to.'                   required='true'/>");
			builder.gE("<input name='targetlogicalname'      desc='The logical name of the target to add associations to.'     required='true' />");
			builder.gE("<input name='relatedentityid#'              desc='Id of an entity to relate to the target.'            required='true' />");
			builder.gE("<input name='relatedentitylogicalname#'     desc='Logical name of the entity to relate to the target.' required='true' />");
			builder.gE("<input name='*'               desc='Inputs may vary for various operations.' />");
			builder.gE("<output name='id'             desc='Id of the returned entity.' />");
			builder.gE("<output name='*'              desc='Entities may be returned with many values.' />");
			builder.gE("</rsb:info>");
			return builder.ToString();
		}
		/// <summary>
		/// Appends each row's Y() to results in arrival order. The cast throws InvalidCastException
		/// for any row that is not an Ayp.
		/// </summary>
		public void fb(Ayy row)
		{
			Amo result = ((Ayp)row).Y();
			results.Add(result);
		}
		/// <summary>
		/// Written by fb during Xg and read by fT once Xg returns.
		/// </summary>
		private AhD results = new AhD();
	}
}
