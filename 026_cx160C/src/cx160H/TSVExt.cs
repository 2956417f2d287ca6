/*
 * Reads an OData CSDL metadata document through the parser in field a, builds an in-memory model
 * from start and end element callbacks, and then writes that model to base.n one entry at a time.
 * Method i drives everything: it registers this instance with the parser, runs the parse, rethrows
 * any exception that a callback stored, resolves complex-typed properties whose types were
 * declared later, and then walks the sorted entity sets and function imports. The start callback n
 * fills lists and name-to-index maps, and it relies on currentPath, schemaNamespace and the
 * running entityTypeIndex and complexTypeIndex always pointing at the most recently added element.
 * For each entity set, WriteEntityType walks the base-type chain first and then writes keys,
 * properties, navigation properties and association constraints.
 */
using System;
using System.IO;

namespace cx160H
{
	internal class wIS : wIh, al
	{
		/// <summary>
		/// When false, the start callback skips keys, entity properties, navigation properties and
		/// their referential constraints, and i skips resolving pending complex properties; complex
		/// types, enum types, entity sets and associations are still collected.
		/// </summary>
		private bool includeDetails = false;

		internal aw a = new aw();

		/// <summary>
		/// Starts at -1 so the first increment yields 0, the position of the first EntityType added
		/// to entityTypes.
		/// </summary>
		private int entityTypeIndex = -1; //index of last element added to entityTypes
		/// <summary>
		/// Both ComplexType and EnumType advance this counter, because enums are stored in the same
		/// complexTypes list and share its index space.
		/// </summary>
		private int complexTypeIndex = -1; //index of last element added to complexTypes

		/// <summary>
		/// Replaced at each Schema element and used as the prefix for every key in
		/// entityTypeIndexes, complexTypeIndexes, associationsByName and EntityTypeInfo.Keys.
		/// </summary>
		private string schemaNamespace = ""; //stores the namespace of the schema
		/// <summary>
		/// Grows by one "/Name" segment, with any prefix stripped, on each start element and loses
		/// its last segment on each end element, e.g. edmx:Edmx, edmx:DataServices, Schema gives
		/// "/Edmx/DataServices/Schema"; the exact-path checks compare a lowercased copy of it.
		/// </summary>
		private string currentPath = ""; //stores the path of the element currently being parsed
		/// <summary>
		/// An empty value means no filter, which is the test the entity set loop in i uses.
		/// </summary>
		private string entitySetFilter = ""; //stores the entityset from connection properties

		//Maps names to Index Lists
		private wUp entityTypeIndexes = new wUp(); //Maps Namespace.EntityType.Name to its index within entityTypes
		/// <summary>
		/// Filled only for documents with cif below 4.0; its key is the EntityType attribute
		/// exactly as written on the EntitySet element.
		/// </summary>
		private wUp entityTypeToEntitySet = new wUp(); //Maps EntitySet.EntityType to EntitySet.Name
		private wUp complexTypeIndexes = new wUp(); //Maps Namespace.ComplexType.Name to its index within complexTypes
		/// <summary>
		/// Looked up by a navigation property's Relationship attribute, so that attribute has to
		/// match Namespace.Name exactly.
		/// </summary>
		private wUp associationsByName = new wUp(); //Maps Namespace.Association.Name to the association

		//Attribute Lists
		private wSI pendingComplexProperties = new wSI(); //has all complex type placements
		private wSI entityTypes = new wSI(); //stores attributes of Entity Types and its property elements
		/// <summary>
		/// EnumTypeInfo derives from ComplexTypeInfo, and the code tells the two apart with "is
		/// EnumTypeInfo" checks.
		/// </summary>
		private wSI complexTypes = new wSI(); //stores attributes of complex and enum types and their property elements
		private wSI associations = new wSI(); //stores attributes of association types and its end elements
		private wSI entitySets = new wSI(); //stores attributes of entity sets and singletons
		/// <summary>
		/// A FunctionImport element adds an entry here; the ReturnType and Parameter elements
		/// nested under it are attached to the entry returned by functionImports.F().
		/// </summary>
		private wSI functionImports = new wSI();
		/// <summary>
		/// Attribute names are lowercased before they are looked up here, so "Name" and "MaxLength"
		/// count as standard; any other attribute of an entity Property goes into
		/// OtherAttributeNames and OtherAttributeValues.
		/// </summary>
		private wSI standardPropertyAttributes = new wSI();

		/// <summary>
		/// Exceptions from the callbacks are stored here instead of escaping the parser; once this
		/// is set, later callbacks do nothing and i rethrows it after VW returns.
		/// </summary>
		private System.Exception parseException = null; //holds exception from parser events

		//=====================================================//
		//                 Constructors	                       //
		//=====================================================//
		public wIS(wya target)
		{
			// Every value the writer produces goes to this target.
			base.n = target;

			//these are the attributes that belongs to the out of the box Edm models
			standardPropertyAttributes.Add("name");
			standardPropertyAttributes.Add("type");
			standardPropertyAttributes.Add("nullable");
			standardPropertyAttributes.Add("unicode");
			standardPropertyAttributes.Add("maxlength");

		}

