/*
 * Builds and sends a disassociate request that unlinks one or more related records from a target
 * record, then writes the returned rows out. Execute validates that related ids and logical names
 * come in matching pairs. It then fills requestParams either in the "CRM 2011" shape, with related
 * records as an XML collection, or, when useLegacyTypeMap is set, in the "CRM 4.0" shape with two
 * monikers and one related record. Dispatch goes through the session handler of the profile chosen
 * from deploymentType. AddResult gathers rows that Execute then emits.
 */
using System;

namespace CrmConnector {
    internal class DisassociateRequest : CrmRequestBuilder, IConnector, IOperationCallback {
        public void Execute(ConnectorContext ctx) {
            // Called before anything else, so the inherited deploymentType, useLegacyTypeMap and
            // requestParams are read as Initialize leaves them.
            Initialize(ctx);
            DeploymentProfile profile = DeploymentProfile.Create(deploymentType);
            ApplySecurityContext(profile);
            string targetId, xml;
            string relatedId, relatedName, relatedEntityId;
            // Counts come from nI. Matching nonzero counts, such as two and two, pass. Two ids
            // with one name, or none at all, throw before any parameter is set.
            bool ok = ctx.nI("relatedentityid") == ctx.nI("relatedentitylogicalname") && ctx.nI("relatedentityid") != 0;
            if (!ok) {
                throw ExceptionFactory.u("DisassociateRequestException", "The number of inputs for RelatedEntityId and RelatedEntityLogicalName must match and must be greater than 0.", new object[0]);
            }
            // Chooses DisassociateRequest, tagged "CRM 2011", when false, and
            // DisassociateEntitiesRequest, tagged "CRM 4.0", when true.
            ok = useLegacyTypeMap;
            string[] parts;
            if (!ok) {
                requestParams.Io("requestname", "DisassociateRequest");
                requestParams.Io("crmsdk", "CRM 2011");
                targetId = ctx.no("targetid");
                // A braced id such as {abc} goes to NameMatcher.c with bounds 1 and Length - 1,
                // the part inside the braces. Otherwise the id is kept unchanged.
                ok = !targetId.StartsWith("{") || !targetId.EndsWith("}");
                if (!ok) {
                    targetId = NameMatcher.c(targetId, 1, targetId.Length - 1);
                }
                requestParams.Io("ParamName#1", "Target");
                requestParams.Io("ParamType#1", "Lookup");
                requestParams.Io("ParamValue#1", targetId);
                requestParams.Io("ParamLogicalName#1", ctx.no("targetlogicalname"));
                requestParams.Io("ParamName#2", "Relationship");
                requestParams.Io("ParamType#2", "Relationship");
                requestParams.Io("ParamValue#2", ctx.no("relationshipname"));
                // Start of the EntityReferenceCollection that the loop extends and the line after
                // the loop closes.
                xml = "            <c:value i:type=\"b:EntityReferenceCollection\" xmlns:i=\"http://www.w3.org/2001/XMLSchema-instance\" xmlns:b=\"http://schemas.microsoft.com/xrm/2011/Contracts\" xmlns:c=\"http://schemas.datacontract.org/2004/07/System.Collections.Generic\">\r\n";
                // Ids and names are paired by shared index i, which relies on the count check
                // above.
                for (int index = 0; index < ctx.nI("relatedentityid"); index++) {
                    relatedId = ctx.aM("relatedentityid", index);
                    ok = !relatedId.StartsWith("{") || !relatedId.EndsWith("}");
                    if (!ok) {
                        relatedId = NameMatcher.c(relatedId, 1, relatedId.Length - 1);
                    }
                    relatedName = ctx.aM("relatedentitylogicalname", index);
                    // Names are lower-cased, so "Account" becomes "account"; ids are left as
                    // given.
                    relatedName = relatedName.ToLower();
                    parts = new string[6];
                    parts[0] = xml;
                    parts[1] = "              <b:EntityReference>\r\n                <b:Id>";
                    // Both values go through StringUtil.NW before insertion between fixed tags,
                    // with a nil Name element.
                    parts[2] = StringUtil.NW(relatedId);
                    parts[3] = "</b:Id>\r\n                <b:LogicalName>";
                    parts[4] = StringUtil.NW(relatedName);
                    parts[5] = "</b:LogicalName>\r\n                <b:Name i:nil=\"true\"/>\r\n              </b:EntityReference>\r\n";
                    xml = string.Concat(parts);
                }
                xml += "            </c:value>\r\n";
                requestParams.Io("ParamName#3", "RelatedEntities");
                requestParams.Io("ParamType#3", "Rawxml");
                requestParams.Io("ParamValue#3", xml);
                requestParams.Io("EntityPath", "/Envelope/Body/ExecuteResponse/ExecuteResult");
            }
            else {
                // With zero already rejected, exactly one related record is allowed: two matched
                // pairs pass the first check but fail here.
                ok = ctx.nI("relatedentityid") <= 1;
                if (!ok) {
                    throw ExceptionFactory.u("DisassociateRequestException", "Only one entity may be related at a time in the CRM 4.0 SDK.", new object[0]);
                }
                requestParams.Io("requestname", "DisassociateEntitiesRequest");
                requestParams.Io("crmsdk", "CRM 4.0");
                targetId = ctx.no("targetid");
                ok = !targetId.StartsWith("{") || !targetId.EndsWith("}");
                if (!ok) {
                    targetId = NameMatcher.c(targetId, 1, targetId.Length - 1);
                }
                // Moniker1 describes the target and Moniker2 the related record, each as an Id and
                // a Name in the 2006 CoreTypes namespace.
                requestParams.Io("ParamName#1", "Moniker1");
                requestParams.Io("ParamType#1", "Rawxml");
                parts = new string[5];
                parts[0] = "\r\n          <Id xmlns=\"http://schemas.microsoft.com/crm/2006/CoreTypes\">";
                parts[1] = StringUtil.NW(targetId);
                parts[2] = "</Id>\r\n          <Name xmlns=\"http://schemas.microsoft.com/crm/2006/CoreTypes\">";
                parts[3] = StringUtil.NW(ctx.no("targetlogicalname"));
                parts[4] = "</Name>\r\n";
                xml = string.Concat(parts);
                requestParams.Io("ParamValue#1", xml);
                relatedEntityId = ctx.no("relatedentityid");
                ok = !relatedEntityId.StartsWith("{") || !relatedEntityId.EndsWith("}");
                if (!ok) {
                    relatedEntityId = NameMatcher.c(relatedEntityId, 1, relatedEntityId.Length - 1);
                }
                requestParams.Io("ParamName#2", "Moniker2");
                requestParams.Io("ParamType#2", "Rawxml");
                parts = new string[5];
                parts[0] = "\r\n          <Id xmlns=\"http://schemas.microsoft.com/crm/2006/CoreTypes\">";
                parts[1] = StringUtil.NW(relatedEntityId);
                parts[2] = "</Id>\r\n          <Name xmlns=\"http://schemas.microsoft.com/crm/2006/CoreTypes\">";
                parts[3] = StringUtil.NW(ctx.aM("relatedentitylogicalname", 0));
                parts[4] = "</Name>\r\n";
                xml = string.Concat(parts);
                requestParams.Io("ParamValue#2", xml);
                requestParams.Io("ParamName#3", "RelationshipName");
                requestParams.Io("ParamType#3", "Relationship");
                requestParams.Io("ParamValue#3", ctx.no("relationshipname"));
                requestParams.Io("EntityPath", "/Envelope/Body/ExecuteResponse/Response");
            }
            ((Dispatcher)(object)ctx).Hn(profile.CreateSessionHandler(), requestParams, this);
            // Output happens after the dispatch returns, in the order rows were collected. Each
            // gets a new row from ctx.Kl() filled from source.B(), then one ctx.Ks() call.
            for (int index = 0; index < results.u(); index++) {
                DataRow source = (DataRow)results.O(index);
                DataRow target = ((EntityAdapter)(object)ctx.Kl()).c();
                target.w(source.B());
                ctx.Ks();
            }
        }
        /// <summary>
        /// Self-description as rsb:info markup. The '#' inputs are the repeated values read by
        /// index in Execute.
        /// </summary>
        public string GetDescription() {
            DescriptionBuilder builder = new DescriptionBuilder();
            builder.qD("<rsb:info                            desc='Executes a disassociate request.'>");
            builder.qD("<input name='relationshipname'       desc='Name of the relationship to be used for the disassociation.'        required='true' />");
            builder.qD("<input name='targetid'               desc='Id of the target to remove associations from.'                      required='true'/>");
            builder.qD("<input name='targetlogicalname'      desc='The logical name of the target to remove associations from.'        required='true' />");
            builder.qD("<input name='relatedentityid#'              desc='Id of an entity to disassociate from the target.'            required='true' />");
            builder.qD("<input name='relatedentitylogicalname#'     desc='Logical name of the entity to disassociate from the target.' required='true' />");
            builder.qD("<input name='*'                      desc='Inputs may vary for various operations.' />");
            builder.qD("<output name='id'                    desc='Id of the returned entity.' />");
            builder.qD("<output name='*'                     desc='Entities may be returned with many values.' />");
            builder.qD("</rsb:info>");
            string description = builder.ToString();
            return description;
        }
        /// <summary>
        /// Converts callback settings into a row through EntityAdapter.c and appends it, preserving
        /// arrival order.
        /// </summary>
        public void AddResult(ClientSettings settings) {
            DataRow row = ((EntityAdapter)(object)settings).c();
            results.Add(row);
        }
        /// <summary>
        /// Written by AddResult and read by Execute after dispatch.
        /// </summary>
        private ObjectList results = new ObjectList();
        public DisassociateRequest() {
        }
    }
}
