/*
 * Builds and runs an associate request linking one target to related entities, then copies the
 * returned rows into the caller's output. vd checks the two indexed inputs and writes numbered
 * ParamName, ParamType and ParamValue attributes to q in one of two layouts chosen by cqi. It then
 * passes q to context.lA along with this instance, and vW fills the results list that vd reads
 * afterwards.
 */
using System;
using rsbw;
using System.Xml.XPath;

namespace pelnoFen
{
	class scK: scq, iU, Lc {
		public void vd(sUx context)
		{
			T(context);
			scx provider = scx.V(L);
			S(provider);
			
			// Equal, nonzero values from fr are required for both names. 1 and 1 pass, while 2 and
			// 1, or 0 and 0, raise AssociateRequestException before q is changed.
			bool flag = context.fr("relatedentityid") == context.fr("relatedentitylogicalname") && context.fr("relatedentityid") != 0;
			if (!flag) {
				throw swc.S("AssociateRequestException", "The number of inputs for RelatedEntityId and RelatedEntityLogicalName must match and must be greater than 0.");
			}
			// When cqi is false, AssociateRequest is built for any number of related entities.
			// When true, AssociateEntitiesRequest is built and a value above 1 throws.
			flag = cqi;
			if (!flag) {
				q.SetAttr("requestname", "AssociateRequest");
				q.SetAttr("crmsdk", "CRM 2011");
				string targetId = context.fv("targetid");
				// A pair of outer braces is dropped: "{7}" goes through Substring(1, 1) to give
				// "7", while an id with only one brace is kept as given.
				flag = targetId.StartsWith("{") && targetId.EndsWith("}");
				if (flag) {
					targetId = targetId.Substring(1, targetId.Length - 2);
				}
				q.SetAttr("ParamName#1", "Target");
				q.SetAttr("ParamType#1", "Lookup");
				q.SetAttr("ParamValue#1", targetId);
				q.SetAttr("ParamLogicalName#1", context.fv("targetlogicalname"));
				q.SetAttr("ParamName#2", "Relationship");
				q.SetAttr("ParamType#2", "Relationship");
				q.SetAttr("ParamValue#2", context.fv("relationshipname"));
				string xml = "            <c:value i:type=\"b:EntityReferenceCollection\" xmlns:i=\"http://www.w3.org/2001/XMLSchema-instance\" xmlns:b=\"http://schemas.microsoft.com/xrm/2011/Contracts\" xmlns:c=\"http://schemas.datacontract.org/2004/07/System.Collections.Generic\">\r\n";
				// Index i of the ids matches index i of the logical names, and each pair becomes
				// one EntityReference whose Name is always nil.
				for (int i=0; i < context.fr("relatedentityid"); i++) {
					string relatedId = context.YJ("relatedentityid", i);
					flag = relatedId.StartsWith("{") && relatedId.EndsWith("}");
					if (flag) {
						relatedId = relatedId.Substring(1, relatedId.Length - 2);
					}
					string relatedLogicalName = context.YJ("relatedentitylogicalname", i);
					// Logical names are lowercased here but not in the single-entity branch.
					relatedLogicalName = relatedLogicalName.ToLower();
					xml = xml + "              <b:EntityReference>\r\n                <b:Id>" + sKn.cN(relatedId) + "</b:Id>\r\n                <b:LogicalName>" + sKn.cN(relatedLogicalName) + "</b:LogicalName>\r\n                <b:Name i:nil=\"true\"/>\r\n              </b:EntityReference>\r\n";
				}
				xml = xml + "            </c:value>\r\n";
				q.SetAttr("ParamName#3", "RelatedEntities");
				q.SetAttr("ParamType#3", "Rawxml");
				q.SetAttr("ParamValue#3", xml);
				// The two layouts read the response from different paths: ExecuteResult here and
				// Response below.
				q.SetAttr("EntityPath", "/Envelope/Body/ExecuteResponse/ExecuteResult");
			}
			else {
				flag = context.fr("relatedentityid") > 1;
				if (!flag) {
				}
				else {
					  throw swc.S("AssociateRequestException", "Only one entity may be related at a time in the CRM 4.0 SDK.");
				}
				q.SetAttr("requestname", "AssociateEntitiesRequest");
				q.SetAttr("crmsdk", "CRM 4.0");
				string targetId = context.fv("targetid");
				flag = targetId.StartsWith("{") && targetId.EndsWith("}");
				if (flag) {
					targetId = targetId.Substring(1, targetId.Length - 2);
				}
				q.SetAttr("ParamName#1", "Moniker1");
				q.SetAttr("ParamType#1", "Rawxml");
				// Each moniker is a raw fragment of an Id and a Name element, with both values
				// passed through sKn.cN.
				string xml = "\r\n          <Id xmlns=\"http://schemas.microsoft.com/crm/2006/CoreTypes\">" + sKn.cN(targetId) + "</Id>\r\n          <Name xmlns=\"http://schemas.microsoft.com/crm/2006/CoreTypes\">" + sKn.cN(context.fv("targetlogicalname")) + "</Name>\r\n";
				q.SetAttr("ParamValue#1", xml);
				
				string relatedId = context.fv("relatedentityid");
				flag = relatedId.StartsWith("{") && relatedId.EndsWith("}");
				if (flag) {
					relatedId = relatedId.Substring(1, relatedId.Length - 2);
				}
				q.SetAttr("ParamName#2", "Moniker2");
				q.SetAttr("ParamType#2", "Rawxml");
				xml = "\r\n          <Id xmlns=\"http://schemas.microsoft.com/crm/2006/CoreTypes\">" + sKn.cN(relatedId) + "</Id>\r\n          <Name xmlns=\"http://schemas.microsoft.com/crm/2006/CoreTypes\">" + sKn.cN(context.YJ("relatedentitylogicalname", 0)) + "</Name>\r\n";
				q.SetAttr("ParamValue#2", xml);
				
				q.SetAttr("ParamName#3", "RelationshipName");
				q.SetAttr("ParamType#3", "Relationship");
				q.SetAttr("ParamValue#3", context.fv("relationshipname"));

				q.SetAttr("EntityPath", "/Envelope/Body/ExecuteResponse/Response");
			}
			
			((sUG)context).lA(provider.fx(), q, this);

			// Walks the rows vW collected and creates one output per row from context.nU(). Each
			// output receives result.M(), and context.nW() is called after each row.
			for (int index=0; index < results.D(); index++) {
				stv result = (stv)results.X(index);
				stv output = ((sdw)context.nU()).S();
				output.y(result.M());
				context.nW();
			}
		}
		
