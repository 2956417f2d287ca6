/*
 * Builds an associate request as numbered keyed parameters on the inherited o, hands it to Bul.Wt,
 * and then replays entries gathered through QG onto the request. Qh calls s, chooses a factory
 * from clz through Bnn.M and passes it to q, and requires the related-entity id and logical-name
 * inputs to pair up. Depending on e, it fills either a CRM 2011 layout that lists every related
 * entity in a raw XML collection or a CRM 4.0 layout that accepts exactly one. NV returns the
 * operation's descriptive info block.
 */
using AxZecdwB5SBUU7xITKJ.TmRYfNUfaSw7Z2gXjqD;
using ralriRen;
using System;
using EvdeFen.ODBC.DynamicsCRM.Remoting;
namespace ralriRen
{
    internal class BnA : BnH, wT, An
    {
        public void Qh(BuM request)
        {
            this.s(request);
            // The factory is null for any version Bnn.M does not list; its parameterless VI
            // becomes Wt's first argument.
            Bnn factory = Bnn.M(this.clz);
            this.q(factory);
            // Ids and logical names are read as pairs by index, so unequal counts throw, as does a
            // count of 0; for example, three ids with two names is rejected.
            if (request.bN("relatedentityid") != request.bN("relatedentitylogicalname") || request.bN("relatedentityid") == 0)
            {
                throw Bni.i("AssociateRequestException", "The number of inputs for RelatedEntityId and RelatedEntityLogicalName must match and must be greater than 0.");
            }
            // When e is false, the 2011 layout is used. Each of its three parameters is a
            // ParamName#n, ParamType#n and ParamValue#n triple keyed by the same n.
            if (!this.e)
            {
                this.o.NV("requestname", "AssociateRequest");
                this.o.NV("crmsdk", "CRM 2011");
                string targetId = request.bQ("targetid");
                // The index range 1 to Length-1 covers only the characters inside the braces, so
                // "{ab}" yields positions 1 and 2; an id without braces passes unchanged.
                if (targetId.StartsWith("{") && targetId.EndsWith("}"))
                {
                    targetId = BEM.M(targetId, 1, targetId.Length - 1);
                }
                this.o.NV("ParamName#1", "Target");
                this.o.NV("ParamType#1", "Lookup");
                this.o.NV("ParamValue#1", targetId);
                // The Lookup target alone gets ParamLogicalName#1, and its logical name is not
                // lowercased.
                this.o.NV("ParamLogicalName#1", request.bQ("targetlogicalname"));
                this.o.NV("ParamName#2", "Relationship");
                this.o.NV("ParamType#2", "Relationship");
                this.o.NV("ParamValue#2", request.bQ("relationshipname"));
                // The namespace prefixes are declared once on this opening element, so the
                // reference elements appended in the loop rely on them.
                string xml = "            <c:value i:type=\"b:EntityReferenceCollection\" xmlns:i=\"http://www.w3.org/2001/XMLSchema-instance\" xmlns:b=\"http://schemas.microsoft.com/xrm/2011/Contracts\" xmlns:c=\"http://schemas.datacontract.org/2004/07/System.Collections.Generic\">\r\n";
                // Appends one EntityReference per input pair, in input order, with Name set to
                // nil. Two pairs give two elements, for i = 0 and i = 1.
                for (int i = 0; i < request.bN("relatedentityid"); i++)
                {
                    string relatedId = request.mr("relatedentityid", i);
                    if (relatedId.StartsWith("{") && relatedId.EndsWith("}"))
                    {
                        relatedId = BEM.M(relatedId, 1, relatedId.Length - 1);
                    }
                    string logicalName = request.mr("relatedentitylogicalname", i);
                    // Only the related logical names are lowercased; ids keep their case.
                    logicalName = logicalName.ToLower();
                    xml = xml + "              <b:EntityReference>\r\n                <b:Id>" + BYn.kt(relatedId) + "</b:Id>\r\n                <b:LogicalName>" + BYn.kt(logicalName) + "</b:LogicalName>\r\n                <b:Name i:nil=\"true\"/>\r\n              </b:EntityReference>\r\n";
                }
                xml += "            </c:value>\r\n";
                this.o.NV("ParamName#3", "RelatedEntities");
                this.o.NV("ParamType#3", "Rawxml");
                this.o.NV("ParamValue#3", xml);
                // ExecuteResult is the EntityPath for this layout, and Response is used for the
                // 4.0 layout.
                this.o.NV("EntityPath", "/Envelope/Body/ExecuteResponse/ExecuteResult");
            }
            else
            {
                // Moniker2 can name only one entity, so any count above 1 throws; after the
                // earlier check, exactly one pair remains.
                if (request.bN("relatedentityid") > 1)
                {
                    throw Bni.i("AssociateRequestException", "Only one entity may be related at a time in the CRM 4.0 SDK.");
                }
                this.o.NV("requestname", "AssociateEntitiesRequest");
                this.o.NV("crmsdk", "CRM 4.0");
                string targetId = request.bQ("targetid");
                if (targetId.StartsWith("{") && targetId.EndsWith("}"))
                {
                    targetId = BEM.M(targetId, 1, targetId.Length - 1);
                }
                this.o.NV("ParamName#1", "Moniker1");
                this.o.NV("ParamType#1", "Rawxml");
                // The target becomes Id and Name elements in the CoreTypes namespace and is passed
                // as Rawxml, with both values going through BYn.kt.
                string xml = "\r\n          <Id xmlns=\"http://schemas.microsoft.com/crm/2006/CoreTypes\">" + BYn.kt(targetId) + "</Id>\r\n          <Name xmlns=\"http://schemas.microsoft.com/crm/2006/CoreTypes\">" + BYn.kt(request.bQ("targetlogicalname")) + "</Name>\r\n";
                this.o.NV("ParamValue#1", xml);
                // Because exactly one input exists, the id is read through bQ without an index,
                // while the logical name is read at index 0 through mr.
                string relatedId = request.bQ("relatedentityid");
                if (relatedId.StartsWith("{") && relatedId.EndsWith("}"))
                {
                    relatedId = BEM.M(relatedId, 1, relatedId.Length - 1);
                }
                this.o.NV("ParamName#2", "Moniker2");
                this.o.NV("ParamType#2", "Rawxml");
                xml = "\r\n          <Id xmlns=\"http://schemas.microsoft.com/crm/2006/CoreTypes\">" + BYn.kt(relatedId) + "</Id>\r\n          <Name xmlns=\"http://schemas.microsoft.com/crm/2006/CoreTypes\">" + BYn.kt(request.mr("relatedentitylogicalname", 0)) + "</Name>\r\n";
                this.o.NV("ParamValue#2", xml);
                this.o.NV("ParamName#3", "RelationshipName");
                this.o.NV("ParamType#3", "Relationship");
                this.o.NV("ParamValue#3", request.bQ("relationshipname"));
                this.o.NV("EntityPath", "/Envelope/Body/ExecuteResponse/Response");
            }
            ((Bul)request).Wt(factory.VI(), this.o, this);
            // Runs only after Wt, over everything QG has stored. Since Qh never clears the list,
            // the entries persist across calls on this instance.
            for (int i = 0; i < this.associations.g(); i++)
            {
                BQg association = (BQg)this.associations.n(i);
                // Each stored entry gets its own row from request.YO().U(), receives the entry's
                // i() through P, and is followed by a YG call.
                BTP row = ((BTP)request.YO()).U();
                row.P(association.i());
                request.YG();
            }
        }
        /// <summary>
        /// The '#' on the related-entity inputs in this info block corresponds to the counted,
        /// indexed inputs that Qh reads through bN and mr.
        /// </summary>
        public string NV()
        {
            BEA builder = new BEA();
            builder.tD("<rsb:info                     desc='Executes an associate request.'>");
            builder.tD("<input name='relationshipname'       desc='Name of the relationship to be used for the association.'   required='true' />");
            builder.tD("<input name='targetid'               desc='Id of the target to add associations to.'                   required='true'/>");
            builder.tD("<input name='targetlogicalname'      desc='The logical name of the target to add associations to.'     required='true' />");
            builder.tD("<input name='relatedentityid#'              desc='Id of an entity to relate to the target.'            required='true' />");
            builder.tD("<input name='relatedentitylogicalname#'     desc='Logical name of the entity to relate to the target.' required='true' />");
            builder.tD("<input name='*'               desc='Inputs may vary for various operations.' />");
            builder.tD("<output name='id'             desc='Id of the returned entity.' />");
            builder.tD("<output name='*'              desc='Entities may be returned with many values.' />");
            builder.tD("</rsb:info>");
            return builder.ToString();
        }
        public void QG(BTA item)
        {
            // A non-BTP item makes the cast throw InvalidCastException, and the result of U is
            // kept for replay at the end of Qh.
            BQg entry = ((BTP)item).U();
            this.associations.Add(entry);
        }
        /// <summary>
        /// Appended to only by QG and read back by index in insertion order.
        /// </summary>
        private BVw associations = new BVw();
    }
}
