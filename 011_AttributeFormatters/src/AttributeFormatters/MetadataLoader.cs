/*
 * Collects entity types, entity sets, singletons, complex and enum types, associations and
 * function imports from a CSDL document into lists and lookup tables, then passes them one group
 * at a time to the execution context. OnStartElement and OnEndElement keep a slash-separated path
 * of open elements, and the path together with the element name decides which record each element
 * fills. Exceptions raised in those handlers are parked in a field and thrown by ProcessMetadata
 * once Reader.XL returns. After the parse, property types that named a complex or enum type
 * declared further down are resolved, and entity sets and function imports are sorted by name.
 * WriteEntityType then walks each selected set's type, base types first, through keys, properties,
 * navigation properties and version-2 association constraints.
 */
using System;

namespace AttributeFormatters
{
    /// <summary>
    /// Reads an OData $metadata document and reports the entity sets, their properties,
    /// navigation properties, associations and function imports to the execution context.
    /// </summary>
    internal class MetadataLoader : ODataService, IXmlWriterBase
    {
        /// <summary>
        /// When false, the property-level branches of OnStartElement are skipped: keys, properties,
        /// navigation properties, constraints, and complex and enum types. Entity types then reach
        /// WriteEntityType with empty Keys, Properties and NavigationProperties lists.
        /// </summary>
        private bool loadProperties;
        internal IXmlSource Reader = new IXmlSource();
        /// <summary>
        /// Starts at -1 so the first EntityType element raises it to 0. It stays equal to the
        /// position of the latest entity type in entityTypes, and later Key, Property and
        /// NavigationProperty elements attach to that entry.
        /// </summary>
        private int entityTypeIndex = -1;
        /// <summary>
        /// A shared counter for ComplexType and EnumType elements, which both go into complexTypes,
        /// so one index space covers both kinds; it also starts at -1.
        /// </summary>
        private int complexTypeIndex = -1;
        private string currentNamespace = "";
        /// <summary>
        /// Names of the open elements with prefixes removed, for example
        /// /Edmx/DataServices/Schema/EntityType/Property. OnStartElement adds a segment and
        /// OnEndElement removes one.
        /// </summary>
        private string currentPath = "";
        /// <summary>
        /// Captured before the output loop, because that loop passes each set's name under the same
        /// "entityset" key the filter was read from.
        /// </summary>
        private string entitySetFilter = "";
        /// <summary>
        /// Maps "Namespace.Name" of each entity type to its position in entityTypes. BaseType and
        /// EntitySet EntityType strings are looked up here, so they only match in that qualified
        /// form.
        /// </summary>
        private FormatCache entityTypeIndexes = new FormatCache();
        /// <summary>
        /// Filled from EntitySet elements, and only while odataVersion is below 4: entity type name
        /// to entity set name. Version-2 navigation properties and association constraints use it
        /// to name the target set.
        /// </summary>
        private FormatCache entitySetsByType = new FormatCache();
        /// <summary>
        /// Maps "Namespace.Name" of complex and enum types to their position in complexTypes.
        /// </summary>
        private FormatCache complexTypeIndexes = new FormatCache();
        /// <summary>
        /// Keyed by "Namespace.AssociationName", the form a version-2 NavigationProperty
        /// Relationship attribute is compared against.
        /// </summary>
        private FormatCache associationsByName = new FormatCache();
        /// <summary>
        /// Holds properties whose type was not yet in complexTypeIndexes when they were read.
        /// ProcessMetadata resolves them once the whole document has been seen.
        /// </summary>
        private NodeList deferredProperties = new NodeList();
        private NodeList entityTypes = new NodeList();
        private NodeList complexTypes = new NodeList();
        private NodeList associations = new NodeList();
        private NodeList entitySets = new NodeList();
        private NodeList functionImports = new NodeList();
        /// <summary>
        /// Lower-case names of the attributes that have their own EdmProperty fields. Any other
        /// attribute on an entity-type Property goes into OtherAttributeNames and
        /// OtherAttributeValues.
        /// </summary>
        private NodeList standardAttributes = new NodeList();
        /// <summary>
        /// Holds the first exception raised inside a handler. Once it is set, OnStartElement
        /// returns at once and OnEndElement stops trimming the path.
        /// </summary>
        private Exception error = null;

        public MetadataLoader(IExecutionContext executionContext)
        {
            context = executionContext;
            // These entries are compared against lower-cased attribute names, so they must stay
            // lower case.
            this.standardAttributes.Add((object)"name");
            this.standardAttributes.Add((object)"type");
            this.standardAttributes.Add((object)"nullable");
            this.standardAttributes.Add((object)"unicode");
            this.standardAttributes.Add((object)"maxlength");
        }