		//=====================================================//
		//                    Methods                          //
		//=====================================================//
		public void i(string source, bool loadDetails)
		{
			// The flag has to be set before VW runs, because the start callback tests it for every
			// element.
			this.includeDetails = loadDetails;

			// Passes this instance to the parser, whose start and end element callbacks n and k
			// build the model while VW runs.
			this.a.VB(this);
			this.a.Vf(false);
			this.a.VO(false);

			//take the entity set filter from the connection properties if one is given
			if (wml.IK(base.n.Bq("entityset")) == false)
			{
				// The filter is copied only when wml.IK is false for the connection value;
				// otherwise it stays "", and the set loop below then writes every entity set.
				this.entitySetFilter = base.n.Bq("entityset");
			}

			bool sortColumns = wml.j(base.n.Bq("sortcolumns"), true); //get the sortcolumn property - default to true

			// Everything after this line reads the lists and maps that the callbacks filled during
			// the parse.
			a.VW(source);

			//check to see if exceptions were thrown and rethrow them if need be
			if (this.parseException != null)
			{
				// A wyo is rethrown unchanged; any other stored exception is wrapped in a new wyo
				// tagged "xml".
				if (this.parseException is wyo)
				{
					throw (wyo)this.parseException;
				}
				throw new wyo("xml", wml.FU(this.parseException));
			}

			//expand the complex type properties whose types were declared after the entity type
			if (includeDetails == true)
			{
				// Example: Customer has the property Address of type NS.Address, but ComplexType
				// NS.Address appears later in the document. At parse time the type was unknown, so
				// a pending entry recorded the entity and property positions; now it is found and
				// expanded. A type name that never turned up is left as it is. This must run
				// before SortProperties, because PropertyIndex is a position in the unsorted list.
				for (int x = 0; x < pendingComplexProperties.i(); x++)
				{
					PendingComplexProperty pending = (PendingComplexProperty)pendingComplexProperties.fW(x);
					EntityTypeInfo owner = (EntityTypeInfo)entityTypes.fW(pending.EntityTypeIndex);
					PropertyInfo property = (PropertyInfo)owner.Properties.fW(pending.PropertyIndex);
					if (complexTypeIndexes.ContainsKey(pending.TypeName) == true)
					{
						if (this.complexTypes.fW((int)complexTypeIndexes.v(pending.TypeName)) is EnumTypeInfo)
						{
							// An enum type gets the same ".Edm.String" suffix that the parse-time
							// path gives it, and it is not expanded into members.
							property.Type += ".Edm.String";
							continue;
						}
						this.ExpandComplexType((int)complexTypeIndexes.v(pending.TypeName), property, pending.EntityTypeIndex);
					}
				}
			}

			// SortEntitySets returns a new list ordered by Name, so sets are written
			// alphabetically whatever order the document uses.
			this.entitySets = this.SortEntitySets(this.entitySets); //always sort entity sets

			bool usePrimaryKeys = wml.j(base.n.Bq("useprimarykeys"), false);
			//walk the entity sets and write the definition of each one with its entity type
			for (int x = 0; x < this.entitySets.i(); x++)
			{
				// Each entity set or singleton produces one group of values ending in base.n.BA().
				EntitySetInfo entitySet = (EntitySetInfo)this.entitySets.fW(x);

				if (this.entitySetFilter.Equals("") == false)
				{
					//if the filter name is set and it does not match the entity set name - move on
					if (wml.IK(this.entitySetFilter) || !wUo.Y(this.entitySetFilter, entitySet.Name))
					{
						continue;
					}
				}

				// The set's EntityType value must exactly match a Namespace.Name key recorded for
				// an EntityType element.
				EntityTypeInfo entityType = (EntityTypeInfo)this.entityTypes.fU((int)this.entityTypeIndexes.v(entitySet.EntityType));

				if (sortColumns == true)
				{
					//if they want to sort the columns lets do it here
					entityType.Properties = this.SortProperties(entityType.Properties);
				}

				// These four values are set before WriteEntityType adds the "#"-suffixed property
				// values, and odataversion is added after it; BA is then called once for the set.
				base.n.xO("entityname", entityType.Name);
				base.n.xO("entityset", entitySet.Name);
				base.n.xO("entitykind", entitySet.IsSingleton == true ? "Singleton" : "EntitySet");
				base.n.xO("schemanamespace", entityType.Namespace);

				this.WriteEntityType(entityType, entitySet, usePrimaryKeys);

				//need to tell the class what version we are using,it is just in here to help out another routine
				base.n.xO("odataversion", ("" + this.cif));
				base.n.BA();
			}

			this.functionImports = this.SortFunctionImports(this.functionImports); //sort the function imports

			//walk and add the function imports to the schema
			for (int x = 0; x < functionImports.i(); x++)
			{
				// Each function import gets its own group of values, followed by one base.n.BA()
				// call.
				FunctionImportInfo function = (FunctionImportInfo)this.functionImports.fW(x);

				base.n.xO("functionimport_name", function.Name);
				base.n.xO("functionimport_entityset", function.EntitySet);
				base.n.xO("functionimport_entitysetpath", function.EntitySetPath);
				base.n.xO("functionimport_httpmethod", function.HttpMethod);
				base.n.xO("functionimport_returntype", function.ReturnType);
				base.n.xO("functionimport_isbindable", function.IsBindable + "");
				base.n.xO("functionimport_iscomposable", function.IsComposable + "");
				base.n.xO("functionimport_issideeffecting", function.IsSideEffecting + "");

				for (int z = 0; z < function.Parameters.i(); z++)
				{
					// Parameter values go through ly with the parameter position z, so the first
					// parameter is written at 0, the second at 1, and so on.
					wIE parameter = (wIE)function.Parameters.fW(z);
					base.n.ly("functionimport_param_mode", parameter.L, z);
					base.n.ly("functionimport_param_name", parameter.r, z);
					base.n.ly("functionimport_param_maxlength", "" + parameter.Q, z);
					base.n.ly("functionimport_param_nullable", "" + parameter.v, z);
					base.n.ly("functionimport_param_precision", "" + parameter.N, z);
					base.n.ly("functionimport_param_scale", "" + parameter.M, z);
					base.n.ly("functionimport_param_srid", "" + parameter.E, z);
				}

				base.n.BA();
			}
		}

