/*
 * Builds column metadata rows for the non-private entities returned by an OData EntityDefinitions
 * query. WriteMetadata composes the query URL and has MetadataJsonHandler parse the JSON into an
 * EntityMap, with this object as the handler's sink. It then walks each table's attributes and
 * relationships. WriteAttributeColumn turns each attribute into a column row and adds Etag,
 * display, lookup-name and delta columns depending on the source's options. One-to-many and
 * many-to-many relationships become either navigation columns or attribute columns copied into
 * named views. The shared builders, the last table name and the Etag and delta flags persist
 * between calls, so those extra columns appear once per run of consecutive calls with the same
 * table name.
 */
using System;
using System.Data.Common;

namespace DataProvider.Metadata {
    internal class EntityMetadataWriter : ITableSink {
        /// <summary>
        /// Copied into the SchemaName of every row this class writes.
        /// </summary>
        private readonly string schemaName;
        /// <summary>
        /// These option flags are read once from the source in the constructor and decide which URL
        /// parts, mappings and extra columns are produced.
        /// </summary>
        private bool useDisplayNames;
        private bool includeDisplayColumns;
        private bool includeLookupLogicalNames;
        private bool supportsDeltas;
        private bool oneToManyNavigation;
        private bool implicitNavigationColumns;
        private bool basicNavigation;
        private bool supportsJoins;

        private IMetadataSource source;
        private ITableWriter tableWriter;
        private ExecutionContext context;

        /// <summary>
        /// Both flags are reset whenever WriteAttributeColumn sees a table name different from
        /// lastTableName.
        /// </summary>
        private bool etagAdded = false;
        private bool deltaColumnsAdded = false;
        private string lastTableName = null;

        /// <summary>
        /// Shared scratch buffers. Each use starts with SetLength(0), and results are turned into
        /// strings through ToText before a builder is reused.
        /// </summary>
        private CharBuffer charBuffer = new CharBuffer();
        private TextBuilder nameBuilder = new TextBuilder();
        private TextBuilder columnBuilder = new TextBuilder();

        /// <summary>
        /// Reads the context, schema name, table writer and all eight option flags from the source
        /// once; later changes in the source are not seen by this instance.
        /// </summary>
        public EntityMetadataWriter(IMetadataSource source) {
            this.source = source;
            this.context = this.source.GetContext();
            this.schemaName = this.source.GetSchemaName();
            this.supportsJoins = this.source.SupportsJoins();
            this.tableWriter = this.source.GetTableWriter();
            this.useDisplayNames = this.source.UseDisplayNames();
            this.supportsDeltas = this.source.SupportsDeltas();
            this.includeDisplayColumns = this.source.IncludeDisplayColumns();
            this.implicitNavigationColumns = this.source.ImplicitNavigationColumns();
            this.includeLookupLogicalNames = this.source.IncludeLookupLogicalNames();
            this.oneToManyNavigation = this.source.SupportsOneToManyNavigation();
            this.basicNavigation = this.source.SupportsBasicNavigation();
        }