        public void ProcessMetadata(string metadata, bool loadProperties)
        {
            // Kept in a field because OnStartElement, not this method, reads it while Reader.XL
            // runs.
            this.loadProperties = loadProperties;
            // Reader is set up with this loader and with the J and y settings before Reader.XL
            // receives the metadata text; that order has to hold.
            Reader.C((IXmlWriterBase)this);
            Reader.J(false);
            Reader.y(false);

            // The filter keeps its empty default unless ParseHelper.ak is false for the
            // "entityset" value from context.Ld. An empty filter selects every entity set in the
            // loop below.
            if (!ParseHelper.ak(context.Ld("entityset")))
            {
                entitySetFilter = context.Ld("entityset");
            }
            // Read with true as the second argument to ParseHelper.Ip. When on, each selected
            // entity type's Properties are reordered by name before they are written.
            bool sortColumns = ParseHelper.Ip(context.Ld("sortcolumns"), true);

            Reader.XL(metadata);
            // The handlers catch their own exceptions into error, so the failure surfaces only
            // here. An OperationException is rethrown as it is, and any other exception is wrapped
            // in a new OperationException with the category "xml".
            if (error != null)
            {
                if (error is OperationException)
                {
                    throw (OperationException)error;
                }
                throw new OperationException("xml", ParseHelper.kg(error));
            }

            // This runs after parsing because a property may name a complex or enum type declared
            // later in the document. A type still missing from complexTypeIndexes leaves the
            // property unchanged. An enum gets ".Edm.String" appended, as in the immediate case in
            // OnStartElement.
            if (this.loadProperties)
            {
                for (int i = 0; i < deferredProperties.o(); i++)
                {
                    DeferredPropertyType deferred = (DeferredPropertyType)deferredProperties.I(i);
                    EntityTypeInfo owner = (EntityTypeInfo)entityTypes.I(deferred.EntityTypeIndex);
                    EdmProperty property = (EdmProperty)owner.Properties.I(deferred.PropertyIndex);
                    if (complexTypeIndexes.ContainsKey((object)deferred.TypeName))
                    {
                        if (complexTypes.I((int)complexTypeIndexes.y(deferred.TypeName)) is EnumTypeInfo)
                        {
                            property.TypeName += ".Edm.String";
                            continue;
                        }
                        // Members expanded here are appended after every property the owner
                        // already has. With sorting off, they therefore sit at the end of the list
                        // rather than next to the complex property.
                        ExpandComplexProperty((int)complexTypeIndexes.y(deferred.TypeName), property, deferred.EntityTypeIndex);
                    }
                }
            }

            // A new list is built, ordered by string.CompareTo on the names, so the output order
            // does not depend on the order of the document.
            entitySets = SortEntitySets(entitySets);
            // This changes how WriteEntityType orders key properties; see the comments there.
            bool usePrimaryKeys = ParseHelper.Ip(context.Ld("useprimarykeys"), false);
            for (int i = 0; i < entitySets.o(); i++)
            {
                EntitySetInfo entitySet = (EntitySetInfo)entitySets.I(i);
                // The second clause applies only when a filter was captured. NameMatcher.S
                // receives the filter first and the set name second.
                if (entitySetFilter.Equals("") || (!ParseHelper.ak(entitySetFilter) && NameMatcher.S(entitySetFilter, entitySet.Name)))
                {
                    // The set's EntityType string must be a key in entityTypeIndexes, that is,
                    // written exactly as the Schema Namespace, a dot and the EntityType Name.
                    EntityTypeInfo entityType = (EntityTypeInfo)entityTypes.P((int)entityTypeIndexes.y(entitySet.EntityType));
                    if (sortColumns)
                    {
                        // The sorted list replaces the entity type's own list, so the new order
                        // remains for later sets of the same type and for base-type calls.
                        entityType.Properties = SortProperties(entityType.Properties);
                    }
                    // Each selected set produces one group of values, followed by context.Nv().
                    // The base-type recursion inside WriteEntityType adds to the same group.
                    context.RE("entityname", entityType.Name);
                    context.RE("entityset", entitySet.Name);
                    context.RE("schemanamespace", entityType.Namespace);
                    WriteEntityType(entityType, entitySet, usePrimaryKeys);
                    // odataVersion may have been raised to 4 by OnStartElement when the Edmx
                    // Version was "4.0", so this value reflects the document.
                    context.RE("odataversion", odataVersion.ToString());
                    context.Nv();
                }
            }

            // Function imports are sorted by name in the same way and handed over one group each.
            // The entity set filter does not apply to them.
            functionImports = SortFunctionImports(functionImports);
            for (int i = 0; i < functionImports.o(); i++)
            {
                FunctionImportInfo function = (FunctionImportInfo)functionImports.I(i);
                context.RE("functionimport_name", function.Name);
                context.RE("functionimport_entityset", function.EntitySet);
                context.RE("functionimport_entitysetpath", function.EntitySetPath);
                context.RE("functionimport_httpmethod", function.HttpMethod);
                context.RE("functionimport_returntype", function.ReturnType);
                // bool.ToString gives "True" or "False". Each flag keeps its FunctionImportInfo
                // default unless the element carried the attribute.
                context.RE("functionimport_isbindable", function.IsBindable.ToString());
                context.RE("functionimport_iscomposable", function.IsComposable.ToString());
                context.RE("functionimport_issideeffecting", function.IsSideEffecting.ToString());
                for (int j = 0; j < function.Parameters.o(); j++)
                {
                    // The ParserState fields carry the parameter attributes set in OnStartElement.
                    // Value is Mode, Label is Name, StartIndex is MaxLength, IsDirty is Nullable,
                    // EndIndex is Precision, Depth is Scale and Position is SRID. The index j ties
                    // each value to its parameter's position.
                    ParserState parameter = (ParserState)function.Parameters.I(j);
                    context.sB("functionimport_param_mode", parameter.Value, j);
                    context.sB("functionimport_param_name", parameter.Label, j);
                    context.sB("functionimport_param_maxlength", parameter.StartIndex.ToString(), j);
                    context.sB("functionimport_param_nullable", parameter.IsDirty.ToString(), j);
                    context.sB("functionimport_param_precision", parameter.EndIndex.ToString(), j);
                    context.sB("functionimport_param_scale", parameter.Depth.ToString(), j);
                    context.sB("functionimport_param_srid", parameter.Position.ToString(), j);
                }
                context.Nv();
            }
        }

