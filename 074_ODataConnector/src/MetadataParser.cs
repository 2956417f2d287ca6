/*
 * Turns the element callbacks of an OData metadata document into an in-memory schema model, then
 * passes that model to Context as name/value pairs, one entity set or function import at a time.
 * OnStartElement tracks the element path in m_strXmlRoot and reacts to Edmx, Schema, EntityType,
 * EntitySet, Singleton, Association, FunctionImport, ComplexType, EnumType and their child
 * elements. It attaches each child to the most recent parent through the running indexes
 * m_iParseCurrentEntityTypeIndex and m_iComplexTypeIndex, and OnEndElement shortens the path
 * again. Exceptions in either callback are stored in m_exParse, and WriteMetadata rethrows them
 * after its hf call. WriteMetadata then resolves deferred complex properties, orders entity sets
 * and function imports by name, and passes keys, columns, navigation properties and constraints
 * for each selected set.
 */
using System;
using System.Data.Common;

namespace ODataConnector
{
	/*
	 * MetadataParser : OData provider connection schema
	 * 
	 */
	internal	class MetadataParser : ODataService , IXmlHandler
	{
		/// <summary>
		/// Set from WriteMetadata's bProcess. When false, the branch that reads keys, properties,
		/// navigation properties, referential constraints, complex types and enum types is skipped,
		/// so entity types and sets are collected without columns.
		/// </summary>
		private bool m_bParseEntityData;
		/// <summary>
		/// WriteMetadata passes this instance to its m call, and OnStartElement calls hp, V, j and
		/// B on it for the current element's values.
		/// </summary>
		internal XmlParser xmlReader = new XmlParser();
		/// <summary>
		/// Position in m_oDataEntityTypes of the EntityType element being parsed. It starts at -1
		/// and is incremented on each EntityType, so it matches the entry just added. Key,
		/// Property, NavigationProperty and ReferentialConstraint children use it to find their
		/// owner.
		/// </summary>
		private int m_iParseCurrentEntityTypeIndex = -1;
		/// <summary>
		/// Plays the same role for m_oEnumTypes as m_iParseCurrentEntityTypeIndex does for entity
		/// types. ComplexType and EnumType elements share this one counter, so Property and Member
		/// children attach to whichever of the two came last.
		/// </summary>
		private int m_iComplexTypeIndex = -1;
		/// <summary>
		/// Namespace of the Schema element currently open. It prefixes entity type, complex type,
		/// association and key names, so lookups elsewhere expect qualified strings such as
		/// "NS.Customer".
		/// </summary>
		private string m_strParseCurrentSchemaNamespaceAAMJson = "";
		/// <summary>
		/// Slash-separated path of open element names without prefixes, for example
		/// "/Edmx/DataServices/Schema/EntityType/Property". The nested branches compare its
		/// lowercase form or its ending to tell identically named elements apart.
		/// </summary>
		private string m_strXmlRoot = "";
		/// <summary>
		/// Entity set filter taken from the context's entityset value; the empty default lets every
		/// entity set through in WriteMetadata.
		/// </summary>
		private string m_strEntitySet = "";
		/// <summary>
		/// Maps "Namespace.EntityTypeName" to the type's position in m_oDataEntityTypes; entity set
		/// types and base types are looked up here.
		/// </summary>
		private NameList m_htEntityTypeIndexes = new NameList();
		/// <summary>
		/// Filled only while ODataVersion is below 4.0. It maps an EntitySet's EntityType value to
		/// the set's name, and association end types are looked up in it to name the related set.
		/// </summary>
		private NameList m_htRoleEntitySets = new NameList();
		/// <summary>
		/// Maps "Namespace.TypeName" of complex and enum types to their position in m_oEnumTypes.
		/// </summary>
		private NameList m_htComplexTypeIndexes = new NameList();
		/// <summary>
		/// Maps "Namespace.AssociationName" to the AssociationInfo, the form matched by the
		/// Relationship value of pre-4.0 navigation properties.
		/// </summary>
		private NameList m_htAssociations = new NameList();
		/// <summary>
		/// Properties whose non-Edm type was unknown when read. They are kept as PendingPropertyRef
		/// entries and resolved in WriteMetadata once all types are registered.
		/// </summary>
		private ObjectList m_oDataPropertyReferences = new ObjectList();
		private ObjectList m_oDataEntityTypes = new ObjectList();
		/// <summary>
		/// Holds ComplexTypeInfo and EnumTypeInfo entries in declaration order; callers tell them
		/// apart with an "is EnumTypeInfo" test.
		/// </summary>
		private ObjectList m_oEnumTypes = new ObjectList();
		/// <summary>
		/// Associations in document order. The last entry receives End, Principal, Dependent and
		/// PropertyRef children, and AddPropertiesToResultSet scans all of them for every entity
		/// set.
		/// </summary>
		private ObjectList m_oAssociationsCollection = new ObjectList();
		/// <summary>
		/// Entity sets and singletons in document order, replaced by the name-ordered list at the
		/// start of the entity set pass.
		/// </summary>
		private ObjectList m_oEntityCollections = new ObjectList();
		private ObjectList m_oFunctionImportsCollections = new ObjectList();
		/// <summary>
		/// Lowercase attribute names that EdmProperty stores in dedicated fields. Any other
		/// attribute of an entity Property goes into otherAttributeNames and otherAttributeValues.
		/// </summary>
		private ObjectList m_ArrSearchValues = new ObjectList();
		/// <summary>
		/// First exception thrown inside a callback. Once it is set, later callbacks leave the path
		/// and model alone, and WriteMetadata rethrows it.
		/// </summary>
		private System.Exception m_exParse = null;

		/// <summary>
		/// Stores comm as Context and registers the five attribute names that must not be copied
		/// into the other-attribute lists.
		/// </summary>
		public MetadataParser(ActionContext comm)
		{
			Context = comm;
			m_ArrSearchValues.Add("name");
			m_ArrSearchValues.Add("type");
			m_ArrSearchValues.Add("nullable");
			m_ArrSearchValues.Add("unicode");
			m_ArrSearchValues.Add("maxlength");
		}

