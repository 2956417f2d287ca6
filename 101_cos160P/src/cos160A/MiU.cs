/*
 * Builds an output table from an OData metadata document. c passes this object to cew and gives it
 * the document; the callbacks M and i then fill lists of entity types, complex and enum types,
 * associations, entity sets, singletons and function imports. The element path in currentPath
 * grows in M and shrinks in i, so each element is classified by where it sits. Any exception
 * caught in a callback is kept in lastError and rethrown by c. c then expands complex-typed
 * properties whose type was declared later, sorts by name, and calls WN once per written entity
 * set or singleton and once per function import.
 */
using System;
using System.Data.Common;

namespace cos160A {
	// Parses an OData service metadata document and writes one metadata row per entity set and per function import.
	internal class MiU : Mia, CM {
		
		// Whether keys, properties, navigation properties, complex types and enum types are read
		private bool readDetails;
		
		// Reader that raises the element callbacks for the metadata document
		internal CO cew = new CO();
		
		// Parsing state
		private int entityTypeIndex = -1;		// index of the current entity type
		/// <summary>
		/// ComplexType and EnumType elements both advance this counter before adding to
		/// complexTypes, so it always equals the position of the last type added; Property and
		/// Member elements under them use it to find their owner.
		/// </summary>
		private int complexTypeIndex = -1;		// index of the current complex or enum type
		/// <summary>
		/// Taken from the Namespace value of each Schema element and used to qualify entity,
		/// complex, enum and association names and key entries, so all lookups use the form
		/// Namespace.Name.
		/// </summary>
		private string currentNamespace = "";    
		/// <summary>
		/// Each start element appends "/" and the name from StripPrefix, and each end element
		/// removes the last segment; the exact checks in M expect lower-cased forms such as
		/// /edmx/dataservices/schema/entitytype/property.
		/// </summary>
		private string currentPath = "";  		// path of the element being parsed
		/// <summary>
		/// Read from the "entityset" option in c; left empty, it lets every entity set and
		/// singleton through.
		/// </summary>
		private string entitySetFilter = ""; 	// Limit output to one entity set
		
		// Lookup tables
		private MNK entityTypeLookup = new MNK();	// qualified entity type name to index
		/// <summary>
		/// Filled only while cec is below 4, from the EntityType and Name values of each EntitySet;
		/// it maps an association end's type to the set that serves it.
		/// </summary>
		private MNK entitySetByType = new MNK();	// entity type name to entity set name
		/// <summary>
		/// Complex and enum types share one index space because both are stored in complexTypes.
		/// </summary>
		private MNK complexTypeLookup = new MNK();	// qualified complex or enum type name to index
		/// <summary>
		/// Keyed by Namespace.Name, so a navigation property's Relationship value such as
		/// "NS.FK_Order_Customer" finds its association.
		/// </summary>
		private MNK associationLookup = new MNK();	// qualified association name to association
		
		/// <summary>
		/// Holds properties whose type had no entry in complexTypeLookup yet when they were read; c
		/// works through them after the whole document is parsed.
		/// </summary>
		private Myp pendingComplexProperties = new Myp();	// properties whose complex type is expanded after parsing
		private Myp entityTypes = new Myp();
		private Myp complexTypes = new Myp();		// complex and enum types
		private Myp associations = new Myp();
		/// <summary>
		/// Entity sets and singletons sit in one list and are told apart by the b flag.
		/// </summary>
		private Myp entitySets = new Myp();			// entity sets and singletons
		private Myp functionImports = new Myp();
		/// <summary>
		/// Kept in lower case because M lower-cases each name before looking it up here.
		/// </summary>
		private Myp standardAttributes = new Myp();	// attributes not reported as other attributes
		
		/// <summary>
		/// Once set, M and i ignore every later element, and c rethrows it after parsing.
		/// </summary>
		private System.Exception lastError = null;	// The exception thrown while parsing, or null

		// Constructor 
		public MiU(MKX output) {
			// base.i is the output: options are read from it with Wr and every column is written
			// to it.
			base.i = output;
			// A property's attributes that match none of these five names are reported as other
			// attributes.
			this.standardAttributes.Add("name");
			this.standardAttributes.Add("type");
			this.standardAttributes.Add("nullable");
			this.standardAttributes.Add("unicode");
			this.standardAttributes.Add("maxlength");
		}