        /// <summary>
        /// When BaseType names a registered entity type, the base is written first, so inherited
        /// keys, properties and navigation properties come before the type's own, all under the
        /// same entity set. Key strings have the form "Namespace.Property", and each call compares
        /// them with its own type's Namespace.
        /// </summary>
        private void WriteEntityType(EntityTypeInfo entityType, EntitySetInfo entitySet, bool usePrimaryKeys)
        {
            if (!ParseHelper.ak(entityType.BaseType) && entityTypeIndexes.ContainsKey((object)entityType.BaseType))
            {
                int baseIndex = (int)entityTypeIndexes.y(entityType.BaseType);
                WriteEntityType((EntityTypeInfo)entityTypes.P(baseIndex), entitySet, usePrimaryKeys);
            }

            for (int i = 0; i < entityType.Keys.o(); i++)
            {
                string key = (string)entityType.Keys.I(i);
                // Each key is passed as stored, namespace included, for example "NS.Id".
                context.RE("key#", key);
                // With primary keys enabled, each key property is written first and the general
                // loop below skips it, so it is not written twice.
                if (usePrimaryKeys)
                {
                    for (int j = 0; j < entityType.Properties.o(); j++)
                    {
                        EdmProperty property = (EdmProperty)entityType.Properties.I(j);
                        if (key.Equals(entityType.Namespace + "." + property.Name))
                        {
                            context.RE("property_name#", property.Name);
                            context.RE("property_nullable#", property.Nullable);
                            context.RE("property_type#", property.TypeName);
                            context.RE("property_maxlength#", property.MaxLength);
                            context.RE("property_unicode#", property.Unicode);
                            context.RE("property_required#", property.Required);
                            // This passes lower-case "true", while the general loop below passes
                            // the output of bool.ToString, "True" or "False".
                            context.RE("property_iskey#", "true");
                            context.RE("property_iscollection#", property.IsCollection.ToString());
                            context.RE("property_otherattrnames#", property.OtherAttributeNames);
                            context.RE("property_otherattrvalues#", property.OtherAttributeValues);
                            WriteEnumInfo(property.TypeName);
                            break;
                        }
                    }
                }
            }

            // Example: Keys holds ["NS.Id"] and the properties are Name, Id. With primary keys on,
            // Id is written by the key loop and skipped here, giving Id, Name. With them off, this
            // loop writes Name and then Id, with Id marked as a key.
            for (int i = 0; i < entityType.Properties.o(); i++)
            {
                EdmProperty property = (EdmProperty)entityType.Properties.I(i);
                if (usePrimaryKeys && entityType.Keys.Contains((object)(entityType.Namespace + "." + property.Name)))
                {
                    continue;
                }
                context.RE("property_name#", property.Name);
                context.RE("property_nullable#", property.Nullable);
                context.RE("property_type#", property.TypeName);
                context.RE("property_maxlength#", property.MaxLength);
                context.RE("property_unicode#", property.Unicode);
                context.RE("property_required#", property.Required);
                // Key membership is recomputed here because, without primary keys enabled, key
                // properties are written by this loop.
                context.RE("property_iskey#", entityType.Keys.Contains((object)(entityType.Namespace + "." + property.Name)).ToString());
                context.RE("property_iscollection#", property.IsCollection.ToString());
                context.RE("property_otherattrnames#", property.OtherAttributeNames);
                context.RE("property_otherattrvalues#", property.OtherAttributeValues);
                WriteEnumInfo(property.TypeName);
            }

            // Version-2 navigation properties are resolved through their association, and
            // version-4 ones through the set's NavigationPropertyBinding entries. Below version 4
            // with no association found, neither branch runs, and no target set or collection flag
            // is passed for that property.
            for (int i = 0; i < entityType.NavigationProperties.S(); i++)
            {
                NavigationPropertyInfo navigation = entityType.NavigationProperties.o(i);
                // This lookup runs before the version check. For version 4, Relationship stays
                // empty and the result is not used.
                AssociationInfo association = (AssociationInfo)this.associationsByName.y(navigation.Relationship);
                string referencedProperties = "";
                string constraintProperties = "";
                if (odataVersion < 4d && !ParseHelper.ak(navigation.Relationship) && association != null)
                {
                    string targetType = "";
                    string multiplicity = "";
                    // Finds the association end whose Role equals ToRole: its Type gives the
                    // target entity type and its Multiplicity gives the collection flag. If no end
                    // matches, both stay empty.
                    for (int j = 0; j < association.Ends.o(); j++)
                    {
                        MetadataInfo end = (MetadataInfo)association.Ends.P(j);
                        if (end.Extra.Equals(navigation.ToRole))
                        {
                            targetType = end.Label;
                            multiplicity = end.Value;
                            break;
                        }
                    }
                    // The target set comes from entitySetsByType, which was filled from EntitySet
                    // elements while the version was below 4.
                    string targetSet = (string)entitySetsByType.y(targetType);
                    context.RE("navigationproperty_entityset#", targetSet);
                    // Multiplicity "0..1" or "1" gives "false". "*", or an end that was never
                    // matched, gives "true".
                    if (multiplicity.Equals("0..1") || multiplicity.Equals("1"))
                    {
                        context.RE("navigationproperty_iscollection#", "false");
                    }
                    else
                    {
                        context.RE("navigationproperty_iscollection#", "true");
                    }
                }
                else if (odataVersion >= 4d)
                {
                    // For version 4 the flag comes from the Type text: "Collection(NS.Order)"
                    // gives "true" and "NS.Order" gives "false".
                    if (navigation.Type.StartsWith("Collection("))
                    {
                        context.RE("navigationproperty_iscollection#", "true");
                    }
                    else
                    {
                        context.RE("navigationproperty_iscollection#", "false");
                    }
                    // Bindings are keyed by the binding Path. Only a navigation property whose
                    // Name equals one of this set's Paths gets a target set.
                    string targetSet = (string)entitySet.NavigationBindings.y(navigation.Name);
                    context.RE("navigationproperty_entityset#", targetSet);
                    // Constraint lists are built only when the target set is known and differs
                    // from this set. Example: target "Orders" with the constraints (Property
                    // CustomerId, ReferencedProperty Id) and (Property Region, ReferencedProperty
                    // Code) gives "Orders.Id,Orders.Code" and "CustomerId,Region".
                    if (!ParseHelper.ak(targetSet) && !targetSet.Equals(entitySet.Name))
                    {
                        for (int j = 0; j < navigation.ReferentialConstraints.S(); j++)
                        {
                            if (j > 0)
                            {
                                referencedProperties += ",";
                                constraintProperties += ",";
                            }
                            referencedProperties = referencedProperties + (string)entitySet.NavigationBindings.y(navigation.Name) + "." + navigation.ReferentialConstraints.u(j).Comment;
                            constraintProperties += navigation.ReferentialConstraints.u(j).Note;
                        }
                    }
                }
                // These values are passed for every navigation property; fields the detected
                // version does not fill stay as empty strings.
                context.RE("navigationproperty_name#", navigation.Name);
                context.RE("navigationproperty_torole#", navigation.ToRole);
                context.RE("navigationproperty_fromrole#", navigation.FromRole);
                context.RE("navigationproperty_relationship#", navigation.Relationship);
                context.RE("navigationproperty_type#", navigation.Type);
                context.RE("navigationproperty_nullable#", navigation.Nullable);
                context.RE("navigationproperty_partner#", navigation.Partner);
                context.RE("navigationproperty_containstarget#", navigation.ContainsTarget.ToString());
                context.RE("navigationproperty_constraintreferencedproperties#", referencedProperties);
                context.RE("navigationproperty_constraintproperties#", constraintProperties);
            }

            // An association end counts as this type when its Type equals either the qualified
            // name or the bare name.
            string qualifiedName = entityType.Namespace + "." + entityType.Name;
            // Every association is checked, not only those reached through navigation properties.
            // Each needs at least one principal PropertyRef and the same number of dependent ones.
            for (int i = 0; i < associations.o(); i++)
            {
                AssociationInfo association = (AssociationInfo)associations.P(i);
                CollectionInfo constraint = association.ReferentialConstraint;
                if (constraint.Names.S() != 0 && constraint.Names.S() == constraint.Tags.S())
                {
                    // Ends 0 and 1 are taken as the two ends. If end 1 is this type, the two are
                    // swapped so that thisEnd is always this type.
                    MetadataInfo thisEnd = (MetadataInfo)association.Ends.P(0);
                    MetadataInfo otherEnd = (MetadataInfo)association.Ends.P(1);
                    if (otherEnd.Label.Equals(qualifiedName) || otherEnd.Label.Equals(entityType.Name))
                    {
                        MetadataInfo swap = otherEnd;
                        otherEnd = thisEnd;
                        thisEnd = swap;
                    }
                    // This passes only when this type is the dependent side (the Dependent Role
                    // equals this end's Role), the other end is a different type, and that type
                    // has an entity set. Example: Order depends on Customer, whose set is
                    // "Customers", with principal Id and dependent CustomerId; this gives
                    // "Customers.Id" and "CustomerId".
                    if ((thisEnd.Label.Equals(qualifiedName) || thisEnd.Label.Equals(entityType.Name))
                        && !(otherEnd.Label.Equals(qualifiedName) || otherEnd.Label.Equals(entityType.Name))
                        && entitySetsByType.ContainsKey((object)otherEnd.Label)
                        && constraint.Suffix.Equals(thisEnd.Extra))
                    {
                        string referencedProperties = "";
                        string constraintProperties = "";
                        for (int j = 0; j < constraint.Names.S(); j++)
                        {
                            if (j > 0)
                            {
                                referencedProperties += ",";
                                constraintProperties += ",";
                            }
                            referencedProperties = referencedProperties + (string)entitySetsByType.y(otherEnd.Label) + "." + constraint.Names.u(j);
                            constraintProperties += constraint.Tags.u(j);
                        }
                        context.RE("association_constraintreferencedproperties#", referencedProperties);
                        context.RE("association_constraintproperties#", constraintProperties);
                    }
                }
            }
        }

