/*
 * Builds and runs a disassociate request for one target and its related entities, then copies the
 * returned rows into the caller's output. vd checks the two indexed inputs and writes numbered
 * ParamName, ParamType and ParamValue attributes to q. It uses one of two layouts, picked by cqi,
 * then hands q to context.lA. vW appends rows to the results field, and vd walks that list
 * afterwards to emit one output per row.
 */
using System;
using rsbw;
using System.Xml.XPath;
using System.Xml.Schema;

namespace pelnoFen
{
	class scE: scq, iU, Lc {
		public void vd(sUx context)
		{
			T(context);
			scx provider = scx.V(L);
			S(provider);
			
			// Passes only when fr gives equal, nonzero values for both names. 2 and 2 pass, while
			// 3 and 2, or 0 and 0, throw before any attribute is written to q.
			bool flag = context.fr("relatedentityid") == context.fr("relatedentitylogicalname") && context.fr("relatedentityid") != 0;
			if (!flag) {
				throw swc.S("DisassociateRequestException", "The number of inputs for RelatedEntityId and RelatedEntityLogicalName must match and must be greater than 0.");
			}
			
			// False builds the "CRM 2011" layout, which takes every related entity. True builds
			// the "CRM 4.0" layout, which rejects a value above 1.
			flag = cqi;
			if (!flag) {
				q.SetAttr("requestname", "DisassociateRequest");
				q.SetAttr("crmsdk", "CRM 2011");
				// Braces are trimmed only when both ends have one. "{ABC}" has length 5, so
				// Substring(1, 3) gives "ABC", while "{ABC" stays unchanged. Every id in this
				// method is trimmed the same way.
				string targetId = context.fv("targetid");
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
				// The collection XML is concatenated with CRLF line ends: this opening element,
				// one EntityReference per index, then the closing tag after the loop. That keeps
				// it balanced for any count.
				string xml = "            <c:value i:type=\"b:EntityReferenceCollection\" xmlns:i=\"http://www.w3.org/2001/XMLSchema-instance\" xmlns:b=\"http://schemas.microsoft.com/xrm/2011/Contracts\" xmlns:c=\"http://schemas.datacontract.org/2004/07/System.Collections.Generic\">\r\n";
				// Id i and logical name i are paired by position, so the two indexed inputs must
				// be supplied in the same order.
				for (int i=0; i < context.fr("relatedentityid"); i++) {
					string relatedId = context.YJ("relatedentityid", i);
					flag = relatedId.StartsWith("{") && relatedId.EndsWith("}");
					if (flag) {
						relatedId = relatedId.Substring(1, relatedId.Length - 2);
					}
					string relatedLogicalName = context.YJ("relatedentitylogicalname", i);
					// Only this layout lowercases logical names; the single-entity layout passes
					// them unchanged.
					relatedLogicalName = relatedLogicalName.ToLower();
					xml = xml + "              <b:EntityReference>\r\n                <b:Id>" + sKn.cN(relatedId) + "</b:Id>\r\n                <b:LogicalName>" + sKn.cN(relatedLogicalName) + "</b:LogicalName>\r\n                <b:Name i:nil=\"true\"/>\r\n              </b:EntityReference>\r\n";
				}
				xml = xml + "            </c:value>\r\n";
				q.SetAttr("ParamName#3", "RelatedEntities");
				q.SetAttr("ParamType#3", "Rawxml");
				q.SetAttr("ParamValue#3", xml);
				q.SetAttr("EntityPath", "/Envelope/Body/ExecuteResponse/ExecuteResult");
			}
			else {
				flag = context.fr("relatedentityid") > 1;
				if (!flag) {
				}
				else {
					  throw swc.S("DisassociateRequestException", "Only one entity may be related at a time in the CRM 4.0 SDK.");
				}
				q.SetAttr("requestname", "DisassociateEntitiesRequest");
				q.SetAttr("crmsdk", "CRM 4.0");
				string targetId = context.fv("targetid");
				flag = targetId.StartsWith("{") && targetId.EndsWith("}");
				if (flag) {
					targetId = targetId.Substring(1, targetId.Length - 2);
				}
				q.SetAttr("ParamName#1", "Moniker1");
				q.SetAttr("ParamType#1", "Rawxml");
				string xml = "\r\n          <Id xmlns=\"http://schemas.microsoft.com/crm/2006/CoreTypes\">" + sKn.cN(targetId) + "</Id>\r\n          <Name xmlns=\"http://schemas.microsoft.com/crm/2006/CoreTypes\">" + sKn.cN(context.fv("targetlogicalname")) + "</Name>\r\n";
				q.SetAttr("ParamValue#1", xml);
				
				// The related id is read with fv, while its logical name below is read with YJ at
				// index 0.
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

			// Each row vW stored in results yields one output, in insertion order. A new object
			// from context.nU() receives result.M(), and context.nW() is called once per row.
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
				"                            desc='Executes a disassociate request.'>");
			info.As ("<input name='relationshipname'       desc='Name of the relationship to be used for the disassociation.'        required='true' />");
			info.As ("<input name='targetid'               desc='Id of the target to remove associations from.'                      required='true'/>");
			info.As ("<input name='targetlogicalname'      desc='The logical name of the target to remove associations from.'        required='true' />");
			// The names ending in # are the two that vd reads by index through YJ.
			info.As ("<input name='relatedentityid#'              desc='Id of an entity to disassociate from the target.'            required='true' />");
			info.As ("<input name='relatedentitylogicalname#'     desc='Logical name of the entity to disassociate from the target.' required='true' />");
			info.As ("<input name='*'                      desc='Inputs may vary for various operations.' />");
			info.As ("<output name='id'                    desc='Id of the returned entity.' />");
			info.As ("<output name='*'                     desc='Entities may be returned with many values.' />");
			info.As ("</rsb:info>");
			return info.ToString();
		}
		
		public void vW(sdn item)
		{
			stv row = ((sdw)item).S ();
			results.Add (row);
		}
	
		
		/// <summary>
		/// Nothing in this class clears the list, so rows stay for the instance's lifetime and a
		/// second vd on the same instance emits them again.
		/// </summary>
		sYL results = new sYL();
	};
	
}
