/*
 * Builds a model from a metadata XML document and writes it through caf. While parsing, y and G
 * keep currentPath as a slash path of element names, and y records schemas, entity, complex and
 * enum types, associations, entity sets, singletons and function imports into the lists and
 * name-to-position maps below, storing any exception in parseError instead of throwing it. After
 * J.Nj returns, g rethrows that error, resolves properties whose complex type was declared later,
 * sorts by name and writes a group of values for each selected entity set and each function
 * import, each group followed by caf.od. WriteEntityType does the per-set work, recursing into
 * base types and using WriteEnumInfo and the association data.
 */
namespace cx160C {
    using System;

    internal class Qgg : QgF, PS {
        /// <summary>
        /// Set from includeProperties in g. When false, y skips keys, properties, navigation
        /// properties, complex types and enum types, so entity output carries only names and kinds.
        /// </summary>
        private bool readProperties;

        /// <summary>
        /// g passes this instance to J.N before J.Nj runs, and y reads each element's attribute
        /// values through J.v, J.X, J.r and J.q.
        /// </summary>
        internal Pa J = new Pa();

        /// <summary>
        /// Position of the most recent EntityType in entityTypes. It starts at -1, so the first
        /// entity type gets 0. Keys, properties and navigation properties attach to the type at
        /// this position, so they must come after their EntityType element.
        /// </summary>
        private int entityTypeIndex = -1;

        /// <summary>
        /// One counter shared by ComplexType and EnumType elements, because both go into
        /// complexTypes; complex Property and enum Member elements attach to the entry at this
        /// position.
        /// </summary>
        private int complexTypeIndex = -1;

        /// <summary>
        /// Namespace of the latest Schema element. It prefixes entity, complex, enum and
        /// association names and key names; for example, Schema Namespace "NS" with EntityType
        /// "Order" is registered as "NS.Order".
        /// </summary>
        private string currentNamespace = "";

        /// <summary>
        /// Slash path of the element names y has entered, each passed through StripPrefix. Several
        /// tests in y compare its lowercased form with a full path, so an element nested at any
        /// other depth does not match them.
        /// </summary>
        private string currentPath = "";

        /// <summary>
        /// Empty unless caf.oU returns a value for "entityset"; in that case g writes only the sets
        /// for which Quj.i returns true.
        /// </summary>
        private string entitySetFilter = "";

        /// <summary>
        /// Maps a namespace-qualified entity type name to its position in entityTypes; entity sets
        /// and base types are resolved through it.
        /// </summary>
        private Qja entityTypeIndexes = new Qja();

        /// <summary>
        /// Maps an EntitySet's EntityType attribute to the set's name. It is filled only while Q is
        /// below 4 during parsing, and it supplies the target sets for association ends and
        /// constraints.
        /// </summary>
        private Qja entitySetsByType = new Qja();

        /// <summary>
        /// Maps a namespace-qualified complex or enum type name to its position in complexTypes.
        /// </summary>
        private Qja complexTypeIndexes = new Qja();

        /// <summary>
        /// Maps a namespace-qualified association name to its AssociationInfo; a navigation
        /// property's Relationship is looked up here.
        /// </summary>
        private Qja associationsByName = new Qja();

        /// <summary>
        /// Entity properties whose non-Edm type was not in complexTypeIndexes when they were read;
        /// g resolves them after parsing, once every type is known.
        /// </summary>
        private Qjo pendingComplexProperties = new Qjo();

        /// <summary>
        /// Entity types by position. entityTypeIndexes, entityTypeIndex and PendingComplexProperty
        /// all refer to these positions, and this class only adds to the list, never removes from
        /// it.
        /// </summary>
        private Qjo entityTypes = new Qjo();

        /// <summary>
        /// Holds both ComplexTypeInfo and EnumTypeInfo entries; each reader tells them apart with
        /// an is EnumTypeInfo test.
        /// </summary>
        private Qjo complexTypes = new Qjo();

        /// <summary>
        /// Associations in the order y adds them; End and ReferentialConstraint children attach to
        /// the entry that associations.H() returns.
        /// </summary>
        private Qjo associations = new Qjo();

        /// <summary>
        /// Entity sets and singletons together; g replaces this list with a copy sorted by Name
        /// before writing.
        /// </summary>
        private Qjo entitySets = new Qjo();

        /// <summary>
        /// Function imports; nested ReturnType and Parameter elements attach to the entry that
        /// functionImports.H() returns. g replaces this list with a name-sorted copy.
        /// </summary>
        private Qjo functionImports = new Qjo();

        /// <summary>
        /// Lowercased names of the attributes that have their own PropertyInfo fields; any other
        /// attribute on an entity Property goes into OtherAttributeNames and OtherAttributeValues.
        /// </summary>
        private Qjo standardAttributes = new Qjo();

        /// <summary>
        /// The first exception caught in y or G. Once it is set, both methods skip their work, and
        /// g rethrows it after J.Nj, wrapped in a new Qrj unless it already is one.
        /// </summary>
        private Exception parseError = null;

        /// <summary>
        /// caf is read for options through oU and written through bt, KR and od. The names added
        /// here are compared with lowercased attribute names.
        /// </summary>
        public Qgg(Qrr output) {
            caf = output;
            standardAttributes.Add("name");
            standardAttributes.Add("type");
            standardAttributes.Add("nullable");
            standardAttributes.Add("unicode");
            standardAttributes.Add("maxlength");
        }