		/// <summary>
		/// Writes the values for one entity type into the current entity set's group. When
		/// usePrimaryKeys is true, key properties are written first in key order and then skipped
		/// by the general loop; otherwise properties keep list order and each one carries a
		/// computed iskey flag.
		/// </summary>
		private void WriteEntityType(EntityTypeInfo entityType, EntitySetInfo entitySet, bool usePrimaryKeys)
		{
			// The base type is written first by recursion, so inherited keys and properties come
			// before the derived type's own; BaseType must be the qualified Namespace.Name for the
			// lookup to find it.
			if (wml.IK(entityType.BaseType) == false && this.entityTypeIndexes.ContainsKey(entityType.BaseType) == true)
			{
				//recurse if kind is derived
				int baseIndex = (int)this.entityTypeIndexes.v(entityType.BaseType);
				this.WriteEntityType((EntityTypeInfo)this.entityTypes.fU(baseIndex), entitySet, usePrimaryKeys);
			}

			for (int z = 0; z < entityType.Keys.i(); z++)
			{
				string key = (string)entityType.Keys.fW(z);
				// A key# value is written for every key, whether or not usePrimaryKeys is set.
				base.n.xO("key#", key);

				if (usePrimaryKeys == true)
				{
					//write the key property first; the remaining properties skip it
					for (int ag = 0; ag < entityType.Properties.i(); ag++)
					{
						// Keys are stored as schemaNamespace.Name, so with namespace NS the
						// PropertyRef "ID" is held as "NS.ID" and matches the property ID here.
						PropertyInfo property = (PropertyInfo)entityType.Properties.fW(ag);
						if (key.Equals(entityType.Namespace + "." + property.Name) == true)
						{
							base.n.xO("property_name#", property.Name);
							base.n.xO("property_nullable#", property.Nullable);
							base.n.xO("property_type#", property.Type);
							base.n.xO("property_maxlength#", property.MaxLength);
							base.n.xO("property_unicode#", property.Unicode);
							base.n.xO("property_required#", property.Required);
							base.n.xO("property_iskey#", "true");
							base.n.xO("property_iscollection#", property.IsCollection + "");
							base.n.xO("property_otherattrnames#", property.OtherAttributeNames + "");
							base.n.xO("property_otherattrvalues#", property.OtherAttributeValues + "");
							this.WriteEnumDetails(property.Type);
							// The key property is skipped in the general property loop below, so
							// it is not written a second time.
							break;
						}
					}
				}
			}

			// This loop writes keys and non-keys alike unless usePrimaryKeys already wrote the key
			// properties above.
			for (int ag = 0; ag < entityType.Properties.i(); ag++)
			{
				PropertyInfo property = (PropertyInfo)entityType.Properties.fW(ag);
				if (usePrimaryKeys == true && entityType.Keys.Contains(entityType.Namespace + "." + property.Name) == true)
				{
					continue;
				}
				base.n.xO("property_name#", property.Name);
				base.n.xO("property_nullable#", property.Nullable);
				base.n.xO("property_type#", property.Type);
				base.n.xO("property_maxlength#", property.MaxLength);
				base.n.xO("property_unicode#", property.Unicode);
				base.n.xO("property_required#", property.Required);
				base.n.xO("property_iskey#", entityType.Keys.Contains(entityType.Namespace + "." + property.Name) + "");
				base.n.xO("property_iscollection#", property.IsCollection + "");
				base.n.xO("property_otherattrnames#", property.OtherAttributeNames + "");
				base.n.xO("property_otherattrvalues#", property.OtherAttributeValues + "");
				this.WriteEnumDetails(property.Type);
			}

			for (int ag = 0; ag < entityType.NavigationProperties.BM(); ag++)
			{
				NavigationPropertyInfo navigation = entityType.NavigationProperties.Y(ag);

				// Older documents link a navigation property to an association by name; the lookup
				// gives null when there is no match.
				AssociationInfo association = (AssociationInfo)this.associationsByName.v(navigation.Relationship);

				string referencedProperties = "";
				string constraintProperties = "";

				// Neither branch runs when cif is below 4.0 and there is no Relationship or no
				// matching association, and then no entityset or iscollection value is written for
				// this navigation property.
				if (this.cif < 4.0 && wml.IK(navigation.Relationship) == false && association != null)
				{
					//a 0..1 or 1 multiplicity on the target role means the navigation property is not a collection
					//in the ODATA spec for V2, a Singleton (i.e a single EntitySet) is similar to a nullable navigation property
					//hence we cannot distinguish between a navigation property of Multiplicity=1 and an EntitySet=Singleton
					string targetType = "";
					string multiplicity = "";
					// The target end is the one whose Role equals ToRole. If none matches,
					// multiplicity stays "" and the property is reported as a collection.
					for (int kk = 0; kk < association.Ends.i(); kk++)
					{
						wIT end = (wIT)association.Ends.fU(kk);
						if (end.m.Equals(navigation.ToRole))
						{
							targetType = end.K; //entity type of the target role
							multiplicity = end.h; //multiplicity of the target role
							break;
						}
					}

					string targetSet = (string)this.entityTypeToEntitySet.v(targetType);

					base.n.xO("navigationproperty_entityset#", targetSet);
					// Only "0..1" and "1" count as single-valued; "*" or any other text is written
					// as a collection.
					if (multiplicity.Equals("0..1") == false && multiplicity.Equals("1") == false)
					{
						base.n.xO("navigationproperty_iscollection#", "true");
					}
					else
					{
						base.n.xO("navigationproperty_iscollection#", "false");
					}
				}
				else if (this.cif >= 4.0)
				{
					// In version 4.0 documents, collection-ness comes from the Type text instead
					// of from association multiplicity.
					String fullType = navigation.Type;
					if (fullType.StartsWith("Collection(") == true)
					{
						base.n.xO("navigationproperty_iscollection#", "true");
						// "Collection(" is 11 characters long, so this line and the next reduce
						// Collection(NS.Order) to NS.Order.
						fullType = fullType.Substring(11);
						fullType = fullType.Substring(0, fullType.Length - 1);
					}
					else
					{
						base.n.xO("navigationproperty_iscollection#", "false");
					}

					// The target set comes from the current entity set's NavigationPropertyBinding
					// whose Path equals the navigation property name.
					string targetSet = (string)entitySet.NavigationBindings.v(navigation.Name);
					base.n.xO("navigationproperty_entityset#", targetSet);

					// Constraints are listed only when the target is a different set. Example:
					// target Orders with constraints (ID, OrderID) and (Code, OrderCode) gives
					// "Orders.ID,Orders.Code" and "OrderID,OrderCode".
					if (wml.IK(targetSet) == false && targetSet.Equals(entitySet.Name) == false)
					{
						for (int kk = 0; kk < navigation.Constraints.BM(); kk++)
						{
							if (kk > 0)
							{
								referencedProperties += ",";
								constraintProperties += ",";
							}
							referencedProperties += (string)entitySet.NavigationBindings.v(navigation.Name) + "." + navigation.Constraints.i(kk).n;
							constraintProperties += navigation.Constraints.i(kk).w;

						}
					}

				}

				// These are written for every navigation property in both versions; fields that
				// the other version's parse path does not set keep their defaults.
				base.n.xO("navigationproperty_name#", navigation.Name);
				base.n.xO("navigationproperty_torole#", navigation.ToRole);
				base.n.xO("navigationproperty_fromrole#", navigation.FromRole);
				base.n.xO("navigationproperty_relationship#", navigation.Relationship);
				base.n.xO("navigationproperty_type#", navigation.Type);
				base.n.xO("navigationproperty_nullable#", navigation.Nullable);
				base.n.xO("navigationproperty_partner#", navigation.Partner);
				base.n.xO("navigationproperty_containstarget#", navigation.ContainsTarget + "");
				base.n.xO("navigationproperty_constraintreferencedproperties#", referencedProperties == null ? "" : referencedProperties);
				base.n.xO("navigationproperty_constraintproperties#", constraintProperties == null ? "" : constraintProperties);
			}

			//write the referential constraints of the associations where this entity type is the dependent end
			for (int ci = 0; ci < this.associations.i(); ci++)
			{
				// The association is skipped unless it has principal PropertyRefs (J) and the same
				// number of dependent PropertyRefs (M), so the two lists can be paired by
				// position.
				AssociationInfo association = (AssociationInfo)this.associations.fU(ci);
				if (association.Constraint.J.BM() == 0 || association.Constraint.J.BM() != association.Constraint.M.BM())
				{
					continue;
				}
				// The first two ends are read by position.
				wIT current = (wIT)association.Ends.fU(0);
				wIT other = (wIT)association.Ends.fU(1);

				//the ends may come in either order so swap them when the second one is this entity type
				if (other.K.Equals(entityType.Namespace + "." + entityType.Name) == true || other.K.Equals(entityType.Name) == true)
				{
					wIT swap = other;
					other = current;
					current = swap;
				}

				// Writes only when this type is on one end and a different type is on the other
				// end, the other type has an entity set, and the dependent role (C) is this end's
				// role, which means this type is the dependent side. Type names match either
				// qualified or bare.
				if ((current.K.Equals(entityType.Namespace + "." + entityType.Name) == true || current.K.Equals(entityType.Name) == true)
				   && other.K.Equals(entityType.Namespace + "." + entityType.Name) == false && other.K.Equals(entityType.Name) == false &&
				   this.entityTypeToEntitySet.ContainsKey(other.K) == true && association.Constraint.C.Equals(current.m) == true)
				{
					string referencedProperties = "";
					string constraintProperties = "";
					for (int cm = 0; cm < association.Constraint.J.BM(); cm++)
					{
						if (cm > 0)
						{
							referencedProperties += ",";
							constraintProperties += ",";
						}
						// Principal properties are prefixed with the other type's entity set name,
						// e.g. "Customers.ID", and are paired by position with the dependent
						// properties in M.
						referencedProperties += (string)this.entityTypeToEntitySet.v(other.K) + "." + association.Constraint.J.i(cm);
						constraintProperties += association.Constraint.M.i(cm);
					}
					base.n.xO("association_constraintreferencedproperties#", referencedProperties);
					base.n.xO("association_constraintproperties#", constraintProperties);
				}
			}
		}

