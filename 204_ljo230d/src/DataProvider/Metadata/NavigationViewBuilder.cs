/*
 * Writes VIEW table rows for the navigation paths between the service's entities. LoadViews runs
 * only when the context is online and the source supports one-to-many navigation. It queries
 * EntityDefinitions with all three relationship kinds expanded. As the handler reports
 * relationships through VisitRelationship, one-to-many and many-to-one ones become views at once,
 * while many-to-many ones are stored. After the request, each stored many-to-many relationship
 * yields up to two views, one per side, and seenViews prevents duplicates.
 */
using System;

namespace DataProvider.Metadata {
    internal class NavigationViewBuilder : ITableSink
    {
        private IMetadataSource source;
        private ExecutionContext context;
        private string serviceRoot;
        private string schemaName;
        /// <summary>
        /// odataVersion and catalogName are fixed in the constructor; serviceRoot and schemaName
        /// are filled later by BuildViewQuery.
        /// </summary>
        private readonly string odataVersion;
        private readonly string catalogName;
        private ITableWriter tableWriter;

        private FacetList<string> seenViews = new FacetList<string>();
        /// <summary>
        /// Handed to the handler as its entity-set index and looked up by entity name after the
        /// run. If a lookup returns null, WriteView skips the view.
        /// </summary>
        private ColumnMap<string,string> entitySets = new ColumnMap<string,string>();
        /// <summary>
        /// Collected by VisitRelationship and processed only after Run returns.
        /// </summary>
        private FacetList<RelationshipDefinition> manyToManyRelationships = new FacetList<RelationshipDefinition>();

        private CharBuffer charBuffer = new CharBuffer();
        private TextBuilder nameBuilder = new TextBuilder();

        public NavigationViewBuilder(IMetadataSource source){
            this.source = source;
            context = this.source.GetContext();
            odataVersion = this.source.GetOdataVersion();
            catalogName = this.source.GetCatalogName();
            tableWriter = this.source.GetTableWriter();
        }

        public void LoadViews() {
            if (ConnectionHelper.IsOnline(context)) {
                if (source.SupportsOneToManyNavigation()) {
                    MetadataJsonHandler handler = new MetadataJsonHandler(context, null);

                    handler.StartReading("/json/value");
                    handler.SetSink(this);
                    handler.SetColumnNameMap(BuildColumnMapping());
                    handler.SetEntitySetIndex(entitySets);

                    // BuildViewQuery is evaluated as an argument here, which is where serviceRoot
                    // and schemaName get their values before any view is written.
                    HttpRequest request = MetadataHelpers.CreateTableInfo((global::ConnectionSettings)context.GetObject("connection"), source.GetRequestOptions(), "application/json", BuildViewQuery());
                    JsonRequestRunner runner = new JsonRequestRunner(request, (JsonHandlerBase)handler);

                    runner.Run();

                    foreach (RelationshipDefinition relationship in this.manyToManyRelationships) {
                        string entity1 = relationship.GetValue("entity1logicalname");
                        string entity2 = relationship.GetValue("entity2logicalname");

                        this.nameBuilder.SetLength(0);
                        // A view name is the entity name, an underscore and that side's navigation
                        // property, so "account" and "contact_customer_accounts" give
                        // "account_contact_customer_accounts".
                        string view1 = ToText(this.nameBuilder.Append(entity1).Append("_").Append(relationship.GetValue("entity1navigationpropertyname")));

                        this.nameBuilder.SetLength(0);
                        string view2 = ToText(this.nameBuilder.Append(entity2).Append("_").Append(relationship.GetValue("entity2navigationpropertyname")));

                        if (!seenViews.Contains(view1)) {
                            // A null path segment makes WriteView use the navigation property
                            // itself in the href.
                            WriteView(view1, relationship.GetValue("entity1navigationpropertyname"), null, entitySets.Get(entity1));
                            seenViews.Add(view1);
                        }
                        if (!seenViews.Contains(view2)) {
                            WriteView(view2, relationship.GetValue("entity2navigationpropertyname"), null, entitySets.Get(entity2));
                            seenViews.Add(view2);
                        } 
                    }
                }
            }
        }

        /// <summary>
        /// Besides building the URL, this stores the service root and schema name, so an override
        /// must set them too or they stay null in every view row.
        /// </summary>
        public virtual string BuildViewQuery(){
            serviceRoot = source.GetServiceRoot();
            schemaName = source.GetSchemaName();

            TextBuilder url = new TextBuilder();
            url.Append(this.serviceRoot).Append("EntityDefinitions?$select=EntitySetName,SchemaName");
            url.Append("&$expand=OneToManyRelationships($select=ReferencedEntity,ReferencingEntity,SchemaName,ReferencingEntityNavigationPropertyName)");
            url.Append(",ManyToOneRelationships($select=ReferencedEntity,ReferencingEntity,SchemaName,ReferencingEntityNavigationPropertyName)");
            url.Append(",ManyToManyRelationships($select=Entity1LogicalName,Entity2LogicalName,Entity1NavigationPropertyName,Entity2NavigationPropertyName)");

            url.Append("&$filter=").Append(StringUtil.UrlEncode("IsPrivate eq false"));

            string type = url.ToString();
            return type;
        }