        /// <summary>
        /// Entry point. It configures J, reads the entityset and sortcolumns options, parses
        /// metadata through J.Nj, rethrows any stored failure, resolves pending complex properties,
        /// and then writes entity sets followed by function imports.
        /// </summary>
        public void g(string metadata, bool includeProperties) {
            readProperties = includeProperties;
            J.N(this);
            J.j(false);
            J.a(false);
            // An empty entityset option leaves the filter empty, and then every set is written.
            if (!Qbb.Pt(caf.oU("entityset"))) {
                entitySetFilter = caf.oU("entityset");
            }

            // Column sorting is on unless the sortcolumns option turns it off.
            bool sortColumns = Qbb.p(caf.oU("sortcolumns"), true);
            J.Nj(metadata);
            // y and G never throw; they store the failure, so it only surfaces here, after parsing
            // has finished.
            if (parseError != null) {
                if ((parseError) is Qrj) {
                    throw (Qrj)parseError;
                } else {
                    throw new Qrj("xml", Qbb.gu(parseError));
                }
            }

            if (readProperties) {
                // Each pending entry stores owner and property positions, so the properties list
                // must not be reordered before this loop. A type name never declared as a complex
                // type is skipped.
                for (int i = 0; i < pendingComplexProperties.u(); i++) {
                    PendingComplexProperty pending = (PendingComplexProperty)pendingComplexProperties.D(i);
                    EntityTypeInfo owner = (EntityTypeInfo)entityTypes.D(pending.EntityTypeIndex);
                    PropertyInfo pendingProperty = (PropertyInfo)owner.Properties.D(pending.PropertyIndex);
                    if (complexTypeIndexes.ContainsKey(pending.TypeName)) {
                        // An enum is not flattened. The property type instead gets the
                        // ".Edm.String" suffix that WriteEnumInfo later looks for, for example
                        // "NS.Color" becomes "NS.Color.Edm.String".
                        if (complexTypes.D((int)complexTypeIndexes.Y(pending.TypeName)) is EnumTypeInfo) {
                            pendingProperty.Type = pendingProperty.Type + ".Edm.String";
                            continue;
                        }
                        // Adds the flattened members to the owner's property list after the
                        // existing entries; the original property stays where it is.
                        ExpandComplexProperty((int)complexTypeIndexes.Y(pending.TypeName), pendingProperty, pending.EntityTypeIndex);
                    }
                }
            }

            // Sets are sorted by Name with string.CompareTo, so they are written in that order no
            // matter how they appear in the document.
            entitySets = SortEntitySets(entitySets);
            // useprimarykeys is off unless given; it changes only the order in which
            // WriteEntityType writes key properties.
            bool usePrimaryKeys = Qbb.p(caf.oU("useprimarykeys"), false);
            for (int i = 0; i < entitySets.u(); i++) {
                EntitySetInfo entitySet = (EntitySetInfo)entitySets.D(i);
                // An empty filter accepts every set; otherwise Quj.i decides for each set name.
                if (entitySetFilter.Equals("") || (!Qbb.Pt(entitySetFilter) && Quj.i(entitySetFilter, entitySet.Name))) {
                    // The set's EntityType attribute must equal the namespace-qualified name that
                    // y registered, for example "NS.Order".
                    EntityTypeInfo entityType = (EntityTypeInfo)entityTypes.W((int)entityTypeIndexes.Y(entitySet.EntityType));
                    // This replaces the type's list, which is safe only because pending properties
                    // were already resolved by position above. It runs again for each further set
                    // of the same type.
                    if (sortColumns) {
                        entityType.Properties = SortProperties(entityType.Properties);
                    }

                    // Each selected set produces entityname, entityset, entitykind ("Singleton" or
                    // "EntitySet"), schemanamespace, the per-property and navigation values from
                    // WriteEntityType, and odataversion from Q (4 is written as "4"), followed by
                    // caf.od.
                    caf.bt("entityname", entityType.Name);
                    caf.bt("entityset", entitySet.Name);
                    caf.bt("entitykind", entitySet.IsSingleton ? "Singleton" : "EntitySet");
                    caf.bt("schemanamespace", entityType.Namespace);
                    WriteEntityType(entityType, entitySet, usePrimaryKeys);
                    caf.bt("odataversion", String.Concat(base.Q));
                    caf.od();
                }
            }

            // Each function import produces its own group followed by caf.od. Booleans are written
            // as "True" or "False", and each parameter field goes through caf.KR with the
            // parameter's position p. A facet that was never given is written as "-1".
            functionImports = SortFunctionImports(functionImports);
            for (int i = 0; i < functionImports.u(); i++) {
                FunctionImportInfo function = (FunctionImportInfo)functionImports.D(i);
                caf.bt("functionimport_name", function.Name);
                caf.bt("functionimport_entityset", function.EntitySet);
                caf.bt("functionimport_entitysetpath", function.EntitySetPath);
                caf.bt("functionimport_httpmethod", function.HttpMethod);
                caf.bt("functionimport_returntype", function.ReturnType);
                caf.bt("functionimport_isbindable", String.Concat(function.IsBindable));
                caf.bt("functionimport_iscomposable", String.Concat(function.IsComposable));
                caf.bt("functionimport_issideeffecting", String.Concat(function.IsSideEffecting));
                for (int p = 0; p < function.Parameters.u(); p++) {
                    FunctionParameterInfo parameter = (FunctionParameterInfo)function.Parameters.D(p);
                    caf.KR("functionimport_param_mode", parameter.Mode, p);
                    caf.KR("functionimport_param_name", parameter.Name, p);
                    caf.KR("functionimport_param_maxlength", String.Concat(parameter.MaxLength), p);
                    caf.KR("functionimport_param_nullable", String.Concat(parameter.Nullable), p);
                    caf.KR("functionimport_param_precision", String.Concat(parameter.Precision), p);
                    caf.KR("functionimport_param_scale", String.Concat(parameter.Scale), p);
                    caf.KR("functionimport_param_srid", String.Concat(parameter.Srid), p);
                }

                caf.od();
            }
        }