        /// <summary>
        /// Enum details are passed for every property, so a non-enum property still gets "False"
        /// and two empty strings. Enum type names carry the ".Edm.String" suffix added during
        /// parsing, and the lookup uses the text in front of that suffix.
        /// </summary>
        private void WriteEnumInfo(string typeName)
        {
            string values = "";
            string members = "";
            bool isFlags = false;
            // Example: for "NS.Color.Edm.String", NameMatcher.J gets 0 and 8, the index where
            // ".Edm." begins. Expanded complex members such as "NS.Address.Edm.String" also pass
            // through here, but their lookup finds a ComplexTypeInfo, not an enum. Plain
            // "Edm.String" has no leading dot and is not cut.
            if (typeName.IndexOf(".Edm.") > 0)
            {
                typeName = NameMatcher.J(typeName, 0, typeName.IndexOf(".Edm."));
            }
            if (complexTypeIndexes.ContainsKey((object)typeName))
            {
                int index = (int)complexTypeIndexes.y(typeName);
                if (complexTypes.I(index) is EnumTypeInfo)
                {
                    EnumTypeInfo enumType = (EnumTypeInfo)complexTypes.I(index);
                    IResultCursor cursor = enumType.Members.r();
                    // Example: members Red=1 and Blue=2 give members "Red,Blue" and values "1,2".
                    // A comma goes before every entry except the first, which is detected through
                    // the length of members.
                    while (cursor.NT())
                    {
                        if (members.Length > 0)
                        {
                            members += ",";
                            values += ",";
                        }
                        string member = (string)cursor.Nc();
                        members += member;
                        values = string.Concat((object)values, enumType.Members.y(member));
                    }
                    isFlags = enumType.IsFlags;
                }
            }
            // bool.ToString gives "True" or "False".
            context.RE("property_multiselect#", isFlags.ToString());
            context.RE("property_values#", values);
            context.RE("property_members#", members);
        }

        /// <summary>
        /// Each item is compared in turn with the sorted entries. The index of the first entry
        /// whose Name is greater under string.CompareTo goes to sorted.g; if none is greater, the
        /// item goes to Add. Equal names never count as greater, so their source order decides.
        /// Trace for B, A, C: A is less than B at index 0, so g gets index 0; C is less than
        /// nothing, so it goes to Add.
        /// </summary>
        private NodeList SortEntitySets(NodeList source)
        {
            NodeList sorted = new NodeList();
            for (int i = 0; i < source.o(); i++)
            {
                EntitySetInfo item = (EntitySetInfo)source.P(i);
                bool inserted = false;
                for (int j = 0; j < sorted.o(); j++)
                {
                    EntitySetInfo current = (EntitySetInfo)sorted.P(j);
                    if (item.Name.CompareTo(current.Name) < 0)
                    {
                        sorted.g((object)item, j);
                        inserted = true;
                        break;
                    }
                }
                if (!inserted)
                {
                    sorted.Add((object)item);
                }
            }
            return sorted;
        }

        /// <summary>
        /// The same ordering scheme as SortEntitySets, applied to the names of function imports.
        /// </summary>
        private NodeList SortFunctionImports(NodeList source)
        {
            NodeList sorted = new NodeList();
            for (int i = 0; i < source.o(); i++)
            {
                FunctionImportInfo item = (FunctionImportInfo)source.P(i);
                bool inserted = false;
                for (int j = 0; j < sorted.o(); j++)
                {
                    FunctionImportInfo current = (FunctionImportInfo)sorted.P(j);
                    if (item.Name.CompareTo(current.Name) < 0)
                    {
                        sorted.g((object)item, j);
                        inserted = true;
                        break;
                    }
                }
                if (!inserted)
                {
                    sorted.Add((object)item);
                }
            }
            return sorted;
        }

        /// <summary>
        /// The same scheme for property names. It runs after complex members have been appended, so
        /// dotted names such as "Address.City" sort among the plain ones.
        /// </summary>
        private NodeList SortProperties(NodeList source)
        {
            NodeList sorted = new NodeList();
            for (int i = 0; i < source.o(); i++)
            {
                EdmProperty item = (EdmProperty)source.P(i);
                bool inserted = false;
                for (int j = 0; j < sorted.o(); j++)
                {
                    EdmProperty current = (EdmProperty)sorted.P(j);
                    if (item.Name.CompareTo(current.Name) < 0)
                    {
                        sorted.g((object)item, j);
                        inserted = true;
                        break;
                    }
                }
                if (!inserted)
                {
                    sorted.Add((object)item);
                }
            }
            return sorted;
        }

        /// <summary>
        /// These handlers ignore their input: none of these event kinds feeds anything this loader
        /// collects.
        /// </summary>
        public void OnBinary(byte[] data)
        {
        }

        public void OnComment(string text)
        {
        }