		/// <summary>
		/// Writes multiselect, values and members for one property type; types that are not enums,
		/// such as Edm.String or a flattened complex member, get false and two empty strings.
		/// </summary>
		private void WriteEnumDetails(string type)
		{
			string values = "";
			string members = "";
			bool multiSelect = false;
			// Enum-typed properties were given a ".Edm.String" suffix during parsing, so only the
			// part before that suffix matches a complexTypeIndexes key, e.g. NS.Color.Edm.String
			// is looked up as NS.Color; a type that starts with ".Edm." is left unchanged.
			if (type.IndexOf(".Edm.") > 0)
			{
				type = wUo.F(type, 0, type.IndexOf(".Edm."));
			}
			if (this.complexTypeIndexes.ContainsKey(type) == true)
			{
				int index = (int)this.complexTypeIndexes.v(type);
				if (this.complexTypes.fW(index) is EnumTypeInfo)
				{
					EnumTypeInfo enumType = (EnumTypeInfo)this.complexTypes.fW(index);
					wSZ keys = enumType.Members.s();

					// Builds two parallel comma lists in the order the key enumeration yields the
					// names, e.g. Red=0 and Green=1 give "Red,Green" and "0,1".
					while (keys.BJ() == true)
					{
						if (members.Length > 0)
						{
							members += ",";
							values += ",";
						}
						string member = (string)keys.BM();
						members += member;
						values += enumType.Members.v(member);
					}
					// The IsFlags attribute is carried over as the multiselect flag.
					multiSelect = enumType.IsFlags;
				}
			}
			base.n.xO("property_multiselect#", multiSelect + "");
			base.n.xO("property_values#", values);
			base.n.xO("property_members#", members);
		}

		/// <summary>
		/// Insertion sort by Name that returns a new list: each item goes in front of the first
		/// entry whose name compares greater, so equal names keep their input order.
		/// </summary>
		private wSI SortEntitySets(wSI list)
		{
			wSI sorted = new wSI();

			for (int s = 0; s < list.i(); s++)
			{
				EntitySetInfo item = (EntitySetInfo)list.fU(s);
				bool inserted = false;

				for (int ab = 0; ab < sorted.i(); ab++)
				{
					EntitySetInfo existing = (EntitySetInfo)sorted.fU(ab);
					// Example: inserting "B" into [A, C] stops at C, because "B" compares less
					// than "C", and gives [A, B, C].
					if (item.Name.CompareTo(existing.Name) < 0)
					{
						sorted.F(item, ab);
						inserted = true;
						break;
					}
				}

				if (inserted == false)
				{
					sorted.Add(item);
				}
			}

			return sorted;
		}

		/// <summary>
		/// Uses the same insertion sort as SortEntitySets, keyed on function import Name and stable
		/// for equal names.
		/// </summary>
		private wSI SortFunctionImports(wSI list)
		{
			wSI sorted = new wSI();

			for (int s = 0; s < list.i(); s++)
			{
				FunctionImportInfo item = (FunctionImportInfo)list.fU(s);
				bool inserted = false;

				for (int ab = 0; ab < sorted.i(); ab++)
				{
					FunctionImportInfo existing = (FunctionImportInfo)sorted.fU(ab);
					if (item.Name.CompareTo(existing.Name) < 0)
					{
						sorted.F(item, ab);
						inserted = true;
						break;
					}
				}

				if (inserted == false)
				{
					sorted.Add(item);
				}
			}

			return sorted;
		}