		/// <summary>
		/// Configures xmlReader, calls hf with strAuth, then works from the model the callbacks
		/// built: it resolves deferred complex properties, orders and filters entity sets, and
		/// orders function imports. For each selected set and each function import, Context.ML
		/// receives name/value pairs and Context.Tg is called once. A stored parse exception stops
		/// it before any pair reaches Context.
		/// </summary>
		public void WriteMetadata(string strAuth, bool bProcess)
		{
			int i;
			int j;

			// Set before hf is called; OnStartElement reads this flag.
			m_bParseEntityData = bProcess;
			xmlReader.m(this);
			xmlReader.Y(false);
			xmlReader.N(false);
			// Only a value for which PayloadUtil.IB is false replaces the empty default filter.
			if (!PayloadUtil.IB(Context.TJ("entityset")))
			{
				m_strEntitySet = Context.TJ("entityset");
			}

			// Read once here and applied to every selected entity type's property list below.
			bool sortColumns = PayloadUtil.G(Context.TJ("sortcolumns"), true);
			
			xmlReader.hf(strAuth);

			// A ScriptException is rethrown as it is; any other exception is wrapped in a new
			// ScriptException with "xml" as its first argument.
			if (m_exParse != null)
			{
				if (m_exParse is ScriptException)
				{
					throw (ScriptException)m_exParse;
				}
				throw new ScriptException("xml", PayloadUtil.Vk(m_exParse));
			}

			// Deferred references can only exist when entity data was parsed, since properties are
			// read only with m_bParseEntityData set.
			if (m_bParseEntityData)
			{
				for (i = 0; i < m_oDataPropertyReferences.m(); i++) 
				{
					PendingPropertyRef	odataPropertyRef = (PendingPropertyRef)m_oDataPropertyReferences.B(i);
					EntityType	odataEntityType = (EntityType)m_oDataEntityTypes.B(odataPropertyRef.entityTypeIndex);
					EdmProperty	odataComplexProperty = (EdmProperty)odataEntityType.properties.B(odataPropertyRef.propertyIndex);
					
					// Complex types may be declared after the entity types that use them. Those
					// properties were deferred while parsing and are flattened here, once every
					// complex type has an index. A type that was never registered is skipped.
					if (m_htComplexTypeIndexes.ContainsKey(odataPropertyRef.type))
					{
						// Uses the same enum check as during parsing. An enum type gets
						// ".Edm.String" appended, so "NS.Color" becomes "NS.Color.Edm.String" (a
						// form GetMultiSelect looks for), and it is not flattened.
						if (m_oEnumTypes.B((int)m_htComplexTypeIndexes.r(odataPropertyRef.type)) is EnumTypeInfo)
						{
							odataComplexProperty.type = odataComplexProperty.type + ".Edm.String";
							continue;
						}
						// Flattening adds new dotted properties through Add rather than replacing
						// entries, so the propertyIndex of later pending entries still refers to
						// the property it was recorded for.
						SetComplexProperties((int)m_htComplexTypeIndexes.r(odataPropertyRef.type), odataComplexProperty, odataPropertyRef.entityTypeIndex);
					}
				}
			}

			// Ordering happens before filtering, so entity sets are passed in name order.
			m_oEntityCollections = NormalizeEntityCollections(m_oEntityCollections);
			bool useprimarykeys = PayloadUtil.G(Context.TJ("useprimarykeys"), false);
			for (i = 0; i < m_oEntityCollections.m(); i++)
			{
				EntitySetInfo odataEntityCollection = (EntitySetInfo)m_oEntityCollections.B(i);
				// With no filter every set passes; otherwise StringUtil.F compares the filter with
				// the set's name.
				if ((m_strEntitySet.Equals("") || (!PayloadUtil.IB(m_strEntitySet) && StringUtil.F(m_strEntitySet, odataEntityCollection.name)))) 
				{
					// The set's entityType must equal the qualified "Namespace.Name" key
					// registered for an EntityType element; the map value is cast straight to int.
					EntityType odataEntityType = (EntityType)m_oDataEntityTypes.o((int)m_htEntityTypeIndexes.r(odataEntityCollection.entityType));
					if (sortColumns)
					{
						// The ordered list replaces the type's own list, so the key lookup and
						// output below use name order, and the change stays on the shared
						// EntityType.
						odataEntityType.properties = NormalizeProperties(odataEntityType.properties);
					}
					Context.ML("entityname", odataEntityType.name);
					Context.ML("entityset", odataEntityCollection.name);
					Context.ML("entitykind", odataEntityCollection.isSingleton ? "Singleton" : "EntitySet");
					Context.ML("schemanamespace", odataEntityType.namespaceName);
					// Base-type columns are passed first, then this type's keys, properties,
					// navigation properties and constraints, all before the odataversion pair and
					// Tg.
					AddPropertiesToResultSet(odataEntityType, odataEntityCollection, useprimarykeys); 
					Context.ML("odataversion", "" + ODataVersion);
					Context.Tg();
				}
			}

			// Function imports are ordered by name, the same way as entity sets.
			m_oFunctionImportsCollections = NormalizeFunctionImports(m_oFunctionImportsCollections);
			for (i = 0; i < m_oFunctionImportsCollections.m(); i++)
			{
				FunctionImportInfo	odataFunctionImport = (FunctionImportInfo)m_oFunctionImportsCollections.B(i);
				Context.ML("functionimport_name", odataFunctionImport.name);
				Context.ML("functionimport_entityset", odataFunctionImport.entitySet);
				Context.ML("functionimport_entitysetpath", odataFunctionImport.entitySetPath);
				Context.ML("functionimport_httpmethod", odataFunctionImport.httpMethod);
				Context.ML("functionimport_returntype", odataFunctionImport.returnType);
				Context.ML("functionimport_isbindable", ""+odataFunctionImport.isBindable);
				Context.ML("functionimport_iscomposable", ""+odataFunctionImport.isComposable);
				Context.ML("functionimport_issideeffecting", ""+odataFunctionImport.isSideEffecting);
				// Parameters are passed with their index j. Their maxLength, precision, scale and
				// srid remain -1 when the element gave no such value.
				for (j = 0; j < odataFunctionImport.parameters.m(); j++)
				{
					FunctionParameterInfo	odataFunctionImportParameter = (FunctionParameterInfo)odataFunctionImport.parameters.B(j);
					Context.nv("functionimport_param_mode", odataFunctionImportParameter.mode, j);
					Context.nv("functionimport_param_name", odataFunctionImportParameter.name, j);
					Context.nv("functionimport_param_maxlength", "" + odataFunctionImportParameter.maxLength, j);
					Context.nv("functionimport_param_nullable", "" + odataFunctionImportParameter.nullable, j);
					Context.nv("functionimport_param_precision", "" + odataFunctionImportParameter.precision, j);
					Context.nv("functionimport_param_scale", "" + odataFunctionImportParameter.scale, j);
					Context.nv("functionimport_param_srid", "" + odataFunctionImportParameter.srid, j);
				}
				Context.Tg();
			}
		}