        public void OnProcessingInstruction(string text)
        {
        }

        public void OnAttribute(int index, string value)
        {
        }

        public void OnEmptyElement(string name, string[] attributes)
        {
        }

        public void OnEvdeFen(string text)
        {
        }

        public void OnEntityReference(string name)
        {
        }

        public void OnWhitespace(string text)
        {
        }

        public void OnDocumentType(string name, string value)
        {
        }

        public void OnNamespaceDeclaration(string prefix, string uri)
        {
        }

        /// <summary>
        /// Each branch keys on the element name and, where a name occurs in several places, on the
        /// end of currentPath. Child elements attach to the current parent entry, so the code
        /// depends on document order. A Key must come before its Property elements, and a
        /// NavigationPropertyBinding must follow its EntitySet or Singleton.
        /// </summary>
        public void OnStartElement(string namespaceUri, string prefix, string name, bool isEmpty)
        {
            try
            {
                if (error != null)
                {
                    return;
                }
                // The path is extended before the branch tests, so the path checks see the current
                // element as the last segment.
                currentPath = currentPath + "/" + StripPrefix(name);
                // Compared in lower case, so the root matches whether its local name is written
                // Edmx or edmx. Only a Version of "4.0" switches to 4; any other value leaves
                // odataVersion as it was.
                if (currentPath.ToLower().Equals("/edmx"))
                {
                    string version = Reader.Xd("Version");
                    if (!ParseHelper.ak(version) && version.Equals("4.0"))
                    {
                        odataVersion = 4d;
                        Log(8, "Set detected ODataVersion based on $metadata to: " + odataVersion);
                    }
                }

                // Every EntityType, ComplexType, EnumType and Association read after this point is
                // registered under this namespace until the next Schema element.
                if (name.Equals("Schema"))
                {
                    currentNamespace = Reader.Xd("Namespace");
                }
                else if (name.Equals("EntityType"))
                {
                    // The index goes up before Add, so it equals the position of the new entry.
                    this.entityTypeIndex++;
                    EntityTypeInfo entityType = new EntityTypeInfo();
                    entityType.BaseType = Reader.Xd("BaseType");
                    entityType.Name = Reader.Xd("Name");
                    entityType.Namespace = currentNamespace;
                    entityTypes.Add((object)entityType);
                    entityTypeIndexes.x(currentNamespace + "." + entityType.Name, (object)this.entityTypeIndex);
                }
                else if (name.Equals("EntitySet"))
                {
                    // The version is known here because it is taken from the root Edmx element.
                    // Version 4 relies on NavigationPropertyBinding instead of this table.
                    if (odataVersion < 4d)
                    {
                        entitySetsByType.x(Reader.Xd("EntityType"), Reader.Xd("Name"));
                    }
                    EntitySetInfo entitySet = new EntitySetInfo();
                    entitySet.EntityType = Reader.Xd("EntityType");
                    entitySet.Name = Reader.Xd("Name");
                    entitySets.Add((object)entitySet);
                }
                else if (name.Equals("Singleton"))
                {
                    // Singletons go into the same list, so they are filtered, sorted and written
                    // exactly like entity sets.
                    EntitySetInfo entitySet = new EntitySetInfo();
                    entitySet.EntityType = Reader.Xd("Type");
                    entitySet.Name = Reader.Xd("Name");
                    entitySet.IsSingleton = true;
                    entitySets.Add((object)entitySet);
                }
                else if (name.Equals("NavigationPropertyBinding"))
                {
                    // The binding is stored on the entry at index o() - 1 of entitySets. Path is
                    // the key and Target the value that WriteEntityType reads.
                    EntitySetInfo entitySet = (EntitySetInfo)entitySets.P(entitySets.o() - 1);
                    entitySet.NavigationBindings.x(Reader.Xd("Path"), Reader.Xd("Target"));
                }
                else if (name.Equals("FunctionImport"))
                {
                    FunctionImportInfo function = new FunctionImportInfo();
                    function.Name = Reader.Xd("Name");
                    function.ReturnType = Reader.Xd("ReturnType");
                    function.EntitySet = Reader.Xd("EntitySet");
                    function.EntitySetPath = Reader.Xd("EntitySetPath");
                    // Each flag keeps its FunctionImportInfo default (IsSideEffecting true, the
                    // others false) whenever ParseHelper.ak holds for the attribute text.
                    if (!ParseHelper.ak(Reader.Xd("IsBindable")))
                    {
                        function.IsBindable = ParseHelper.Ip(Reader.Xd("IsBindable"), function.IsBindable);
                    }
                    if (!ParseHelper.ak(Reader.Xd("IsComposable")))
                    {
                        function.IsComposable = ParseHelper.Ip(Reader.Xd("IsComposable"), function.IsComposable);
                    }
                    if (!ParseHelper.ak(Reader.Xd("IsSideEffecting")))
                    {
                        function.IsSideEffecting = ParseHelper.Ip(Reader.Xd("IsSideEffecting"), function.IsSideEffecting);
                    }
                    function.HttpMethod = Reader.Xd("HttpMethod");
                    functionImports.Add((object)function);
                }
                else if (name.Equals("ReturnType") && currentPath.EndsWith("FunctionImport/ReturnType"))
                {
                    // The path check keeps ReturnType elements of other parents out. A nested
                    // ReturnType overwrites all three values taken from the FunctionImport
                    // attributes, even with empty text.
                    ReturnTypeInfo returnType = new ReturnTypeInfo();
                    returnType.EntitySet = Reader.Xd("EntitySet");
                    returnType.EntitySetPath = Reader.Xd("EntitySetPath");
                    returnType.Type = Reader.Xd("Type");
                    FunctionImportInfo function = (FunctionImportInfo)functionImports.g();
                    function.ReturnType = returnType.Type;
                    function.EntitySet = returnType.EntitySet;
                    function.EntitySetPath = returnType.EntitySetPath;
                }
                else if (name.Equals("Parameter") && currentPath.EndsWith("FunctionImport/Parameter"))
                {
                    // The path check keeps Parameter elements of other parents away from function
                    // imports. Numeric attributes go through ParseHelper.Lr only when
                    // ParseHelper.ak does not hold for them.
                    ParserState parameter = new ParserState();
                    if (!ParseHelper.ak(Reader.Xd("MaxLength")))
                    {
                        parameter.StartIndex = ParseHelper.Lr(Reader.Xd("MaxLength"));
                    }
                    if (!ParseHelper.ak(Reader.Xd("Nullable")))
                    {
                        parameter.IsDirty = ParseHelper.Ip(Reader.Xd("Nullable"), parameter.IsDirty);
                    }
                    if (!ParseHelper.ak(Reader.Xd("Precision")))
                    {
                        parameter.EndIndex = ParseHelper.Lr(Reader.Xd("Precision"));
                    }
                    if (!ParseHelper.ak(Reader.Xd("Scale")))
                    {
                        parameter.Depth = ParseHelper.Lr(Reader.Xd("Scale"));
                    }
                    if (!ParseHelper.ak(Reader.Xd("SRID")))
                    {
                        parameter.Position = ParseHelper.Lr(Reader.Xd("SRID"));
                    }
                    parameter.Value = Reader.Xd("Mode");
                    parameter.Label = Reader.Xd("Name");
                    FunctionImportInfo function = (FunctionImportInfo)functionImports.g();
                    function.Parameters.Add((object)parameter);
                }
                else if (name.Equals("Association"))
                {
                    // Registered under its namespace-qualified name, the form version-2
                    // Relationship attributes are looked up by.
                    AssociationInfo association = new AssociationInfo();
                    association.Name = Reader.Xd("Name");
                    associations.Add((object)association);
                    this.associationsByName.x(currentNamespace + "." + association.Name, association);
                }
                else if (currentPath.EndsWith("Association/End"))
                {
                    // An End is recorded only once at least one Association exists. Multiplicity
                    // goes into Value, Role into Extra and Type into Label.
                    if (associations.o() > 0)
                    {
                        MetadataInfo end = new MetadataInfo();
                        end.Value = Reader.Xd("Multiplicity");
                        end.Extra = Reader.Xd("Role");
                        end.Label = Reader.Xd("Type");
                        AssociationInfo association = (AssociationInfo)associations.g();
                        association.Ends.Add((object)end);
                    }
                }
                else if (currentPath.EndsWith("Association/ReferentialConstraint/Principal"))
                {
                    // The Principal and Dependent roles go to Prefix and Suffix. Their PropertyRef
                    // names go to Names and Tags, which WriteEntityType pairs up by position.
                    AssociationInfo association = (AssociationInfo)associations.g();
                    association.ReferentialConstraint.Prefix = Reader.Xd("Role");
                }
                else if (currentPath.EndsWith("Association/ReferentialConstraint/Dependent"))
                {
                    AssociationInfo association = (AssociationInfo)associations.g();
                    association.ReferentialConstraint.Suffix = Reader.Xd("Role");
                }
                else if (currentPath.EndsWith("Association/ReferentialConstraint/Principal/PropertyRef"))
                {
                    AssociationInfo association = (AssociationInfo)associations.g();
                    association.ReferentialConstraint.Names.Add((object)Reader.Xd("Name"));
                }
                else if (currentPath.EndsWith("Association/ReferentialConstraint/Dependent/PropertyRef"))
                {
                    AssociationInfo association = (AssociationInfo)associations.g();
                    association.ReferentialConstraint.Tags.Add((object)Reader.Xd("Name"));
                }
                else if (this.loadProperties)
                {
                    // These branches run only with loadProperties; without it, ComplexType and
                    // EnumType are not registered either. The checks compare full lower-case
                    // paths, so only a PropertyRef under EntityType/Key and a Property directly
                    // under EntityType in the Edmx/DataServices/Schema layout match. Key strings
                    // get the current namespace as a prefix.
                    if (name.Equals("PropertyRef") && currentPath.ToLower().Equals("/edmx/dataservices/schema/entitytype/key/propertyref"))
                    {
                        ((EntityTypeInfo)entityTypes.I(this.entityTypeIndex)).Keys.Add((object)(currentNamespace + "." + Reader.Xd("Name")));
                    }
                    else if (name.Equals("Property") && currentPath.ToLower().Equals("/edmx/dataservices/schema/entitytype/property"))
                    {
                        EdmProperty property = new EdmProperty();
                        property.Name = Reader.Xd("Name");
                        property.TypeName = Reader.Xd("Type");
                        property.Nullable = Reader.Xd("Nullable");
                        property.Unicode = Reader.Xd("Unicode");
                        property.MaxLength = Reader.Xd("MaxLength");
                        // Attributes whose lower-cased Reader.a value is not in standardAttributes
                        // are collected with a trailing comma. For example, if Reader.a gives
                        // Precision and Scale and Reader.o gives 10 and 2, the fields become
                        // "Precision,Scale," and "10,2,".
                        for (int i = 0; i < Reader.V(); i++)
                        {
                            if (this.standardAttributes.IndexOf((object)Reader.a(i).ToLower()) == -1)
                            {
                                property.OtherAttributeNames = property.OtherAttributeNames + Reader.a(i) + ",";
                                property.OtherAttributeValues = property.OtherAttributeValues + Reader.o(i) + ",";
                            }
                        }
                        // Cutting at the last comma removes the trailing separator:
                        // "Precision,Scale," becomes "Precision,Scale".
                        if (!ParseHelper.ak(property.OtherAttributeNames))
                        {
                            property.OtherAttributeNames = property.OtherAttributeNames.Substring(0, property.OtherAttributeNames.LastIndexOf(','));
                            property.OtherAttributeValues = property.OtherAttributeValues.Substring(0, property.OtherAttributeValues.LastIndexOf(','));
                        }
                        EntityTypeInfo entityType = (EntityTypeInfo)entityTypes.I(this.entityTypeIndex);
                        // Required depends only on keys seen earlier in the same EntityType, so a
                        // Key element that came after the Property would leave it "false".
                        if (entityType.Keys.Contains((object)(currentNamespace + "." + property.Name)))
                        {
                            property.Required = "true";
                        }
                        else
                        {
                            property.Required = "false";
                        }
                        // The property is added before its type is inspected, so the deferred
                        // PropertyIndex (count minus one) points at it. A complex property stays
                        // in the list next to its expanded members.
                        entityType.Properties.Add((object)property);

                        string typeName = property.TypeName;
                        // "Collection(" is 11 characters long, so J gets 11 and Length - 1, the
                        // closing parenthesis. For "Collection(NS.Tag)" those are 11 and 17.
                        if (property.TypeName.IndexOf("Collection(") == 0)
                        {
                            typeName = NameMatcher.J(typeName, 11, typeName.Length - 1);
                            property.TypeName = typeName;
                            property.IsCollection = true;
                        }
                        // Primitive "Edm." types need no lookup. Any other type is either an enum,
                        // which gets the ".Edm.String" suffix, a complex type expanded now, or a
                        // type deferred because it is not declared yet.
                        if (!property.TypeName.StartsWith("Edm."))
                        {
                            if (complexTypeIndexes.ContainsKey((object)property.TypeName))
                            {
                                int typeIndex = (int)complexTypeIndexes.y(property.TypeName);
                                if (complexTypes.I(typeIndex) is EnumTypeInfo)
                                {
                                    property.TypeName += ".Edm.String";
                                }
                                else
                                {
                                    ExpandComplexProperty(typeIndex, property, this.entityTypeIndex);
                                }
                            }
                            else
                            {
                                DeferredPropertyType deferred = new DeferredPropertyType();
                                deferred.EntityTypeIndex = this.entityTypeIndex;
                                deferred.PropertyIndex = entityType.Properties.o() - 1;
                                deferred.TypeName = property.TypeName;
                                deferredProperties.Add((object)deferred);
                            }
                        }
                    }
                    else if (name.Equals("NavigationProperty"))
                    {
                        // Version 4 fills Type, Partner, Nullable and ContainsTarget, while
                        // version 2 fills ToRole, FromRole and Relationship; whichever set is not
                        // read stays empty.
                        NavigationPropertyInfo navigation = new NavigationPropertyInfo();
                        navigation.Name = Reader.Xd("Name");
                        if (odataVersion >= 4d)
                        {
                            if (!ParseHelper.ak(Reader.Xd("ContainsTarget")))
                            {
                                navigation.ContainsTarget = ParseHelper.Ip(Reader.Xd("ContainsTarget"), false);
                            }
                            navigation.Partner = Reader.Xd("Partner");
                            navigation.Type = Reader.Xd("Type");
                            navigation.Nullable = Reader.Xd("Nullable");
                        }
                        else
                        {
                            navigation.ToRole = Reader.Xd("ToRole");
                            navigation.FromRole = Reader.Xd("FromRole");
                            navigation.Relationship = Reader.Xd("Relationship");
                        }
                        ((EntityTypeInfo)entityTypes.I(this.entityTypeIndex)).NavigationProperties.Add((object)navigation);
                    }
                    else if (name.Equals("ReferentialConstraint"))
                    {
                        // Below version 4 the element is ignored here, because its Principal and
                        // Dependent children are handled by the Association branches. For version
                        // 4 the constraint goes on the navigation property that
                        // NavigationProperties.D() returns for the current entity type.
                        if (odataVersion >= 4d)
                        {
                            EntityTypeInfo entityType = (EntityTypeInfo)entityTypes.I(this.entityTypeIndex);
                            if (entityType.NavigationProperties.S() > 0)
                            {
                                NavigationPropertyInfo navigation = entityType.NavigationProperties.D();
                                CollectionInfo constraint = new CollectionInfo();
                                constraint.Note = Reader.Xd("Property");
                                constraint.Comment = Reader.Xd("ReferencedProperty");
                                navigation.ReferentialConstraints.Add((object)constraint);
                            }
                        }
                    }
                    else if (name.Equals("ComplexType"))
                    {
                        // ComplexType and EnumType share this counter and complexTypes, so an
                        // index from complexTypeIndexes can point to either kind. Callers use "is
                        // EnumTypeInfo" to tell them apart.
                        complexTypeIndex++;
                        ComplexTypeInfo complexType = new ComplexTypeInfo();
                        complexType.Name = Reader.Xd("Name");
                        complexType.BaseType = Reader.Xd("BaseType");
                        complexType.Namespace = currentNamespace;
                        complexTypes.Add((object)complexType);
                        complexTypeIndexes.x(complexType.Namespace + "." + complexType.Name, (object)complexTypeIndex);
                    }
                    else if (name.Equals("EnumType"))
                    {
                        complexTypeIndex++;
                        EnumTypeInfo enumType = new EnumTypeInfo();
                        enumType.Name = Reader.Xd("Name");
                        if (!ParseHelper.ak(Reader.Xd("IsFlags")))
                        {
                            enumType.IsFlags = ParseHelper.Ip(Reader.Xd("IsFlags"), false);
                        }
                        if (!ParseHelper.ak(Reader.Xd("UnderlyingType")))
                        {
                            enumType.UnderlyingType = Reader.Xd("UnderlyingType");
                        }
                        enumType.Namespace = currentNamespace;
                        complexTypes.Add((object)enumType);
                        complexTypeIndexes.x(enumType.Namespace + "." + enumType.Name, (object)complexTypeIndex);
                    }
                    else if (name.Equals("Property") && currentPath.ToLower().Equals("/edmx/dataservices/schema/complextype/property"))
                    {
                        // Complex-type properties always get Required "false", with no collection
                        // or other-attribute handling. Their Type text is kept as read and later
                        // becomes part of the expanded type names.
                        EdmProperty property = new EdmProperty();
                        property.Name = Reader.Xd("Name");
                        property.TypeName = Reader.Xd("Type");
                        property.Nullable = Reader.Xd("Nullable");
                        property.Unicode = Reader.Xd("Unicode");
                        property.MaxLength = Reader.Xd("MaxLength");
                        property.Required = "false";
                        ((ComplexTypeInfo)complexTypes.I(complexTypeIndex)).Properties.Add((object)property);
                    }
                    else if (name.Equals("Member") && currentPath.ToLower().Equals("/edmx/dataservices/schema/enumtype/member"))
                    {
                        // The member goes to the entry at complexTypeIndex, which is the latest
                        // complex or enum type; Name is the key and Value the value.
                        EnumTypeInfo enumType = (EnumTypeInfo)complexTypes.I(complexTypeIndex);
                        enumType.Members.x(Reader.Xd("Name"), Reader.Xd("Value"));
                    }
                }
            }
            catch (Exception ex)
            {
                error = ex;
            }
        }