		/// <summary>
		/// Uses the same stable insertion sort, keyed on property Name; flattened names such as
		/// "Address.Street" are sorted as plain strings.
		/// </summary>
		private wSI SortProperties(wSI list)
		{
			wSI sorted = new wSI();

			for (int s = 0; s < list.i(); s++)
			{
				PropertyInfo item = (PropertyInfo)list.fU(s);
				bool inserted = false;

				for (int ab = 0; ab < sorted.i(); ab++)
				{
					PropertyInfo existing = (PropertyInfo)sorted.fU(ab);
					if (item.Name.CompareTo(existing.Name) < 0)
					{
						sorted.F(item, ab);
						inserted = true;
						break;
					}
				}

				if (inserted == false)
				{
					sorted.Add(item);
				}
			}

			return sorted;
		}

		/// <summary>
		/// These interface members have empty bodies, so nothing the parser passes to them affects
		/// the model.
		/// </summary>
		public void Sq(byte[] data)
		{
		}

		public void VP(string value)
		{
		}

		public void Vx(string value)
		{
		}

		public void lJ(int index, string value)
		{
		}

		public void lU(string name, string[] values)
		{
		}

		public void Vd(string value)
		{
		}

		public void VS(string value)
		{
		}

		public void VV(string value)
		{
		}

		public void lW(string name, string value)
		{
		}

		public void lq(string name, string value)
		{
		}