		// Parses the metadata document and writes a row for each entity set and each function import
		public void c(string metadata, bool withDetails) {
			// Set before parsing because M consults it for every element under an entity, complex
			// or enum type.
			readDetails = withDetails;
			
			cew.E(this); 
			
			cew.Y(false); 
			cew.D(false); 
				
			bool sortColumns;
			int index;
			PendingComplexProperty pending;
			Mib entityType;
			PropertyInfo property;
			bool usePrimaryKeys;
			MiF entitySet;
			MiQ functionImport;
			int paramIndex;
			Mii parameter;
			// A non-empty "entityset" option limits the written rows to matching entity sets and
			// singletons.
			bool test = MEO.Ms(base.i.Wr("entityset"));
			if (test == false) {
				entitySetFilter = base.i.Wr("entityset");
			}
			// Column sorting defaults to true, while the useprimarykeys option read later defaults
			// to false.
			sortColumns = MEO.G(base.i.Wr("sortcolumns"), true);
			
			// Parsing happens here; afterwards lastError holds whatever the callbacks caught.
			cew.EM(metadata); 
			
			test = lastError == null;
			if (test == false) {
				// An MKl is rethrown unchanged; any other exception is wrapped in a new MKl tagged
				// "xml".
				test = (lastError is MKl);
				if (test == true) {
					throw (MKl)(lastError);
				} else {
					throw new MKl("xml", MEO.CF(lastError));
				}
			}
			
			// A property can name a complex or enum type that is declared later in the document;
			// such properties were queued by M and are resolved here, now that every type is
			// known.
			if (readDetails == true) {
				for (index = 0; index < this.pendingComplexProperties.WA(); index++) {
					pending = (PendingComplexProperty)this.pendingComplexProperties.H(index);
					entityType = (Mib)this.entityTypes.H(pending.w);
					// pending.V is a position in the unsorted property list; this step must run
					// before SortProperties reorders j at 147, or the index would point at another
					// property.
					property = (PropertyInfo)entityType.j.H(pending.V);
					// A pending type name that never appeared as a complex or enum type is skipped.
					test = this.complexTypeLookup.ContainsKey(pending.g);
					if (test == true) {
						// An enum type gets ".Edm.String" appended, so "NS.Color" becomes
						// "NS.Color.Edm.String"; WriteEnumInfo later cuts at ".Edm." to find the
						// enum again.
						if (this.complexTypes.H((int)this.complexTypeLookup.Q(pending.g)) is MiH) {
							property.r = property.r + ".Edm.String";
							continue;
						}
						// The copies from the complex type go to the end of the entity type's
						// property list, after the original property, which stays in place.
						this.ExpandComplexType((int)this.complexTypeLookup.Q(pending.g), property, pending.w);
					}
				}
			}

			// Sets are sorted before the filter runs, so written rows come out in name order.
			this.entitySets = this.SortEntitySets(this.entitySets);
			usePrimaryKeys = MEO.G(base.i.Wr("useprimarykeys"), false);
			
			for (index = 0; index < this.entitySets.WA(); index++) {
				entitySet = (MiF)this.entitySets.H(index);
				// With an empty filter nothing is skipped; otherwise a set is skipped when MEO.Ms
				// is true for the filter or when MNl.T of the filter and the set name returns
				// false.
				test = this.entitySetFilter.Equals("") == false && (MEO.Ms(this.entitySetFilter) == true || MNl.T(this.entitySetFilter, entitySet.e) == false);
				if (test == true) {
					continue;
				}
				
				// entitySet.I holds the EntityType or Type value, which must match a
				// Namespace.Name key in entityTypeLookup.
				entityType = (Mib)this.entityTypes.G((int)this.entityTypeLookup.Q(entitySet.I));
				
				if (sortColumns == true) {
					// The sorted list replaces entityType.j, so the type stays sorted for any
					// later set that uses it.
					entityType.j = this.SortProperties(entityType.j);
				}
				
				base.i.ot("entityname", entityType.F);
				base.i.ot("entityset", entitySet.e);
				base.i.ot("entitykind", (entitySet.b == true ? "Singleton" : "EntitySet"));
				base.i.ot("schemanamespace", entityType.x);
				// usePrimaryKeys becomes keysFirst: each key property is then written right after
				// its key# value instead of in property order.
				this.WriteEntityColumns(entityType, entitySet, usePrimaryKeys);
				// cec is 4 when the root element declared Version "4.0"; otherwise it keeps the
				// value it had before parsing.
				base.i.ot("odataversion", "" + cec);
				
				base.i.WN();
			}
			
			// Function imports are sorted by their name field T, which holds the Name value.
			functionImports = this.SortFunctionImports(functionImports);
			
			for (index = 0; index < this.functionImports.WA(); index++) {
				functionImport = (MiQ)this.functionImports.H(index);

				base.i.ot("functionimport_name", functionImport.T);
				base.i.ot("functionimport_entityset", functionImport.l);
				base.i.ot("functionimport_entitysetpath", functionImport.m);
				base.i.ot("functionimport_httpmethod", functionImport.n);
				base.i.ot("functionimport_returntype", functionImport.g);
				base.i.ot("functionimport_isbindable", "" + functionImport.M);
				base.i.ot("functionimport_iscomposable", "" + functionImport.O);
				base.i.ot("functionimport_issideeffecting", "" + functionImport.j);

				// Each parameter column gets paramIndex as its third argument, so the first
				// parameter uses 0, the second 1, and so on.
				for (paramIndex = 0; paramIndex < functionImport.cfc.WA(); paramIndex++) {
					parameter = (Mii)functionImport.cfc.H(paramIndex);

					base.i.Ky("functionimport_param_mode", parameter.t, paramIndex);
					base.i.Ky("functionimport_param_name", parameter.n, paramIndex);
					base.i.Ky("functionimport_param_maxlength", "" + parameter.g, paramIndex);
					base.i.Ky("functionimport_param_nullable", "" + parameter.W, paramIndex);
					base.i.Ky("functionimport_param_precision", "" + parameter.M, paramIndex);
					base.i.Ky("functionimport_param_scale", "" + parameter.C, paramIndex);
					base.i.Ky("functionimport_param_srid", "" + parameter.r, paramIndex);
				}
				
				base.i.WN();
			}
		}