        /// <summary>
        /// This undoes the segment added by OnStartElement: NameMatcher.J gets 0 and the position
        /// of the last '/'.
        /// </summary>
        public void OnEndElement(string namespaceUri, string prefix, string name, bool isEmpty)
        {
            try
            {
                if (error == null)
                {
                    currentPath = NameMatcher.J(currentPath, 0, currentPath.LastIndexOf('/'));
                }
            }
            catch (Exception ex)
            {
                error = ex;
            }
        }

        /// <summary>
        /// Adds the members of a complex type (and of its base types) to the owning entity type
        /// as dotted properties.
        /// </summary>
        private void ExpandComplexProperty(int typeIndex, EdmProperty property, int ownerIndex)
        {
            // Example: property Address of type NS.Address with member City of type Edm.String
            // gives "Address.City", typed "NS.Address.Edm.String". Base-type members follow the
            // type's own members. Nested complex members are copied with their type and not
            // expanded further, and IsCollection and the other-attribute fields are not copied.
            ComplexTypeInfo complexType = (ComplexTypeInfo)complexTypes.I(typeIndex);
            for (int i = 0; i < complexType.Properties.o(); i++)
            {
                EdmProperty member = (EdmProperty)complexType.Properties.I(i);
                EdmProperty expanded = new EdmProperty();
                expanded.Name = property.Name + "." + member.Name;
                expanded.TypeName = property.TypeName + "." + member.TypeName;
                expanded.MaxLength = member.MaxLength;
                expanded.Nullable = member.Nullable;
                expanded.Unicode = member.Unicode;
                expanded.Required = member.Required;
                ((EntityTypeInfo)entityTypes.I(ownerIndex)).Properties.Add((object)expanded);
            }
            if (!ParseHelper.ak(complexType.BaseType) && complexTypeIndexes.ContainsKey((object)complexType.BaseType))
            {
                int baseIndex = (int)complexTypeIndexes.y(complexType.BaseType);
                ExpandComplexProperty(baseIndex, property, ownerIndex);
            }
        }