		/// <summary>
		/// Passes one entity type's metadata for an entity set. Recursion into the base type comes
		/// first, so a derived type's row lists inherited keys, columns and navigation properties
		/// ahead of its own. The same entity set is passed down, so v4 bindings are always looked
		/// up on the requested set.
		/// </summary>
		private void AddPropertiesToResultSet(EntityType odataEntityType, EntitySetInfo odataEntityCollection, bool useprimarykeys) 
		{
			int i;
			// A base type with no entry in m_htEntityTypeIndexes is ignored, and the chain stops
			// there.
			if (!PayloadUtil.IB(odataEntityType.baseType) && m_htEntityTypeIndexes.ContainsKey(odataEntityType.baseType))
			{
				int j = (int)m_htEntityTypeIndexes.r(odataEntityType.baseType);
				AddPropertiesToResultSet((EntityType)m_oDataEntityTypes.o(j), odataEntityCollection, useprimarykeys);
			}

			// Keys are stored as "Namespace.Name", for example "NS.ID", and passed in that
			// qualified form under key#.
			for (i = 0; i < odataEntityType.keys.m(); i++)
			{
				string strPropertyKey = (string)odataEntityType.keys.B(i);

				Context.ML("key#", strPropertyKey);

				// Key columns are written ahead of the other properties, and the loop below skips
				// them so they are not written a second time.
				if (useprimarykeys)
				{
					for (int k = 0; k < odataEntityType.properties.m(); k++)
					{
						EdmProperty	tmpOdataProperty = (EdmProperty)odataEntityType.properties.B(k);
						// The key is matched against this type's namespace plus the property name;
						// a key with no matching property passes no column here.
						if (strPropertyKey.Equals(odataEntityType.namespaceName + "." + tmpOdataProperty.name))
						{
							Context.ML("property_name#", tmpOdataProperty.name);
							Context.ML("property_nullable#", tmpOdataProperty.nullable);
							Context.ML("property_type#", tmpOdataProperty.type);
							Context.ML("property_maxlength#", tmpOdataProperty.maxLength);
							Context.ML("property_unicode#", tmpOdataProperty.unicode);
							Context.ML("property_required#", tmpOdataProperty.required);
							Context.ML("property_iskey#", "true");
							Context.ML("property_iscollection#", "" + tmpOdataProperty.isCollection);
							Context.ML("property_otherattrnames#", tmpOdataProperty.otherAttributeNames);
							Context.ML("property_otherattrvalues#", tmpOdataProperty.otherAttributeValues);
							GetMultiSelect(tmpOdataProperty.type);
							break;
						}
					}
				}
			}
			
			// With useprimarykeys, the key columns already passed above are skipped here. Without
			// it, every property is passed in list order and property_iskey marks the key columns.
			for (i = 0; i < odataEntityType.properties.m(); i++)
			{
				EdmProperty	odataProperty = (EdmProperty)odataEntityType.properties.B(i);
				if (useprimarykeys && odataEntityType.keys.Contains(odataEntityType.namespaceName + "." + odataProperty.name))
				{
					continue;
				}
				Context.ML("property_name#", odataProperty.name);
				Context.ML("property_nullable#", odataProperty.nullable);
				Context.ML("property_type#", odataProperty.type);
				Context.ML("property_maxlength#", odataProperty.maxLength);
				Context.ML("property_unicode#", odataProperty.unicode);
				Context.ML("property_required#", odataProperty.required);
				Context.ML("property_iskey#", "" + odataEntityType.keys.Contains(odataEntityType.namespaceName + "." + odataProperty.name));
				Context.ML("property_iscollection#", "" + odataProperty.isCollection);
				Context.ML("property_otherattrnames#", odataProperty.otherAttributeNames);
				Context.ML("property_otherattrvalues#", odataProperty.otherAttributeValues);
				GetMultiSelect(odataProperty.type);
			}

			for (i = 0; i < odataEntityType.navigationProperties.X(); i++)
			{
				NavigationPropertyInfo	odataNavigationProperty = odataEntityType.navigationProperties.i(i);
				AssociationInfo	odataSchemaAssociation = (AssociationInfo)m_htAssociations.r(odataNavigationProperty.relationship);
				string strReferencedProperties = "";
				string strConstraintProperties = "";
				// Pre-4.0 navigation properties resolve through their Association: the end whose
				// role equals ToRole gives the target type and multiplicity. If no association is
				// found in a pre-4.0 document, neither branch runs, and no entity set or
				// collection flag is passed for this navigation property.
				if (ODataVersion < 4.0 && !PayloadUtil.IB(odataNavigationProperty.relationship) && odataSchemaAssociation != null)
				{
					string	tmpStrRole = "";
					string	tmpStrAssociatedRole = "";
					for (int j = 0; j < odataSchemaAssociation.ends.m(); j++)
					{
						if (((AssociationEnd)odataSchemaAssociation.ends.o(j)).role.Equals(odataNavigationProperty.toRole))
						{
							tmpStrRole = ((AssociationEnd)odataSchemaAssociation.ends.o(j)).type;
							tmpStrAssociatedRole = ((AssociationEnd)odataSchemaAssociation.ends.o(j)).multiplicity;
							break;
						}
					}

					// Pre-4.0 EntitySet elements were registered by entity type, so the target
					// end's type yields the related set's name, for example "NS.Customer" to
					// "Customers".
					string	tmpStrAssociatedEntitySet = (string)m_htRoleEntitySets.r(tmpStrRole);

					Context.ML("navigationproperty_entityset#", tmpStrAssociatedEntitySet);

					// Multiplicity "0..1" or "1" means a single related entity. Anything else is
					// reported as a collection, including "*" or the empty value left when no end
					// matched ToRole.
					if (tmpStrAssociatedRole.Equals("0..1") || tmpStrAssociatedRole.Equals("1"))
					{
						Context.ML("navigationproperty_iscollection#", "false");
					} 
					else 
					{
						Context.ML("navigationproperty_iscollection#", "true");
					}
				}
				else if (ODataVersion >= 4.0)
				{
					string	navType = odataNavigationProperty.type;
					// A type such as "Collection(NS.Order)" marks a collection; the 11 passed
					// below is the length of "Collection(".
					if (navType.StartsWith("Collection("))
					{
						Context.ML("navigationproperty_iscollection#", "true");
						navType = StringUtil.o(navType, 11);
						navType = StringUtil.H(navType, 0, navType.Length - 1);
					} 
					else 
					{
						Context.ML("navigationproperty_iscollection#", "false");
					}

					// The requested entity set's binding map, keyed by navigation property name,
					// gives the target set.
					string	navEntitySet = (string)odataEntityCollection.bindings.r(odataNavigationProperty.name);
					Context.ML("navigationproperty_entityset#", navEntitySet);

					// Constraint lists are built only when the target set is known and differs
					// from this set. Each referenced entry is the target set plus the
					// ReferencedProperty value, and each constraint entry is the Property value.
					// For example, target Customers with CustomerID referencing ID gives
					// "Customers.ID" and "CustomerID".
					if (!PayloadUtil.IB(navEntitySet) && !navEntitySet.Equals(odataEntityCollection.name))
					{
						for (int j = 0; j < odataNavigationProperty.constraints.X(); j++)
						{
							if (j > 0)
							{
								strReferencedProperties += ",";
								strConstraintProperties += ",";
							}

							strReferencedProperties += (string)odataEntityCollection.bindings.r(odataNavigationProperty.name) + "." + odataNavigationProperty.constraints.m(j).Alias;
							strConstraintProperties += odataNavigationProperty.constraints.m(j).Category;
						}
					}
				}

				Context.ML("navigationproperty_name#", odataNavigationProperty.name);
				Context.ML("navigationproperty_torole#", odataNavigationProperty.toRole);
				Context.ML("navigationproperty_fromrole#", odataNavigationProperty.fromRole);
				Context.ML("navigationproperty_relationship#", odataNavigationProperty.relationship);
				Context.ML("navigationproperty_type#", odataNavigationProperty.type);
				Context.ML("navigationproperty_nullable#", odataNavigationProperty.nullable);
				Context.ML("navigationproperty_partner#", odataNavigationProperty.partner);
				Context.ML("navigationproperty_containstarget#", ""+odataNavigationProperty.containsTarget);
				Context.ML("navigationproperty_constraintreferencedproperties#", strReferencedProperties == null ? "" : strReferencedProperties);
				Context.ML("navigationproperty_constraintproperties#", strConstraintProperties == null ? "" : strConstraintProperties);
			}

			// Every association in the document is checked against this entity type. Only those
			// where it is the dependent end, and the other end has a known entity set, produce a
			// pair of constraint strings.
			for (i = 0; i < m_oAssociationsCollection.m(); i++)
			{
				AssociationInfo	odataSchemaAssociation = (AssociationInfo)m_oAssociationsCollection.o(i);
				// Items holds the principal PropertyRef names and Groups the dependent ones. Both
				// must be non-empty and of equal length, because they are paired by position.
				if (odataSchemaAssociation.constraint.Items.X() == 0 || odataSchemaAssociation.constraint.Items.X() != odataSchemaAssociation.constraint.Groups.X())
				{
					continue;
				}

				// Relies on each association having two End elements.
				AssociationEnd	associationFrom1 = (AssociationEnd)odataSchemaAssociation.ends.o(0);
				AssociationEnd	associationFrom2 = (AssociationEnd)odataSchemaAssociation.ends.o(1);

				// After this swap, associationFrom1 is the end whose type equals this entity type,
				// qualified or bare, whenever either end does.
				if (associationFrom2.type.Equals(odataEntityType.namespaceName + "." + odataEntityType.name) || associationFrom2.type.Equals(odataEntityType.name))
				{
					AssociationEnd tmp = associationFrom2;
					associationFrom2 = associationFrom1;
					associationFrom1 = tmp;
				}
				
				// The association is skipped unless all three hold: the first end is this type;
				// the second end is a different type found in m_htRoleEntitySets; and the
				// dependent role in constraint.Summary is this type's role.
				if ((!associationFrom1.type.Equals(odataEntityType.namespaceName + "." + odataEntityType.name) && !associationFrom1.type.Equals(odataEntityType.name)) || 
					(associationFrom2.type.Equals(odataEntityType.namespaceName + "." + odataEntityType.name) || associationFrom2.type.Equals(odataEntityType.name) || !m_htRoleEntitySets.ContainsKey(associationFrom2.type)) ||
					!odataSchemaAssociation.constraint.Summary.Equals(associationFrom1.role))
				{
					continue;
				}

				string strReferencedProperties = "";
				string strConstraintProperties = "";
				for (int j = 0; j < odataSchemaAssociation.constraint.Items.X(); j++)
				{
					if (j > 0)
					{
						strReferencedProperties += ",";
						strConstraintProperties += ",";
					}

					// For Order depending on Customer, with principal ID, dependent CustomerID and
					// Customer's set named Customers, this builds "Customers.ID" and "CustomerID".
					strReferencedProperties += (string)m_htRoleEntitySets.r(associationFrom2.type) + "." + odataSchemaAssociation.constraint.Items.m(j);
					strConstraintProperties += (odataSchemaAssociation.constraint.Groups.m(j));
				}

				Context.ML("association_constraintreferencedproperties#", strReferencedProperties);
				Context.ML("association_constraintproperties#", strConstraintProperties);
			}
		}