		//called by the parser at the start of each element
		public void n(string uri, string localName, string qualifiedName, bool empty)
		{
			// Any exception is caught and stored in parseException rather than propagated into the
			// parser.
			try
			{
				if (this.parseException == null)
				{
					// The path is extended before any test, so every exact-path and EndsWith check
					// below already includes the current element.
					this.currentPath = this.currentPath + "/" + this.StripPrefix(qualifiedName);

					/*if it's a csdl document, get the odata version
					 */
					if (this.currentPath.ToLower().Equals("/edmx") == true)
					{
						// Only a Version of exactly "4.0" switches cif to 4.0, and this happens at
						// the root before any EntitySet or NavigationProperty element is seen,
						// which the branches below depend on.
						string version = this.a.VI("Version");
						if (wml.IK(version) == false && version.Equals("4.0") == true)
						{
							this.cif = 4.0;
							this.u(8, "Set detected ODataVersion based on $metadata to: " + this.cif + "");
						}
					}

					// Tests use the full qualified name, so a prefixed Schema or EntityType
					// element does not match these branches.
					if (qualifiedName.Equals("Schema") == true)
					{
						this.schemaNamespace = this.a.VI("Namespace");
					}
					else if (qualifiedName.Equals("EntityType"))
					{
						// The counter is advanced before the Add, so it equals the new element's
						// position in entityTypes.
						this.entityTypeIndex++;
						EntityTypeInfo entityType = new EntityTypeInfo();
						entityType.BaseType = this.a.VI("BaseType"); //may be null only if derived
						entityType.Name = this.a.VI("Name");
						entityType.Namespace = this.schemaNamespace;
						this.entityTypes.Add(entityType);
						//mapping is namespace.name like it is done for complex type
						this.entityTypeIndexes.a(this.schemaNamespace + "." + entityType.Name, this.entityTypeIndex);
					}
					else if (qualifiedName.Equals("EntitySet"))
					{
						//documents older than odata v4 map the entity type to the entity set here,
						//v4 documents use the navigation property bindings instead
						if (this.cif < 4.0)
						{
							// This map feeds the older-version navigation and association code,
							// which looks up entity sets by entity type.
							this.entityTypeToEntitySet.a(this.a.VI("EntityType"), this.a.VI("Name"));
						}
						// Singletons reuse EntitySetInfo, but read Type instead of EntityType and
						// are never added to entityTypeToEntitySet.
						EntitySetInfo entitySet = new EntitySetInfo();
						entitySet.EntityType = this.a.VI("EntityType");
						entitySet.Name = this.a.VI("Name");
						this.entitySets.Add(entitySet);
					}
					else if (qualifiedName.Equals("Singleton") == true)
					{
						EntitySetInfo entitySet = new EntitySetInfo();
						entitySet.EntityType = this.a.VI("Type");
						entitySet.Name = this.a.VI("Name");
						entitySet.IsSingleton = true;
						this.entitySets.Add(entitySet);
					}
					else if (qualifiedName.Equals("NavigationPropertyBinding"))
					{
						// A binding belongs to the most recently added entity set or singleton, so
						// it has to appear nested inside that element.
						EntitySetInfo entitySet = (EntitySetInfo)this.entitySets.fU(this.entitySets.i() - 1);
						//we need a map for the path in entityset here to the target in entityset
						entitySet.NavigationBindings.a(this.a.VI("Path"), this.a.VI("Target"));
					}
					else if (qualifiedName.Equals("FunctionImport"))
					{
						// IsBindable, IsComposable and IsSideEffecting keep the class defaults
						// (false, false, true) unless the attribute is present.
						FunctionImportInfo function = new FunctionImportInfo();
						function.Name = this.a.VI("Name");
						function.ReturnType = this.a.VI("ReturnType");
						function.EntitySet = this.a.VI("EntitySet");
						function.EntitySetPath = this.a.VI("EntitySetPath");
						if (wml.IK(this.a.VI("IsBindable")) == false)
						{
							function.IsBindable = wml.j(this.a.VI("IsBindable"), function.IsBindable);
						}
						if (wml.IK(this.a.VI("IsComposable")) == false)
						{
							function.IsComposable = wml.j(this.a.VI("IsComposable"), function.IsComposable);
						}
						if (wml.IK(this.a.VI("IsSideEffecting")) == false)
						{
							function.IsSideEffecting = wml.j(this.a.VI("IsSideEffecting"), function.IsSideEffecting);
						}

						function.HttpMethod = this.a.VI("HttpMethod");
						this.functionImports.Add(function);
					}
					else if (qualifiedName.Equals("ReturnType") && this.currentPath.EndsWith("FunctionImport/ReturnType"))
					{
						// Values from a nested ReturnType element replace the ReturnType,
						// EntitySet and EntitySetPath taken from the FunctionImport attributes.
						wIa returnType = new wIa();
						returnType.K = this.a.VI("EntitySet");
						returnType.p = this.a.VI("EntitySetPath");
						returnType.D = this.a.VI("Type");
						//set this on current function
						FunctionImportInfo function = (FunctionImportInfo)this.functionImports.F();
						function.ReturnType = returnType.D;
						function.EntitySet = returnType.K;
						function.EntitySetPath = returnType.p;
					}
					else if (qualifiedName.Equals("Parameter") && this.currentPath.EndsWith("FunctionImport/Parameter"))
					{
						// Numeric and nullable settings are converted only when their attribute is
						// present; otherwise the wIE defaults remain.
						wIE parameter = new wIE();
						if (wml.IK(this.a.VI("MaxLength")) == false)
						{
							parameter.Q = wml.IR(this.a.VI("MaxLength"));
						}
						if (wml.IK(this.a.VI("Nullable")) == false)
						{
							parameter.v = wml.j(this.a.VI("Nullable"), parameter.v);
						}
						if (wml.IK(this.a.VI("Precision")) == false)
						{
							parameter.N = wml.IR(this.a.VI("Precision"));
						}
						if (wml.IK(this.a.VI("Scale")) == false)
						{
							parameter.M = wml.IR(this.a.VI("Scale"));
						}
						if (wml.IK(this.a.VI("SRID")) == false)
						{
							parameter.E = wml.IR(this.a.VI("SRID"));
						}
						parameter.L = this.a.VI("Mode");
						parameter.r = this.a.VI("Name");
						FunctionImportInfo function = (FunctionImportInfo)this.functionImports.F();
						function.Parameters.Add(parameter);
					}
					else if (qualifiedName.Equals("Association"))
					{
						// The association is added to both the ordered list and the name map,
						// keyed Namespace.Name like the types.
						AssociationInfo association = new AssociationInfo();
						association.Name = this.a.VI("Name");
						this.associations.Add(association);
						this.associationsByName.a(this.schemaNamespace + "." + association.Name, association);

					}
					else if (this.currentPath.EndsWith("Association/End"))
					{
						//added because we cannot trust xml doc to be in perfect order
						//so in theory we can visit this before we see Association
						if (this.associations.i() > 0)
						{
							// An End element attaches to the most recent association; when none
							// exists yet, it is dropped.
							wIT end = new wIT();
							end.h = this.a.VI("Multiplicity");
							end.m = this.a.VI("Role");
							end.K = this.a.VI("Type"); //entity type of this end
							AssociationInfo association = (AssociationInfo)this.associations.F();
							association.Ends.Add(end);
						}
					}
					else if (this.currentPath.EndsWith("Association/ReferentialConstraint/Principal"))
					{
						// Principal, Dependent and their PropertyRef children all update the
						// constraint of the most recently added association.
						AssociationInfo association = (AssociationInfo)this.associations.F();
						//role of the principal end
						association.Constraint.t = this.a.VI("Role");
					}
					else if (this.currentPath.EndsWith("Association/ReferentialConstraint/Dependent"))
					{
						AssociationInfo association = (AssociationInfo)this.associations.F();
						//role of the dependent end
						association.Constraint.C = this.a.VI("Role");
					}
					else if (this.currentPath.EndsWith("Association/ReferentialConstraint/Principal/PropertyRef"))
					{
						AssociationInfo association = (AssociationInfo)this.associations.F();
						association.Constraint.J.Add(this.a.VI("Name"));
					}
					else if (this.currentPath.EndsWith("Association/ReferentialConstraint/Dependent/PropertyRef"))
					{
						AssociationInfo association = (AssociationInfo)this.associations.F();
						association.Constraint.M.Add(this.a.VI("Name"));
					}
					else if (this.includeDetails && qualifiedName.Equals("ComplexType") == false && qualifiedName.Equals("EnumType") == false
						&& this.currentPath.ToLower().Equals("/edmx/dataservices/schema/complextype/property") == false
						&& this.currentPath.ToLower().Equals("/edmx/dataservices/schema/enumtype/member") == false)
					{
						// Key PropertyRefs are matched only at the exact path
						// /edmx/dataservices/schema/entitytype/key/propertyref, so this relies on
						// the standard Edmx/DataServices/Schema nesting.
						if (qualifiedName.Equals("PropertyRef") && this.currentPath.ToLower().Equals("/edmx/dataservices/schema/entitytype/key/propertyref"))
						{
							((EntityTypeInfo)this.entityTypes.fW(this.entityTypeIndex)).Keys.Add(this.schemaNamespace + "." + this.a.VI("Name"));
						}
						else if (qualifiedName.Equals("Property") && this.currentPath.ToLower().Equals("/edmx/dataservices/schema/entitytype/property"))
						{
							// Entity properties are accepted only at the exact path directly under
							// an EntityType and are added to the current entity type, meaning the
							// one at entityTypeIndex.
							PropertyInfo property = new PropertyInfo();
							property.Name = this.a.VI("Name");
							property.Type = this.a.VI("Type");
							property.Nullable = this.a.VI("Nullable");
							property.Unicode = this.a.VI("Unicode");
							property.MaxLength = this.a.VI("MaxLength");

							property.OtherAttributeNames = "";
							property.OtherAttributeValues = "";

							// Example: attributes Name, Type, Precision="10", Scale="2" give
							// "Precision," and "10,", and the trim below turns these into
							// "Precision,Scale" and "10,2".
							for (int z = 0; z < this.a.X(); z++)
							{
								//collect every attribute that is not one of the standard Edm attributes
								if (this.standardPropertyAttributes.IndexOf(this.a.VG(z).ToLower()) == -1)
								{
									property.OtherAttributeNames += this.a.VG(z) + ",";
									property.OtherAttributeValues += this.a.Vn(z) + ",";
								}
							}

							//remove last comma of the custom attribs
							if (wml.IK(property.OtherAttributeNames) == false)
							{
								property.OtherAttributeNames = property.OtherAttributeNames.Substring(0, property.OtherAttributeNames.LastIndexOf(','));
								property.OtherAttributeValues = property.OtherAttributeValues.Substring(0, property.OtherAttributeValues.LastIndexOf(','));
							}

							// Required is "true" only if a PropertyRef naming this property was
							// seen earlier, so the Key element has to come before the Property
							// elements.
							if (((EntityTypeInfo)this.entityTypes.fW(this.entityTypeIndex)).Keys.Contains(this.schemaNamespace + "." + property.Name) ==
							   true)
							{
								property.Required = "true"; //it is part of the key
							}
							else
							{
								property.Required = "false";
							}

							((EntityTypeInfo)this.entityTypes.fW(this.entityTypeIndex)).Properties.Add(property);

							// The property is added before the pending index is computed, so count
							// minus one is this property's own position.
							string type = property.Type;


							// Example: Collection(NS.Address) becomes NS.Address with IsCollection
							// true, and the checks below use the inner type.
							if (property.Type.IndexOf("Collection(") == 0)
							{
								type = wUo.F(type, 11, type.Length - 1);
								property.Type = type;
								property.IsCollection = true;
							}

							// Edm primitive types need no further work; other types are expanded
							// now if already known, or else queued for i to resolve after the
							// parse.
							if (property.Type.StartsWith("Edm.") == false)
							{
								if (this.complexTypeIndexes.ContainsKey(property.Type) == true)
								{
									int index = (int)this.complexTypeIndexes.v(property.Type);
									if (this.complexTypes.fW(index) is EnumTypeInfo)
									{
										property.Type += ".Edm.String"; //if it is an enum we can only have strings
									}
									else
									{
										this.ExpandComplexType(index, property, this.entityTypeIndex);
									}
								}
								else
								{
									PendingComplexProperty pending = new PendingComplexProperty();
									pending.EntityTypeIndex = this.entityTypeIndex;
									pending.PropertyIndex = ((EntityTypeInfo)this.entityTypes.fW(this.entityTypeIndex)).Properties.i() - 1;
									pending.TypeName = property.Type;
									this.pendingComplexProperties.Add(pending);
								}
							}
						} //Property
						else if (qualifiedName.Equals("NavigationProperty"))
						{
							// Older documents describe a navigation property by roles and a
							// Relationship, while version 4.0 documents give its Type directly;
							// WriteEntityType reads whichever set this branch fills.
							NavigationPropertyInfo navigation = new NavigationPropertyInfo();
							navigation.Name = this.a.VI("Name");

							//in ODATA 4.0 a navigation property no longer carries its from or to role
							//it does carry the entitytype in Type
							if (this.cif >= 4.0)
							{
								if (wml.IK(this.a.VI("ContainsTarget")) == false)
								{
									navigation.ContainsTarget = wml.j(this.a.VI("ContainsTarget"), false);
								}
								navigation.Partner = this.a.VI("Partner");
								navigation.Type = this.a.VI("Type");
								navigation.Nullable = this.a.VI("Nullable");
							}
							else
							{
								navigation.ToRole = this.a.VI("ToRole");
								navigation.FromRole = this.a.VI("FromRole");
								navigation.Relationship = this.a.VI("Relationship");

							}

							((EntityTypeInfo)this.entityTypes.fW(this.entityTypeIndex)).NavigationProperties.Add(navigation);

						} //NP
						else if (qualifiedName.Equals("ReferentialConstraint"))
						{
							// Version 4.0 referential constraints are nested inside a navigation
							// property, so each one is attached to a navigation property of the
							// current entity type, and only when that type already has at least
							// one.
							if (this.cif >= 4.0)
							{
								if (((EntityTypeInfo)this.entityTypes.fW(this.entityTypeIndex)).NavigationProperties.BM() > 0)
								{
									NavigationPropertyInfo navigation = ((EntityTypeInfo)this.entityTypes.fW(this.entityTypeIndex)).NavigationProperties.BJ();
									wII constraint = new wII();
									constraint.w = this.a.VI("Property");
									constraint.n = this.a.VI("ReferencedProperty");
									navigation.Constraints.Add(constraint);
								}
							}
						}

					}
					else if (qualifiedName.Equals("ComplexType"))
					{
						// The ComplexType and EnumType branches are reached only because the
						// detail branch above explicitly excludes these element names.
						this.complexTypeIndex++;
						ComplexTypeInfo complexType = new ComplexTypeInfo();
						complexType.Name = this.a.VI("Name");
						complexType.BaseType = this.a.VI("BaseType");
						complexType.Namespace = this.schemaNamespace;
						this.complexTypes.Add(complexType);
						this.complexTypeIndexes.a(complexType.Namespace + "." + complexType.Name, this.complexTypeIndex);
					}
					else if (qualifiedName.Equals("EnumType"))
					{
						this.complexTypeIndex++;
						EnumTypeInfo enumType = new EnumTypeInfo();
						enumType.Name = this.a.VI("Name");
						if (wml.IK(this.a.VI("IsFlags")) == false)
						{
							enumType.IsFlags = wml.j(this.a.VI("IsFlags"), false);
						}
						if (wml.IK(this.a.VI("UnderlyingType")) == false)
						{
							enumType.UnderlyingType = this.a.VI("UnderlyingType");
						}
						enumType.Namespace = this.schemaNamespace;
						this.complexTypes.Add(enumType);
						this.complexTypeIndexes.a(enumType.Namespace + "." + enumType.Name, this.complexTypeIndex);
					}
					else if (qualifiedName.Equals("Property") && this.currentPath.ToLower().Equals(
						"/edmx/dataservices/schema/complextype/property") == true)
					{
						// Members are added to the complex or enum type at complexTypeIndex, which
						// is the last one declared.
						PropertyInfo member = new PropertyInfo();
						member.Name = this.a.VI("Name");
						member.Type = this.a.VI("Type");
						member.Nullable = this.a.VI("Nullable");
						member.Unicode = this.a.VI("Unicode");
						member.MaxLength = this.a.VI("MaxLength");
						member.Required = "false"; //members of complex types are not keys
						((ComplexTypeInfo)this.complexTypes.fW(this.complexTypeIndex)).Properties.Add(member);
					}
					else if (qualifiedName.Equals("Member") && this.currentPath.ToLower().Equals("/edmx/dataservices/schema/enumtype/member"))
					{
						// Enum members are stored as Name to Value text; a Member without Value
						// stores whatever VI returns for it.
						EnumTypeInfo enumType = (EnumTypeInfo)this.complexTypes.fW(this.complexTypeIndex);
						enumType.Members.a(this.a.VI("Name"), this.a.VI("Value"));
					}

				}
			}
			catch (System.Exception ex)
			{
				this.parseException = ex;
			}
		}