        public void WriteMetadata() {
            EntityMap entities = new EntityMap();
            // The handler stores parsed tables in entities and also reports to this object through
            // the sink set below, so VisitAttribute can write columns during the parse.
            MetadataJsonHandler handler = new MetadataJsonHandler(this.context, entities);

            handler.StartReading("/json/value");
            handler.SetSink(this);
            // Streamed mode is requested only when basicNavigation, implicitNavigationColumns and
            // oneToManyNavigation are all false. These are also the cases in which BuildQueryUrl
            // expands no relationships.
            handler.SetStreamed(!basicNavigation && !implicitNavigationColumns && !oneToManyNavigation);
            handler.SetColumnNameMap(this.GetColumnMappings());

            // The connection object is cast to the global ConnectionSettings type, not the class
            // of the same name in this namespace.
            HttpRequest request = MetadataHelpers.CreateTableInfo(
                    (global::ConnectionSettings)this.context.GetObject("connection"),
                    this.source.GetRequestOptions(),
                    "application/json",
                    this.BuildQueryUrl());

            JsonRequestRunner runner = new JsonRequestRunner(request, handler);

            // After Run returns, the loop below works only from whatever tables the handler stored
            // in entities.
            runner.Run();

            if (entities.Tables.Count() > 0) {
                HeaderEnumerator keys = entities.Tables.GetKeys();
                // These builders and sets are created once and shared across all tables, so a
                // many-to-many view or navigation column already written is skipped if it comes up
                // again under a later table.
                TextBuilder viewName = new TextBuilder();
                FacetList<string> seenViews = new FacetList<string>();
                FacetList<string> seenNavigations = new FacetList<string>();
                while (keys.HasNext()) {
                    string key = (string)keys.Next();
                    EntityDefinition entity = entities.Tables.Get(key);

                    foreach (AttributeDefinition attribute in entity.Attributes) {
                        // Attributes are written under the entity's own name with no prefix;
                        // passing false for prependTableName also allows the Etag column to be
                        // added.
                        WriteAttributeColumn(attribute, EntityDefinition.TableKind, entity.Name, false, null);
                    }

                    foreach (RelationshipDefinition relationship in entity.Relationships) {
                        // Relationship kinds other than one-to-many and many-to-many are ignored
                        // here.
                        if (relationship.kind == MetadataHelpers.RelationshipKind.OneToMany) {
                            // Either lookup may find no table; AddOneToManyColumns then writes
                            // nothing for this relationship.
                            EntityDefinition referencing = entities.Tables.Get(relationship.GetValue("referencingEntity"));
                            EntityDefinition referenced = entities.Tables.Get(relationship.GetValue("referencedEntity"));
                            AddOneToManyColumns(referencing, referenced, relationship, viewName);
                        } else {
                            if (relationship.kind == MetadataHelpers.RelationshipKind.ManyToMany) {
                                AddManyToManyColumns(entities, seenViews, seenNavigations, relationship);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Writes the columns for one one-to-many relationship, and nothing when either side is
        /// missing or both sides are the same entity. With basicNavigation a NAVIGATIONKEY column
        /// is added to the referencing table. Then, if implicitNavigationColumns is on, navigation
        /// columns are added to both sides. Otherwise the attributes of both entities are copied
        /// into a view named after the referenced entity and the navigation property.
        /// </summary>
        private void AddOneToManyColumns(EntityDefinition referencing, EntityDefinition referenced, RelationshipDefinition relationship, TextBuilder viewName) {
            string keyColumn;
            string navigationProperty;
            string collectionName;

            if (referencing == null || referenced == null || referenced == referencing) { 
            } else {
                if (basicNavigation && (relationship.kind == MetadataHelpers.RelationshipKind.OneToMany)) {
                    columnBuilder.SetLength(0);

                    // The key column is named referencingattribute_referencedattribute, for
                    // example "parentid" and "accountid" give "parentid_accountid". Its References
                    // value below is referencedEntity.referencedattribute, such as
                    // "account.accountid".
                    columnBuilder.Append(relationship.GetValue("referencingattribute")).Append("_").Append(relationship.GetValue("referencedattribute"));
                    keyColumn = ToText(columnBuilder);

                    columnBuilder.SetLength(0);

                    columnBuilder.Append(relationship.GetValue("referencedEntity")).Append(".").Append(relationship.GetValue("referencedattribute"));

                    WriteNavigationColumn(referencing.Name, keyColumn, relationship.GetValue("referencedattribute"), referenced.Name, referenced.EntitySetName, "false", ToText(columnBuilder), "NAVIGATIONKEY", relationship.GetValue("singlevaluednavigationproperty"));
                }
                if (implicitNavigationColumns) {
                    columnBuilder.SetLength(0);

                    if (relationship.kind == MetadataHelpers.RelationshipKind.OneToMany) {
                        navigationProperty = relationship.GetValue("singlevaluednavigationproperty");

                        columnBuilder.Append(navigationProperty);
                        // If the referencing entity already has an attribute named like the
                        // navigation property, the referenced entity's name is appended to keep
                        // the column distinct, so "parentid" becomes "parentid_account".
                        if (referencing.HasAttribute(navigationProperty)) {
                            columnBuilder.Append("_").Append(relationship.GetValue("referencedEntity"));
                        }

                        AddNavigationColumn(referencing.Name, columnBuilder.ToString(), navigationProperty, referenced.Name, referenced.EntitySetName, "false");

                        navigationProperty = relationship.GetValue("collectionvaluednavigationproperty");
                        // The reverse side is a collection: the referenced table gets a column
                        // named after the collection-valued navigation property, pointing back to
                        // the referencing table.
                        AddNavigationColumn(referenced.Name, navigationProperty, navigationProperty, referencing.Name, referencing.EntitySetName, "true");
                    }
                } else {
                    viewName.SetLength(0);
                    // The view name is the referenced entity's name in lower case, an underscore
                    // and the navigationpropertyname value, so "Account" and "contact_customer"
                    // give "account_contact_customer".
                    viewName.Append(referenced.Name.ToLower()).Append("_");
                    viewName.Append(relationship.GetValue("navigationpropertyname"));
                    collectionName = ToText(viewName);

                    foreach (AttributeDefinition attribute in referencing.Attributes) {
                        // Referencing attributes go in unprefixed and referenced attributes are
                        // prefixed with the referenced entity's name, so both entities share one
                        // view. Passing true for prependTableName also keeps the Etag column out
                        // of views.
                        WriteAttributeColumn(attribute, EntityDefinition.TableKind, collectionName, true, null);
                    }
                    foreach (AttributeDefinition attribute in referenced.Attributes) {
                        WriteAttributeColumn(attribute, EntityDefinition.TableKind, collectionName, true, referenced.Name);
                    }
                }
            }
        }

        /// <summary>
        /// Handles one many-to-many relationship in one of two ways. With
        /// implicitNavigationColumns, each side gets a collection navigation column to the other,
        /// tracked in seenNavigations so it is written once. Otherwise two views are named and
        /// filled with the attributes of both entities, and seenViews keeps each view from being
        /// filled twice.
        /// </summary>
        private void AddManyToManyColumns(EntityMap entities, FacetList<string> seenViews, FacetList<string> seenNavigations, RelationshipDefinition relationship) {
            EntityDefinition entity1;
            EntityDefinition entity2;
            string navigation1;
            string navigation2;
            string entity1Name;
            string entity2Name;
            string view1;
            string view2;
            bool view1Seen;
            bool view2Seen;

            if (implicitNavigationColumns) {
                entity1 = entities.Tables.Get(relationship.GetValue("entity1logicalname"));
                entity2 = entities.Tables.Get(relationship.GetValue("entity2logicalname"));

                navigation1 = relationship.GetValue("entity1navigationpropertyname");
                navigation2 = relationship.GetValue("entity2navigationpropertyname");

                // A missing entity or navigation property on either side skips the relationship
                // entirely.
                if (entity1 != null && entity2 != null && navigation1 != null && navigation2 != null) {
                    // The key is the table name and property joined with no separator and
                    // lower-cased, so "Account" and "contacts" give "accountcontacts".
                    if (!seenNavigations.Contains((entity1.Name + navigation1).ToLower())) {
                        AddNavigationColumn(entity1.Name, navigation1, navigation1, entity2.Name, entity2.EntitySetName, "true");
                        seenNavigations.Add((entity1.Name + navigation1).ToLower());
                    }
                    if (!seenNavigations.Contains((entity2.Name + navigation2).ToLower())) {
                        AddNavigationColumn(entity2.Name, navigation2, navigation2, entity1.Name, entity1.EntitySetName, "true");
                        seenNavigations.Add((entity2.Name + navigation2).ToLower());
                    }
                }
            } else {
                entity1Name = relationship.GetValue("entity1logicalname");
                entity2Name = relationship.GetValue("entity2logicalname");

                nameBuilder.SetLength(0);
                view1 = null;
                if (relationship.GetValue("entity1navigationpropertyname") != null) {
                    view1 = ToText(nameBuilder.Append(entity1Name).Append("_").Append(relationship.GetValue("entity1navigationpropertyname")));
                }

                nameBuilder.SetLength(0);
                view2 = null;
                if (relationship.GetValue("entity2navigationpropertyname") != null) {
                    view2 = ToText(nameBuilder.Append(entity1Name).Append("_").Append(relationship.GetValue("entity2navigationpropertyname")));
                }

                entity1 = entities.Tables.Get(entity1Name);
                entity2 = entities.Tables.Get(entity2Name);
                // A view with no name counts as seen, so only named views not written before
                // receive columns.
                view1Seen = view1 == null || seenViews.Contains(view1);
                view2Seen = view2 == null || seenViews.Contains(view2);

                if (entity1 != null && entity2 != null && (!view1Seen || !view2Seen)) {
                    // Each attribute of entity1 goes into view2 unprefixed and into view1 prefixed
                    // with entity1's name. The entity2 loop mirrors this, so each view holds both
                    // entities' columns with one side prefixed.
                    foreach (AttributeDefinition attribute in entity1.Attributes) {
                        if (!view2Seen) {
                            WriteAttributeColumn(attribute, EntityDefinition.TableKind, view2, true, null);
                        }
                        if (!view1Seen) {
                            WriteAttributeColumn(attribute, EntityDefinition.TableKind, view1, true, entity1.Name);
                        }
                    }

                    foreach (AttributeDefinition attribute in entity2.Attributes) {
                        if (!view1Seen) {
                            WriteAttributeColumn(attribute, EntityDefinition.TableKind, view1, true, null);
                        }
                        if (!view2Seen) {
                            WriteAttributeColumn(attribute, EntityDefinition.TableKind, view2, true, entity2.Name);
                        }
                    }

                    // Views are recorded only after both loops, so both entities' attributes are
                    // in a view before it counts as seen.
                    if (!view1Seen) {
                        seenViews.Add(view1);
                    }
                    if (!view2Seen) {
                        seenViews.Add(view2);
                    }
                }
            }
        }

        /// <summary>
        /// Builds the EntityDefinitions query. It selects the entity set name, schema name and
        /// primary id, and expands Attributes with a filter that keeps valid OData attributes and
        /// drops the ManagedProperty and PartyList types. Relationships are expanded according to
        /// the navigation options, and private entities are filtered out.
        /// </summary>
        private string BuildQueryUrl() {
            TextBuilder url = new TextBuilder();
            url.Append(this.source.GetServiceRoot()).Append("EntityDefinitions");
            url.Append("?$select=EntitySetName,SchemaName,PrimaryIdAttribute");
            TextBuilder expand = new TextBuilder();
            // With SelectAllAttributes the expand opens with "Attributes(" and $filter follows
            // directly. Otherwise the $select list is closed with ";", so $filter becomes a second
            // option inside the same parentheses.
            if (this.source.SelectAllAttributes()) {
                expand.Append("&$expand=Attributes(");
            } else {
                expand.Append("&$expand=Attributes($select=AttributeType,LogicalName");
                expand.Append(",SourceType,IsRequiredForForm,IsValidForRead,IsValidForUpdate,IsValidForCreate,Description");
                if (useDisplayNames) {
                    expand.Append(",DisplayName");
                }
                expand.Append(";");
            }
            expand.Append("$filter=")
                .Append(StringUtil.UrlEncode("IsValidODataAttribute eq true and AttributeType ne 'ManagedProperty' and AttributeType ne 'PartyList'"));
            expand.Append(")");
            // Full one-to-many and many-to-many expansions are requested for oneToManyNavigation
            // or implicitNavigationColumns. basicNavigation alone asks only for one-to-many
            // relationships, without SchemaName or the collection-valued navigation property.
            if (oneToManyNavigation || implicitNavigationColumns) {
                expand.Append(",OneToManyRelationships($select=ReferencedEntity,ReferencingEntity,SchemaName,ReferencedEntityNavigationPropertyName,ReferencingEntityNavigationPropertyName,ReferencingAttribute,ReferencedAttribute)");
                expand.Append(",ManyToManyRelationships($select=Entity1LogicalName,Entity2LogicalName,Entity1NavigationPropertyName,Entity2NavigationPropertyName)");
            } else if (basicNavigation) {
                expand.Append(",OneToManyRelationships($select=ReferencedEntity,ReferencingEntity,ReferencingEntityNavigationPropertyName,ReferencingAttribute,ReferencedAttribute)");
            }
            url.Append(expand.ToString());

            // This $filter applies to EntityDefinitions itself, not to the expanded Attributes.
            url.Append("&$filter=").Append(StringUtil.UrlEncode("IsPrivate eq false"));

            string type = url.ToString();
            return type;
        }

        /// <summary>
        /// Maps JSON paths in the response to the names the parsed values are stored under.
        /// Relationship paths are mapped only when some navigation option is on, matching what
        /// BuildQueryUrl expands. The method is virtual, so a derived writer can change the
        /// mapping.
        /// </summary>
        public virtual ColumnMap<string, string> GetColumnMappings() {
            ColumnMap<string, string> mappings = new ColumnMap<string, string>();

            mappings.Put("/json/value/Attributes/AttributeType", "AttributeType");
            mappings.Put("/json/value/Attributes/Description/LocalizedLabels/Label","Description");
            // DatabaseLength, IsFilterable and IsValidODataAttribute are not in the default
            // $select list, so they arrive only when SelectAllAttributes is on.
            mappings.Put("/json/value/Attributes/DatabaseLength", "ColumnSize");
            mappings.Put("/json/value/Attributes/LogicalName", "ColumnName");
            mappings.Put("/json/value/Attributes/IsRequiredForForm", "required");
            mappings.Put("/json/value/Attributes/IsFilterable", "other:supportsfilter");
            mappings.Put("/json/value/Attributes/SourceType", "SourceType");
            mappings.Put("/json/value/Attributes/IsValidForRead","IsValidForRead");
            mappings.Put("/json/value/Attributes/IsValidForUpdate","isValidForUpdate");
            mappings.Put("/json/value/Attributes/IsValidForCreate","isValidForCreate");
            mappings.Put("/json/value/Attributes/IsValidODataAttribute","IsValidODataAttribute");
            mappings.Put("/json/value/Attributes/DisplayName/UserLocalizedLabel/Label", "DisplayName");

            if (oneToManyNavigation || implicitNavigationColumns || basicNavigation) {
                // one to many relationships
                mappings.Put("/json/value/OneToManyRelationships/ReferencedEntity", "referencedEntity");
                mappings.Put("/json/value/OneToManyRelationships/ReferencingEntity", "referencingEntity");
                mappings.Put("/json/value/OneToManyRelationships/SchemaName", "NavigationPropertyName");
                mappings.Put("/json/value/OneToManyRelationships/ReferencingAttribute",
                    "ReferencingAttribute");
                mappings.Put("/json/value/OneToManyRelationships/ReferencedAttribute",
                    "ReferencedAttribute");
                mappings.Put("/json/value/OneToManyRelationships/ReferencingEntityNavigationPropertyName",
                    "singlevaluednavigationproperty");
                mappings.Put("/json/value/OneToManyRelationships/ReferencedEntityNavigationPropertyName",
                    "collectionvaluednavigationproperty");

                // many to many relationships
                mappings.Put("/json/value/ManyToManyRelationships/Entity1LogicalName", "entity1logicalName");
                mappings.Put("/json/value/ManyToManyRelationships/Entity2LogicalName","entity2logicalName");
                mappings.Put("/json/value/ManyToManyRelationships/Entity1NavigationPropertyName", "Entity1NavigationPropertyName");
                mappings.Put("/json/value/ManyToManyRelationships/Entity2NavigationPropertyName", "Entity2NavigationPropertyName");
            }

            mappings.Put("/json/value/EntitySetName", "pluralTableName");
            mappings.Put("/json/value/SchemaName", "singularTableName");
            mappings.Put("/json/value/PrimaryIdAttribute", "tablePrimaryKey");
            return mappings;
        }

        /// <summary>
        /// Writes one column row for an attribute into the context and to the table writer. It then
        /// writes any extra rows the options ask for: a _display column, a _lookuplogicalname
        /// column for lookups, and, once per table, the Etag and delta columns.
        /// </summary>
        public void WriteAttributeColumn(AttributeDefinition attribute, string kind, string tableName, bool prependTableName, string navigationEntity) {
            EntityRecord record;
            string internalName;
            string extraColumn;

            // Excluded attributes return before any state changes, so they do not reset the
            // per-table flags.
            if (this.source.IsExcluded(attribute.EntitySetName, attribute.TableName))
            { return; }

            columnBuilder.SetLength(0);

            // A new table name resets the once-per-table flags. tableName must not be null here,
            // because Equals is called on it.
            if (!tableName.Equals(lastTableName)) {
                this.etagAdded = false;
                this.deltaColumnsAdded = false;
                lastTableName = tableName;
            }
            
            // The Etag column is written only when joins are supported, only for unprefixed
            // columns, and only once per table, before that table's first attribute row.
            if (supportsJoins && !this.etagAdded && !prependTableName) {
                WriteSimpleColumn(tableName, "Etag", "EvdeFen.Etag", "string", 0, "An opaque string representing the state of the resource at the time the response was generated.", false);
                this.etagAdded = true;
            }

            record = context.BeginRow();
            record.SetMerge(true);
            
            columnBuilder.Append(attribute.LogicalName);

            // Lookup, customer and owner attributes get the underscore-wrapped form, so
            // "parentcustomerid" becomes "_parentcustomerid_value".
            if (attribute.Type == MetadataHelpers.AttributeType.Lookup || attribute.Type == MetadataHelpers.AttributeType.Customer || attribute.Type == MetadataHelpers.AttributeType.Owner) {
                columnBuilder.Insert(0, "_");
                columnBuilder.Append("_value");
            }
            
            // In views the navigation entity name goes in front, so "Account" with
            // "_primarycontactid_value" gives "Account__primarycontactid_value".
            if (prependTableName && null != navigationEntity) {
                columnBuilder.Insert(0, "_").Insert(0, navigationEntity);
            }
            internalName = ToText(columnBuilder);

            // With display names, the visible name falls back to the logical name through
            // Coalesce. In both branches the internal name keeps the built request-side name.
            if (useDisplayNames) {
                record.Set("ColumnName", StringUtil.Coalesce(attribute.DisplayName, attribute.LogicalName));
                record.Set("other:internalcolumnname", internalName);
            } else {
                record.Set("ColumnName", attribute.LogicalName);
                record.Set("other:internalcolumnname", internalName);
            }
            
            record.Set("TableName", tableName);
            record.Set("SchemaName", schemaName);
            record.Set("Description", attribute.Description);
            record.Set("IsKey", (attribute.IsKey() ? "true" : "false"));
            record.Set("other:internalkey", (attribute.IsKey() ? "true" : "false"));
            record.Set("DataTypeName", MetadataHelpers.ToEdmTypeName(attribute.Type, 1));
            record.Set("other:internaldatatype", MetadataHelpers.ToEdmTypeName(attribute.Type, 0));
            record.Set("IsReadOnly", (attribute.IsReadOnly() ? "true" : "false"));
            record.Set("required", (attribute.IsRequired() ? "true" : "false"));
            record.Set("other:iscomputed", (attribute.IsComputed() ? "true" : "false"));
            record.Set("other:odatacolumntype", "SYSTEM");
            // Non-queryable attributes are marked as not selectable, filterable or sortable; for
            // queryable ones these keys are left unset.
            if (!attribute.IsQueryable()) {
                record.Set("other:supportsselect", "false");
                record.Set("other:supportsfilter", "false");
                record.Set("other:supportsorderby", "false");
            }

            // ColumnSize is written only for a positive length, reusing columnBuilder to turn the
            // number into text.
            if (attribute.Length > 0) {
                columnBuilder.SetLength(0);
                record.Set("ColumnSize", ToText(columnBuilder.Append(attribute.Length)));
            }

            if (tableWriter != null) {
                tableWriter.WriteColumn(context, record);
            }

            // Must close this row before the extra rows below, which set values on the context and
            // end their own rows.
            context.EndRow();

            if (includeDisplayColumns) {
                columnBuilder.SetLength(0);
                columnBuilder.Append(attribute.LogicalName).Append("_display");

                extraColumn = ToText(columnBuilder);

                // The display column maps back to the attribute's internal name and is selectable,
                // so "statuscode" gains "statuscode_display".
                WriteColumnRow(tableName, extraColumn, internalName, "string", 0, "This field is dynamic and maps to the column with the same name.", false, true);
            }

            if (includeLookupLogicalNames && attribute.Type == MetadataHelpers.AttributeType.Lookup) {
                columnBuilder.SetLength(0);
                columnBuilder.Append(attribute.LogicalName).Append("_lookuplogicalname");

                extraColumn = ToText(columnBuilder);

                WriteColumnRow(tableName, extraColumn, internalName, "string", 255, "This field is dynamic and maps to the column with the same name.", false, true);
            }
            
            // Delta columns are added after the first non-excluded attribute of each table.
            // DeltaToken is a pseudo-column used as input, and NextDeltaToken is read from
            // @odata.deltaLink.
            if (supportsDeltas && !deltaColumnsAdded) {
                deltaColumnsAdded = true;
                
                WriteSimpleColumn(tableName, "DeltaToken", "$deltaToken", "string", 0, "This column should be used as a filter to specify the deltaToken, which will be used to fetch the delta of changes that occurred since the generation of the specified delta token.", true);

                WriteSimpleColumn(tableName, "NextDeltaToken", "@odata.deltaLink", "string", 0, "DeltaToken that is generated by querying a resource. This value can later be used as an input to the DeltaToken pseudo-column to fetch the delta of changes that occurred since querying the resource.", false);

                WriteSimpleColumn(tableName, "DeltaIsDeleted", "", "bool", 0, "", false);
            } 
        }

        /// <summary>
        /// Delegates with queryable false, so these rows are not selectable.
        /// </summary>
        public virtual void WriteSimpleColumn(string tableName, string columnName, string internalColumnName, string dataType, int length, string description, bool isPseudo) {
            WriteColumnRow(tableName, columnName, internalColumnName, dataType, length, description, isPseudo, false);
        }

        /// <summary>
        /// Writes a read-only, non-filterable row through context.Set and EndRow, passing no record
        /// to the table writer. ColumnSize is set only for a non-zero length, and pseudo columns
        /// also get other:reflectvalue.
        /// </summary>
        public virtual void WriteColumnRow(string tableName, string columnName, string internalColumnName, string dataType, int length, string description, bool isPseudo, bool queryable) {
            context.Set("TableName", tableName);
            context.Set("ColumnName", columnName);
            context.Set("SchemaName", schemaName);
            context.Set("DataTypeName", dataType);
            context.Set("IsReadOnly", "true");
            context.Set("other:supportsselect", (queryable ? "true" : "false"));
            context.Set("other:supportsfilter", "false");
            context.Set("other:iscollection", "true");
            context.Set("required", "false");
            context.Set("Description", description);
            context.Set("other:odatacolumntype", "SYSTEM");
            if (internalColumnName != null) {
                context.Set("other:internalcolumnname", internalColumnName);
            }
            if (length != 0) {
                context.Set("ColumnSize", length + "");
            }
            if (isPseudo) {
                context.Set("IsPseudoColumn", "true");
                context.Set("other:reflectvalue", "true");
            }

            if (tableWriter != null) {
                tableWriter.WriteColumn(context, null);
            }
            
            context.EndRow();
        }

        /// <summary>
        /// The column name doubles as the column type. Because References is null,
        /// WriteNavigationColumn skips the References and navproperty keys.
        /// </summary>
        private void AddNavigationColumn(string tableName, string columnName, string internalColumnName, string referencedTable, string entitySet, string isCollection) {
            WriteNavigationColumn(tableName, columnName, internalColumnName, referencedTable, entitySet, isCollection, null, columnName, "");
        }

        /// <summary>
        /// Writes a string navigation column of size 5000. When a referenced table name is given,
        /// the entity set and reference table are recorded; when none is given, the child table is
        /// set to NOTEXPOSED.
        /// </summary>
        private void WriteNavigationColumn(string tableName, string columnName, string internalColumnName, string referencedTable, string entitySet, string isCollection, string references, string columnType, string navigationProperty) {
            context.BeginRow().SetColumns("*");
            context.Set("TableName", tableName);
            context.Set("ColumnName", columnName);
            context.Set("SchemaName", schemaName);
            context.Set("Description", "This field is dynamic and maps to the column with the same name.");
            context.Set("IsKey", "false");
            context.Set("DataTypeName", "string");
            context.Set("ColumnSize", "5000");
            context.Set("other:internaldatatype", "Edm.String");
            context.Set("other:isnavigation", "true");
            context.Set("other:internalcolumnname", internalColumnName);
            context.Set("other:naviscollection", isCollection);
            context.Set("other:odatacolumntype", columnType);
            context.Set("other:supportsselect", "false");

            if (!StringUtil.IsNullOrEmpty(referencedTable)) { 
                context.Set("other:navigationentityset", entitySet);
                context.Set("other:navgationreftable", referencedTable);
                context.Set("other:childtable", referencedTable);
            } else {
                context.Set("other:childtable", "NOTEXPOSED");
            }

            if (references != null) {
                context.Set("References", references);
                context.Set("other:navproperty", navigationProperty);
            }

            context.EndRow();
        }

        /// <summary>
        /// Sink callback: a non-null attribute is written under its own table name, unprefixed.
        /// </summary>
        public void VisitAttribute(AttributeDefinition attribute) {
            if (attribute != null) {
                WriteAttributeColumn(attribute, AttributeDefinition.TableKind, attribute.TableName, false, null);
            }
        }

        /// <summary>
        /// Relationship and entity callbacks do nothing here; relationships are handled after
        /// parsing, from the EntityMap.
        /// </summary>
        public void VisitRelationship(RelationshipDefinition relationship) {
        }

        public void VisitEntity(EntityDefinition entity) {
        }

        /// <summary>
        /// Converts a builder's contents to a string through the shared CharBuffer.
        /// </summary>
        private string ToText(TextBuilder builder) {
            string type = charBuffer.GetText(builder);
            return type;
        }
    }
}