		/// <summary>
		/// Passes enum details for one property type: members and values joined with commas, in the
		/// order the member enumerator yields them, plus the IsFlags value. Any other type passes
		/// "false" and two empty strings, so every property row carries the same three names.
		/// </summary>
		private void GetMultiSelect(string strPropType) 
		{
			string	tmpValues = "";
			string	tmpMembers = "";
			bool tmpHasFlags = false;

			// StringUtil.H is given the position of ".Edm.", the suffix appended to enum-typed
			// properties, so that "NS.Color.Edm.String" can be matched against the key "NS.Color".
			if (strPropType.IndexOf(".Edm.") > 0)
			{
				strPropType = StringUtil.H(strPropType, 0, strPropType.IndexOf(".Edm."));
			}

			if (m_htComplexTypeIndexes.ContainsKey(strPropType))
			{
				int j = (int)m_htComplexTypeIndexes.r(strPropType);
				// Complex types share this map with enums, so the is test keeps them out.
				if (m_oEnumTypes.B(j) is EnumTypeInfo)
				{
					EnumTypeInfo	odataEnumType = (EnumTypeInfo)m_oEnumTypes.B(j);
					KeyEnumerator	iter = odataEnumType.members.i();
					// For members Red=1 and Blue=2, this yields "Red,Blue" and "1,2". The length
					// check on tmpMembers puts a comma before every entry but the first.
					while (iter.WJ())
					{
						if (tmpMembers.Length > 0)
						{
							tmpMembers += ",";
							tmpValues += ",";
						}
						string strKey = (string)iter.Wy();
						tmpMembers += strKey;
						tmpValues += odataEnumType.members.r(strKey);
					}
					tmpHasFlags = odataEnumType.isFlags;
				}
			}

			Context.ML("property_multiselect#", ""+tmpHasFlags);
			Context.ML("property_values#", tmpValues);
			Context.ML("property_members#", tmpMembers);
		}

		/// <summary>
		/// Builds a new list in name order by insertion. Each set goes to E at the index of the
		/// first placed set whose name compares greater; otherwise Add appends it. Equal names keep
		/// their arrival order, since only a strictly smaller comparison moves an entry forward.
		/// For arrivals b, a, c: b is added, a goes to index 0, and c is added last.
		/// </summary>
		private ObjectList NormalizeEntityCollections(ObjectList entityCollection)
		{
			ObjectList entityCollectionNormalized1 = new ObjectList();

			for (int i = 0; i < entityCollection.m(); i++)
			{
				EntitySetInfo entityCollectionSingle = (EntitySetInfo)entityCollection.o(i);

				//Add it in the correct location
				bool bAdded = false;
				for (int j = 0; j < entityCollectionNormalized1.m(); j++)
				{
					EntitySetInfo entityCollectionSingleNormalized = (EntitySetInfo)entityCollectionNormalized1.o(j);
					if (entityCollectionSingle.name.CompareTo(entityCollectionSingleNormalized.name) < 0)
					{
						entityCollectionNormalized1.E(entityCollectionSingle, j);
						bAdded = true;
						break;
					}
				}

				if (!bAdded)
				{
					entityCollectionNormalized1.Add(entityCollectionSingle);
				}
			}

			return entityCollectionNormalized1;
		}

		/// <summary>
		/// Uses the same insertion by name as NormalizeEntityCollections, applied to
		/// FunctionImportInfo names.
		/// </summary>
		private ObjectList NormalizeFunctionImports(ObjectList entityCollection)
		{
			ObjectList entityCollectionNormalized1 = new ObjectList();

			for (int i = 0; i < entityCollection.m(); i++)
			{
				FunctionImportInfo entityCollectionSingle = (FunctionImportInfo)entityCollection.o(i);

				//Add it in the correct location
				bool bAdded = false;
				for (int j = 0; j < entityCollectionNormalized1.m(); j++)
				{
					FunctionImportInfo entityCollectionSingleNormalized = (FunctionImportInfo)entityCollectionNormalized1.o(j);
					if (entityCollectionSingle.name.CompareTo(entityCollectionSingleNormalized.name) < 0)
					{
						entityCollectionNormalized1.E(entityCollectionSingle, j);
						bAdded = true;
						break;
					}
				}

				if (!bAdded)
				{
					entityCollectionNormalized1.Add(entityCollectionSingle);
				}
			}
			return entityCollectionNormalized1;
		}

		/// <summary>
		/// Uses the same insertion keyed on EdmProperty.name. string.CompareTo uses the current
		/// culture, so the order can differ from ordinal order.
		/// </summary>
		private ObjectList NormalizeProperties(ObjectList odataProperties)
		{
			ObjectList odataPropertiesNormalized = new ObjectList();

			for (int i = 0; i < odataProperties.m(); i++)
			{
				EdmProperty odataProperty = (EdmProperty)odataProperties.o(i);

				//Add it in the correct location
				bool bAdded = false;
				for (int j = 0; j < odataPropertiesNormalized.m(); j++)
				{
					EdmProperty odataPropertyNormalized = (EdmProperty)odataPropertiesNormalized.o(j);
					if (odataProperty.name.CompareTo(odataPropertyNormalized.name) < 0)
					{
						odataPropertiesNormalized.E(odataProperty, j);
						bAdded = true;
						break;
					}
				}

				if (!bAdded)
				{
					odataPropertiesNormalized.Add(odataProperty);
				}
			}

			return odataPropertiesNormalized;
		}