		//called by the parser at the end of each element
		public void k(string uri, string localName, string qualifiedName, bool empty)
		{
			try
			{
				if (this.parseException == null)
				{
					// Drops the last segment, e.g. "/Edmx/DataServices/Schema" becomes
					// "/Edmx/DataServices"; this is skipped after a failure, just as the start
					// callback is.
					this.currentPath = wUo.F(this.currentPath, 0, this.currentPath.LastIndexOf('/'));
				}
			}
			catch (System.Exception ex)
			{
				this.parseException = ex;
			}
		}

		/// <summary>
		/// Appends one flattened property per complex member to the entity type, keeping the parent
		/// property in place. Example: Address of type NS.Address with member Street of type
		/// Edm.String adds "Address.Street" with type "NS.Address.Edm.String". Member types are
		/// copied as they are.
		/// </summary>
		private void ExpandComplexType(int complexIndex, PropertyInfo parent, int entityIndex)
		{

			ComplexTypeInfo complexType = (ComplexTypeInfo)this.complexTypes.fW(complexIndex);

			for (int z = 0; z < complexType.Properties.i(); z++)
			{
				PropertyInfo member = (PropertyInfo)complexType.Properties.fW(z);
				PropertyInfo flattened = new PropertyInfo();
				flattened.Name = parent.Name + "." + member.Name;
				flattened.Type = parent.Type + "." + member.Type;
				flattened.MaxLength = member.MaxLength;
				flattened.Nullable = member.Nullable;
				flattened.Unicode = member.Unicode;
				flattened.Required = member.Required;
				((EntityTypeInfo)this.entityTypes.fW(entityIndex)).Properties.Add(flattened);
			}

			// Members of the base complex type are appended after the type's own members, under
			// the same parent property.
			if (wml.IK(complexType.BaseType) == false && this.complexTypeIndexes.ContainsKey(complexType.BaseType) == true)
			{
				int baseIndex = (int)this.complexTypeIndexes.v(complexType.BaseType);
				this.ExpandComplexType(baseIndex, parent, entityIndex);
			}
		}