		// Writes the key, property, navigation property and association columns of an entity type, those of its base type first
		private void WriteEntityColumns(Mib entityType, MiF entitySet, bool keysFirst) {
			int baseIndex, keyIndex;
			string key;
			int index;
			PropertyInfo property;
			Mis navigation;
			MiC association;
			string referencedProperties, constraintProperties, targetType, multiplicity;
			int endIndex; 
			MiG end;
			string targetSet, navigationType, boundSet;
			int constraintIndex, associationIndex;
			MiG ownEnd, otherEnd, swap; 
			int refIndex;
			
			// A base type is written first through recursion, so for Manager with BaseType
			// NS.Employee the Employee columns come before Manager's own; a base type with no
			// entry in entityTypeLookup is skipped.
			bool test = MEO.Ms(entityType.M) == false && this.entityTypeLookup.ContainsKey(entityType.M) == true;
			if (test == true) {
				baseIndex = (int)this.entityTypeLookup.Q(entityType.M);
				this.WriteEntityColumns((Mib)this.entityTypes.G(baseIndex), entitySet, keysFirst);
			}
			// Entries in B are qualified names such as "NS.ID"; they are written as found and
			// matched against x + "." + property name.
			for (keyIndex = 0; keyIndex < entityType.B.WA(); keyIndex++) {
				key = (string)entityType.B.H(keyIndex);
				
				base.i.ot("key#", key);
				// With keysFirst each key property is written here and skipped by the full pass
				// below, so it is not written again.
				if (keysFirst == true) {
					for (index = 0; index < entityType.j.WA(); index++) {
						property = (PropertyInfo)entityType.j.H(index);

						// A key property is matched by its qualified name, e.g. key "NS.ID"
						// matches property ID when x is "NS".
						test = key.Equals(entityType.x + "." + property.b) == true;
						if (test == true) {
							base.i.ot("property_name#", property.b);
							base.i.ot("property_nullable#", property.t);
							base.i.ot("property_type#", property.r);
							base.i.ot("property_maxlength#", property.G);
							base.i.ot("property_unicode#", property.Q);
							base.i.ot("property_required#", property.l);
							base.i.ot("property_iskey#", "true");
							base.i.ot("property_iscollection#", "" + property.T);
							base.i.ot("property_otherattrnames#", property.i);
							base.i.ot("property_otherattrvalues#", property.p);
							this.WriteEnumInfo(property.r);
							break; 
				}}}}
			
			for (index = 0; index < entityType.j.WA(); index++) {
				property = (PropertyInfo)entityType.j.H(index);
				// With keysFirst the key properties were already written above; this skip keeps
				// each property to one write.
				test = keysFirst == true && entityType.B.Contains(entityType.x + "." + property.b) == true;
				if (test == true) {
					continue;
				}
				base.i.ot("property_name#", property.b);
				base.i.ot("property_nullable#", property.t);
				base.i.ot("property_type#", property.r);
				base.i.ot("property_maxlength#", property.G);
				base.i.ot("property_unicode#", property.Q);
				base.i.ot("property_required#", property.l);
				// Without keysFirst, key status is worked out here for each property by the same
				// qualified-name test.
				base.i.ot("property_iskey#", "" +  entityType.B.Contains(entityType.x + "." + property.b));
				base.i.ot("property_iscollection#", "" + property.T);
				base.i.ot("property_otherattrnames#", property.i);
				base.i.ot("property_otherattrvalues#", property.p);
				this.WriteEnumInfo(property.r);
			}
			
			// Each navigation property writes the same column set; values that belong to the other
			// OData version stay empty.
			for (index = 0; index < entityType.p.E(); index++) {
				navigation = (Mis)entityType.p.T(index);
				// The Relationship value m is empty in version 4 documents, so an association is
				// only used in the branch below version 4.
				association = (MiC)this.associationLookup.Q(navigation.m);
				
				referencedProperties = ""; // constraintreferencedproperties default value
				constraintProperties = ""; // constraintproperties default value

				// Below version 4 the target and cardinality come from the association end whose
				// Role equals the navigation property's ToRole.
				test = cec < 4d && MEO.Ms(navigation.m) == false && association != null;
				if (test == true) {
					targetType = "";
					multiplicity = "";
					for (endIndex = 0; endIndex < association.g.WA(); endIndex++) {
						end = (MiG)association.g.G(endIndex);
						
						test = end.E.Equals(navigation.g) == true;
						if (test == true) {
							targetType = end.w;
							multiplicity = end.V;
							
							break; 
					}}
					
					// entitySetByType is keyed by the end's Type value, which must match the
					// EntityType value of an EntitySet for a set name to be found.
					targetSet = (string)this.entitySetByType.Q(targetType);
					base.i.ot("navigationproperty_entityset#", targetSet); // paired
					
					// Multiplicity "0..1" or "1" means a single entity; "*", or an empty value
					// when no end matched the ToRole, gives "true".
					test = multiplicity.Equals("0..1") == true || multiplicity.Equals("1") == true;
					if (test == true) {
						base.i.ot("navigationproperty_iscollection#", "false");
					} else {
						base.i.ot("navigationproperty_iscollection#", "true");
					}
					
				} else {
					
					// Below version 4 with no matching association, neither the entity set column
					// nor the collection column is written for this navigation property.
					test = cec >= 4d;
					if (test == true) {
						navigationType = navigation.n;
						// In version 4 a navigation type of the form Collection(...) marks a
						// collection; 11 is the length of "Collection(".
						test = navigationType.StartsWith("Collection(") == true;
						if (test == true) {
							base.i.ot("navigationproperty_iscollection#", "true");
							navigationType = MNl.J(navigationType, 11);
							navigationType = MNl.n(navigationType, 0, navigationType.Length - 1);
						} else {
							base.i.ot("navigationproperty_iscollection#", "false");
						}
						
						// The target set comes from the current set's NavigationPropertyBinding
						// whose Path equals the navigation property name; only bindings with a
						// plain name as path can match.
						boundSet = (string)entitySet.E.Q(navigation.T);
						base.i.ot("navigationproperty_entityset#", boundSet); // paired

						// Constraints are listed only when the target set is known and differs
						// from the current set; e.g. Orders binding Customer to Customers with
						// Property CustomerID and ReferencedProperty ID gives "Customers.ID" and
						// "CustomerID".
						test = MEO.Ms(boundSet) == false && boundSet.Equals(entitySet.e) == false;
						if (test == true) {
							// Both lists keep the constraints' order and are comma-separated, so
							// the nth entries of the two columns form a pair.
							for (constraintIndex = 0; constraintIndex < navigation.o.E(); constraintIndex++) {
								test = constraintIndex > 0;
								if (test == true) {
									referencedProperties = referencedProperties + ",";
									constraintProperties = constraintProperties + ",";
								}
								referencedProperties = referencedProperties + (string)entitySet.E.Q(navigation.T) + "." + navigation.o.J(constraintIndex).c;
								constraintProperties = constraintProperties + navigation.o.J(constraintIndex).cfd;
				}}}}

				base.i.ot("navigationproperty_name#", navigation.T);
				base.i.ot("navigationproperty_torole#", navigation.g);
				base.i.ot("navigationproperty_fromrole#", navigation.l);
				base.i.ot("navigationproperty_relationship#", navigation.m);
				base.i.ot("navigationproperty_type#", navigation.n);
				base.i.ot("navigationproperty_nullable#", navigation.K);
				base.i.ot("navigationproperty_partner#", navigation.u);
				base.i.ot("navigationproperty_containstarget#", "" + navigation.q);
				base.i.ot("navigationproperty_constraintreferencedproperties#", referencedProperties ?? "" );
				base.i.ot("navigationproperty_constraintproperties#", constraintProperties ?? "" );
			}

			// Every association in the document is checked, not only those named by this type's
			// navigation properties; a row is written only when this type is the dependent end.
			for (associationIndex = 0; associationIndex < this.associations.WA(); associationIndex++) {
				association = (MiC)this.associations.G(associationIndex);

				// Principal and dependent PropertyRefs are paired by position, so an association
				// with none, or with unequal counts, is skipped.
				test = association.j.f.E() == 0 || association.j.f.E() != association.j.C.E();
				if (test == true) {
					continue;
				}
				
				// The first two ends are taken; the swap below makes ownEnd the end whose Type
				// names this entity type, qualified or bare.
				ownEnd = (MiG)association.g.G(0);
				otherEnd = (MiG)association.g.G(1);

				test = otherEnd.w.Equals(entityType.x + "." + entityType.F) == true || otherEnd.w.Equals(entityType.F) == true;
				if (test == true) {
					swap = otherEnd;
					otherEnd = ownEnd;
					ownEnd = swap;
				}

				// Skipped when neither end is this type, when both ends are this type, when the
				// other end's type has no entity set, or when the dependent role is not ownEnd's
				// role.
				test = (ownEnd.w.Equals(entityType.x + "." + entityType.F) == false && ownEnd.w.Equals(entityType.F) == false) ||
						(otherEnd.w.Equals(entityType.x + "." + entityType.F) == true || otherEnd.w.Equals(entityType.F) == true || this.entitySetByType.ContainsKey(otherEnd.w) == false) ||
						association.j.t.Equals(ownEnd.E) == false;
				if (test == true) {
					continue;
				}
 				
				referencedProperties = "";
				constraintProperties = "";

				for (refIndex = 0; refIndex < association.j.f.E(); refIndex++) {
					test = refIndex > 0;
					if (test == true) {
						
						referencedProperties = referencedProperties + ",";
						constraintProperties = constraintProperties + ",";
					}
					
					// Each referenced entry joins the principal's set name and property, e.g.
					// Order depending on Customer served by Customers gives "Customers.ID" paired
					// with "CustomerID".
					referencedProperties = referencedProperties + (string)this.entitySetByType.Q(otherEnd.w) + "." + association.j.f.J(refIndex);
					constraintProperties = constraintProperties + association.j.C.J(refIndex);
				}
				base.i.ot("association_constraintreferencedproperties#", referencedProperties);
				base.i.ot("association_constraintproperties#", constraintProperties);
			}
		}