        /// <summary>
        /// A name such as "edmx:Edmx" goes to NameMatcher.l with the index just after the first
        /// colon. A name without a colon is returned unchanged.
        /// </summary>
        private string StripPrefix(string name)
        {
            if (name.IndexOf(':') != -1)
            {
                return NameMatcher.l(name, name.IndexOf(':') + 1);
            }
            return name;
        }
    }

    /// <summary>
    /// Keys holds strings of the form "Namespace.Property". Properties holds the declared
    /// EdmProperty entries plus the dotted members of expanded complex types.
    /// </summary>
    internal sealed class EntityTypeInfo
    {
        public string Name = "";
        public string Namespace = "";
        public string BaseType = "";
        public NodeList Keys = new NodeList();
        public NodeList Properties = new NodeList();
        public ItemList<NavigationPropertyInfo> NavigationProperties = new ItemList<NavigationPropertyInfo>();

        public EntityTypeInfo()
        {
        }
    }

    /// <summary>
    /// Also represents singletons. NavigationBindings maps a binding Path to its Target set name
    /// and is read only by the version-4 branch of WriteEntityType.
    /// </summary>
    internal sealed class EntitySetInfo
    {
        public string EntityType = "";
        public string Name = "";
        public bool IsSingleton = false;
        public FormatCache NavigationBindings = new FormatCache();