        /// <summary>
        /// Writes the key, property, navigation and association values of one entity type for
        /// entitySet. When BaseType names a registered entity type, that type is written first
        /// through recursion, so inherited members come before the type's own; a BaseType that is
        /// not registered is ignored.
        /// </summary>
        private void WriteEntityType(EntityTypeInfo entityType, EntitySetInfo entitySet, bool usePrimaryKeys) {
            if (!(Qbb.Pt(entityType.BaseType) || !entityTypeIndexes.ContainsKey(entityType.BaseType))) {
                int baseIndex = (int)entityTypeIndexes.Y(entityType.BaseType);
                WriteEntityType((EntityTypeInfo)entityTypes.W(baseIndex), entitySet, usePrimaryKeys);
            }

            // Each key is written as its qualified name, for example "NS.OrderID".
            for (int k = 0; k < entityType.Keys.u(); k++) {
                string key = (string)entityType.Keys.D(k);
                caf.bt("key#", key);
                // With usePrimaryKeys set, each key property is written first and skipped below,
                // so it is not written again.
                if (usePrimaryKeys) {
                    for (int p = 0; p < entityType.Properties.u(); p++) {
                        PropertyInfo property = (PropertyInfo)entityType.Properties.D(p);
                        // Keys are stored as namespace plus name, so this comparison rebuilds that
                        // form: key "NS.OrderID" matches property "OrderID" when the namespace is
                        // "NS". Only the first match is written.
                        if ((key.Equals(String.Concat(entityType.Namespace, ".", property.Name)))) {
                            caf.bt("property_name#", property.Name);
                            caf.bt("property_nullable#", property.Nullable);
                            caf.bt("property_type#", property.Type);
                            caf.bt("property_maxlength#", property.MaxLength);
                            caf.bt("property_unicode#", property.Unicode);
                            caf.bt("property_required#", property.Required);
                            caf.bt("property_iskey#", "true");
                            caf.bt("property_iscollection#", String.Concat(property.IsCollection));
                            caf.bt("property_otherattrnames#", property.OtherAttributeNames);
                            caf.bt("property_otherattrvalues#", property.OtherAttributeValues);
                            WriteEnumInfo(property.Type);
                            break;
                        }
                    }
                }
            }

            // With usePrimaryKeys set, keys come first in Keys order and this loop writes the
            // remaining properties. Without it, every property is written here in list order.
            for (int p = 0; p < entityType.Properties.u(); p++) {
                PropertyInfo property = (PropertyInfo)entityType.Properties.D(p);
                if (usePrimaryKeys && entityType.Keys.Contains(String.Concat(entityType.Namespace, ".", property.Name))) {
                    continue;
                }
                caf.bt("property_name#", property.Name);
                caf.bt("property_nullable#", property.Nullable);
                caf.bt("property_type#", property.Type);
                caf.bt("property_maxlength#", property.MaxLength);
                caf.bt("property_unicode#", property.Unicode);
                caf.bt("property_required#", property.Required);
                // iskey is computed the same way as the skip test above, giving "True" or "False".
                caf.bt("property_iskey#", String.Concat(entityType.Keys.Contains(String.Concat(entityType.Namespace, ".", property.Name))));
                caf.bt("property_iscollection#", String.Concat(property.IsCollection));
                caf.bt("property_otherattrnames#", property.OtherAttributeNames);
                caf.bt("property_otherattrvalues#", property.OtherAttributeValues);
                WriteEnumInfo(property.Type);
            }

            // When Q is below 4 and Relationship resolves to an association, the target set and
            // collection flag come from the association end. When Q is 4 or more, they come from
            // Type and the set's bindings, and only this case builds constraint lists. When Q is
            // below 4 and no association resolves, neither value is written for the property.
            for (int p = 0; p < entityType.NavigationProperties.q(); p++) {
                NavigationPropertyInfo navigationProperty = entityType.NavigationProperties.i(p);
                // Relationship is compared with the namespace-qualified association name, for
                // example "NS.Order_Customer".
                AssociationInfo association = (AssociationInfo)associationsByName.Y(navigationProperty.Relationship);
                string referencedProperties = "";
                string constraintProperties = "";
                if ((base.Q < 4d) && !(Qbb.Pt(navigationProperty.Relationship) || association == null)) {
                    string targetType = "";
                    string multiplicity = "";
                    // Takes the first end whose Role equals ToRole; when none matches, targetType
                    // and multiplicity stay empty.
                    for (int n = 0; n < association.Ends.u(); n++) {
                        AssociationEndInfo end = (AssociationEndInfo)association.Ends.W(n);
                        if (end.Role.Equals(navigationProperty.ToRole)) {
                            targetType = end.Type;
                            multiplicity = end.Multiplicity;
                            break;
                        }
                    }

                    string targetSet = (string)entitySetsByType.Y(targetType);
                    caf.bt("navigationproperty_entityset#", targetSet);
                    // Only "0..1" and "1" count as single. Any other value, such as "*" or the
                    // empty string left when no end matched, is written as a collection.
                    if (!(multiplicity.Equals("0..1") || multiplicity.Equals("1"))) {
                        caf.bt("navigationproperty_iscollection#", "true");
                    } else {
                        caf.bt("navigationproperty_iscollection#", "false");
                    }
                } else {
                    if ((base.Q >= 4d)) {
                        // A type such as "Collection(NS.Order)" is a collection; a plain
                        // "NS.Customer" is not.
                        if ((navigationProperty.Type.StartsWith("Collection("))) {
                            caf.bt("navigationproperty_iscollection#", "true");
                        } else {
                            caf.bt("navigationproperty_iscollection#", "false");
                        }

                        // Bindings are stored by their Path, so a navigation property finds its
                        // target set through its own Name.
                        string targetSet = (string)entitySet.NavigationBindings.Y(navigationProperty.Name);
                        caf.bt("navigationproperty_entityset#", targetSet);
                        // Constraint lists are built only when a binding target exists and differs
                        // from the current set, so a navigation property that points back to its
                        // own set gets empty lists.
                        if (!(Qbb.Pt(targetSet) || targetSet.Equals(entitySet.Name))) {
                            for (int c = 0; c < navigationProperty.ReferentialConstraints.q(); c++) {
                                if (c > 0) {
                                    referencedProperties += ",";
                                    constraintProperties += ",";
                                }

                                // For example, target "Customers" with the constraints CustomerID
                                // to ID and Region to Region gives "Customers.ID,Customers.Region"
                                // and "CustomerID,Region"; the entries are paired by position.
                                referencedProperties = referencedProperties + (string)entitySet.NavigationBindings.Y(navigationProperty.Name) + "." + navigationProperty.ReferentialConstraints.u(c).ReferencedProperty;
                                constraintProperties += navigationProperty.ReferentialConstraints.u(c).Property;
                            }
                        }
                    }
                }

                // These fields are written for every navigation property on every branch; the
                // fields that do not apply to the current Q keep the empty defaults of
                // NavigationPropertyInfo.
                caf.bt("navigationproperty_name#", navigationProperty.Name);
                caf.bt("navigationproperty_torole#", navigationProperty.ToRole);
                caf.bt("navigationproperty_fromrole#", navigationProperty.FromRole);
                caf.bt("navigationproperty_relationship#", navigationProperty.Relationship);
                caf.bt("navigationproperty_type#", navigationProperty.Type);
                caf.bt("navigationproperty_nullable#", navigationProperty.Nullable);
                caf.bt("navigationproperty_partner#", navigationProperty.Partner);
                caf.bt("navigationproperty_containstarget#", String.Concat(navigationProperty.ContainsTarget));
                caf.bt("navigationproperty_constraintreferencedproperties#", referencedProperties ?? "");
                caf.bt("navigationproperty_constraintproperties#", constraintProperties ?? "");
            }

            // Every association in the model is checked against this entity type, not only the
            // ones its navigation properties name. An association counts only when its principal
            // and dependent property lists are non-empty and of equal length.
            for (int n = 0; n < associations.u(); n++) {
                AssociationInfo association = (AssociationInfo)associations.W(n);
                if ((association.Constraint.PrincipalProperties.q() != 0 && association.Constraint.PrincipalProperties.q() == association.Constraint.DependentProperties.q())) {
                    // Ends 0 and 1 are read directly, so an association reaching this point needs
                    // at least two ends.
                    AssociationEndInfo ownEnd = (AssociationEndInfo)association.Ends.W(0);
                    AssociationEndInfo otherEnd = (AssociationEndInfo)association.Ends.W(1);
                    // A type is matched both as "NS.Name" and as a bare "Name". If the second end
                    // names this type, the ends are swapped so that ownEnd is this type's end.
                    if ((otherEnd.Type.Equals(String.Concat(entityType.Namespace, ".", entityType.Name)) || otherEnd.Type.Equals(entityType.Name))) {
                        AssociationEndInfo swap = otherEnd;
                        otherEnd = ownEnd;
                        ownEnd = swap;
                    }

                    // Values are written only when this type is the dependent end, the other end
                    // is a different type with an entry in entitySetsByType, and DependentRole
                    // names ownEnd's role. Because entitySetsByType is filled only while Q is
                    // below 4, these values appear only in that case.
                    if (((ownEnd.Type.Equals(String.Concat(entityType.Namespace, ".", entityType.Name)) || ownEnd.Type.Equals(entityType.Name)) && ((!otherEnd.Type.Equals(String.Concat(entityType.Namespace, ".", entityType.Name)) && !otherEnd.Type.Equals(entityType.Name)) && entitySetsByType.ContainsKey(otherEnd.Type)) && association.Constraint.DependentRole.Equals(ownEnd.Role))) {
                        string referencedProperties = "";
                        string constraintProperties = "";
                        for (int c = 0; c < association.Constraint.PrincipalProperties.q(); c++) {
                            if (c > 0) {
                                referencedProperties += ",";
                                constraintProperties += ",";
                            }

                            // For example, principal "ID" and dependent "CustomerID" with other
                            // set "Customers" give "Customers.ID" and "CustomerID"; principal and
                            // dependent entries are paired by position.
                            referencedProperties = referencedProperties + (string)entitySetsByType.Y(otherEnd.Type) + "." + association.Constraint.PrincipalProperties.u(c);
                            constraintProperties += association.Constraint.DependentProperties.u(c);
                        }

                        // Inside the base type recursion, the base type runs this same loop, so
                        // its association values are written too.
                        caf.bt("association_constraintreferencedproperties#", referencedProperties);
                        caf.bt("association_constraintproperties#", constraintProperties);
                    }
                }
            }
        }