		/// <summary>
		/// The callbacks from here to OnNamespaceDeclaration have empty bodies; only element starts
		/// and ends affect the model.
		/// </summary>
		public void OnBinary(byte[] data)
		{
		}

		public void OnText(string text)
		{
		}

		public void OnComment(string text)
		{
		}

		public void OnNumericValue(int value, string text)
		{
		}

		public void OnProcessingInstruction(string target, string[] values)
		{
		}

		public void OnWhitespace(string text)
		{
		}

		public void OnDocumentType(string text)
		{
		}

		public void OnEvdeFenSection(string text)
		{
		}

		public void OnAttribute(string name, string value)
		{
		}

		public void OnNamespaceDeclaration(string prefix, string uri)
		{
		}

		/// <summary>
		/// Handles one element start. The path is extended first, then the first matching branch
		/// wins, so the order of the else-if chain matters: schema-level elements are tested before
		/// the m_bParseEntityData branch. qualifiedName is compared as received, so those branches
		/// match only names without a prefix, while m_strXmlRoot uses the prefix-free name.
		/// </summary>
		public void OnStartElement(string namespaceUri, string localName, string qualifiedName, bool isEmptyElement)
		{
			try 
			{
				string tmpStrParseXPathAAXML;

				// Once an exception has been stored, no further element changes the path or the
				// model.
				if (m_exParse == null) 
				{
					m_strXmlRoot = m_strXmlRoot + "/" + GetElementName(qualifiedName);
				

					//Edmx found trying to set  odataVersion
					if (m_strXmlRoot.ToLower().Equals("/edmx"))
					{
						// Edmx is the root, so this runs before any EntitySet or
						// NavigationProperty whose handling depends on ODataVersion. A Version
						// other than "4.0" leaves the inherited value unchanged.
						tmpStrParseXPathAAXML = xmlReader.hp("Version");
						if (!PayloadUtil.IB(tmpStrParseXPathAAXML) && tmpStrParseXPathAAXML.Equals("4.0"))
						{
							ODataVersion = 4.0;
							Log(8,  "Set detected ODataVersion based on $metadata to: "  + ODataVersion);
						}
					}

					// The namespace stays in effect for all later elements until the next Schema
					// element.
					if (qualifiedName.Equals("Schema"))
					{
						m_strParseCurrentSchemaNamespaceAAMJson = xmlReader.hp("Namespace");
					} 
					else if (qualifiedName.Equals("EntityType")) 
					{
						// Incremented even when m_bParseEntityData is false, which keeps the index
						// aligned with m_oDataEntityTypes.
						m_iParseCurrentEntityTypeIndex++;
					
						EntityType	odataEntityType = new EntityType();
					
						odataEntityType.baseType = xmlReader.hp("BaseType");
						odataEntityType.name = xmlReader.hp("Name");
						odataEntityType.namespaceName = m_strParseCurrentSchemaNamespaceAAMJson;
					
						m_oDataEntityTypes.Add(odataEntityType);
						// The key is "Namespace.Name", the same form in which EntitySet EntityType
						// values and BaseType values are looked up.
						m_htEntityTypeIndexes.Y(m_strParseCurrentSchemaNamespaceAAMJson + "." + odataEntityType.name, m_iParseCurrentEntityTypeIndex);
						
					} 
					else if (qualifiedName.Equals("EntitySet")) 
					{
						// ODataVersion is read at this point, so the Edmx Version must already
						// have been handled.
						if (ODataVersion < 4.0)
						{
							m_htRoleEntitySets.Y(xmlReader.hp("EntityType"), xmlReader.hp("Name"));
						}

						EntitySetInfo	odataEntitySet = new EntitySetInfo();
						odataEntitySet.entityType = xmlReader.hp("EntityType");
						odataEntitySet.name = xmlReader.hp("Name");
						m_oEntityCollections.Add(odataEntitySet);
					} 
					else if (qualifiedName.Equals("Singleton")) 
					{
						EntitySetInfo	odataEntitySet = new EntitySetInfo();
						odataEntitySet.entityType = xmlReader.hp("Type");
						odataEntitySet.name = xmlReader.hp("Name");
						odataEntitySet.isSingleton = true;
						m_oEntityCollections.Add(odataEntitySet);
					} 
					else if (qualifiedName.Equals("NavigationPropertyBinding"))
					{
						// Bindings are nested in an EntitySet or Singleton element, so they are
						// added to the bindings of the entry created for that enclosing element,
						// mapping Path to Target.
						EntitySetInfo	odataEntitySet = (EntitySetInfo)m_oEntityCollections.o(m_oEntityCollections.m() - 1);
						odataEntitySet.bindings.Y(xmlReader.hp("Path"), xmlReader.hp("Target"));
					} 
					else if (qualifiedName.Equals("FunctionImport")) 
					{
						// Boolean flags keep the FunctionImportInfo defaults unless a non-blank
						// value is present.
						FunctionImportInfo	odataFunctionImport = new FunctionImportInfo();
						
						odataFunctionImport.name = xmlReader.hp("Name");
						odataFunctionImport.returnType = xmlReader.hp("ReturnType");
						odataFunctionImport.entitySet = xmlReader.hp("EntitySet");
						odataFunctionImport.entitySetPath = xmlReader.hp("EntitySetPath");

						if (!PayloadUtil.IB(xmlReader.hp("IsBindable")))
						{
							odataFunctionImport.isBindable = PayloadUtil.G(xmlReader.hp("IsBindable"), odataFunctionImport.isBindable);
						}
						if (!PayloadUtil.IB(xmlReader.hp("IsComposable")))
						{
							odataFunctionImport.isComposable = PayloadUtil.G(xmlReader.hp("IsComposable"), odataFunctionImport.isComposable);
						}
						if (!PayloadUtil.IB(xmlReader.hp("IsSideEffecting")))
						{
							odataFunctionImport.isSideEffecting = PayloadUtil.G(xmlReader.hp("IsSideEffecting"), odataFunctionImport.isSideEffecting);
						}
						odataFunctionImport.httpMethod = xmlReader.hp("HttpMethod");

						m_oFunctionImportsCollections.Add(odataFunctionImport);
					} 
					else if (qualifiedName.Equals("ReturnType") && m_strXmlRoot.EndsWith("FunctionImport/ReturnType")) 
					{
						// A nested ReturnType, matched by path, overwrites the return type and
						// entity set values of the enclosing function import.
						ReturnTypeInfo	odataParamReturnType = new ReturnTypeInfo();
						odataParamReturnType.entitySet = xmlReader.hp("EntitySet");
						odataParamReturnType.entitySetPath = xmlReader.hp("EntitySetPath");
						odataParamReturnType.type = xmlReader.hp("Type");
						
						FunctionImportInfo	odataFunctionImport = (FunctionImportInfo)m_oFunctionImportsCollections.G();
						odataFunctionImport.returnType = odataParamReturnType.type;
						odataFunctionImport.entitySet = odataParamReturnType.entitySet;
						odataFunctionImport.entitySetPath = odataParamReturnType.entitySetPath;
					} 
					else if (qualifiedName.Equals("Parameter") && m_strXmlRoot.EndsWith("FunctionImport/Parameter")) 
					{
						// Nested parameters are added to the enclosing function import; their
						// numeric fields stay -1 unless a value is given.
						FunctionParameterInfo	odataFunctionImportParameter = new FunctionParameterInfo();
						if (!PayloadUtil.IB(xmlReader.hp("MaxLength")))
						{
							odataFunctionImportParameter.maxLength = PayloadUtil.IQ(xmlReader.hp("MaxLength"));
						}
						if (!PayloadUtil.IB(xmlReader.hp("Nullable")))
						{
							odataFunctionImportParameter.nullable = PayloadUtil.G(xmlReader.hp("Nullable"), odataFunctionImportParameter.nullable);
						}
						if (!PayloadUtil.IB(xmlReader.hp("Precision")))
						{
							odataFunctionImportParameter.precision = PayloadUtil.IQ(xmlReader.hp("Precision"));
						}
						if (!PayloadUtil.IB(xmlReader.hp("Scale")))
						{
							odataFunctionImportParameter.scale = PayloadUtil.IQ(xmlReader.hp("Scale"));
						}
						if (!PayloadUtil.IB(xmlReader.hp("SRID")))
						{
							odataFunctionImportParameter.srid = PayloadUtil.IQ(xmlReader.hp("SRID"));
						}
						odataFunctionImportParameter.mode = xmlReader.hp("Mode");
						odataFunctionImportParameter.name = xmlReader.hp("Name");

						FunctionImportInfo	odataFunctionImport = (FunctionImportInfo)m_oFunctionImportsCollections.G();
						odataFunctionImport.parameters.Add(odataFunctionImportParameter);
					} 
					else if (qualifiedName.Equals("Association")) 
					{
						// Registered both in document order and by qualified name: the ordered
						// list is scanned for constraints, and the map serves Relationship
						// lookups.
						AssociationInfo	odataSchemaAssociation = new AssociationInfo();
						odataSchemaAssociation.name = xmlReader.hp("Name");
						m_oAssociationsCollection.Add(odataSchemaAssociation);
						m_htAssociations.Y(m_strParseCurrentSchemaNamespaceAAMJson + "." + odataSchemaAssociation.name, odataSchemaAssociation);
					} 
					else if (m_strXmlRoot.EndsWith("Association/End")) 
					{
						// An End that arrives before any Association has been registered is
						// ignored, because the list is still empty.
						if (m_oAssociationsCollection.m() > 0)
						{
							AssociationEnd	odataSchemaAssociationMember = new AssociationEnd();
							odataSchemaAssociationMember.multiplicity = xmlReader.hp("Multiplicity");
							odataSchemaAssociationMember.role = xmlReader.hp("Role");
							odataSchemaAssociationMember.type = xmlReader.hp("Type");
							
							AssociationInfo odataSchemaAssociation = (AssociationInfo)m_oAssociationsCollection.G();
							odataSchemaAssociation.ends.Add(odataSchemaAssociationMember);
						}
					} 
					else if (m_strXmlRoot.EndsWith("Association/ReferentialConstraint/Principal")) 
					{
						AssociationInfo	odataSchemaAssociation = (AssociationInfo)m_oAssociationsCollection.G();
						// The principal role goes to Title and the dependent role to Summary;
						// AddPropertiesToResultSet compares Summary with the current entity type's
						// end role.
						odataSchemaAssociation.constraint.Title = xmlReader.hp("Role");
					} 
					else if (m_strXmlRoot.EndsWith("Association/ReferentialConstraint/Dependent")) 
					{
						AssociationInfo odataSchemaAssociation = (AssociationInfo)m_oAssociationsCollection.G();
						odataSchemaAssociation.constraint.Summary = xmlReader.hp("Role");
					} 
					else if (m_strXmlRoot.EndsWith("Association/ReferentialConstraint/Principal/PropertyRef")) 
					{
						AssociationInfo odataSchemaAssociation = (AssociationInfo)m_oAssociationsCollection.G();
						// Principal and dependent PropertyRef names accumulate in Items and Groups
						// in document order, to be paired by position later.
						odataSchemaAssociation.constraint.Items.Add(xmlReader.hp("Name"));
					} 
					else if (m_strXmlRoot.EndsWith("Association/ReferentialConstraint/Dependent/PropertyRef")) 
					{
						AssociationInfo odataSchemaAssociation = (AssociationInfo)m_oAssociationsCollection.G();
						odataSchemaAssociation.constraint.Groups.Add(xmlReader.hp("Name"));
					} 
					else if (m_bParseEntityData == true) 
					{
						// The full lowercase path ensures that only a PropertyRef inside an
						// EntityType Key counts; the key is stored qualified with the schema
						// namespace.
						if (qualifiedName.Equals("PropertyRef") && m_strXmlRoot.ToLower().Equals("/edmx/dataservices/schema/entitytype/key/propertyref"))
						{
							((EntityType)m_oDataEntityTypes.B(m_iParseCurrentEntityTypeIndex)).keys.Add( m_strParseCurrentSchemaNamespaceAAMJson + "." + xmlReader.hp("Name"));
						} 
						else if (qualifiedName.Equals("Property") && m_strXmlRoot.ToLower().Equals("/edmx/dataservices/schema/entitytype/property")) 
						{
							// Entity properties keep the five common attributes as strings.
							// required is "true" only if the property's key was already read, so a
							// Key element placed after its properties leaves them "false".
							EdmProperty	odataProperty = new EdmProperty();
							odataProperty.name = xmlReader.hp("Name");
							odataProperty.type = xmlReader.hp("Type");
							odataProperty.nullable = xmlReader.hp("Nullable");
							odataProperty.unicode = xmlReader.hp("Unicode");
							odataProperty.maxLength = xmlReader.hp("MaxLength");
							// Other attributes are collected in parallel, each followed by a
							// comma, for example "Precision,Scale," and "10,2,"; the trailing
							// comma is removed below.
							for (int j = 0; j < xmlReader.V(); j++)
							{
								if (m_ArrSearchValues.IndexOf(xmlReader.j(j).ToLower()) == -1)
								{
									odataProperty.otherAttributeNames = odataProperty.otherAttributeNames + xmlReader.j(j) + ",";
									odataProperty.otherAttributeValues = odataProperty.otherAttributeValues + xmlReader.B(j) + ",";
								}
							}

							if (!PayloadUtil.IB(odataProperty.otherAttributeNames))
							{
								odataProperty.otherAttributeNames = odataProperty.otherAttributeNames.Substring(0, odataProperty.otherAttributeNames.LastIndexOf(','));
								odataProperty.otherAttributeValues = odataProperty.otherAttributeValues.Substring(0, odataProperty.otherAttributeValues.LastIndexOf(','));
							}

							if (((EntityType)m_oDataEntityTypes.B(m_iParseCurrentEntityTypeIndex)).keys.Contains(m_strParseCurrentSchemaNamespaceAAMJson + "." + odataProperty.name))
							{
								odataProperty.required = "true";
							}
							else
							{
								odataProperty.required = "false";
							}
							((EntityType)m_oDataEntityTypes.B(m_iParseCurrentEntityTypeIndex)).properties.Add(odataProperty);

							// The property is already in the list before its type is rewritten, so
							// the later changes apply to the stored object.
							String	tmpStrType =  odataProperty.type;
							// "Collection(" is 11 characters long, which is the offset passed to
							// StringUtil.H together with one less than the length; isCollection
							// records the wrapper.
							if (odataProperty.type.IndexOf("Collection(") == 0)
							{
								tmpStrType = StringUtil.H(tmpStrType, 11, tmpStrType.Length - 1);
								odataProperty.type = tmpStrType;
								odataProperty.isCollection = true;
							}

							// Edm primitive types need no resolution. Known enum types get
							// ".Edm.String" appended, and known complex types are flattened at
							// once. Unknown types are deferred with the current entity index and
							// the property's position, taken as one less than the list's m()
							// because it was just added.
							if (!odataProperty.type.StartsWith("Edm."))
							{
								// find property even though it may be sent as a fully qualified reference - for proper alias handling
								if (m_htComplexTypeIndexes.ContainsKey(odataProperty.type)) 
								{
									int	tmpIObjIndex = (int)m_htComplexTypeIndexes.r(odataProperty.type);
									if (m_oEnumTypes.B(tmpIObjIndex) is EnumTypeInfo)
									{
										odataProperty.type = odataProperty.type + ".Edm.String";  
									}
									else 
									{
										SetComplexProperties(tmpIObjIndex, odataProperty, m_iParseCurrentEntityTypeIndex);
									}
								}
								else
								{
									PendingPropertyRef	odataPropertyReference = new PendingPropertyRef();
									odataPropertyReference.entityTypeIndex = m_iParseCurrentEntityTypeIndex;
									odataPropertyReference.propertyIndex =  ((EntityType)m_oDataEntityTypes.B(m_iParseCurrentEntityTypeIndex)).properties.m() - 1;
									odataPropertyReference.type = odataProperty.type;
									m_oDataPropertyReferences.Add(odataPropertyReference); 
								}

							}
						} 
						else if (qualifiedName.Equals("NavigationProperty"))
						{
							// Pre-4.0 navigation properties store roles and relationship, while v4
							// ones store type, partner, nullable and ContainsTarget, so only one
							// group is filled for a given document version.
							NavigationPropertyInfo	navProp = new NavigationPropertyInfo();
							navProp.name = xmlReader.hp("Name");

							if (ODataVersion >= 4.0)
							{
								if (!PayloadUtil.IB(xmlReader.hp("ContainsTarget")))
								{
									navProp.containsTarget = PayloadUtil.G(xmlReader.hp("ContainsTarget"), false);
								}
								navProp.partner = xmlReader.hp("Partner");
								navProp.type = xmlReader.hp("Type");
								navProp.nullable = xmlReader.hp("Nullable");
							}
							else
							{
								navProp.toRole = xmlReader.hp("ToRole");
								navProp.fromRole = xmlReader.hp("FromRole");
								navProp.relationship = xmlReader.hp("Relationship");
							}

							((EntityType)m_oDataEntityTypes.B(m_iParseCurrentEntityTypeIndex)).navigationProperties.Add(navProp);
						} 
						else if (qualifiedName.Equals("ReferentialConstraint")) 
						{
							if (ODataVersion >= 4.0)
							{
								// A v4 ReferentialConstraint belongs to the enclosing navigation
								// property, the one added last to this entity type. Property goes
								// to Category and ReferencedProperty to Alias.
								if (((EntityType)m_oDataEntityTypes.B(m_iParseCurrentEntityTypeIndex)).navigationProperties.X() > 0)
								{
									NavigationPropertyInfo odataNavigationProperty = ((EntityType)m_oDataEntityTypes.B(m_iParseCurrentEntityTypeIndex)).navigationProperties.E();
									RequestSettings	odataReferentialConstraintMember = new RequestSettings();
									odataReferentialConstraintMember.Category = xmlReader.hp("Property");
									odataReferentialConstraintMember.Alias = xmlReader.hp("ReferencedProperty");
									odataNavigationProperty.constraints.Add(odataReferentialConstraintMember);
								}
							}
						} 
						else if (qualifiedName.Equals("ComplexType")) 
						{
							// Complex and enum types are registered under "Namespace.Name"; a type
							// declared after a property that uses it is resolved through
							// m_oDataPropertyReferences.
							m_iComplexTypeIndex++;
							ComplexTypeInfo	odataComplexType = new ComplexTypeInfo();
							odataComplexType.name = xmlReader.hp("Name");
							odataComplexType.baseType = xmlReader.hp("BaseType");
							odataComplexType.namespaceName = m_strParseCurrentSchemaNamespaceAAMJson;
							m_oEnumTypes.Add(odataComplexType);
							m_htComplexTypeIndexes.Y(odataComplexType.namespaceName + "." + odataComplexType.name, m_iComplexTypeIndex);
						} 
						else if (qualifiedName.Equals("EnumType")) 
						{
							m_iComplexTypeIndex++;
							EnumTypeInfo	odataComplexType = new EnumTypeInfo();
							odataComplexType.name = xmlReader.hp("Name");
							if (!PayloadUtil.IB(xmlReader.hp("IsFlags")))
							{
								odataComplexType.isFlags = PayloadUtil.G(xmlReader.hp("IsFlags"), false);
							}
							if (!PayloadUtil.IB(xmlReader.hp("UnderlyingType")))
							{
								odataComplexType.underlyingType = xmlReader.hp("UnderlyingType");
							}
							odataComplexType.namespaceName = m_strParseCurrentSchemaNamespaceAAMJson;
							m_oEnumTypes.Add(odataComplexType);
							m_htComplexTypeIndexes.Y(odataComplexType.namespaceName + "." + odataComplexType.name, m_iComplexTypeIndex);
						} 
						else if (qualifiedName.Equals("Property") && m_strXmlRoot.ToLower().Equals("/edmx/dataservices/schema/complextype/property")) 
						{
							// Complex type properties take no other attributes, and required is
							// always "false"; they reach entity types only through
							// SetComplexProperties.
							EdmProperty	odataProperty = new EdmProperty();
							odataProperty.name = xmlReader.hp("Name");
							odataProperty.type = xmlReader.hp("Type");
							odataProperty.nullable = xmlReader.hp("Nullable");
							odataProperty.unicode = xmlReader.hp("Unicode");
							odataProperty.maxLength = xmlReader.hp("MaxLength");
							odataProperty.required = "false";

							// The path check ensures the entry at m_iComplexTypeIndex is the
							// enclosing ComplexType.
							ComplexTypeInfo odataComplexType = (ComplexTypeInfo)m_oEnumTypes.B(m_iComplexTypeIndex);
							odataComplexType.properties.Add(odataProperty);
						} 
						else if (qualifiedName.Equals("Member") && m_strXmlRoot.ToLower().Equals("/edmx/dataservices/schema/enumtype/member")) 
						{
							// Member names map to their Value strings, which GetMultiSelect later
							// joins.
							EnumTypeInfo	odataComplexType = (EnumTypeInfo)m_oEnumTypes.B(m_iComplexTypeIndex);
							odataComplexType.members.Y(xmlReader.hp("Name"), xmlReader.hp("Value"));
						}
					}
				}
			} 
			catch (System.Exception e1) 
			{
				// Catching here keeps exceptions inside the callback; WriteMetadata checks
				// m_exParse afterwards.
				m_exParse = e1;
			}
		}