		// Writes the member names and values of an enum property type and whether the enum is a set of flags
		private void WriteEnumInfo(string typeName) {
			// All three columns are written for every property; a type that does not resolve to an
			// enum gives "False" and two empty lists.
			string values = "";
			string members = "";
			bool isFlags = false;
			
			int typeIndex;
			MiH enumType;
			MNM names;
			string name;

			// Cuts types marked for enums or complex members back to the declared type:
			// "NS.Color.Edm.String" becomes "NS.Color", while "Edm.String" has no ".Edm." and
			// stays as is.
			bool test = typeName.IndexOf(".Edm.") > 0;
			if (test == true) {
				typeName = MNl.n(typeName, 0, typeName.IndexOf(".Edm."));
			}
			
			test = this.complexTypeLookup.ContainsKey(typeName);
			if (test == true) {
				typeIndex = (int)this.complexTypeLookup.Q(typeName);
				
				// A complex member such as "NS.Address.Edm.String" resolves to NS.Address, which
				// is not an MiH, so nothing is listed.
				test = this.complexTypes.H(typeIndex) is MiH;
				if (test == true) {
					enumType = (MiH)this.complexTypes.H(typeIndex);
					names = enumType.E.c();

					while (names.WC())
					{
						// A comma goes before every member after the first, so members and values
						// stay aligned, e.g. "Red,Green" and "0,1".
						test = members.Length > 0;
						if (test == true)
						{
							members += ",";
							values += ",";
						}
						
						name = (string)names.WA();						
						members += name;
						values = values + enumType.E.Q(name);
					}
					isFlags = enumType.b;
				}
			}
			
			base.i.ot("property_multiselect#", "" + isFlags);
			base.i.ot("property_values#", values);
			base.i.ot("property_members#", members);
		}