        /// <summary>
        /// Writes multiselect, values and members for one property type. For a registered enum,
        /// member names and values are comma-joined in the order names.of yields them, and
        /// multiselect is IsFlags. For any other type, it writes "False" and two empty strings, so
        /// every property gets all three fields.
        /// </summary>
        private void WriteEnumInfo(string type) {
            string values = "";
            string members = "";
            bool isFlags = false;
            // Enum-typed properties carry the ".Edm.String" suffix, so they take this branch.
            // Quj.Kz, given 0 and the position of that marker, produces the name that is looked up
            // next.
            if ((type.IndexOf(".Edm.") > 0)) {
                type = Quj.Kz(type, 0, type.IndexOf(".Edm."));
            }

            if (complexTypeIndexes.ContainsKey(type)) {
                int index = (int)complexTypeIndexes.Y(type);
                if ((complexTypes.D(index) is EnumTypeInfo)) {
                    EnumTypeInfo enumType = (EnumTypeInfo)complexTypes.D(index);
                    Qjd names = enumType.Members.r();
                    while (names.oE()) {
                        if (members.Length > 0) {
                            members += ",";
                            values += ",";
                        }

                        string name = (string)names.of();
                        members += name;
                        values = String.Concat(values, enumType.Members.Y(name));
                    }

                    isFlags = enumType.IsFlags;
                }
            }

            caf.bt("property_multiselect#", String.Concat(isFlags));
            caf.bt("property_values#", values);
            caf.bt("property_members#", members);
        }

        /// <summary>
        /// Builds a new list. For each input item, it scans the new list for the first entry whose
        /// Name compares greater and passes the item and that position to sorted.r; when no entry
        /// compares greater, the item goes to Add. An equal name never takes the place of an
        /// existing entry. The input list is not changed.
        /// </summary>
        private Qjo SortEntitySets(Qjo list) {
            Qjo sorted = new Qjo();
            for (int i = 0; i < list.u(); i++) {
                EntitySetInfo item = (EntitySetInfo)list.W(i);
                bool inserted = false;
                for (int j = 0; j < sorted.u(); j++) {
                    EntitySetInfo other = (EntitySetInfo)sorted.W(j);
                    if ((item.Name.CompareTo(other.Name) < 0)) {
                        sorted.r(item, j);
                        inserted = true;
                        break;
                    }
                }

                if (!inserted) {
                    sorted.Add(item);
                }
            }

            return sorted;
        }