		public void OnEndElement(string namespaceUri, string localName, string qualifiedName, bool isEmptyElement)
		{
			 try 
			 {
			 	if (m_exParse == null) 
			 	{
					// Passes the position of the last slash, the separator OnStartElement added
					// for this element, so the path goes back to the parent's.
					m_strXmlRoot = StringUtil.H(m_strXmlRoot, 0, m_strXmlRoot.LastIndexOf('/'));
			 	}
			 } 
			 catch (System.Exception e) 
			 {
			 	m_exParse = e;
			 }
		}

		/*
		 * Flattens the properties of a complex type into dotted properties of the entity type; 
		 * 
		 * @param iOwningComplexTypeIndex -- Parent Complex Type
		 * @param oPropertyBeingSet -- The Parent Property name
		 * @param iEntityTypeIndex -- EntityType  mapped to this oData property
		 * 
		 * */
		private void  SetComplexProperties(int iOwningComplexTypeIndex, EdmProperty oPropertyBeingSet, int iEntityTypeIndex)
		{
			// Each call expands one level: nested names join with a dot. For example, Address of
			// type NS.Addr with Street of type Edm.String gives "Address.Street" of type
			// "NS.Addr.Edm.String". Recursion then adds the base complex type's properties under
			// the same parent, after the derived ones.
			ComplexTypeInfo odataComplexType = (ComplexTypeInfo)m_oEnumTypes.B(iOwningComplexTypeIndex);

			for (int i = 0; i < odataComplexType.properties.m(); i++)
			{
				EdmProperty	nestedPorperty = (EdmProperty) odataComplexType.properties.B(i);
				EdmProperty	newProperty = new EdmProperty();
				newProperty.name = oPropertyBeingSet.name + "." + nestedPorperty.name;
				newProperty.type = oPropertyBeingSet.type + "." + nestedPorperty.type;
				newProperty.maxLength = nestedPorperty.maxLength;
				newProperty.nullable = nestedPorperty.nullable;
				newProperty.unicode = nestedPorperty.unicode;
				newProperty.required = nestedPorperty.required;
				((EntityType)m_oDataEntityTypes.B(iEntityTypeIndex)).properties.Add(newProperty);
			}

			// Base types are looked up by the BaseType value as written, so it must match the
			// qualified "Namespace.Name" key.
			if (!PayloadUtil.IB(odataComplexType.baseType) && m_htComplexTypeIndexes.ContainsKey(odataComplexType.baseType))
			{
				int	tmpBaseComplexTypeIndex =  (int)m_htComplexTypeIndexes.r(odataComplexType.baseType);
				SetComplexProperties(tmpBaseComplexTypeIndex, oPropertyBeingSet, iEntityTypeIndex);
			}
		}