		// sort the provided array of MiF objects by name
		private Myp SortEntitySets(Myp items)
		{
			// Insertion sort: each item goes before the first sorted item it is strictly less
			// than, so equal names keep document order; string.CompareTo compares by the current
			// culture.
			Myp sorted = new Myp();
			int itemIndex;
			
			for (itemIndex = 0; itemIndex < items.WA(); itemIndex++)
			{
				MiF item = (MiF)items.G(itemIndex);
				
				bool inserted = false;
				int position;
				for (position = 0; position < sorted.WA(); position++)
				{
					MiF other = (MiF)sorted.G(position);
					
					bool test = item.e.CompareTo(other.e) >= 0;
					if (test == false)
					{
						sorted.U(item, position);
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

		// sort the provided array of MiQ objects by name
		private Myp SortFunctionImports(Myp items){ 
			// Same insertion sort as SortEntitySets, keyed on the function import name T.
			Myp sorted = new Myp();
			int itemIndex;
			for (itemIndex = 0; itemIndex < items.WA(); itemIndex++) {
				MiQ item = (MiQ)items.G(itemIndex);
				bool inserted = false;
				int position;
				for (position = 0; position < sorted.WA(); position++) {
					MiQ other = (MiQ)sorted.G(position);
					bool test = item.T.CompareTo(other.T) >= 0;
					
					if (test == false) {
						sorted.U(item, position);
						inserted = true;
						break;
					}
				}
				if (inserted == false) {
					sorted.Add(item);
				}
			}
			return sorted;
		}
		
		// sort the provided array of PropertyInfo objects by name
		private Myp SortProperties(Myp items){
			// Same insertion sort, keyed on the property name b; names made by ExpandComplexType
			// such as "Address.City" sort after "Address".
			Myp sorted = new Myp();
			int itemIndex;
			for (itemIndex = 0; itemIndex < items.WA(); itemIndex++) {
				PropertyInfo item = (PropertyInfo)items.G(itemIndex);
				bool inserted = false;
				int position;
				for (position = 0; position < sorted.WA(); position++) {
					PropertyInfo other = (PropertyInfo)sorted.G(position);
					bool test = item.b.CompareTo(other.b) >= 0;
					
					if (test == false) {
						sorted.U(item, position);
						inserted = true;
						break;
					}
				}
				if (inserted == false) {
					sorted.Add(item);
				}
			}
			return sorted;
		}

		// interface CM functions start here
		public void Vr(byte[] data) {
			// nothing to do
		}

		/// <summary>
		/// These CM members, like Vr above, have empty bodies; only M and i take part in parsing.
		/// </summary>
		public void SX(string text) {
			// nothing to do
		}

		public void So(string text) {
			// nothing to do
		}

		public void KC(int index, string value) {
			// nothing to do
		}

		public void Ku(string name, string[] values) {
			// nothing to do
		}

		public void Sq(string text) {
			// nothing to do
		}

		public void SV(string text) {
			// nothing to do
		}

		public void SS(string text){
			// nothing to do
		}

		public void KP(string name, string value) {
			// nothing to do
		}

		public void Kr(string name, string value) {
			// nothing to do
		}

		// Start of an element: records the metadata it describes
		public void M(string namespaceUri, string prefix, string elementName, bool isEmpty) {
			// Everything runs inside try so that any exception ends up in lastError rather than
			// leaving the reader's callback.
			try {
				string version;
				Mib entityType;
				MiF entitySet;
				MiQ functionImport;
				MiX returnType;
				Mii parameter;
				MiC association;
				MiG end;
				PropertyInfo property;
				int attrIndex;
				string typeName, typeNamespace, typeShortName;
				int complexIndex;
				PendingComplexProperty pending;
				Mis navigation;
				Mip constraint;
				Mid complexType;
				MiH enumType;

				// After an error nothing more is recorded, and i stops trimming the path as well.
				bool test = this.lastError == null;
				if (test == true) {
					this.currentPath = this.currentPath + "/" + this.StripPrefix(elementName); 
					
					// Only the top-level element has the path "/edmx"; every later branch that
					// tests cec depends on this check running first.
					test = this.currentPath.ToLower().Equals("/edmx") == true;
					if (test == true) {
						version = this.cew.EE("Version");
						test = MEO.Ms(version) == false && version.Equals("4.0") == true;
						if (test == true) {
							cec = 4d;
							this.b(8, "Set detected ODataVersion based on $metadata to: " + cec);
					}}

					// Element names are compared as given and case-sensitively, while path checks
					// use the stripped name.
					test = true == elementName.Equals("Schema");
					if (test == true) {
						this.currentNamespace = this.cew.EE("Namespace");
					} else {
						test = true == elementName.Equals("EntityType"); 
						if (test == true) {
							// The counter is advanced before the add, so it equals the new type's
							// position in entityTypes and the index stored under Namespace.Name.
							this.entityTypeIndex = this.entityTypeIndex + 1;
							
							entityType = new Mib();
							entityType.M = this.cew.EE("BaseType");
							entityType.F = this.cew.EE("Name");
							entityType.x = this.currentNamespace;
							
							this.entityTypes.Add(entityType);
							this.entityTypeLookup.Q(this.currentNamespace + "." + entityType.F, this.entityTypeIndex);
						} else {
							test = true == elementName.Equals("EntitySet");
							if (test == true) {
								// Association ends are resolved to sets only below version 4, so
								// the map is filled only then.
								test = cec < 4d;
								if (test == true) {
									this.entitySetByType.Q(this.cew.EE("EntityType"), this.cew.EE("Name"));
								}
								
								entitySet = new MiF();
								entitySet.I = this.cew.EE("EntityType");
								entitySet.e = this.cew.EE("Name");
								
								this.entitySets.Add(entitySet);
							} else {
								test = true == elementName.Equals("Singleton");
								if (test == true) {
									entitySet = new MiF();
									// A singleton names its type with Type rather than EntityType
									// and is marked with b = true.
									entitySet.I = this.cew.EE("Type");
									entitySet.e = this.cew.EE("Name");
									entitySet.b = true;
									
									this.entitySets.Add(entitySet);
								} else {
									test = true == elementName.Equals("NavigationPropertyBinding");
									if (test == true) {
										// A binding is attached to the most recently added set or
										// singleton, which relies on bindings appearing inside
										// their EntitySet or Singleton element.
										entitySet = (MiF)this.entitySets.G(this.entitySets.WA()-1);
										entitySet.E.Q(this.cew.EE("Path"), this.cew.EE("Target"));
									} else {
										test = true == elementName.Equals("FunctionImport");
										if (test == true) {
											functionImport = new MiQ();

											functionImport.T = this.cew.EE("Name");
											functionImport.g = this.cew.EE("ReturnType");
											functionImport.l = this.cew.EE("EntitySet");
											functionImport.m = this.cew.EE("EntitySetPath");

											// The three flags are only changed when their
											// attribute is present; otherwise MiQ's own initial
											// values stay.
											test = MEO.Ms(this.cew.EE("IsBindable")) == false;
											if (test == true) {
												functionImport.M = MEO.G(this.cew.EE("IsBindable"), functionImport.M);
											}

											test = MEO.Ms(this.cew.EE("IsComposable")) == false;
											if (test == true) {
												functionImport.O = MEO.G(this.cew.EE("IsComposable"), functionImport.O);
											}

											test = MEO.Ms(this.cew.EE("IsSideEffecting")) == false;
											if (test == true) {
												functionImport.j = MEO.G(this.cew.EE("IsSideEffecting"), functionImport.j);
											}							
											functionImport.n = this.cew.EE("HttpMethod");
											
											this.functionImports.Add(functionImport);
										} else {
											// A ReturnType child element replaces the return type,
											// EntitySet and EntitySetPath already taken from the
											// FunctionImport's attributes.
											test = true == elementName.Equals("ReturnType") && true == this.currentPath.EndsWith("FunctionImport/ReturnType");
											if (test == true) {
												returnType = new MiX();
												returnType.E = this.cew.EE("EntitySet");
												returnType.Y = this.cew.EE("EntitySetPath");
												returnType.o = this.cew.EE("Type");
												
												functionImport = (MiQ)this.functionImports.WC();

												functionImport.g = returnType.o;
												functionImport.l = returnType.E;
												functionImport.m = returnType.Y;
											} else {
												// The path suffix limits this to parameters directly
												// under a FunctionImport.
												test = true == elementName.Equals("Parameter") && true == this.currentPath.EndsWith("FunctionImport/Parameter");
												if (test == true) {
													parameter = new Mii();
													
													// Numeric attributes are converted only when
													// present, so absent ones keep Mii's initial values.
													test = MEO.Ms(this.cew.EE("MaxLength")) == false;
													if (test == true) {
														parameter.g = MEO.Ma(this.cew.EE("MaxLength"));
													}
													
													test = MEO.Ms(this.cew.EE("Nullable")) == false;
													if (test == true) {
														parameter.W = MEO.G(this.cew.EE("Nullable"), parameter.W);
													}
													
													test = MEO.Ms(this.cew.EE("Precision")) == false;
													if (test == true) {
														parameter.M = MEO.Ma(this.cew.EE("Precision"));
													}
													
													test = MEO.Ms(this.cew.EE("Scale")) == false;
													if (test == true) {
														parameter.C = MEO.Ma(this.cew.EE("Scale"));
													}
													
													test = MEO.Ms(this.cew.EE("SRID")) == false;
													if (test == true) {
														parameter.r = MEO.Ma(this.cew.EE("SRID"));
													}
													
													parameter.t = this.cew.EE("Mode");
													parameter.n = this.cew.EE("Name");

													functionImport = (MiQ)this.functionImports.WC();

													functionImport.cfc.Add(parameter);
												} else {
													// Association elements are kept as found; their key
													// is qualified with the current namespace to match
													// Relationship values.
													test = true == elementName.Equals("Association");
													if (test == true) {
														association = new MiC();
														association.q = this.cew.EE("Name");
														
														this.associations.Add(association);
														this.associationLookup.Q(this.currentNamespace + "." + association.q, association);
													} else {
														test = true == this.currentPath.EndsWith("Association/End");
														if (test == true) {
															// An End outside any earlier Association is ignored.
															test = this.associations.WA() > 0;
															if (test == true) {
																end = new MiG();
																end.V = this.cew.EE("Multiplicity");
																// The Role attribute serves as the name of the end.
																end.E = this.cew.EE("Role");
																end.w = this.cew.EE("Type");
																
																association = (MiC)this.associations.WC();
																
																association.g.Add(end);
															}
														} else {
															test = true == this.currentPath.EndsWith("Association/ReferentialConstraint/Principal");
															if (test == true) {
																association = (MiC)this.associations.WC();
																association.j.n = this.cew.EE("Role");
															} else {
																test = true == this.currentPath.EndsWith("Association/ReferentialConstraint/Dependent");
																if (test == true) {
																	association = (MiC)this.associations.WC();
																	association.j.t = this.cew.EE("Role");
																} else {
																	// Principal PropertyRef names go to j.f and
																	// dependent ones to j.C; WriteEntityColumns pairs
																	// them by position, so their order in the document
																	// matters.
																	test = true == this.currentPath.EndsWith("Association/ReferentialConstraint/Principal/PropertyRef");
																	if (test == true) {
																		association = (MiC)this.associations.WC();
																		
																		association.j.f.Add(this.cew.EE("Name"));
																	} else {
																		test = true == this.currentPath.EndsWith("Association/ReferentialConstraint/Dependent/PropertyRef");
																		if (test == true) {
																			association = (MiC)this.associations.WC();

																			association.j.C.Add(this.cew.EE("Name"));
																		} else {
																			test = true == this.readDetails;
																			if (test == true) {
																				// Key names are stored qualified with the current
																				// namespace, matching the lookups at 771 and in
																				// WriteEntityColumns.
																				test = true == elementName.Equals("PropertyRef") && true == this.currentPath.ToLower().Equals("/edmx/dataservices/schema/entitytype/key/propertyref");
																				if (test == true) {
																					((Mib)this.entityTypes.H(this.entityTypeIndex)).B.Add(this.currentNamespace + "." + this.cew.EE("Name"));
																				} else {
																					// The exact path keeps this to properties of an
																					// entity type; complex type properties are handled
																					// further down.
																					test = true == elementName.Equals("Property") && true == this.currentPath.ToLower().Equals("/edmx/dataservices/schema/entitytype/property");
																					if (test == true) {
																						property = new PropertyInfo();
																						property.b = this.cew.EE("Name");
																						property.r = this.cew.EE("Type");
																						property.t = this.cew.EE("Nullable");
																						property.Q = this.cew.EE("Unicode");
																						property.G = this.cew.EE("MaxLength");
																						
																						// Attributes whose lower-cased name is not in
																						// standardAttributes are appended to i and p, each
																						// followed by a comma.
																						for (attrIndex = 0; attrIndex < this.cew.D(); attrIndex++) {
																							test = this.standardAttributes.IndexOf(this.cew.U(attrIndex).ToLower()) == -1;
																							if (test == true) {
																								property.i = property.i + this.cew.U(attrIndex) + ",";
																								property.p = property.p + this.cew.k(attrIndex) + ",";
																						}}
																						
																						// Removes the trailing comma, so "Precision,Scale,"
																						// becomes "Precision,Scale".
																						test = MEO.Ms(property.i) == false;
																						if (test == true) {
																							property.i = property.i.Substring(0, property.i.LastIndexOf(','));
																							property.p = property.p.Substring(0, property.p.LastIndexOf(','));
																						}

																						// Required is "true" only when the key was already
																						// read, which holds when the Key element comes
																						// before the properties.
																						test = ((Mib)this.entityTypes.H(this.entityTypeIndex)).B.Contains(this.currentNamespace + "." + property.b) == true;
																						if (test == true) {
																							property.l = "true";
																						} else {
																							property.l = "false";
																						}
																						
																						((Mib)this.entityTypes.H(this.entityTypeIndex)).j.Add(property);
																						
																						typeName = property.r;
																						// A Collection(...) type is unwrapped to its element
																						// type and T is set; 11 is the length of
																						// "Collection(".
																						test = property.r.IndexOf("Collection(") == 0;
																						if (test == true) {
																							typeName = MNl.n(typeName, 11, typeName.Length - 1);
																							property.r = typeName;
																							property.T = true;
																						}
																						
																						// A non-Edm type is either known already, so an enum
																						// is marked and a complex type expanded now, or not
																						// yet declared and queued for c.
																						test = property.r.StartsWith("Edm.") == false;
																						if (test == true) {
																							typeNamespace = MNl.n(typeName, 0, property.r.LastIndexOf('.'));
																							typeShortName = MNl.J(typeName, property.b.LastIndexOf('.') + 1);
																							
																							test = true == this.complexTypeLookup.ContainsKey(property.r);
																							if (test == true) {
																								complexIndex = (int)this.complexTypeLookup.Q(property.r);
																								
																								test = this.complexTypes.H(complexIndex) is MiH;
																								if (test == true) {
																									property.r = property.r + ".Edm.String";
																								} else {
																									this.ExpandComplexType(complexIndex, property, this.entityTypeIndex);
																								}
																							} else {
																								pending = new PendingComplexProperty();
																								pending.w = this.entityTypeIndex;
																								// V is the position of the property just added, e.g.
																								// 2 for the third property of the type.
																								pending.V = ((Mib)this.entityTypes.H(this.entityTypeIndex)).j.WA() - 1;
																								pending.g = property.r;
																								
																								this.pendingComplexProperties.Add(pending);
																						}}
																					} else {
																						test = true == elementName.Equals("NavigationProperty");
																						if (test == true) {
																							navigation = new Mis();
																							navigation.T = this.cew.EE("Name");
																							
																							// Version 4 documents give ContainsTarget, Partner,
																							// Type and Nullable; earlier versions give ToRole,
																							// FromRole and Relationship.
																							test = cec >= 4d;
																							if (test == true) {
																								test = MEO.Ms(this.cew.EE("ContainsTarget")) == false;
																								if (test == true) {
																									navigation.q = MEO.G(this.cew.EE("ContainsTarget"), false);
																								}
																								navigation.u = this.cew.EE("Partner");
																								navigation.n = this.cew.EE("Type");
																								navigation.K = this.cew.EE("Nullable");
																							} else {
																								navigation.g = this.cew.EE("ToRole");
																								navigation.l = this.cew.EE("FromRole");
																								navigation.m = this.cew.EE("Relationship");
																							}
																							
																							((Mib)this.entityTypes.H(this.entityTypeIndex)).p.Add(navigation);
																						} else {
																							test = true == elementName.Equals("ReferentialConstraint");
																							if (test == true) {
																				
																								// Version 4 constraints go to the navigation
																								// property returned by p.Y(), and only when the
																								// current entity type already has one.
																								test = cec >= 4d;
																								if (test == true) {
																									test = ((Mib)this.entityTypes.H(this.entityTypeIndex)).p.E() > 0;
																									if (test == true) {
																										navigation = ((Mib)this.entityTypes.H(this.entityTypeIndex)).p.Y();
																										
																										constraint = new Mip();
																										constraint.cfd = this.cew.EE("Property");
																										constraint.c = this.cew.EE("ReferencedProperty");
																										
																										navigation.o.Add(constraint);
																								}}
																							} else {
																								test = true == elementName.Equals("ComplexType");
																								if (test == true) {
																									// Shares the counter with EnumType so that the index
																									// stored in complexTypeLookup matches the position
																									// in complexTypes.
																									this.complexTypeIndex = this.complexTypeIndex + 1;
																									
																									complexType = new Mid();
																									complexType.o = this.cew.EE("Name");
																									// The base type value is stored as written;
																									// ExpandComplexType looks it up by exactly that
																									// string.
																									complexType.Y = this.cew.EE("BaseType");
																									complexType.E = this.currentNamespace;
																									
																									this.complexTypes.Add(complexType);
																									
																									this.complexTypeLookup.Q(complexType.E + "." + complexType.o, this.complexTypeIndex);
																								} else {
																									test = true == elementName.Equals("EnumType");
																									if (test == true) {
																										this.complexTypeIndex = this.complexTypeIndex + 1;
																										
																										enumType = new MiH();
																										enumType.o = this.cew.EE("Name");
																										
																										// IsFlags is read only when present, so the enum
																										// otherwise stays a plain enum.
																										test = MEO.Ms(this.cew.EE("IsFlags")) == false;
																										if (test == true) {
																											enumType.b = MEO.G(this.cew.EE("IsFlags"), false);
																										}
																										
																										test = MEO.Ms(this.cew.EE("UnderlyingType")) == false;
																										if (test == true) {
																											// set the stored underlying type, otherwise Edm.Int32 stays
																											enumType.I = this.cew.EE("UnderlyingType");
																										}
																										
																										((Mid)enumType).E = this.currentNamespace;
																										
																										this.complexTypes.Add(enumType);
																										
																										// The enum is stored under Namespace.Name like a
																										// complex type, so a property type such as
																										// "NS.Color" finds it.
																										this.complexTypeLookup.Q(((Mid)enumType).E + "." + enumType.o, this.complexTypeIndex);
																									} else {
																										// Complex type properties are never required and are
																										// stored without collection handling or other
																										// attributes.
																										test = true == elementName.Equals("Property") && true == this.currentPath.ToLower().Equals("/edmx/dataservices/schema/complextype/property");
																										if (test == true) {
																											property = new PropertyInfo();
																											property.b = this.cew.EE("Name");
																											property.r = this.cew.EE("Type");
																											property.t = this.cew.EE("Nullable");
																											property.Q = this.cew.EE("Unicode");
																											property.G = this.cew.EE("MaxLength");
																											property.l = "false";
																											
																											((Mid)this.complexTypes.H(this.complexTypeIndex)).w.Add(property);
																										} else {
																											// Each Member adds its Name and Value to the enum,
																											// which are later written as the members and values
																											// lists.
																											test = true == elementName.Equals("Member") && true == this.currentPath.ToLower().Equals("/edmx/dataservices/schema/enumtype/member");
																											if (test == true) {
																												enumType = (MiH)this.complexTypes.H(this.complexTypeIndex);
																												
																												enumType.E.Q(this.cew.EE("Name"), this.cew.EE("Value"));
}}}}}}}}}}}}}}}}}}}}}}}}
			} catch (System.Exception ex) {
				// The error is recorded, not thrown; c rethrows it once parsing has finished.
				this.lastError = ex;
			}
		}

		// End of an element: steps back to the parent path
		public void i(string namespaceUri, string prefix, string elementName, bool isEmpty) {
			try {
				bool test = this.lastError == null;
				if (test == true) {
					// Removes the last segment so the next sibling element starts from the parent
					// path.
					this.currentPath = MNl.n(this.currentPath, 0, this.currentPath.LastIndexOf('/'));
				}
			} catch (System.Exception ex) {
				this.lastError = ex;
			}
		}
		
		// Adds the properties of a complex type and of its base types to an entity type, prefixed with the property name
		private void ExpandComplexType(int complexIndex, PropertyInfo property, int entityIndex) {
			// Copies take the form property.member for the name and property type.member type for
			// the type, e.g. Address of NS.Address with City of Edm.String gives "Address.City"
			// typed "NS.Address.Edm.String".
			Mid complexType = (Mid)this.complexTypes.H(complexIndex);
			int memberIndex;
			for (memberIndex = 0; memberIndex < complexType.w.WA(); memberIndex++) {
				PropertyInfo member = (PropertyInfo)complexType.w.H(memberIndex);
				PropertyInfo copy = new PropertyInfo();
				copy.b = property.b + "." + member.b;
				copy.r = property.r + "." + member.r;
				// Length, nullability, unicode and required are copied from the member; the
				// collection flag and other attributes are not.
				copy.G = member.G;
				copy.t = member.t;
				copy.Q = member.Q;
				copy.l = member.l;
				((Mib)this.entityTypes.H(entityIndex)).j.Add(copy);
			} 
			
			// Members of a base complex type are added after the type's own members, under the
			// same prefix.
			bool test = MEO.Ms(complexType.Y) == false && this.complexTypeLookup.ContainsKey(complexType.Y) == true;
			if (test == true) {
				int baseIndex = (int)this.complexTypeLookup.Q(complexType.Y);
				this.ExpandComplexType(baseIndex, property, entityIndex);
			}
		}

		// Returns the element name without its namespace prefix
		private string StripPrefix(string name) {
			string result;
			// A name without ':' is returned unchanged.
			if (name.IndexOf(':') != -1) {
				result = MNl.J(name, name.IndexOf(':') + 1);
			} else {
				result = name;
			}
			return result;
		}
	}
}