        /// <summary>
        /// Maps paths for all three relationship kinds. One-to-many and many-to-one paths share the
        /// same target names, so both arrive in the same shape.
        /// </summary>
        public virtual ColumnMap<string,string> BuildColumnMapping() {
            ColumnMap<string,string> mappings = new ColumnMap<string,string>();

            mappings.Put("/json/value/EntitySetName", "EntitySetName");
            mappings.Put("/json/value/SchemaName", "SchemaName");

            // one to many relationships
            mappings.Put("/json/value/OneToManyRelationships/ReferencedEntity","referencedEntity");
            mappings.Put("/json/value/OneToManyRelationships/ReferencingEntity","referencingEntity");
            mappings.Put("/json/value/OneToManyRelationships/SchemaName","NavigationPropertyName");
            mappings.Put("/json/value/OneToManyRelationships/ReferencingEntityNavigationPropertyName","ReferencedNavigationProperty");

            // many to one relationships
            mappings.Put("/json/value/ManyToOneRelationships/ReferencedEntity", "referencedEntity");
            mappings.Put("/json/value/ManyToOneRelationships/ReferencingEntity","referencingEntity");
            mappings.Put("/json/value/ManyToOneRelationships/SchemaName","NavigationPropertyName");
            mappings.Put("/json/value/ManyToOneRelationships/ReferencingEntityNavigationPropertyName","ReferencedNavigationProperty");

            // many to many relationships
            mappings.Put("/json/value/ManyToManyRelationships/Entity1LogicalName", "entity1logicalName");
            mappings.Put("/json/value/ManyToManyRelationships/Entity2LogicalName","entity2logicalName");
            mappings.Put("/json/value/ManyToManyRelationships/Entity1NavigationPropertyName","Entity1NavigationPropertyName");
            mappings.Put("/json/value/ManyToManyRelationships/Entity2NavigationPropertyName","Entity2NavigationPropertyName");

            ColumnMap<string,string> result = mappings;
            return result;
        }

        /// <summary>
        /// The view name is the parent name, an underscore and the navigation property, so
        /// "account" and "contacts" give "account_contacts". When a referenced property is present,
        /// it becomes the href path segment.
        /// </summary>
        private void AddNavigationView(string navigationProperty, string parentName, string parentEntitySet, string referencedProperty) {
            string viewName = parentName + "_" + navigationProperty;
            WriteView(viewName, navigationProperty, referencedProperty, parentEntitySet);
        }

        private void WriteView(string viewName, string realName, string pathSegment, string entitySet) {
            // Views without a known entity set, or excluded by the source, are not written.
            if (entitySet == null || source.IsExcluded(entitySet, viewName))
            { return; }

            context.BeginRow().SetColumns("*");
            context.Set("TableName", viewName);
            context.Set("BaseSchemaName", schemaName);
            context.Set("BaseCatalogName", catalogName);
            context.Set("TableType", "VIEW");
            context.Set("IsUpdateable", "false");
            // For example, root R, entity set "accounts" and real name "contacts" with no segment
            // give R + "accounts/contacts".
            string href = serviceRoot + entitySet + "/" + (pathSegment == null ? realName : pathSegment);
            context.Set("other:TableHref", href);
            context.Set("other:TableRealName", realName);
            context.Set("other:TableKind", "navigation_set");
            context.Set("other:ParentIsSingle", "false");
            context.Set("other:executeAsSP", "false");
            context.Set("other:odataversion", odataVersion);

            if(tableWriter != null)
            {
                tableWriter.WriteTable(context, null);
            }

            context.EndRow();
        }

        public void VisitAttribute(AttributeDefinition attribute) {
        }

        public void VisitRelationship(RelationshipDefinition relationship) {
            if (relationship != null) {
                if (relationship.kind == MetadataHelpers.RelationshipKind.OneToMany) {
                    AddNavigationView(relationship.GetValue("navigationpropertyname"), relationship.GetValue(""), relationship.GetValue("parententityname"), relationship.GetValue("referencednavigationproperty"));
                } else if (relationship.kind == MetadataHelpers.RelationshipKind.ManyToOne) {
                    AddNavigationView(relationship.GetValue("navigationpropertyname"), relationship.GetValue(""), relationship.GetValue("parententityname"), relationship.GetValue("referencednavigationproperty"));
                } else if (relationship.kind == MetadataHelpers.RelationshipKind.ManyToMany) {
                    manyToManyRelationships.Add(relationship);
                }
            }
        }

        public void VisitEntity(EntityDefinition entity) {
        }

        private string ToText(TextBuilder builder) {
            string type = charBuffer.GetText(builder);
            return type;
        }
    }
}