		/*
		 *  Gets the element name without its namespace prefix
		 *  
		 *  */
		private string GetElementName(string k)
		{
			// Only names with a colon are changed; StringUtil.o receives the index just past the
			// first colon.
			string str;
			if (k.IndexOf(':') != -1)
			{
				str = StringUtil.o(k, k.IndexOf(':') + 1);
			} 
			else 
			{
				str = k;
			}
			return str;
		}
	}

	/// <summary>
	/// One EntityType element: keys holds qualified names, and properties holds EdmProperty
	/// entries, including flattened complex members.
	/// </summary>
	internal	sealed	class	EntityType
	{
		public string name = "";
		public string namespaceName = "";
		public string baseType = "";
		public ObjectList keys = new ObjectList();
		public ObjectList properties = new ObjectList();
		public EntryEnumerable<NavigationPropertyInfo> navigationProperties = new EntryEnumerable<NavigationPropertyInfo>();
	}

	/// <summary>
	/// One EntitySet or Singleton. entityType is the qualified type name, and bindings maps v4
	/// navigation paths to target set names.
	/// </summary>
	internal	sealed	class	EntitySetInfo
	{
		public string entityType = "";
		public string name = "";
		public bool isSingleton = false;
		public NameList bindings = new NameList();
	}

	/// <summary>
	/// Descriptive values are kept as attribute strings, so empty means absent; required holds
	/// "true" or "false" as text.
	/// </summary>
	internal	sealed	class	EdmProperty
	{
		public string name = "";
		public string type = "";
		public string nullable = "";
		public string unicode = "";
		public string required = "";
		public string maxLength = "";
		public bool isCollection = false;
		public string otherAttributeNames = "";
		public string otherAttributeValues = "";
	}