        /// <summary>
        /// Uses the same name-ordered scheme as SortEntitySets, applied to FunctionImportInfo.Name.
        /// </summary>
        private Qjo SortFunctionImports(Qjo list) {
            Qjo sorted = new Qjo();
            for (int i = 0; i < list.u(); i++) {
                FunctionImportInfo item = (FunctionImportInfo)list.W(i);
                bool inserted = false;
                for (int j = 0; j < sorted.u(); j++) {
                    FunctionImportInfo other = (FunctionImportInfo)sorted.W(j);
                    if ((item.Name.CompareTo(other.Name) < 0)) {
                        sorted.r(item, j);
                        inserted = true;
                        break;
                    }
                }

                if (!inserted) {
                    sorted.Add(item);
                }
            }

            return sorted;
        }

        /// <summary>
        /// Uses the same scheme for PropertyInfo.Name, so a flattened member such as "Addr.City"
        /// sorts by its whole dotted name among the plain names.
        /// </summary>
        private Qjo SortProperties(Qjo list) {
            Qjo sorted = new Qjo();
            for (int i = 0; i < list.u(); i++) {
                PropertyInfo item = (PropertyInfo)list.W(i);
                bool inserted = false;
                for (int j = 0; j < sorted.u(); j++) {
                    PropertyInfo other = (PropertyInfo)sorted.W(j);
                    if ((item.Name.CompareTo(other.Name) < 0)) {
                        sorted.r(item, j);
                        inserted = true;
                        break;
                    }
                }

                if (!inserted) {
                    sorted.Add(item);
                }
            }

            return sorted;
        }

        /// <summary>
        /// This method and the ones below have empty bodies, so of the PS members only y and G
        /// change the model.
        /// </summary>
        public void AU(byte[] data) {
        }

        public void lC(string text) {
        }

        public void lb(string text) {
        }

        public void KE(int code, string text) {
        }

        public void Kx(string name, string[] values) {
        }

        public void ln(string text) {
        }

        public void lA(string text) {
        }

        public void ll(string text) {
        }

        public void KP(string name, string value) {
        }

        public void KU(string name, string value) {
        }

