/*
 * Lists the tables of every gateway service the connection resolves. For each service it loads
 * that service's metadata with annotations requested. It first copies any insert, update and
 * delete restrictions from the entity containers onto the entity types. Then it writes one row per
 * entity type. A type is reported as TABLE when at least one of creatable, updatable or deletable
 * holds, and as VIEW when none does. Some metadata errors for a single service are tolerated;
 * others propagate.
 */
using System;
using System.Xml.Serialization;
using System.Xml.XPath;

namespace App.ConnectionMetadata
{
    class ListTables : xdv, ISapCommand
    {
        /// <summary>
        /// Holds the name of the current service entry; each row written by DoListTables uses it as
        /// BaseSchemaName.
        /// </summary>
        private string serviceName;

        public void Execute(RequestContext __cmd)
        {
            base.CD(__cmd);

            SapConnectionHelper.PrepareConnection(__cmd, djq, dji);

            // Set once before the loop, so every per-service metadata request carries it.
            dji.nY("getannotations", "true");

            ColumnInfo2[] gwServices;

            try
            {
                // Any failure leaves an empty list, so no tables are written.
                gwServices = djq.EE(djq.UZ());
            }
            catch (System.Exception)
            {
                gwServices = new ColumnInfo2[] { };
            }

            foreach (ColumnInfo2 gwService in gwServices)
            {
                this.serviceName = gwService.v();

                // With a single service, the request uses the configured "service" value, while
                // BaseSchemaName still uses the entry's name.
                String realService = gwServices.Length > 1 ? serviceName : this.djq.EU("service");

                DoListTables(__cmd, realService);
            }
        }

        void DoListTables(RequestContext cmd, String service)
        {

            dji.nY("url", djq.EU("url"));
            dji.nY("service", service);


            SapConnectionHelper.ResolveServiceUrl(djq, dji);

            // The resolved service URL; each row's TableHref is this value with the table name
            // appended.
            this.j = dji.DU("url");


            xMQ metadata = new xMQ();
            metadata.k(false);

            try
            {
                cmd.nM(metadata, dji);
            }
            catch (MetadataException ex)
            {
                String msg = TextUtil.Qr(ex);
                // Rethrows unless TextUtil.N matches "no service found" and does not match
                // "unauthorized"; only that case is swallowed, and the method goes on with
                // whatever metadata.y() returns.
                if (!(TextUtil.N(msg, "no service found", true) && !TextUtil.N(msg, "unauthorized", true)))
                    throw;

            }

            EntityResult schemaRoot = metadata.y();

            // A null root means this service contributes no rows.
            if (schemaRoot != null)
            {
                // The concatenation turns a null version into "" instead of failing.
                String odataVersion = "" + schemaRoot.b;

                // Must run before the loop, because it stores the creatable, updatable and
                // deletable entries read below.
                ODataEntitiesRelations(schemaRoot.i);

                foreach (EntityItem schema in schemaRoot.i)
                {

                    foreach (EntityDescriptor entityType in schema.dqe)
                    {
                        String tableName = entityType.d;

                        bool creatable = TextUtil.sy(entityType.T.bb("creatable"), true);
                        bool updatable = TextUtil.sy(entityType.T.bb("updatable"), true);
                        bool deletable = TextUtil.sy(entityType.T.bb("deletable"), true);

                        // TABLE when any flag is true; VIEW only when all three are false.
                        // Example: creatable false, updatable false, deletable true gives TABLE.
                        String tableType = (creatable || updatable || deletable) ? "TABLE" : "VIEW";
                        cmd.ni("TableName", tableName);
                        cmd.ni("TableType", tableType);
                        cmd.ni("IsUpdateable", TextUtil.Wr(updatable));

                        cmd.ni("BaseSchemaName", serviceName);
                        cmd.ni("BaseCatalogName", djq.UZ());

                        cmd.ni("other:TableRealName", tableName);
                        cmd.ni("other:TableHref", this.j + tableName);
                        // k selects between Singleton and EntitySet.
                        cmd.ni("other:TableKind", entityType.k ? "Singleton" : "EntitySet");

                        djh.ni("other:odataversion", odataVersion);
                        cmd.ni("other:isCreatable", TextUtil.Wr(creatable));
                        cmd.ni("other:isDeletable", TextUtil.Wr(deletable));

                        cmd.CA();
                    }
                }
            }


        }

        /// <summary>
        /// For each schema that has navigation links, builds the name map once. It then resolves
        /// each link to its entity type through FindColumn. Links that resolve to null are skipped,
        /// so those types keep their existing flags.
        /// </summary>
        void ODataEntitiesRelations(EntityCollection<EntityItem> schemas)
        {

            foreach (EntityItem schema in schemas)
            {
                if (schema.H != null)
                {


                    LookupTable<String, String> navigationProperties = ODataHelpers.BuildColumnMap(schema);


                    foreach (NavigationLink entityContainer in schema.H)
                    {
                        EntityDescriptor entityType = ODataHelpers.FindColumn(schema, entityContainer.X, navigationProperties);

                        if (entityType != null)
                        {
                            ODataEntityRelation(entityType, entityContainer);

                        }

                    }
                }
            }
        }

        /// <summary>
        /// Checks each property of the link against InsertRestrictions, UpdateRestrictions and
        /// DeleteRestrictions, in that order, and stores the result under the matching creatable,
        /// updatable or deletable key. Each property sets at most one key. If two properties carry
        /// the same restriction, the later one wins.
        /// </summary>
        void ODataEntityRelation(EntityDescriptor entityType, NavigationLink entityContainer)
        {

            if (entityContainer != null)
            {

                foreach (EntityProperty entitySet in entityContainer.p)
                {
                    if (TextUtil.t(entitySet.J, "InsertRestrictions", false))
                    {
                        bool creatable = ODataIsEnableOperation(entitySet, "insertable");
                        entityType.T.Q("creatable", TextUtil.Wr(creatable));
                    }
                    else if (TextUtil.t(entitySet.J, "UpdateRestrictions", false))
                    {
                        bool updatable = ODataIsEnableOperation(entitySet, "updatable");
                        entityType.T.Q("updatable", TextUtil.Wr(updatable));
                    }
                    else if (TextUtil.t(entitySet.J, "DeleteRestrictions", false))
                    {
                        bool deletable = ODataIsEnableOperation(entitySet, "deletable");
                        entityType.T.Q("deletable", TextUtil.Wr(deletable));
                    }
                }
            }
        }

        /// <summary>
        /// The first attribute whose name matches op, per TextUtil.sU, decides the result. When
        /// none matches, the method returns true, so a missing restriction leaves the operation
        /// enabled.
        /// </summary>
        bool ODataIsEnableOperation(EntityProperty entitySet, String op)
        {

            foreach (xNw atts in entitySet.dny)
            {
                foreach (xNQ att in atts.v)
                {
                    if (TextUtil.sU(att.i, op))
                    {
                        return TextUtil.sy(att.O, true);
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// Always returns an empty string.
        /// </summary>
        public string AU()
        {
            string msg = "";

            return msg;
        }
    }
}