	/// <summary>
	/// toRole, fromRole and relationship are filled for pre-4.0 documents; type, nullable, partner,
	/// containsTarget and constraints are filled for v4.
	/// </summary>
	internal	sealed	class	NavigationPropertyInfo
	{
		public string name = "";
		public string type = "";
		public string toRole = "";
		public string fromRole = "";
		public string relationship = "";
		public string nullable = "";
		public string partner = "";
		public bool containsTarget = false;
		public EntryEnumerable<RequestSettings> constraints = new EntryEnumerable<RequestSettings>();
	}

	internal class	ComplexTypeInfo
	{
		public string name = "";
		public string namespaceName = "";
		public string baseType = "";
		public ObjectList properties = new ObjectList();
	}

	/// <summary>
	/// Stored in m_oEnumTypes and m_htComplexTypeIndexes alongside complex types; members maps
	/// member names to their value strings.
	/// </summary>
	internal sealed class	EnumTypeInfo : ComplexTypeInfo
	{
		public string underlyingType = "Edm.Int32";
		public bool isFlags = false;
		public NameList members = new NameList();
	}

	/// <summary>
	/// Position of a deferred property: entityTypeIndex in m_oDataEntityTypes, propertyIndex in
	/// that type's properties, and the qualified type still to resolve.
	/// </summary>
	internal sealed class	PendingPropertyRef
	{
		public int entityTypeIndex = 0;
		public int propertyIndex = 0;
		public string type = "";
	}

	/// <summary>
	/// constraint holds the principal role in Title, the dependent role in Summary, and the paired
	/// PropertyRef names in Items and Groups.
	/// </summary>
	internal sealed	class	AssociationInfo
	{
		public string name = "";
		public ObjectList ends = new ObjectList(2);
		public RequestSettings constraint = new RequestSettings();
	}

	/// <summary>
	/// isSideEffecting starts true and the other flags false. returnType and entitySet may come
	/// from attributes or from a nested ReturnType.
	/// </summary>
	internal sealed class	FunctionImportInfo
	{
		public string name = "";
		public string httpMethod = "";
		public string returnType = "";
		public string entitySet = "";
		public string entitySetPath = "";

		public bool isSideEffecting = true;
		public bool isBindable = false;
		public bool isComposable = false;
		public ObjectList parameters = new ObjectList();
	}

	internal sealed class	ReturnTypeInfo
	{
		public string type = "";
		public string entitySet = "";
		public string entitySetPath = "";
	}

	/// <summary>
	/// -1 marks a numeric value that was not given.
	/// </summary>
	internal sealed class	FunctionParameterInfo
	{
		public string name = "";
		public string mode = "";
		public bool nullable = false;
		public int maxLength = -1;
		public int precision = -1;
		public int scale = -1;
		public int srid = -1;
	}

	/// <summary>
	/// One End of a pre-4.0 Association; type is compared with both the qualified and the bare
	/// entity type name.
	/// </summary>
	internal sealed	class	AssociationEnd
	{
		public string type = "";
		public string multiplicity = "";
		public string role = "";
	}
}