        public EntitySetInfo()
        {
        }
    }

    /// <summary>
    /// Attribute values are kept as text, exactly as read, and Required holds "true" or "false".
    /// TypeName may lose its Collection( wrapper, gain ".Edm.String" for an enum, or carry a dotted
    /// complex-type prefix on expanded members.
    /// </summary>
    internal sealed class EdmProperty
    {
        public string Name = "";
        public string TypeName = "";
        public string Nullable = "";
        public string Unicode = "";
        public string Required = "";
        public string MaxLength = "";
        public bool IsCollection = false;
        public string OtherAttributeNames = "";
        public string OtherAttributeValues = "";

        public EdmProperty()
        {
        }
    }

    /// <summary>
    /// Each ReferentialConstraints entry holds Property in Note and ReferencedProperty in Comment.
    /// </summary>
    internal sealed class NavigationPropertyInfo
    {
        public string Name = "";
        public string Type = "";
        public string ToRole = "";
        public string FromRole = "";
        public string Relationship = "";
        public string Nullable = "";
        public string Partner = "";
        public bool ContainsTarget = false;
        public ItemList<CollectionInfo> ReferentialConstraints = new ItemList<CollectionInfo>();

        public NavigationPropertyInfo()
        {
        }
    }

    /// <summary>
    /// The base class of EnumTypeInfo, so that both kinds fit into the one complexTypes list and
    /// its index table.
    /// </summary>
    internal class ComplexTypeInfo
    {
        public string Name = "";
        public string Namespace = "";
        public string BaseType = "";
        public NodeList Properties = new NodeList();

        public ComplexTypeInfo()
        {
        }
    }

    /// <summary>
    /// Members maps each member Name to its Value text. IsFlags is what gets passed as
    /// property_multiselect#.
    /// </summary>
    internal sealed class EnumTypeInfo : ComplexTypeInfo
    {
        public string UnderlyingType = "Edm.Int32";
        public bool IsFlags = false;
        public FormatCache Members = new FormatCache();

        public EnumTypeInfo()
        {
        }
    }

    /// <summary>
    /// Positions into entityTypes and into that type's Properties. They stay valid because
    /// resolution runs before SortProperties replaces any list.
    /// </summary>
    internal sealed class DeferredPropertyType
    {
        public int EntityTypeIndex = 0;
        public int PropertyIndex = 0;
        public string TypeName = "";

        public DeferredPropertyType()
        {
        }
    }

    /// <summary>
    /// Ends holds the association ends in document order. ReferentialConstraint stores the
    /// Principal Role in Prefix, the Dependent Role in Suffix, and the principal and dependent
    /// PropertyRef names in Names and Tags.
    /// </summary>
    internal sealed class AssociationInfo
    {
        public string Name = "";
        public NodeList Ends = new NodeList(2);
        public CollectionInfo ReferentialConstraint = new CollectionInfo();

        public AssociationInfo()
        {
        }
    }

    /// <summary>
    /// The flag defaults hold when the attributes are absent. ReturnType, EntitySet and
    /// EntitySetPath come from attributes and can be overwritten by a nested ReturnType element.
    /// </summary>
    internal sealed class FunctionImportInfo
    {
        public string Name = "";
        public string HttpMethod = "";
        public string ReturnType = "";
        public string EntitySet = "";
        public string EntitySetPath = "";
        public bool IsSideEffecting = true;
        public bool IsBindable = false;
        public bool IsComposable = false;
        public NodeList Parameters = new NodeList();

        public FunctionImportInfo()
        {
        }
    }

    /// <summary>
    /// Holds a nested ReturnType element's values only while they are copied onto the current
    /// FunctionImportInfo.
    /// </summary>
    internal sealed class ReturnTypeInfo
    {
        internal static byte[] ScratchBuffer;
        public string Type = "";
        public string EntitySet = "";
        public string EntitySetPath = "";

        public ReturnTypeInfo()
        {
        }
    }
}