		public string rg()
		{
			sri info = new sri ();
			info.As ("<rsb:info" +
				"                     desc='Executes an associate request.'>");
			info.As ("<input name='relationshipname'       desc='Name of the relationship to be used for the association.'   required='true' />");
			info.As ("<input name='targetid'               desc='Id of the target to add associations to.'                   required='true'/>");
			info.As ("<input name='targetlogicalname'      desc='The logical name of the target to add associations to.'     required='true' />");
			info.As ("<input name='relatedentityid#'              desc='Id of an entity to relate to the target.'            required='true' />");
			info.As ("<input name='relatedentitylogicalname#'     desc='Logical name of the entity to relate to the target.' required='true' />");
			info.As ("<input name='*'               desc='Inputs may vary for various operations.' />");
			info.As ("<output name='id'             desc='Id of the returned entity.' />");
			info.As ("<output name='*'              desc='Entities may be returned with many values.' />");
			info.As ("</rsb:info>");
			return info.ToString();
		}
		
		/// <summary>
		/// The cast to sdw throws InvalidCastException for any other sdn; the row from S() is
		/// appended to results.
		/// </summary>
		public void vW(sdn item)
		{
			stv row = ((sdw)item).S ();
			results.Add (row);
		}
	
		
		sYL results = new sYL();
		
	};
	
}