		private string StripPrefix(string name)
		{
			string result;
			// Example: "edmx:Edmx" gives "Edmx"; a name without a colon is returned unchanged.
			if (name.IndexOf(':') != -1)
			{
				result = wUo.i(name, name.IndexOf(':') + 1);
			}
			else
			{
				result = name;
			}
			return result;
		}
	}

	/// <summary>
	/// Keys holds namespace-qualified property names, Properties holds PropertyInfo entries,
	/// including flattened complex members, and NavigationProperties is read by WriteEntityType.
	/// </summary>
	internal sealed class EntityTypeInfo
	{
		public string Name = "";
		public string Namespace = "";
		public string BaseType = "";
		public wSI Keys = new wSI();
		public wSI Properties = new wSI();
		public wSo<NavigationPropertyInfo> NavigationProperties = new wSo<NavigationPropertyInfo>();

	}

	//holds an entity set or a singleton
	internal sealed class EntitySetInfo
	{
		/// <summary>
		/// EntityType is the qualified type name used to look up entityTypeIndexes;
		/// NavigationBindings maps binding Path to Target.
		/// </summary>
		public string EntityType = "";
		public string Name = "";
		public bool IsSingleton = false; //whether the entity set is a singleton or not
		public wUp NavigationBindings = new wUp();

	}

	/// <summary>
	/// Most fields are kept as attribute text and written out unchanged; Type may carry a
	/// ".Edm.String" suffix or a complex-type prefix added during parsing.
	/// </summary>
	internal sealed class PropertyInfo
	{
		public string Name = "";
		public string Type = "";
		public string Nullable = "";

		public string Unicode = "";
		public string Required = "";
		public string MaxLength = "";
		public bool IsCollection = false;

		public string OtherAttributeNames = ""; //other custom attr names
		public string OtherAttributeValues = ""; //other custom attr values

	}

	/// <summary>
	/// Older documents fill ToRole, FromRole and Relationship; version 4.0 documents fill Type,
	/// Nullable, Partner, ContainsTarget and Constraints.
	/// </summary>
	internal sealed class NavigationPropertyInfo
	{
		public string Name = "";
		public string Type = ""; //ODATA4.0
		public string ToRole = "";
		public string FromRole = "";
		public string Relationship = "";
		public string Nullable = "";
		public string Partner = "";
		public bool ContainsTarget = false;

		public wSo<wII> Constraints = new wSo<wII>();

	}

	/// <summary>
	/// Also serves as the base of EnumTypeInfo, so both kinds share complexTypes and
	/// complexTypeIndexes.
	/// </summary>
	internal class ComplexTypeInfo
	{
		public string Name = "";
		public string Namespace = "";
		public string BaseType = ""; //complex type that this type derives from
		public wSI Properties = new wSI();

	}

	/// <summary>
	/// UnderlyingType keeps Edm.Int32 unless the attribute is present; IsFlags becomes the
	/// multiselect output.
	/// </summary>
	internal sealed class EnumTypeInfo : ComplexTypeInfo
	{
		public string UnderlyingType = "Edm.Int32";
		public bool IsFlags = false;

		//maps the member names to their values
		public wUp Members = new wUp();

	}

	/// <summary>
	/// Positions into entityTypes and into that entity's Properties list as they were at parse
	/// time; TypeName is the unresolved qualified type.
	/// </summary>
	internal sealed class PendingComplexProperty
	{
		public int EntityTypeIndex = 0;
		public int PropertyIndex = 0;
		public string TypeName = "";
	}

	/// <summary>
	/// Ends are read by position as the first and second end; Constraint holds the principal role
	/// in t, the dependent role in C, and the PropertyRef names in J and M.
	/// </summary>
	internal sealed class AssociationInfo
	{
		public string Name = "";
		public wSI Ends = new wSI(2);
		public wII Constraint = new wII(); //referential constraint

	}

	/// <summary>
	/// IsSideEffecting defaults to true and the other two flags to false when the document leaves
	/// them out.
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

		public wSI Parameters = new wSI();
	}

}
