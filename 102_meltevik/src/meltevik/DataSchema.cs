/*
 * Turns an OData $metadata XML string into lists of entity types, entity sets, complex and enum
 * types, associations and function imports, then writes them out through clz. M and W, which
 * receive element names, keep a slash-separated path of the current element and fill those lists
 * and lookup fields as elements appear, storing any exception in parseError instead of letting it
 * escape. g drives the whole run: it hands the metadata to reader, rethrows a stored error,
 * resolves properties whose complex or enum type was declared after them, then sorts entity sets
 * and function imports by name and writes each one followed by a clz.qp call. WriteEntity emits
 * inherited base-type members before the entity's own keys, properties, navigation properties and
 * association constraints.
 */
using System;
using System.Data;

namespace meltevik {
	/// <summary>
	/// Holds the parse state shared between the element handlers M and W and the writing done by g;
	/// an instance is meant for one g call, since the lists are never cleared.
	/// </summary>
	internal class XBk : XBL, QL {
		/// <summary>
		/// Copied from g's columns argument; when false, M skips keys, properties, navigation
		/// properties, complex and enum types, so entities are written without columns.
		/// </summary>
		private bool includeColumns;
		internal Qf reader = new Qf();
		/// <summary>
		/// Position in entityTypes of the most recent EntityType element; starts at -1 so the first
		/// entity gets 0. Key, Property and NavigationProperty elements attach to the entity at
		/// this position.
		/// </summary>
		private int entityIndex = -1;
		/// <summary>
		/// Shared by ComplexType and EnumType so each value matches the position in complexTypes,
		/// where both kinds are stored together.
		/// </summary>
		private int complexTypeIndex = -1;
		private string schemaNamespace = "";
		/// <summary>
		/// Slash-separated element path, e.g. "/Edmx/DataServices/Schema/EntityType/Property",
		/// grown by M and trimmed by W.
		/// </summary>
		private string currentPath = "";
		/// <summary>
		/// Stays empty unless g reads a value from the entityset setting, and an empty value
		/// disables set filtering.
		/// </summary>
		private string entitySetFilter = "";
		/// <summary>
		/// Filled with a namespace-qualified entity type name and that entity's position in
		/// entityTypes.
		/// </summary>
		private XOj entityTypeIndexes = new XOj();
		/// <summary>
		/// Filled only for metadata below version 4, with an EntitySet's EntityType value and the
		/// set's Name.
		/// </summary>
		private XOj entitySetsByType = new XOj();
		private XOj complexTypeIndexes = new XOj();
		private XOj associationsByName = new XOj();
		/// <summary>
		/// Properties whose non-Edm type was not yet known when the property was read; g resolves
		/// them after parsing finishes.
		/// </summary>
		private XIM pendingProperties = new XIM();
		private XIM entityTypes = new XIM();
		private XIM complexTypes = new XIM();
		private XIM associations = new XIM();
		private XIM entitySets = new XIM();
		private XIM functionImports = new XIM();
		/// <summary>
		/// Lowercased attribute names that have their own MetadataProperty fields; any other
		/// Property attribute goes into OtherAttributeNames and OtherAttributeValues.
		/// </summary>
		private XIM standardAttributes = new XIM();
		/// <summary>
		/// First exception raised inside M or W; once set, both handlers stop doing work and g
		/// rethrows it after parsing.
		/// </summary>
		private Exception parseError = null;
		public XBk(XHB owner) {
			clz = owner;
			standardAttributes.Add((object)"name");
			standardAttributes.Add((object)"type");
			standardAttributes.Add((object)"nullable");
			standardAttributes.Add((object)"unicode");
			standardAttributes.Add((object)"maxlength");
		}
		/// <summary>
		/// Order matters: the entityset setting must be read before parsing, the error check and
		/// pending-type resolution must follow it, and writing comes last, because WriteEntity
		/// relies on every type and association having been collected.
		/// </summary>
		public void g(string metadata, bool columns) {
			includeColumns = columns;
			reader.t(this);
			reader.Q(false);
			reader.I(false);
			if ((XDz.WB(clz.qL("entityset")) == false)) {
				this.entitySetFilter = clz.qL("entityset");
			}
			bool sortColumns = XDz.C(clz.qL("sortcolumns"), true);
			reader.EF(metadata);
			// An error already of type XHz is rethrown as it is; anything else is wrapped in a new
			// XHz tagged "xml".
			if ((parseError != null)) {
				if ((parseError is XHz)) {
					throw (XHz)parseError;
				} else {
					throw new XHz("xml", XDz.hy(parseError));
				}
			}
			// Resolves properties whose type was declared later in the document than the property
			// itself. Types still unknown now are left with their raw type name.
			if ((includeColumns == true)) {
				for (int i = 0; (i < this.pendingProperties.w()); i++) {
					var pending = (MetadataPendingProperty) this.pendingProperties.K(i);
					if ((this.complexTypeIndexes.ContainsKey((object)pending.TypeName) == false)) {
						continue;
					}
					var entity = (MetadataEntityType) this.entityTypes.K(pending.EntityIndex);
					var property = (MetadataProperty) entity.Properties.K(pending.PropertyIndex);
					// Enum-typed properties get ".Edm.String" appended to their type, e.g.
					// "NS.Color" becomes "NS.Color.Edm.String"; WriteEnumInfo later uses the part
					// before ".Edm." to look the enum up again.
					if ((this.complexTypes.K((int) complexTypeIndexes.S(pending.TypeName)) is MetadataEnumType)) {
						property.Type += ".Edm.String";
						continue;
					}
					ExpandComplexProperty((int) complexTypeIndexes.S(pending.TypeName), property, pending.EntityIndex);
				}
			}
			entitySets = SortEntitySets(entitySets);
			bool usePrimaryKeys = XDz.C(clz.qL("useprimarykeys"), false);
			for (int i = 0; (i < entitySets.w()); i++) {
				var entitySet = (MetadataEntitySet) entitySets.K(i);
				// With a filter set, an entity set is written only if XOv.Q accepts the filter for
				// its name.
				if (((this.entitySetFilter.Equals("") == false)
					&& ((XDz.WB(this.entitySetFilter) == true) || (XOv.Q(this.entitySetFilter, entitySet.Name) == false)))) {
					continue;
				}
				var entity = (MetadataEntityType) this.entityTypes.R((int) entityTypeIndexes.S(entitySet.EntityType));
				// Sorting replaces the entity's Properties list with a name-ordered copy before
				// anything is written for it.
				if ((sortColumns == true)) {
					entity.Properties = SortProperties(entity.Properties);
				}
				clz.rJ("entityname", entity.Name);
				clz.rJ("entityset", entitySet.Name);
				clz.rJ("schemanamespace", entity.Namespace);
				WriteEntity(entity, entitySet, usePrimaryKeys);
				// odataversion is written after the entity's members, as either the default or 4
				// when M saw an Edmx Version of "4.0".
				clz.rJ("odataversion", ("" + cmc));
				// Each entity set that passes the filter ends with one qp call, after its name,
				// namespace and members have been set.
				clz.qp();
			}
			functionImports = this.SortFunctionImports(functionImports);
			for (int i = 0; (i < functionImports.w()); i++) {
				var function = (MetadataFunctionImport) functionImports.K(i);
				clz.rJ("functionimport_name", function.Name);
				clz.rJ("functionimport_entityset", function.EntitySet);
				clz.rJ("functionimport_entitysetpath", function.EntitySetPath);
				clz.rJ("functionimport_httpmethod", function.HttpMethod);
				clz.rJ("functionimport_returntype", function.ReturnType);
				clz.rJ("functionimport_isbindable", ("" + function.IsBindable));
				clz.rJ("functionimport_iscomposable", ("" + function.IsComposable));
				clz.rJ("functionimport_issideeffecting", ("" + function.IsSideEffecting));
				// Parameter values are passed with their position p, so a function import with
				// three parameters sends each name with positions 0, 1 and 2.
				for (int p = 0; (p < function.Parameters.w()); p++) {
					var parameter = (MetadataParameter) function.Parameters.K(p);
					clz.cb("functionimport_param_mode", parameter.Mode, p);
					clz.cb("functionimport_param_name", parameter.Name, p);
					clz.cb("functionimport_param_maxlength", ("" + parameter.MaxLength), p);
					clz.cb("functionimport_param_nullable", ("" + parameter.Nullable), p);
					clz.cb("functionimport_param_precision", ("" + parameter.Precision), p);
					clz.cb("functionimport_param_scale", ("" + parameter.Scale), p);
					clz.cb("functionimport_param_srid", ("" + parameter.Srid), p);
				}
				clz.qp();
			}
		}
		/// <summary>
		/// Recurses into the base type first, so for Employee deriving from Person, Person's keys,
		/// properties and navigation properties are emitted before Employee's. A base type name
		/// missing from entityTypeIndexes is skipped silently.
		/// </summary>
		private void WriteEntity(MetadataEntityType entity, MetadataEntitySet entitySet, bool usePrimaryKeys) {
			if ((XDz.WB(entity.BaseType) == false)) {
				if ((this.entityTypeIndexes.ContainsKey((object)entity.BaseType) == true)) {
					int baseIndex = (int) entityTypeIndexes.S(entity.BaseType);
					WriteEntity((MetadataEntityType) this.entityTypes.R(baseIndex), entitySet, usePrimaryKeys);
				}
			}
			// Keys hold namespace-qualified names such as "NS.ID", so the match below compares
			// against the entity namespace joined to each property name.
			for (int k = 0; (k < entity.Keys.w()); k++) {
				string key = (string) entity.Keys.K(k);
				clz.rJ("key#", key);
				if ((usePrimaryKeys == true)) {
					for (int q = 0; (q < entity.Properties.w()); q++) {
						var property = (MetadataProperty) entity.Properties.K(q);
						if ((key.Equals((entity.Namespace + ("." + property.Name))) == true)) {
							clz.rJ("property_name#", property.Name);
							clz.rJ("property_nullable#", property.Nullable);
							clz.rJ("property_type#", property.Type);
							clz.rJ("property_maxlength#", property.MaxLength);
							clz.rJ("property_unicode#", property.Unicode);
							clz.rJ("property_required#", property.Required);
							clz.rJ("property_iskey#", "true");
							clz.rJ("property_iscollection#", ("" + property.IsCollection));
							clz.rJ("property_otherattrnames#", property.OtherAttributeNames);
							clz.rJ("property_otherattrvalues#", property.OtherAttributeValues);
							WriteEnumInfo(property.Type);
							// The general loop below skips key properties so it does not emit
							// them a second time. This leaves key columns first, in key order.
							break;
						}
					}
				}
			}
			for (int q = 0; (q < entity.Properties.w()); q++) {
				var property = (MetadataProperty) entity.Properties.K(q);
				// Keys were already emitted in the loop above when usePrimaryKeys is true;
				// skipping them here keeps each property written once.
				if ((usePrimaryKeys == true) && (entity.Keys.Contains((entity.Namespace + ("." + property.Name))) == true)) {
					continue;
				}
				clz.rJ("property_name#", property.Name);
				clz.rJ("property_nullable#", property.Nullable);
				clz.rJ("property_type#", property.Type);
				clz.rJ("property_maxlength#", property.MaxLength);
				clz.rJ("property_unicode#", property.Unicode);
				clz.rJ("property_required#", property.Required);
				clz.rJ("property_iskey#", ("" + entity.Keys.Contains((entity.Namespace + ("." + property.Name)))));
				clz.rJ("property_iscollection#", ("" + property.IsCollection));
				clz.rJ("property_otherattrnames#", property.OtherAttributeNames);
				clz.rJ("property_otherattrvalues#", property.OtherAttributeValues);
				WriteEnumInfo(property.Type);
			}
			for (int q = 0; (q < entity.NavigationProperties.t()); q++) {
				var navigation = entity.NavigationProperties.m(q);
				var association = (MetadataAssociation) associationsByName.S(navigation.Relationship);
				string referencedProperties = "";
				string constraintProperties = "";
				// Before version 4 the target set and collection flag come from the association
				// named in Relationship. If that association is missing, neither this branch nor
				// the version 4 branch runs, and no entity set or collection flag is written for
				// the navigation property.
				if ((cmc < 4d)
					&& ((XDz.WB(navigation.Relationship) == false) && (association != null))) {
					string targetType = "";
					string multiplicity = "";
					for (int e = 0; (e < association.Ends.w()); e++) {
						var end = (MetadataAssociationEnd) association.Ends.R(e);
						// Finds the association end whose Role value equals the navigation's
						// ToRole; its Type and Multiplicity give the target entity type and
						// cardinality.
						if ((end.J.Equals(navigation.ToRole) == true)) {
							targetType = end.Y;
							multiplicity = end.p;
							break;
						}
					}
					var targetSet = (string) entitySetsByType.S(targetType);
					clz.rJ("navigationproperty_entityset#", targetSet);
					// Multiplicity "0..1" or "1" means a single related entity; any other value,
					// such as "*", is treated as a collection.
					if (((multiplicity.Equals("0..1") == true) || (multiplicity.Equals("1") == true))) {
						clz.rJ("navigationproperty_iscollection#", "false");
					} else {
						clz.rJ("navigationproperty_iscollection#", "true");
					}
				} else if ((cmc >= 4d)) {
					if ((navigation.Type.StartsWith("Collection(") == true)) {
						clz.rJ("navigationproperty_iscollection#", "true");
					} else {
						clz.rJ("navigationproperty_iscollection#", "false");
					}
					// Version 4 takes the target set from this entity set's
					// NavigationPropertyBinding whose Path equals the navigation name.
					string targetSet = (string) entitySet.NavigationBindings.S(navigation.Name);
					clz.rJ("navigationproperty_entityset#", targetSet);
					// Constraints are written only for bindings to another set. Example: a binding
					// to "Customers" with Property "CustomerID" and ReferencedProperty "ID" gives
					// referenced "Customers.ID" and constraint "CustomerID"; further constraints
					// are joined with commas.
					if (((XDz.WB(targetSet) == false) && (targetSet.Equals(entitySet.Name) == false))) {
						for (int c = 0; (c < navigation.Constraints.t()); c++) {
							if ((c > 0)) {
								referencedProperties += ",";
								constraintProperties += ",";
							}
							referencedProperties = (((referencedProperties + ((string) entitySet.NavigationBindings.S(navigation.Name))) + ".") + navigation.Constraints.n(c).p);
							constraintProperties += navigation.Constraints.n(c).k;
						}
					}
				}
				clz.rJ("navigationproperty_name#", navigation.Name);
				clz.rJ("navigationproperty_torole#", navigation.ToRole);
				clz.rJ("navigationproperty_fromrole#", navigation.FromRole);
				clz.rJ("navigationproperty_relationship#", navigation.Relationship);
				clz.rJ("navigationproperty_type#", navigation.Type);
				clz.rJ("navigationproperty_nullable#", navigation.Nullable);
				clz.rJ("navigationproperty_partner#", navigation.Partner);
				clz.rJ("navigationproperty_containstarget#", ("" + navigation.ContainsTarget));
				clz.rJ("navigationproperty_constraintreferencedproperties#", referencedProperties);
				clz.rJ("navigationproperty_constraintproperties#", constraintProperties);
			}
			// Scans every association, not just ones tied to a navigation property, to find
			// referential constraints where this entity is the dependent side.
			for (int a = 0; (a < associations.w()); a++) {
				var association = (MetadataAssociation) associations.R(a);
				// Skips associations with no principal PropertyRef names or whose principal and
				// dependent PropertyRef counts differ, so the two lists below can be paired by
				// position.
				if (((association.Constraint.D.t() == 0) || (association.Constraint.D.t() != association.Constraint.y.t()))) {
					continue;
				}
				var ownEnd = (MetadataAssociationEnd) association.Ends.R(0);
				var otherEnd = (MetadataAssociationEnd) association.Ends.R(1);
				// Orients the two ends so ownEnd is the one whose Type is this entity, matched
				// either namespace-qualified or by bare name.
				if ((((otherEnd.Y.Equals((entity.Namespace + ("." + entity.Name))) == true) || (otherEnd.Y.Equals(entity.Name) == true))
					&& ((ownEnd.Y.Equals((entity.Namespace + ("." + entity.Name))) == false) && (ownEnd.Y.Equals(entity.Name) == false)))) {
					var swap = otherEnd;
					otherEnd = ownEnd;
					ownEnd = swap;
				}
				// Writes only when ownEnd is this entity, the other end is a different type that
				// has an entity set, and the Dependent role of the constraint is this entity's
				// role. For Order depending on Customer via CustomerID to ID, this gives
				// "Customers.ID" and "CustomerID".
				if ((((ownEnd.Y.Equals((entity.Namespace + ("." + entity.Name))) == true) || (ownEnd.Y.Equals(entity.Name) == true))
					&& ((((otherEnd.Y.Equals((entity.Namespace + ("." + entity.Name))) == false) && (otherEnd.Y.Equals(entity.Name) == false)) && (entitySetsByType.ContainsKey((object)otherEnd.Y) == true)) && (association.Constraint.E.Equals(ownEnd.J) == true)))) {
					string referencedProperties = "";
					string constraintProperties = "";
					for (int c = 0; (c < association.Constraint.D.t()); c++) {
						if ((c > 0)) {
							referencedProperties += ",";
							constraintProperties += ",";
						}
						referencedProperties = ((((referencedProperties + ((string) entitySetsByType.S(otherEnd.Y))) + ".") + association.Constraint.D.n(c)));
						constraintProperties += association.Constraint.y.n(c);
					}
					clz.rJ("association_constraintreferencedproperties#", referencedProperties);
					clz.rJ("association_constraintproperties#", constraintProperties);
				}
			}
		}
		/// <summary>
		/// Always writes the three enum values, even for non-enum types, where multiselect is False
		/// and values and members are empty, so each property gets a full set.
		/// </summary>
		private void WriteEnumInfo(string typeName) {
			string values = "";
			string members = "";
			bool multiSelect = false;
			// Enum-typed properties carry an appended ".Edm.String"; the part before it is the
			// enum's qualified name used for the lookup below.
			if ((typeName.IndexOf(".Edm.") > 0)) {
				typeName = XOv.v(typeName, 0, typeName.IndexOf(".Edm."));
			}
			if ((this.complexTypeIndexes.ContainsKey((object)typeName) == true)) {
				int index = (int) this.complexTypeIndexes.S(typeName);
				if ((this.complexTypes.K(index) is MetadataEnumType)) {
					MetadataEnumType enumType = (MetadataEnumType) this.complexTypes.K(index);
					XOL iterator = enumType.Members.C();
					// Members and values are joined in parallel with commas, so the nth name in
					// members matches the nth entry in values.
					while ((iterator.qh() == true)) {
						if ((members.Length > 0)) {
							members += ",";
							values += ",";
						}
						string member = (string) iterator.qb();
						members += member;
						values = (values + enumType.Members.S(member));
					}
					// An enum marked IsFlags allows combined values, reported as multiselect.
					multiSelect = enumType.IsFlags;
				}
			}
			clz.rJ("property_multiselect#", ("" + multiSelect));
			clz.rJ("property_values#", values);
			clz.rJ("property_members#", members);
		}
		/// <summary>
		/// Insertion sort by Name: each item goes before the first sorted item with a greater name,
		/// or at the end. Items with equal names keep their input order; e.g. b, a, b2 becomes a,
		/// b, b2. Cost grows with the square of the count.
		/// </summary>
		private XIM SortEntitySets(XIM list) {
			XIM sorted = new XIM();
			for (int e = 0; (e < list.w()); e++) {
				MetadataEntitySet item = (MetadataEntitySet) list.R(e);
				bool inserted = false;
				for (int o = 0; (o < sorted.w()); o++) {
					MetadataEntitySet current = (MetadataEntitySet) sorted.R(o);
					if ((item.Name.CompareTo(current.Name) < 0)) {
						sorted.P(item, o);
						inserted = true;
						break;
					}
				}
				if ((inserted == false)) {
					sorted.Add((object)item);
				}
			}
			XIM result = sorted;
			return result;
		}
		/// <summary>
		/// Same stable name-ordered insertion sort as SortEntitySets, applied to function imports.
		/// </summary>
		private XIM SortFunctionImports(XIM list) {
			XIM sorted = new XIM();
			for (int e = 0; (e < list.w()); e++) {
				MetadataFunctionImport item = (MetadataFunctionImport) list.R(e);
				bool inserted = false;
				for (int o = 0; (o < sorted.w()); o++) {
					MetadataFunctionImport current = (MetadataFunctionImport) sorted.R(o);
					if ((item.Name.CompareTo(current.Name) < 0)) {
						sorted.P(item, o);
						inserted = true;
						break;
					}
				}
				if ((inserted == false)) {
					sorted.Add((object)item);
				}
			}
			XIM result = sorted;
			return result;
		}
		/// <summary>
		/// Same stable name-ordered insertion sort, applied to an entity's properties when
		/// sortcolumns is on.
		/// </summary>
		private XIM SortProperties(XIM list) {
			XIM sorted = new XIM();
			for (int e = 0; (e < list.w()); e++) {
				MetadataProperty item = (MetadataProperty) list.R(e);
				bool inserted = false;
				for (int o = 0; (o < sorted.w()); o++) {
					MetadataProperty current = (MetadataProperty) sorted.R(o);
					if ((item.Name.CompareTo(current.Name) < 0)) {
						sorted.P(item, o);
						inserted = true;
						break;
					}
				}
				if ((inserted == false)) {
					sorted.Add((object)item);
				}
			}
			XIM result = sorted;
			return result;
		}
		/// <summary>
		/// Left empty; only M and W act on the metadata.
		/// </summary>
		public void EL(byte[] data) {
		}
		public void sT(string value) {
		}
		public void sr(string value) {
		}
		public void ch(int index, string value) {
		}
		public void cV(string name, string[] values) {
		}
		public void sX(string value) {
		}
		public void sE(string value) {
		}
		public void ss(string value) {
		}
		public void cf(string name, string value) {
		}
		public void cL(string name, string value) {
		}
		/// <summary>
		/// Every exception is caught and stored in parseError, so a fault in one element stops all
		/// further handling without escaping.
		/// </summary>
		public void M(string namespaceUri, string localName, string elementName, bool isEmpty) {
			try {
				if ((parseError == null)) {
					// The path uses names with any prefix removed, so "edmx:Edmx" adds "/Edmx";
					// the element tests below compare elementName itself.
					currentPath = ((currentPath + "/") + StripPrefix(elementName));
					if ((currentPath.ToLower().Equals("/edmx") == true)) {
						string version = reader.Em("Version");
						// Only an exact "4.0" Version switches to version 4 handling; any other
						// value leaves cmc unchanged.
						if (((XDz.WB(version) == false) && (version.Equals("4.0") == true))) {
							cmc = 4d;
							A(8, "Set detected ODataVersion based on $metadata to: " + cmc);
						}
					}
					if ((elementName.Equals("Schema") == true)) {
						schemaNamespace = reader.Em("Namespace");
					} else if ((elementName.Equals("EntityType") == true)) {
						entityIndex++;
						MetadataEntityType entity = new MetadataEntityType();
						entity.BaseType = reader.Em("BaseType");
						entity.Name = reader.Em("Name");
						entity.Namespace = this.schemaNamespace;
						this.entityTypes.Add((object)entity);
						entityTypeIndexes.O((schemaNamespace + ("." + entity.Name)), (object) entityIndex);
					} else if ((elementName.Equals("EntitySet") == true)) {
						// The type-to-set lookup is needed only for associations, which exist
						// before version 4.
						if ((cmc < 4d)) {
							entitySetsByType.O(reader.Em("EntityType"), reader.Em("Name"));
						}
						MetadataEntitySet entitySet = new MetadataEntitySet();
						entitySet.EntityType = reader.Em("EntityType");
						entitySet.Name = reader.Em("Name");
						entitySets.Add((object)entitySet);
					} else if ((elementName.Equals("Singleton") == true)) {
						MetadataEntitySet entitySet = new MetadataEntitySet();
						entitySet.EntityType = reader.Em("Type");
						entitySet.Name = reader.Em("Name");
						entitySet.IsSingleton = true;
						entitySets.Add((object)entitySet);
					} else if ((elementName.Equals("NavigationPropertyBinding") == true)) {
						// A binding belongs to the most recently added entity set or singleton, so
						// at least one must precede it; with none the index -1 throws and the
						// error is stored.
						MetadataEntitySet entitySet = (MetadataEntitySet) entitySets.R((entitySets.w() - 1));
						entitySet.NavigationBindings.O(reader.Em("Path"), reader.Em("Target"));
					} else if ((elementName.Equals("FunctionImport") == true)) {
						var function = new MetadataFunctionImport();
						function.Name = reader.Em("Name");
						function.ReturnType = reader.Em("ReturnType");
						function.EntitySet = reader.Em("EntitySet");
						function.EntitySetPath = reader.Em("EntitySetPath");
						if ((XDz.WB(reader.Em("IsBindable")) == false)) {
							function.IsBindable = XDz.C(reader.Em("IsBindable"), function.IsBindable);
						}
						if ((XDz.WB(reader.Em("IsComposable")) == false)) {
							function.IsComposable = XDz.C(reader.Em("IsComposable"), function.IsComposable);
						}
						if ((XDz.WB(reader.Em("IsSideEffecting")) == false)) {
							function.IsSideEffecting = XDz.C(reader.Em("IsSideEffecting"), function.IsSideEffecting);
						}
						function.HttpMethod = reader.Em("HttpMethod");
						functionImports.Add((object)function);
					} else if (((elementName.Equals("ReturnType") == true) && (currentPath.EndsWith("FunctionImport/ReturnType") == true))) {
						var returnType = new MetadataReturnType();
						returnType.EntitySet = reader.Em("EntitySet");
						returnType.EntitySetPath = reader.Em("EntitySetPath");
						returnType.Type = reader.Em("Type");
						var function = (MetadataFunctionImport) functionImports.v();
						function.ReturnType = returnType.Type;
						function.EntitySet = returnType.EntitySet;
						function.EntitySetPath = returnType.EntitySetPath;
					} else if (((elementName.Equals("Parameter") == true) && (currentPath.EndsWith("FunctionImport/Parameter") == true))) {
						var parameter = new MetadataParameter();
						// Numeric facets are converted only when present; absent ones keep the -1
						// default of MetadataParameter.
						if ((XDz.WB(reader.Em("MaxLength")) == false)) {
							parameter.MaxLength = XDz.Wg(reader.Em("MaxLength"));
						}
						if ((XDz.WB(reader.Em("Nullable")) == false)) {
							parameter.Nullable = XDz.C(reader.Em("Nullable"), parameter.Nullable);
						}
						if ((XDz.WB(reader.Em("Precision")) == false)) {
							parameter.Precision = XDz.Wg(reader.Em("Precision"));
						}
						if ((XDz.WB(reader.Em("Scale")) == false)) {
							parameter.Scale = XDz.Wg(reader.Em("Scale"));
						}
						if ((XDz.WB(reader.Em("SRID")) == false)) {
							parameter.Srid = XDz.Wg(reader.Em("SRID"));
						}
						parameter.Mode = reader.Em("Mode");
						parameter.Name = reader.Em("Name");
						var function = (MetadataFunctionImport) functionImports.v();
						function.Parameters.Add((object)parameter);
					} else if ((elementName.Equals("Association") == true)) {
						var association = new MetadataAssociation();
						association.Name = reader.Em("Name");
						associations.Add((object)association);
						associationsByName.O((schemaNamespace + ("." + association.Name)), association);
					} else if ((currentPath.EndsWith("Association/End") == true)) {
						// An End outside any earlier Association is ignored instead of failing.
						if ((associations.w() > 0)) {
							var end = new MetadataAssociationEnd();
							end.p = reader.Em("Multiplicity");
							end.J = reader.Em("Role");
							end.Y = reader.Em("Type");
							var association = (MetadataAssociation) associations.v();
							association.Ends.Add((object)end);
						}
					} else if ((currentPath.EndsWith("Association/ReferentialConstraint/Principal") == true)) {
						var association = (MetadataAssociation) associations.v();
						association.Constraint.U = reader.Em("Role");
					} else if ((currentPath.EndsWith("Association/ReferentialConstraint/Dependent") == true)) {
						var association = (MetadataAssociation) associations.v();
						association.Constraint.E = reader.Em("Role");
					} else if ((currentPath.EndsWith("Association/ReferentialConstraint/Principal/PropertyRef") == true)) {
						var association = (MetadataAssociation) associations.v();
						association.Constraint.D.Add((object)reader.Em("Name"));
					} else if ((currentPath.EndsWith("Association/ReferentialConstraint/Dependent/PropertyRef") == true)) {
						var association = (MetadataAssociation) associations.v();
						association.Constraint.y.Add((object)reader.Em("Name"));
					} else if ((includeColumns == true)) {
						// Key names are stored namespace-qualified, e.g. "NS.ID", matching how
						// WriteEntity and the Required check below compare them.
						if ((elementName.Equals("PropertyRef") == true) && (currentPath.ToLower().Equals("/edmx/dataservices/schema/entitytype/key/propertyref") == true)) {
							((MetadataEntityType) this.entityTypes.K(entityIndex)).Keys.Add((object)((schemaNamespace + ("." + reader.Em("Name")))));
						} else if ((elementName.Equals("Property") == true) && (currentPath.ToLower().Equals("/edmx/dataservices/schema/entitytype/property") == true)) {
							var property = new MetadataProperty();
							property.Name = reader.Em("Name");
							property.Type = reader.Em("Type");
							property.Nullable = reader.Em("Nullable");
							property.Unicode = reader.Em("Unicode");
							property.MaxLength = reader.Em("MaxLength");
							// Attribute names are lowercased before comparison with
							// standardAttributes, so Name or MAXLENGTH match; every other
							// attribute is appended with a trailing comma.
							for (int attr = 0; (attr < reader.j()); attr++) {
								if ((standardAttributes.IndexOf(reader.m(attr).ToLower()) == -1)) {
									property.OtherAttributeNames = ((property.OtherAttributeNames + reader.m(attr) + ","));
									property.OtherAttributeValues = ((property.OtherAttributeValues + reader.F(attr) + ","));
								}
							}
							// Removes the trailing comma, e.g. "Precision,Scale," becomes
							// "Precision,Scale".
							if ((XDz.WB(property.OtherAttributeNames) == false)) {
								property.OtherAttributeNames = property.OtherAttributeNames.Substring(0, property.OtherAttributeNames.LastIndexOf(','));
								property.OtherAttributeValues = property.OtherAttributeValues.Substring(0, property.OtherAttributeValues.LastIndexOf(','));
							}
							// A property is Required only if its name was already added to Keys,
							// which needs the Key element to come before the properties in the
							// document.
							if ((((MetadataEntityType) this.entityTypes.K(entityIndex)).Keys.Contains((object)((schemaNamespace + ("." + property.Name)))) == true)) {
								property.Required = "true";
							} else {
								property.Required = "false";
							}
							((MetadataEntityType) this.entityTypes.K(entityIndex)).Properties.Add((object)property);
							string typeName = property.Type;
							// 11 is the length of "Collection(" and Length - 1 is the position of
							// the closing parenthesis, so "Collection(NS.Address)" yields
							// NS.Address and the property is marked as a collection.
							if ((property.Type.IndexOf("Collection(") == 0)) {
								typeName = XOv.v(typeName, 11, (typeName.Length - 1));
								property.Type = typeName;
								property.IsCollection = true;
							}
							// A complex type already declared is expanded now; an unknown one is
							// recorded with the entity and property positions so g can expand it
							// after the whole document is read.
							if ((property.Type.StartsWith("Edm.") == false)) {
								if ((this.complexTypeIndexes.ContainsKey((object)property.Type) == true)) {
									int typeIndex = (int) this.complexTypeIndexes.S(property.Type);
									if ((this.complexTypes.K(typeIndex) is MetadataEnumType)) {
										property.Type += ".Edm.String";
									} else {
										ExpandComplexProperty(typeIndex, property, entityIndex);
									}
								} else {
									MetadataPendingProperty pending = new MetadataPendingProperty();
									pending.EntityIndex = entityIndex;
									// The property was just appended, so its position is the list
									// count minus one.
									pending.PropertyIndex = (((MetadataEntityType) this.entityTypes.K(entityIndex)).Properties.w() - 1);
									pending.TypeName = property.Type;
									this.pendingProperties.Add((object)pending);
								}
							}
						} else if ((elementName.Equals("NavigationProperty") == true)) {
							var navigation = new MetadataNavigationProperty();
							navigation.Name = reader.Em("Name");
							if ((cmc >= 4d)) {
								if ((XDz.WB(reader.Em("ContainsTarget")) == false)) {
									navigation.ContainsTarget = XDz.C(reader.Em("ContainsTarget"), false);
								}
								navigation.Partner = reader.Em("Partner");
								navigation.Type = reader.Em("Type");
								navigation.Nullable = reader.Em("Nullable");
							} else {
								navigation.ToRole = reader.Em("ToRole");
								navigation.FromRole = reader.Em("FromRole");
								navigation.Relationship = reader.Em("Relationship");
							}
							((MetadataEntityType) this.entityTypes.K(entityIndex)).NavigationProperties.Add((object)navigation);
						} else if ((elementName.Equals("ReferentialConstraint") == true)) {
							if ((cmc >= 4d)) {
								// Version 4 constraints attach to the entity's most recent
								// navigation property; with none yet the constraint is dropped.
								if ((((MetadataEntityType) this.entityTypes.K(entityIndex)).NavigationProperties.t() > 0)) {
									var navigation = ((MetadataEntityType) this.entityTypes.K(entityIndex)).NavigationProperties.v();
									var constraint = new XBp();
									constraint.k = reader.Em("Property");
									constraint.p = reader.Em("ReferencedProperty");
									navigation.Constraints.Add((object)constraint);
								}
							}
						} else if ((elementName.Equals("ComplexType") == true)) {
							this.complexTypeIndex++;
							MetadataComplexType complexType = new MetadataComplexType();
							complexType.Name = reader.Em("Name");
							complexType.BaseType = reader.Em("BaseType");
							complexType.Namespace = this.schemaNamespace;
							this.complexTypes.Add((object)complexType);
							complexTypeIndexes.O((complexType.Namespace + ("." + complexType.Name)), (object) this.complexTypeIndex);
						} else if ((elementName.Equals("EnumType") == true)) {
							this.complexTypeIndex++;
							MetadataEnumType enumType = new MetadataEnumType();
							enumType.Name = reader.Em("Name");
							if ((XDz.WB(reader.Em("IsFlags")) == false)) {
								enumType.IsFlags = XDz.C(reader.Em("IsFlags"), false);
							}
							if ((XDz.WB(reader.Em("UnderlyingType")) == false)) {
								enumType.UnderlyingType = reader.Em("UnderlyingType");
							}
							enumType.Namespace = this.schemaNamespace;
							this.complexTypes.Add((object)enumType);
							complexTypeIndexes.O((enumType.Namespace + ("." + enumType.Name)), (object) this.complexTypeIndex);
						} else if ((elementName.Equals("Property") == true) && (currentPath.ToLower().Equals("/edmx/dataservices/schema/complextype/property") == true)) {
							var property = new MetadataProperty();
							property.Name = reader.Em("Name");
							property.Type = reader.Em("Type");
							property.Nullable = reader.Em("Nullable");
							property.Unicode = reader.Em("Unicode");
							property.MaxLength = reader.Em("MaxLength");
							property.Required = "false";
							((MetadataComplexType) this.complexTypes.K(this.complexTypeIndex)).Properties.Add((object)property);
						} else if ((elementName.Equals("Member") == true) && (currentPath.ToLower().Equals("/edmx/dataservices/schema/enumtype/member") == true)) {
							// Members attach to the most recent complex-or-enum entry, which is
							// this enum when the Member sits inside the EnumType.
							MetadataEnumType enumType = (MetadataEnumType) this.complexTypes.K(this.complexTypeIndex);
							enumType.Members.O(reader.Em("Name"), reader.Em("Value"));
						}
					}
				}
			} catch (Exception ex) {
				parseError = ex;
			}
		}
		public void W(string namespaceUri, string localName, string elementName, bool isEmpty) {
			try {
				if ((parseError == null)) {
					// Cuts off the last segment M added, so after Property closes the path returns
					// to its EntityType.
					currentPath = XOv.v(currentPath, 0, currentPath.LastIndexOf('/'));
				}
			} catch (Exception ex) {
				parseError = ex;
			}
		}
		/// <summary>
		/// Adds one flattened property per member to the owning entity, named and typed by joining
		/// owner and member with dots; Address with member Street of Edm.String gives
		/// "Address.Street" typed "NS.Address.Edm.String". It then recurses into a known complex
		/// base type, whose members are added after the derived ones with the same owner prefix.
		/// </summary>
		private void ExpandComplexProperty(int typeIndex, MetadataProperty owner, int ownerEntityIndex) {
			MetadataComplexType complexType = (MetadataComplexType) this.complexTypes.K(typeIndex);
			for (int k = 0; (k < complexType.Properties.w()); k++) {
				MetadataProperty member = (MetadataProperty) complexType.Properties.K(k);
				var expanded = new MetadataProperty();
				expanded.Name = ((owner.Name + ("." + member.Name)));
				expanded.Type = ((owner.Type + ("." + member.Type)));
				expanded.MaxLength = member.MaxLength;
				expanded.Nullable = member.Nullable;
				expanded.Unicode = member.Unicode;
				expanded.Required = member.Required;
				((MetadataEntityType) this.entityTypes.K(ownerEntityIndex)).Properties.Add((object)expanded);
			}
			if (((XDz.WB(complexType.BaseType) == false) && (this.complexTypeIndexes.ContainsKey((object)complexType.BaseType) == true))) {
				int baseIndex = (int) this.complexTypeIndexes.S(complexType.BaseType);
				ExpandComplexProperty(baseIndex, owner, ownerEntityIndex);
			}
		}
		/// <summary>
		/// For a name with a colon the result comes from the text after the first colon; a name
		/// without one is returned unchanged.
		/// </summary>
		private string StripPrefix(string name) {
			string result;
			if ((name.IndexOf(':') != -1)) {
				result = XOv.l(name, (name.IndexOf(':') + 1));
			} else {
				result = name;
			}
			return result;
		}
	}
	internal sealed class MetadataEntityType {
		public string Name = "";
		public string Namespace = "";
		public string BaseType = "";
		/// <summary>
		/// Namespace-qualified names from Key PropertyRef elements, in document order.
		/// </summary>
		public XIM Keys = new XIM();
		public XIM Properties = new XIM();
		public XIz<MetadataNavigationProperty> NavigationProperties = new XIz<MetadataNavigationProperty>();
		public MetadataEntityType() {
		}
	}
	internal sealed class MetadataEntitySet {
		public string EntityType = "";
		public string Name = "";
		public bool IsSingleton = false;
		/// <summary>
		/// Filled from NavigationPropertyBinding elements with each Path and its Target set name.
		/// </summary>
		public XOj NavigationBindings = new XOj();
		public MetadataEntitySet() {
		}
	}
	internal sealed class MetadataProperty {
		public string Name = "";
		public string Type = "";
		public string Nullable = "";
		public string Unicode = "";
		/// <summary>
		/// Stored as the text "true" or "false", set from whether the property name is a key.
		/// </summary>
		public string Required = "";
		public string MaxLength = "";
		public bool IsCollection = false;
		public string OtherAttributeNames = "";
		public string OtherAttributeValues = "";
		public MetadataProperty() {
		}
	}
	internal sealed class MetadataNavigationProperty {
		public string Name = "";
		public string Type = "";
		public string ToRole = "";
		public string FromRole = "";
		public string Relationship = "";
		public string Nullable = "";
		public string Partner = "";
		public bool ContainsTarget = false;
		public XIz<XBp> Constraints = new XIz<XBp>();
		public MetadataNavigationProperty() {
		}
	}
	internal class MetadataComplexType {
		public string Name = "";
		public string Namespace = "";
		public string BaseType = "";
		public XIM Properties = new XIM();
		public MetadataComplexType() {
		}
	}
	/// <summary>
	/// Derives from MetadataComplexType so enums share the complexTypes list and index counter, and
	/// is told apart with an is check.
	/// </summary>
	internal sealed class MetadataEnumType : MetadataComplexType {
		/// <summary>
		/// Default used when the EnumType element has no UnderlyingType attribute.
		/// </summary>
		public string UnderlyingType = "Edm.Int32";
		public bool IsFlags = false;
		/// <summary>
		/// Filled with each Member's Name and Value in document order.
		/// </summary>
		public XOj Members = new XOj();
		public MetadataEnumType() {
		}
	}
	/// <summary>
	/// Positions into entityTypes and that entity's Properties list, so g can find the property to
	/// expand once all types are known.
	/// </summary>
	internal sealed class MetadataPendingProperty {
		public int EntityIndex = 0;
		public int PropertyIndex = 0;
		public string TypeName = "";
		public MetadataPendingProperty() {
		}
	}
	internal sealed class MetadataAssociation {
		public string Name = "";
		/// <summary>
		/// Created for two ends; WriteEntity reads the ends at positions 0 and 1.
		/// </summary>
		public XIM Ends = new XIM(2);
		public XBp Constraint = new XBp();
		public MetadataAssociation() {
		}
	}
	internal sealed class MetadataFunctionImport {
		public string Name = "";
		public string HttpMethod = "";
		public string ReturnType = "";
		public string EntitySet = "";
		public string EntitySetPath = "";
		/// <summary>
		/// Defaults to true; only an IsSideEffecting attribute changes it.
		/// </summary>
		public bool IsSideEffecting = true;
		public bool IsBindable = false;
		public bool IsComposable = false;
		public XIM Parameters = new XIM();
		public MetadataFunctionImport() {
		}
	}
	internal sealed class MetadataReturnType {
		public string Type = "";
		public string EntitySet = "";
		public string EntitySetPath = "";
		public MetadataReturnType() {
		}
	}
	internal sealed class MetadataParameter {
		public string Name = "";
		public string Mode = "";
		public bool Nullable = false;
		/// <summary>
		/// -1 marks a facet whose attribute was absent, since M sets these numbers only when the
		/// attribute is present.
		/// </summary>
		public int MaxLength = -1;
		public int Precision = -1;
		public int Scale = -1;
		public int Srid = -1;
		public MetadataParameter() {
		}
	}
}