        /// <summary>
        /// Handles one element. It appends the element name to currentPath, then runs the tests
        /// below in a fixed order, and the first match decides how the element is recorded.
        /// Element-name tests use elementName as received, while path tests use the stripped
        /// currentPath. Any exception is kept in parseError, and later calls skip all of this.
        /// </summary>
        public void y(string namespaceUri, string localName, string elementName, bool isEmpty) {
            try {
                if (parseError == null) {
                    currentPath = currentPath + "/" + StripPrefix(elementName);
                    // Only a root Version of exactly "4.0" sets Q to 4. Every later Q test in y
                    // relies on this happening before the schema content.
                    if ((currentPath.ToLower().Equals("/edmx"))) {
                        string version = J.v("Version");
                        if ((!Qbb.Pt(version) && version.Equals("4.0"))) {
                            base.Q = 4d;
                            j(8, String.Concat("Set detected ODataVersion based on $metadata to: ", base.Q));
                        }
                    }

                    // Every name registered after this Schema element is prefixed with its
                    // Namespace until the next Schema element.
                    if ((elementName.Equals("Schema"))) {
                        this.currentNamespace = J.v("Namespace");
                    } else {
                        // The counter is incremented before the type is added, so the first type
                        // gets 0 both in entityTypes and in entityTypeIndexes.
                        if ((elementName.Equals("EntityType"))) {
                            entityTypeIndex++;
                            EntityTypeInfo entityType = new EntityTypeInfo();
                            entityType.BaseType = J.v("BaseType");
                            entityType.Name = J.v("Name");
                            entityType.Namespace = this.currentNamespace;
                            entityTypes.Add(entityType);
                            entityTypeIndexes.q(String.Concat(this.currentNamespace, ".", entityType.Name), entityTypeIndex);
                        } else {
                            if ((elementName.Equals("EntitySet"))) {
                                // Only when Q is below 4 is the set also recorded by its
                                // EntityType attribute, for association target lookups.
                                if ((base.Q < 4d)) {
                                    entitySetsByType.q(J.v("EntityType"), J.v("Name"));
                                }

                                EntitySetInfo entitySet = new EntitySetInfo();
                                entitySet.EntityType = J.v("EntityType");
                                entitySet.Name = J.v("Name");
                                entitySets.Add(entitySet);
                            } else {
                                // A singleton reads its type from Type instead of EntityType, and
                                // it shares the entity set list, so it is filtered, sorted and
                                // written like a set.
                                if ((elementName.Equals("Singleton"))) {
                                    EntitySetInfo singleton = new EntitySetInfo();
                                    singleton.EntityType = J.v("Type");
                                    singleton.Name = J.v("Name");
                                    singleton.IsSingleton = true;
                                    entitySets.Add(singleton);
                                } else {
                                    // Attaches Path and Target to the EntitySetInfo at position
                                    // entitySets.u() - 1; WriteEntityType later looks Target up by
                                    // navigation property name.
                                    if ((elementName.Equals("NavigationPropertyBinding"))) {
                                        EntitySetInfo lastSet = (EntitySetInfo)entitySets.W(entitySets.u() - 1);
                                        lastSet.NavigationBindings.q(J.v("Path"), J.v("Target"));
                                    } else {
                                        // IsBindable and IsComposable start as false and
                                        // IsSideEffecting as true; each is reassigned only when
                                        // its attribute passes the Qbb.Pt check.
                                        if ((elementName.Equals("FunctionImport"))) {
                                            FunctionImportInfo function = new FunctionImportInfo();
                                            function.Name = J.v("Name");
                                            function.ReturnType = J.v("ReturnType");
                                            function.EntitySet = J.v("EntitySet");
                                            function.EntitySetPath = J.v("EntitySetPath");
                                            if (!Qbb.Pt(J.v("IsBindable"))) {
                                                function.IsBindable = Qbb.p(J.v("IsBindable"), function.IsBindable);
                                            }

                                            if (!Qbb.Pt(J.v("IsComposable"))) {
                                                function.IsComposable = Qbb.p(J.v("IsComposable"), function.IsComposable);
                                            }

                                            if (!Qbb.Pt(J.v("IsSideEffecting"))) {
                                                function.IsSideEffecting = Qbb.p(J.v("IsSideEffecting"), function.IsSideEffecting);
                                            }

                                            function.HttpMethod = J.v("HttpMethod");
                                            functionImports.Add(function);
                                        } else {
                                            // The EndsWith test limits this branch to ReturnType
                                            // directly inside FunctionImport. It overwrites the
                                            // import's ReturnType, EntitySet and EntitySetPath
                                            // with this element's values.
                                            if ((elementName.Equals("ReturnType") && currentPath.EndsWith("FunctionImport/ReturnType"))) {
                                                ReturnTypeInfo returnType = new ReturnTypeInfo();
                                                returnType.EntitySet = J.v("EntitySet");
                                                returnType.EntitySetPath = J.v("EntitySetPath");
                                                returnType.Type = J.v("Type");
                                                FunctionImportInfo function = (FunctionImportInfo)functionImports.H();
                                                function.ReturnType = returnType.Type;
                                                function.EntitySet = returnType.EntitySet;
                                                function.EntitySetPath = returnType.EntitySetPath;
                                            } else {
                                                // Only Parameter elements directly inside
                                                // FunctionImport are recorded. Facets whose
                                                // attributes are absent keep their -1 defaults, and
                                                // Nullable stays false.
                                                if ((elementName.Equals("Parameter") && currentPath.EndsWith("FunctionImport/Parameter"))) {
                                                    FunctionParameterInfo parameter = new FunctionParameterInfo();
                                                    if (!Qbb.Pt(J.v("MaxLength"))) {
                                                        parameter.MaxLength = Qbb.Pe(J.v("MaxLength"));
                                                    }

                                                    if (!Qbb.Pt(J.v("Nullable"))) {
                                                        parameter.Nullable = Qbb.p(J.v("Nullable"), parameter.Nullable);
                                                    }

                                                    if (!Qbb.Pt(J.v("Precision"))) {
                                                        parameter.Precision = Qbb.Pe(J.v("Precision"));
                                                    }

                                                    if (!Qbb.Pt(J.v("Scale"))) {
                                                        parameter.Scale = Qbb.Pe(J.v("Scale"));
                                                    }

                                                    if (!Qbb.Pt(J.v("SRID"))) {
                                                        parameter.Srid = Qbb.Pe(J.v("SRID"));
                                                    }

                                                    parameter.Mode = J.v("Mode");
                                                    parameter.Name = J.v("Name");
                                                    FunctionImportInfo function = (FunctionImportInfo)functionImports.H();
                                                    function.Parameters.Add(parameter);
                                                } else {
                                                    // The association is registered by qualified name,
                                                    // for example "NS.Order_Customer", which is the form
                                                    // a navigation property's Relationship is compared
                                                    // against.
                                                    if ((elementName.Equals("Association"))) {
                                                        AssociationInfo association = new AssociationInfo();
                                                        association.Name = J.v("Name");
                                                        this.associations.Add(association);
                                                        associationsByName.q(String.Concat(this.currentNamespace, ".", association.Name), association);
                                                    } else {
                                                        // End elements under an Association are added to the
                                                        // association that associations.H() returns; this
                                                        // branch is reached only when associations.u() is
                                                        // above 0.
                                                        if ((currentPath.EndsWith("Association/End"))) {
                                                            if ((this.associations.u() > 0)) {
                                                                AssociationEndInfo end = new AssociationEndInfo();
                                                                end.Multiplicity = J.v("Multiplicity");
                                                                end.Role = J.v("Role");
                                                                end.Type = J.v("Type");
                                                                AssociationInfo association = (AssociationInfo)this.associations.H();
                                                                association.Ends.Add(end);
                                                            }
                                                        } else {
                                                            // The Principal and Dependent roles and their
                                                            // PropertyRef names fill the constraint of the
                                                            // association that associations.H() returns. Each
                                                            // path test matches its own suffix, so a PropertyRef
                                                            // never falls into a role branch.
                                                            if ((currentPath.EndsWith("Association/ReferentialConstraint/Principal"))) {
                                                                AssociationInfo association = (AssociationInfo)this.associations.H();
                                                                association.Constraint.PrincipalRole = J.v("Role");
                                                            } else {
                                                                if ((currentPath.EndsWith("Association/ReferentialConstraint/Dependent"))) {
                                                                    AssociationInfo association = (AssociationInfo)this.associations.H();
                                                                    association.Constraint.DependentRole = J.v("Role");
                                                                } else {
                                                                    if ((currentPath.EndsWith("Association/ReferentialConstraint/Principal/PropertyRef"))) {
                                                                        AssociationInfo association = (AssociationInfo)this.associations.H();
                                                                        association.Constraint.PrincipalProperties.Add(J.v("Name"));
                                                                    } else {
                                                                        if ((currentPath.EndsWith("Association/ReferentialConstraint/Dependent/PropertyRef"))) {
                                                                            AssociationInfo association = (AssociationInfo)this.associations.H();
                                                                            association.Constraint.DependentProperties.Add(J.v("Name"));
                                                                        } else {
                                                                            // Everything below is gathered only when
                                                                            // includeProperties was set.
                                                                            if ((readProperties)) {
                                                                                // Only a PropertyRef at this exact depth counts as a
                                                                                // key, and it is stored qualified, for example
                                                                                // "NS.OrderID", to match the checks in
                                                                                // WriteEntityType.
                                                                                if ((elementName.Equals("PropertyRef") && currentPath.ToLower().Equals("/edmx/dataservices/schema/entitytype/key/propertyref"))) {
                                                                                    ((EntityTypeInfo)entityTypes.D(entityTypeIndex)).Keys.Add(String.Concat(this.currentNamespace, ".", J.v("Name")));
                                                                                } else {
                                                                                    if ((elementName.Equals("Property") && currentPath.ToLower().Equals("/edmx/dataservices/schema/entitytype/property"))) {
                                                                                        PropertyInfo property = new PropertyInfo();
                                                                                        property.Name = J.v("Name");
                                                                                        property.Type = J.v("Type");
                                                                                        property.Nullable = J.v("Nullable");
                                                                                        property.Unicode = J.v("Unicode");
                                                                                        property.MaxLength = J.v("MaxLength");
                                                                                        // Every attribute whose lowercased name is not in
                                                                                        // standardAttributes adds an entry and a trailing
                                                                                        // comma to both strings. Two extra attributes give
                                                                                        // "A,B,", which the step below cuts at the last
                                                                                        // comma to "A,B".
                                                                                        for (int i = 0; i < J.X(); i++) {
                                                                                            if ((standardAttributes.IndexOf(J.r(i).ToLower()) == -1)) {
                                                                                                property.OtherAttributeNames = property.OtherAttributeNames + J.r(i) + ",";
                                                                                                property.OtherAttributeValues = property.OtherAttributeValues + J.q(i) + ",";
                                                                                            }
                                                                                        }

                                                                                        if (!Qbb.Pt(property.OtherAttributeNames)) {
                                                                                            property.OtherAttributeNames = property.OtherAttributeNames.Substring(0, property.OtherAttributeNames.LastIndexOf(','));
                                                                                            property.OtherAttributeValues = property.OtherAttributeValues.Substring(0, property.OtherAttributeValues.LastIndexOf(','));
                                                                                        }

                                                                                        // Required is "true" only for a key that was already
                                                                                        // read, so Key elements must come before the
                                                                                        // Property elements for this to hold.
                                                                                        if ((((EntityTypeInfo)entityTypes.D(entityTypeIndex)).Keys.Contains(String.Concat(this.currentNamespace, ".", property.Name)))) {
                                                                                            property.Required = "true";
                                                                                        } else {
                                                                                            property.Required = "false";
                                                                                        }

                                                                                        ((EntityTypeInfo)entityTypes.D(entityTypeIndex)).Properties.Add(property);
                                                                                        // For a type that starts with "Collection(", Type is
                                                                                        // replaced by the Quj.Kz result and IsCollection is
                                                                                        // set, so the lookups below use the replaced value.
                                                                                        // The property is the same object already in the
                                                                                        // list, so the change is visible there as well.
                                                                                        string typeName = property.Type;
                                                                                        if ((property.Type.IndexOf("Collection(") == 0)) {
                                                                                            typeName = Quj.Kz(typeName, 11, typeName.Length - 1);
                                                                                            property.Type = typeName;
                                                                                            property.IsCollection = true;
                                                                                        }

                                                                                        // Types outside "Edm." are resolved here. A
                                                                                        // registered enum gets the ".Edm.String" suffix, a
                                                                                        // registered complex type is flattened right away,
                                                                                        // and an unknown name, such as a complex type
                                                                                        // declared later, is queued with the property's
                                                                                        // position for g.
                                                                                        if ((!property.Type.StartsWith("Edm."))) {
                                                                                            if (this.complexTypeIndexes.ContainsKey(property.Type)) {
                                                                                                int index = (int)this.complexTypeIndexes.Y(property.Type);
                                                                                                if ((complexTypes.D(index) is EnumTypeInfo)) {
                                                                                                    property.Type = property.Type + ".Edm.String";
                                                                                                } else {
                                                                                                    ExpandComplexProperty(index, property, entityTypeIndex);
                                                                                                }
                                                                                            } else {
                                                                                                PendingComplexProperty pending = new PendingComplexProperty();
                                                                                                pending.EntityTypeIndex = entityTypeIndex;
                                                                                                pending.PropertyIndex = ((EntityTypeInfo)entityTypes.D(entityTypeIndex)).Properties.u() - 1;
                                                                                                pending.TypeName = property.Type;
                                                                                                pendingComplexProperties.Add(pending);
                                                                                            }
                                                                                        }
                                                                                    } else {
                                                                                        // The navigation property attaches to the entity
                                                                                        // type at entityTypeIndex. Which attributes it reads
                                                                                        // depends on Q at this point.
                                                                                        if ((elementName.Equals("NavigationProperty"))) {
                                                                                            NavigationPropertyInfo navigationProperty = new NavigationPropertyInfo();
                                                                                            navigationProperty.Name = J.v("Name");
                                                                                            if ((base.Q >= 4d)) {
                                                                                                if (!Qbb.Pt(J.v("ContainsTarget"))) {
                                                                                                    navigationProperty.ContainsTarget = Qbb.p(J.v("ContainsTarget"), false);
                                                                                                }

                                                                                                navigationProperty.Partner = J.v("Partner");
                                                                                                navigationProperty.Type = J.v("Type");
                                                                                                navigationProperty.Nullable = J.v("Nullable");
                                                                                            } else {
                                                                                                navigationProperty.ToRole = J.v("ToRole");
                                                                                                navigationProperty.FromRole = J.v("FromRole");
                                                                                                navigationProperty.Relationship = J.v("Relationship");
                                                                                            }

                                                                                            ((EntityTypeInfo)entityTypes.D(entityTypeIndex)).NavigationProperties.Add(navigationProperty);
                                                                                        } else {
                                                                                            // When Q is 4 or more, the constraint attaches to
                                                                                            // the navigation property that
                                                                                            // NavigationProperties.r() returns. When Q is below
                                                                                            // 4, an Association's ReferentialConstraint element
                                                                                            // reaches this point and is ignored, because its
                                                                                            // Principal and Dependent children were handled
                                                                                            // above.
                                                                                            if ((elementName.Equals("ReferentialConstraint"))) {
                                                                                                if ((base.Q >= 4d)) {
                                                                                                    if ((((EntityTypeInfo)entityTypes.D(entityTypeIndex)).NavigationProperties.q() > 0)) {
                                                                                                        NavigationPropertyInfo navigationProperty = ((EntityTypeInfo)entityTypes.D(entityTypeIndex)).NavigationProperties.r();
                                                                                                        ReferentialConstraintInfo constraint = new ReferentialConstraintInfo();
                                                                                                        constraint.Property = J.v("Property");
                                                                                                        constraint.ReferencedProperty = J.v("ReferencedProperty");
                                                                                                        navigationProperty.ReferentialConstraints.Add(constraint);
                                                                                                    }
                                                                                                }
                                                                                            } else {
                                                                                                // Complex types share complexTypeIndex with enums
                                                                                                // and are registered by qualified name, for example
                                                                                                // "NS.Address".
                                                                                                if ((elementName.Equals("ComplexType"))) {
                                                                                                    complexTypeIndex++;
                                                                                                    ComplexTypeInfo complexType = new ComplexTypeInfo();
                                                                                                    complexType.Name = J.v("Name");
                                                                                                    complexType.BaseType = J.v("BaseType");
                                                                                                    complexType.Namespace = this.currentNamespace;
                                                                                                    complexTypes.Add(complexType);
                                                                                                    this.complexTypeIndexes.q(String.Concat(complexType.Namespace, ".", complexType.Name), complexTypeIndex);
                                                                                                } else {
                                                                                                    // IsFlags stays false and UnderlyingType stays
                                                                                                    // "Edm.Int32" unless their attributes are present.
                                                                                                    if ((elementName.Equals("EnumType"))) {
                                                                                                        complexTypeIndex++;
                                                                                                        EnumTypeInfo enumType = new EnumTypeInfo();
                                                                                                        enumType.Name = J.v("Name");
                                                                                                        if (!Qbb.Pt(J.v("IsFlags"))) {
                                                                                                            enumType.IsFlags = Qbb.p(J.v("IsFlags"), false);
                                                                                                        }

                                                                                                        if (!Qbb.Pt(J.v("UnderlyingType"))) {
                                                                                                            enumType.UnderlyingType = J.v("UnderlyingType");
                                                                                                        }

                                                                                                        enumType.Namespace = this.currentNamespace;
                                                                                                        complexTypes.Add(enumType);
                                                                                                        this.complexTypeIndexes.q(String.Concat(enumType.Namespace, ".", enumType.Name), complexTypeIndex);
                                                                                                    } else {
                                                                                                        // Complex type properties always get Required
                                                                                                        // "false". They receive no other-attribute lists and
                                                                                                        // no collection handling, and they keep a complex
                                                                                                        // Type as written.
                                                                                                        if ((elementName.Equals("Property") && currentPath.ToLower().Equals("/edmx/dataservices/schema/complextype/property"))) {
                                                                                                            PropertyInfo property = new PropertyInfo();
                                                                                                            property.Name = J.v("Name");
                                                                                                            property.Type = J.v("Type");
                                                                                                            property.Nullable = J.v("Nullable");
                                                                                                            property.Unicode = J.v("Unicode");
                                                                                                            property.MaxLength = J.v("MaxLength");
                                                                                                            property.Required = "false";
                                                                                                            ((ComplexTypeInfo)complexTypes.D(complexTypeIndex)).Properties.Add(property);
                                                                                                        } else {
                                                                                                            // Each Member is stored on the enum at
                                                                                                            // complexTypeIndex by Name with its Value, which
                                                                                                            // WriteEnumInfo joins later.
                                                                                                            if ((elementName.Equals("Member") && currentPath.ToLower().Equals("/edmx/dataservices/schema/enumtype/member"))) {
                                                                                                                EnumTypeInfo enumType = (EnumTypeInfo)complexTypes.D(complexTypeIndex);
                                                                                                                enumType.Members.q(J.v("Name"), J.v("Value"));
                                                                                                            }
                                                                                                        }
                                                                                                    }
                                                                                                }
                                                                                            }
                                                                                        }
                                                                                    }
                                                                                }
                                                                            }
                                                                        }
                                                                    }
                                                                }
                                                            }
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            } catch (Exception error) {
                // Keeping the error stops all further model building; g rethrows it once J.Nj
                // returns.
                parseError = error;
            }
        }

        /// <summary>
        /// Pairs with y. y adds "/" and a name to currentPath, and this passes currentPath with the
        /// position of its last "/" to Quj.Kz. The calls must stay balanced for the path tests in y
        /// to see the correct path.
        /// </summary>
        public void G(string namespaceUri, string localName, string elementName, bool isEmpty) {
            try {
                if (parseError == null) {
                    currentPath = Quj.Kz(currentPath, 0, currentPath.LastIndexOf('/'));
                }
            } catch (Exception error) {
                parseError = error;
            }
        }

        /// <summary>
        /// Flattens a complex type into the entity type at ownerIndex. For each member, it adds a
        /// property named property.Name plus "." plus the member name, with a type built the same
        /// way, copying MaxLength, Nullable, Unicode and Required. For example, "Addr" of type
        /// "NS.Address" with member "City" of type "Edm.String" adds "Addr.City" typed
        /// "NS.Address.Edm.String".
        /// </summary>
        private void ExpandComplexProperty(int typeIndex, PropertyInfo property, int ownerIndex) {
            ComplexTypeInfo complexType = (ComplexTypeInfo)complexTypes.D(typeIndex);
            for (int i = 0; i < complexType.Properties.u(); i++) {
                PropertyInfo member = (PropertyInfo)complexType.Properties.D(i);
                PropertyInfo expanded = new PropertyInfo();
                expanded.Name = property.Name + "." + member.Name;
                expanded.Type = property.Type + "." + member.Type;
                expanded.MaxLength = member.MaxLength;
                expanded.Nullable = member.Nullable;
                expanded.Unicode = member.Unicode;
                expanded.Required = member.Required;
                ((EntityTypeInfo)entityTypes.D(ownerIndex)).Properties.Add(expanded);
            }

            // Members of a registered base complex type are appended after the type's own members,
            // still prefixed with the derived property's name and type.
            if ((!Qbb.Pt(complexType.BaseType) && this.complexTypeIndexes.ContainsKey(complexType.BaseType))) {
                int baseIndex = (int)this.complexTypeIndexes.Y(complexType.BaseType);
                ExpandComplexProperty(baseIndex, property, ownerIndex);
            }
        }

        /// <summary>
        /// When the name contains ":", it is passed to Quj.u with the position just after the first
        /// colon; otherwise it is returned as given. Only currentPath uses this result.
        /// </summary>
        private string StripPrefix(string name) {
            string result;
            if ((name.IndexOf(':') != -1)) {
                result = Quj.u(name, name.IndexOf(':') + 1);
            } else {
                result = name;
            }

            return result;
        }
    }
}
