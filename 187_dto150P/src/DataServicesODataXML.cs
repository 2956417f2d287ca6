/*
 * Reads EDMX/CSDL metadata XML through element callbacks and passes one group of values to E for
 * each entity set and each function import. P resets the parser Q, registers this object with it
 * and hands over the input. S and j then receive element starts and ends and build shared lists
 * and name-to-index maps of entity types, entity sets, complex and enum types, associations and
 * function imports. Once the input has been consumed, P rethrows any stored parse error, resolves
 * properties whose complex or enum type was declared later, and writes the results in name order.
 * WriteEntityType, WriteEnumInfo and AddComplexProperties read the maps that S filled, so they are
 * only meaningful after a parse.
 */
using System;
using System.Windows.Forms;
using System.ServiceProcess;
using System.Configuration.Install;
using System.IO;
using System.Net.NetworkInformation;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Management;

namespace dto150P
{
		/// <summary>
		/// S fills the fields below. entityTypeIndex and typeIndex point at the last entity type
		/// and the last complex or enum type added, and child elements such as Property, Member and
		/// PropertyRef attach to those entries.
		/// </summary>
		internal class yIl : yIO, Bx
		{
			private bool metadataMode = false;
			internal Bl Q = new Bl();
			private int entityTypeIndex = -1;
			private int typeIndex = -1;
			private string currentNamespace = "";
			private string currentPath = "";
			private string entitySetFilter = "";
			/// <summary>
			/// Maps a namespace-qualified entity type name (namespace + "." + Name) to its position
			/// in entityTypes.
			/// </summary>
			private yrf entityTypeIndexes = new yrf();
			/// <summary>
			/// Maps an entity type name to its entity set name. It is filled only while crb is
			/// below 4.0, so the association and pre-4.0 navigation output depend on it.
			/// </summary>
			private yrf entitySetNames = new yrf();
			private yrf typeIndexes = new yrf();
			private yrf associationsByName = new yrf();
			/// <summary>
			/// Holds yIt records for entity properties whose non-Edm type was not yet registered
			/// when the property was read. P resolves them after the parse.
			/// </summary>
			private yrP pendingComplexProperties = new yrP();
			private yrP entityTypes = new yrP();
			private yrP types = new yrP();
			private yrP associations = new yrP();
			private yrP entitySets = new yrP();
			private yrP functionImports = new yrP();
			/// <summary>
			/// Lowercase names of Property attributes that have their own fields. Every other
			/// attribute goes into the property's extra name/value lists.
			/// </summary>
			private yrP standardAttributes = new yrP();

			/// <summary>
			/// The first exception raised in S or j. Once it is set, later callbacks do nothing,
			/// and P rethrows it when parsing ends.
			/// </summary>
			private Exception parseError = null;

			public yIl(yxw tables)
			{
			    this.E = tables;
			    standardAttributes.Add("name");
			    standardAttributes.Add("type");
			    standardAttributes.Add("nullable");
			    standardAttributes.Add("unicode");
			    standardAttributes.Add("maxlength");
			}

			/// <summary>
			/// The parse must finish before any output, because pending complex properties, key
			/// lists and navigation bindings are only complete at the end of the document.
			/// </summary>
			public void P(string attribute, bool isMetadataXml)
			{
			    metadataMode = isMetadataXml;

				Q.L(this);
				Q.i(false);
				Q.q(false);

				// The "sortcolumns" option defaults to true and "useprimarykeys" defaults to
				// false.
				bool sortColumns = ytj.Z(E.Ip("sortcolumns"), true);

				if (!ytj.NX(E.Ip("entityset")))
				{
					entitySetFilter = E.Ip("entityset");
				}
				Q.Lg(attribute);
				// A yxV is rethrown unchanged. Any other exception is wrapped in a new yxV tagged
				// "xml".
				if (parseError != null)
				{
					if (parseError is yxV)
					{
						throw (yxV) parseError;
					}
					throw new yxV("xml", ytj.Wr(parseError));
				}
			    if (isMetadataXml)
			    {
			        // A property typed "NS.Address" can appear before the ComplexType NS.Address
			        // is declared. Here it is expanded after all, or, if the type is an enum,
			        // marked with ".Edm.String". Types that were never declared are left as they
			        // are.
			        for (int i = 0; i < pendingComplexProperties.q(); i++)
			        {
			            yIt type = (yIt)pendingComplexProperties.q(i);
			            yIj entityType = (yIj)entityTypes.q(type.Q);
			            yIr op = (yIr)entityType.w.q(type.y);

			            if (typeIndexes.ContainsKey(type.R))
			            {
			                if (types.q((int) typeIndexes.R(type.R)) is yIf)
			                {
			                    op.B += ".Edm.String";
			                    continue;
			                }
			                AddComplexProperties((int) typeIndexes.R(type.R), op, type.Q);
			            }
			        }
			    }
			    // The sorted list replaces entitySets, so output follows entity set name order.
			    entitySets = SortEntitySets(entitySets);
			    var usePrimaryKeys = ytj.Z(E.Ip("useprimarykeys"), false);
			    for (int i = 0; i < entitySets.q(); i++) {
					yIm entitySet = (yIm)entitySets.q(i);

					// With no filter, every entity set is written. Otherwise yqw.R decides whether
					// this set's name matches the filter.
					if (entitySetFilter.Equals("") || (!ytj.NX(entitySetFilter) && yqw.R(entitySetFilter, entitySet.d)))
					{
						// The set's type must have been registered under the same qualified name S
						// built, namespace + "." + Name.
						yIj entityType = (yIj) entityTypes.v((int)entityTypeIndexes.R(entitySet.A));
						if (sortColumns) {
							// Sorting replaces the entity type's own property list, so later sets
							// that share this type see the sorted order.
							entityType.w = SortProperties(entityType.w);
						}
					    E.Ht("entityname", entityType.Q);
					    E.Ht("entityset", entitySet.d);
					    E.Ht("schemanamespace", entityType.X);
					    WriteEntityType(entityType, entitySet, usePrimaryKeys);
					    E.Ht("odataversion", crb + "");
					    // E.fl is called once per written entity set, after all its values.
					    E.fl();
					}
				}
			    functionImports = SortFunctionImports(functionImports);
			    for (int index = 0; index < functionImports.q(); index++) {
					yIc impt = (yIc)functionImports.q(index);

					E.Ht("functionimport_name", impt.I);
					E.Ht("functionimport_entityset", impt.v);
					E.Ht("functionimport_entitysetpath", impt.H);
					E.Ht("functionimport_httpmethod", impt.U);
					E.Ht("functionimport_returntype", impt.n);
					E.Ht("functionimport_isbindable", impt.X + "");
					E.Ht("functionimport_iscomposable", impt.g + "");
					E.Ht("functionimport_issideeffecting", impt.d + "");

					for (int p = 0; p < impt.f.q(); p++) {
						yIG param = (yIG)impt.f.q(p);

						// Each parameter's values are passed with the parameter's position p, so
						// the values of one parameter share an index.
						E.tn("functionimport_param_mode", param.L, p);
						E.tn("functionimport_param_name", param.U, p);
						E.tn("functionimport_param_maxlength", param.Q + "", p);
						E.tn("functionimport_param_nullable", param.X + "", p);
						E.tn("functionimport_param_precision", param.cse + "", p);
						E.tn("functionimport_param_scale", param.p + "", p);
						E.tn("functionimport_param_srid", param.Y + "", p);
					}

					E.fl();
				}
				}

			/// <summary>
			/// Writes keys, properties, navigation properties and association constraints for one
			/// entity type. It first recurses into the registered base type, so inherited members
			/// come before the type's own.
			/// </summary>
			void WriteEntityType(yIj entityType, yIm entitySet, bool usePrimaryKeys)
		{
		    if (!ytj.NX(entityType.c) && entityTypeIndexes.ContainsKey(entityType.c))
		    {
		        int et = (int) entityTypeIndexes.R(entityType.c);
		        WriteEntityType((yIj) entityTypes.v(et), entitySet, usePrimaryKeys);
		    }

		    // Keys are stored as namespace + "." + property name, so they are compared against
		    // entityType.X + "." + op.D.
		    for (int i = 0; i < entityType.G.q(); i++) {
				string k = (string)entityType.G.q(i);
				E.Ht("key#", k);

				// When primary keys are requested, the key property is written right after its key
				// entry with iskey "true", and the general loop below skips it.
				if (usePrimaryKeys) {
					for (int p = 0; p < entityType.w.q(); ++p) {
						yIr op = (yIr)entityType.w.q(p);

						if (k.Equals(entityType.X + "." + op.D)) {
							E.Ht("property_name#", op.D);
							E.Ht("property_nullable#", op.E);
							E.Ht("property_type#", op.B);
							E.Ht("property_maxlength#", op.X);
							E.Ht("property_unicode#", op.h);
							E.Ht("property_required#", op.V);
							E.Ht("property_iskey#", "true");
							E.Ht("property_iscollection#", op.csc + "");
							E.Ht("property_otherattrnames#", op.R);
							E.Ht("property_otherattrvalues#", op.K);

							WriteEnumInfo(op.B);

							// A property already written as a key is skipped by the general loop
							// below, so it is not written again.
							break;
						}
					}
				}
			}

			for (int p = 0; p < entityType.w.q(); p++) {
				yIr op = (yIr)entityType.w.q(p);
				if (usePrimaryKeys && entityType.G.Contains(entityType.X + "." + op.D)) {
					continue;
				}

				E.Ht("property_name#", op.D);
				E.Ht("property_nullable#", op.E);
				E.Ht("property_type#", op.B);
				E.Ht("property_maxlength#", op.X);
				E.Ht("property_unicode#", op.h);
				E.Ht("property_required#", op.V);
				// When usePrimaryKeys is false, the key flag is computed per property from the key
				// list instead.
				E.Ht("property_iskey#", entityType.G.Contains(entityType.X + "." + op.D) + "");
				E.Ht("property_iscollection#", op.csc + "");
				E.Ht("property_otherattrnames#", op.R);
				E.Ht("property_otherattrvalues#", op.K);

				WriteEnumInfo(op.B);
			}

			// Before 4.0, targets come from associations and entity set names. From 4.0 on, they
			// come from the entity set's NavigationPropertyBinding map and the Collection(...)
			// type wrapper.
			for (int p = 0; p < entityType.F.Y(); p++) {
				yIq np = (yIq)entityType.F.g(p);
				yIn ass = (yIn)associationsByName.R(np.h);
				string fks = "";
				string pks = "";

				if (crb < 4.0d && !ytj.NX(np.h) && ass != null) {
					string ivRole = "";
					string mulValue = "";

					// The end whose Role equals the navigation property's ToRole gives the target
					// entity type and multiplicity.
					for (int i = 0; i < ass.D.q(); ++i) {
						yIB endInfo = (yIB)ass.D.v(i);
						if (endInfo.H.Equals(np.Y)) {
							ivRole = endInfo.F;
							mulValue = endInfo.K;
							break;
						}
					}

					string toEntitySet = (string)entitySetNames.R(ivRole);
					E.Ht("navigationproperty_entityset#", toEntitySet);
					// A multiplicity of "0..1" or "1" marks a single reference. "*", or an empty
					// value when no end matched, marks a collection.
					if (mulValue.Equals("0..1") || mulValue.Equals("1")) {
						E.Ht("navigationproperty_iscollection#", "false");
					} else {
						E.Ht("navigationproperty_iscollection#", "true");
					}
				} else {
				if (crb >= 4.0d)
				{
				    string np_type = np.A;
				    if (np_type.StartsWith("Collection("))
				    {
				        E.Ht("navigationproperty_iscollection#", "true");
				        np_type = yqw.x(np_type, 11);
				        np_type = yqw.R(np_type, 0, np_type.Length - 1);
				    }
				    else
				    {
				        E.Ht("navigationproperty_iscollection#", "false");
				    }
				    string toEntitySet = (string) entitySet.csb.R(np.f);
					E.Ht("navigationproperty_entityset#", toEntitySet);
					// For example, target set "Customers" with constraint Property "CustomerID"
					// and ReferencedProperty "ID" gives "Customers.ID" and "CustomerID".
					// Constraints are skipped when there is no target or the target is the set
					// itself.
					if (!ytj.NX(toEntitySet) && !toEntitySet.Equals(entitySet.d)) {
						for (int i = 0; i < np.Q.Y(); i++) {
							if (i > 0) {
								fks += ",";
								pks += ",";
							}
							fks += (string)entitySet.csb.R(np.f) + "." + np.Q.J(i).Q;
							pks += np.Q.J(i).csf;
						}
					}
				}
				}

				E.Ht("navigationproperty_name#", np.f);
				E.Ht("navigationproperty_torole#", np.Y);
				E.Ht("navigationproperty_fromrole#", np.u);
				E.Ht("navigationproperty_relationship#", np.h);
				E.Ht("navigationproperty_type#", np.A);
				E.Ht("navigationproperty_nullable#", np.E);
				E.Ht("navigationproperty_partner#", np.m);
				E.Ht("navigationproperty_containstarget#", np.csd+"");
				E.Ht("navigationproperty_constraintreferencedproperties#", fks ?? "");
				E.Ht("navigationproperty_constraintproperties#", pks ?? "");
			}
			
		    // Runs over every association in the document, not only those of this type.
		    // Associations without principal PropertyRefs, or whose principal and dependent
		    // PropertyRef counts differ, are skipped.
		    for (int index = 0; index < associations.q(); index++) {
		        yIn ass = (yIn)associations.v(index);

				if (ass.R.U.Y() == 0 || ass.R.U.Y() != ass.R.W.Y()) {
					continue;
				}

		        yIB tempEnd = null;
		        // The ends at positions 0 and 1 are swapped when needed, so ivEnd is this entity
		        // type's end and dependentEnd is the other one. A type name matches either
		        // qualified or unqualified.
		        yIB ivEnd = (yIB)ass.D.v(0);
		        yIB dependentEnd = (yIB)ass.D.v(1);
		        if (dependentEnd.F.Equals(entityType.X + "." + entityType.Q) || dependentEnd.F.Equals(entityType.Q)) {
		            tempEnd = dependentEnd;
		            dependentEnd = ivEnd;
		            ivEnd = tempEnd;
		        }

		        // Written only when this type's end is the Dependent role, and the other end is a
		        // different type with a known entity set. Principal refs "ID" with set "Customers"
		        // and dependent refs "CustomerID" give "Customers.ID" and "CustomerID".
		        if ((ivEnd.F.Equals(entityType.X + "." + entityType.Q) || ivEnd.F.Equals(entityType.Q)) && 
					!(dependentEnd.F.Equals(entityType.X + "." + entityType.Q) || dependentEnd.F.Equals(entityType.Q)) && 
						entitySetNames.ContainsKey(dependentEnd.F) && ass.R.d.Equals(ivEnd.H)) {
					string fks = "";
					string pks = "";

					for (int i = 0; i < ass.R.U.Y(); i++) {
		                if (i > 0) {
		                    fks += ",";
		                    pks += ",";
		                }
		                fks += (string)entitySetNames.R(dependentEnd.F) + "." + ass.R.U.J(i);
		                pks += ass.R.W.J(i);
		            }
		            E.Ht("association_constraintreferencedproperties#", fks);
		            E.Ht("association_constraintproperties#", pks);
		        }
			}
		}

		/// <summary>
		/// Writes enum details for a property type. Non-enum types still get the three values, as
		/// false and two empty strings.
		/// </summary>
		private void WriteEnumInfo(string typeName)
		{
			string values = "";
			string members = "";
			bool isFlags = false;

			// Removes the ".Edm." marker, for example "NS.Color.Edm.String" becomes "NS.Color". A
			// marker at position 0 is left in place.
			if (typeName.IndexOf(".Edm.") > 0)
			{
				typeName = yqw.R(typeName, 0, typeName.IndexOf(".Edm."));
			}

			if (typeIndexes.ContainsKey(typeName))
			{
				int index = (int)typeIndexes.R(typeName);
				if (types.q(index) is yIf)
				{
					yIf enumType = (yIf)types.q(index);
					// The members Red=0 and Green=1 give members "Red,Green" and values "0,1", in
					// the order yrf's iterator returns them.
					for (yrj iterator = enumType.U.T(); iterator.Iz(); )
					{
						if (members.Length > 0)
						{
							members += ",";
							values += ",";
						}
						string member = (string) iterator.ID();
						members += member;
						values += enumType.U.R(member);
					}
					isFlags = enumType.d;
				}
			}
			E.Ht("property_multiselect#", isFlags + "");
			E.Ht("property_values#", values + "");
			E.Ht("property_members#", members + "");
		}
		
		/// <summary>
		/// Insertion sort into a new list. Each item goes before the first entry with a strictly
		/// greater name, so equal names keep their input order. It uses string.CompareTo, which
		/// compares with the current culture.
		/// </summary>
		private yrP SortEntitySets(yrP list) {
			yrP sorted = new yrP();
			for (int i = 0; i < list.q(); i++) {
				yIm es = (yIm)list.v(i);
				bool inserted = false;
				for (int j = 0; j < sorted.q(); j++) {
					yIm es2 = (yIm)sorted.v(j);
					
					if (es.d.CompareTo(es2.d) < 0) {
						sorted.K(es, j);
						inserted = true;
						break;
					}
				}
				if (!inserted) {
					sorted.Add(es);
				}
			}
			return sorted;
		}

		/// <summary>
		/// Uses the same stable insertion sort as SortEntitySets, ordered by function import name.
		/// </summary>
		private yrP SortFunctionImports(yrP list) {
			yrP sorted = new yrP();
			for (int i = 0; i < list.q(); i++) {
				yIc im = (yIc)list.v(i);
                bool inserted = false;
                for (int j = 0; j < sorted.q(); j++) {
                    yIc im2 = (yIc)sorted.v(j);
                    
                    if (im.I.CompareTo(im2.I) < 0) {
                        sorted.K(im, j);
                        inserted = true;
                        break;
                    }
                }
                if (!inserted) {
                    sorted.Add(im);
                }
			}
            return sorted;
        }

		/// <summary>
		/// Uses the same stable insertion sort, ordered by property name.
		/// </summary>
		private yrP SortProperties(yrP list) {
			yrP sorted = new yrP();
			for (int i = 0; i < list.q(); i++) {
				yIr pr = (yIr)list.v(i);
                bool inserted = false;
                for (int j = 0; j < sorted.q(); j++) {
                    yIr pr2 = (yIr)sorted.v(j);
                    
                    if (pr.D.CompareTo(pr2.D) < 0) {
                        sorted.K(pr, j);
                        inserted = true;
                        break;
                    }
                }
                if (!inserted) {
                    sorted.Add(pr);
                }
			}
            return sorted;
        }

	    /// <summary>
	    /// These callbacks have empty bodies, so text and the other notifications they receive have
	    /// no effect on the result.
	    /// </summary>
	    public void rp(byte[] text) {
		}

		public void rV(string Item) {
		}

		public void rQ(string value) {
		}

		public void oE(int num, string str) {
		}

		public void om(string Item, string[] str) {
		}

		public void rw(string Item) {}

		public void rB(string item) {}

		public void rn(string value) {}

		public void ow(string arrName, string val) {}

		public void oy(string arrName, string val) {}

			/// <summary>
			/// Called for each element start. It appends the unprefixed name to currentPath and
			/// records the element in the matching structure, dispatching on localName and the path
			/// suffix.
			/// </summary>
			public void S(string ns, string fullName, string localName, bool hasChildren)
		{
				try
			{
				if (parseError == null)
				{
					currentPath = currentPath + "/" + StripPrefix(localName);

					// The root "edmx:Edmx" becomes "/edmx" after prefix stripping and lowercasing.
					// Only Version "4.0" switches crb to 4.0; other versions leave it unchanged.
					if (currentPath.ToLower().Equals("/edmx"))
					{
						string version = Q.LL("Version");
					    if (!ytj.NX(version) && version.Equals("4.0"))
					    {
					        crb = 4.0d;
					        W(8, "Set detected ODataVersion based on $metadata to: " + crb);
					    }
					}
					if (localName.Equals("Schema"))
					{
						currentNamespace = Q.LL("Namespace");
					}
					else if (localName.Equals("EntityType"))
					{
						// entityTypeIndex is kept equal to the new entry's position in
						// entityTypes, which the Key, Property and NavigationProperty handlers
						// rely on.
						entityTypeIndex++;
						yIj et = new yIj();
						et.c = Q.LL("BaseType");
						et.Q = Q.LL("Name");
						et.X = currentNamespace;
						entityTypes.Add(et);
						entityTypeIndexes.v(currentNamespace + "." + et.Q, entityTypeIndex);
					}
						else if (localName.Equals("EntitySet"))
					{
							// Before 4.0, the type-to-set map is also filled, since associations
							// name types rather than sets.
							if (crb < 4.0d)
							{
								entitySetNames.v(Q.LL("EntityType"), Q.LL("Name"));
							}
					    yIm es = new yIm();
							es.A = Q.LL("EntityType");
							es.d = Q.LL("Name");
							entitySets.Add(es);
						}
						else if (localName.Equals("Singleton"))
					{
							yIm es = new yIm();
							es.A = Q.LL("Type");
							es.d = Q.LL("Name");
					    // Singletons are kept in entitySets with this flag set, so they are
					    // written like entity sets.
					    es.R = true;
							entitySets.Add(es);
						}
					else if (localName.Equals("NavigationPropertyBinding"))
					{
						// A binding belongs to the most recently added entity set or singleton,
						// mapping Path to Target.
						yIm es = (yIm)entitySets.v(entitySets.q() - 1);
						es.csb.v(Q.LL("Path"), Q.LL("Target"));
					}
					else if (localName.Equals("FunctionImport"))
					{
						yIc im = new yIc();
						im.I = Q.LL("Name");
						im.n = Q.LL("ReturnType");
						im.v = Q.LL("EntitySet");
						im.H = Q.LL("EntitySetPath");
						// Each flag overrides its default only when the attribute has a value.
						if (!ytj.NX(Q.LL("IsBindable")))
						{
							im.X = ytj.Z(Q.LL("IsBindable"), im.X);
						}
						if (!ytj.NX(Q.LL("IsComposable")))
						{
							im.g = ytj.Z(Q.LL("IsComposable"), im.g);
						}
						if (!ytj.NX(Q.LL("IsSideEffecting")))
						{
							im.d = ytj.Z(Q.LL("IsSideEffecting"), im.d);
						}
						im.U = Q.LL("HttpMethod");
						functionImports.Add(im);
					}
					else if (localName.Equals("ReturnType") && currentPath.EndsWith("FunctionImport/ReturnType"))
					{
						// A nested ReturnType element overrides the return type, entity set and
						// entity set path of the function import being read.
						yIU rt = new yIU();
						rt.I = Q.LL("EntitySet");
						rt.H = Q.LL("EntitySetPath");
						rt.W = Q.LL("Type");
						yIc im = (yIc)functionImports.F();
						im.n = rt.W;
						im.v = rt.I;
						im.H = rt.H;
					}
						else if (localName.Equals("Parameter") && currentPath.EndsWith("FunctionImport/Parameter"))
					{
						// Numeric facets are parsed only when present, otherwise the field
						// defaults stay.
						yIG p = new yIG();
						if (!ytj.NX(Q.LL("MaxLength")))
						{
							p.Q = ytj.Ni(Q.LL("MaxLength"));
						}
						if (!ytj.NX(Q.LL("Nullable")))
						{
							p.X = ytj.Z(Q.LL("Nullable"), p.X);
						}
						if (!ytj.NX(Q.LL("Precision")))
						{
							p.cse = ytj.Ni(Q.LL("Precision"));
						}
						if (!ytj.NX(Q.LL("Scale")))
						{
							p.p = ytj.Ni(Q.LL("Scale"));
						}
						if (!ytj.NX(Q.LL("SRID")))
						{
							p.Y = ytj.Ni(Q.LL("SRID"));
						}
						p.L = Q.LL("Mode");
						p.U = Q.LL("Name");
						yIc im = (yIc)functionImports.F();
						im.f.Add(p);
					}
					else if (localName.Equals("Association"))
					{
						// Stored both in order and under namespace + "." + Name, the form a
						// pre-4.0 Relationship attribute uses.
						yIn ass = new yIn();
						ass.U = Q.LL("Name");
						associations.Add(ass);
						associationsByName.v(currentNamespace + "." + ass.U, ass);
					}
						else if (currentPath.EndsWith("Association/End"))
					{
							// An End with no Association read before it is ignored.
							if (associations.q() > 0)
							{
								yIB assend = new yIB();
								assend.K = Q.LL("Multiplicity");
								assend.H = Q.LL("Role");
								assend.F = Q.LL("Type");
								yIn ass = (yIn)associations.F();
								ass.D.Add(assend);
							}
						}
					else if (currentPath.EndsWith("Association/ReferentialConstraint/Principal"))
					{
						// The Principal and Dependent roles and PropertyRef names go into the
						// current association's constraint. WriteEntityType pairs the two
						// PropertyRef lists by position.
						yIn ass = (yIn)associations.F();
						ass.R.h = Q.LL("Role");
					}
					else if (currentPath.EndsWith("Association/ReferentialConstraint/Dependent"))
					{
						yIn ass = (yIn)associations.F();
						ass.R.d = Q.LL("Role");
					}
					else if (currentPath.EndsWith("Association/ReferentialConstraint/Principal/PropertyRef"))
					{
						yIn ass = (yIn)associations.F();
						ass.R.U.Add(Q.LL("Name"));
					}
					else if (currentPath.EndsWith("Association/ReferentialConstraint/Dependent/PropertyRef"))
					{
						yIn ass = (yIn)associations.F();
						ass.R.W.Add(Q.LL("Name"));
					}
					else
					{
						// Keys, properties, navigation properties and types are only collected
						// when P was called with isMetadataXml set.
						if (metadataMode)
						{
							// Keys are stored namespace-qualified, matching the later comparisons
							// in WriteEntityType.
							if (localName.Equals("PropertyRef") && currentPath.ToLower().Equals("/edmx/dataservices/schema/entitytype/key/propertyref"))
							{
								((yIj)entityTypes.q(entityTypeIndex)).G.Add(currentNamespace + "." + Q.LL("Name"));
							}
								else if (localName.Equals("Property") && currentPath.ToLower().Equals("/edmx/dataservices/schema/entitytype/property"))
						{
								yIr prop = new yIr();
								prop.D = Q.LL("Name");
								prop.B = Q.LL("Type");
								prop.E = Q.LL("Nullable");
								prop.h = Q.LL("Unicode");
								prop.X = Q.LL("MaxLength");
								// Attributes outside the standard list are kept in matching order.
								// Name, Type, Precision="10", Scale="2" give names
								// "Precision,Scale" and values "10,2" once the trailing comma is
								// removed.
								for (int attrIndex = 0; attrIndex < Q.b(); attrIndex++)
							{
									if (standardAttributes.IndexOf(Q.s(attrIndex).ToLower()) == -1) {
										prop.R = prop.R + Q.s(attrIndex) + ",";
										prop.K = prop.K + Q.u(attrIndex) + ",";
									}
							}
								if (!ytj.NX(prop.R))
								{
									prop.R = prop.R.Substring(0, prop.R.LastIndexOf(','));
									prop.K = prop.K.Substring(0, prop.K.LastIndexOf(','));
								}

								// Required is "true" only when the key was already recorded, so it
								// depends on Key appearing before the properties within the
								// EntityType.
								if (((yIj)entityTypes.q(entityTypeIndex)).G.Contains(currentNamespace + "." + prop.D))
								{
										prop.V = "true";
								}
								else
								{
										prop.V = "false";
								}
								((yIj)entityTypes.q(entityTypeIndex)).w.Add(prop);
								
								string type_name = prop.B;
								// The property is already in the list at this point, so its
								// position (count - 1) can be saved for later resolution.
								// Collection(...) is unwrapped to the element type and the
								// collection flag is set.
								if (prop.B.IndexOf("Collection(") == 0)
								{
									type_name = yqw.R(type_name, 11, type_name.Length - 1);
									prop.B = type_name;
									prop.csc = true;
								}

								if (!prop.B.StartsWith("Edm."))
								{
									string scn = yqw.R(type_name, 0, prop.B.LastIndexOf('.'));
									string cn = yqw.x(type_name, prop.D.LastIndexOf('.') + 1);
									// Enum types get the ".Edm.String" marker. Complex types are
									// flattened into extra entity properties, and undeclared types
									// are queued.
									if (typeIndexes.ContainsKey(prop.B))
									{
										int typeIdx = (int)typeIndexes.R(prop.B);
										if (types.q(typeIdx) is yIf)
										{
											prop.B += ".Edm.String";
										}
										else
										{
											AddComplexProperties(typeIdx, prop, entityTypeIndex);
										}
									}
										else
									{
											yIt ct = new yIt();
											ct.Q = entityTypeIndex;
											ct.y = ((yIj)entityTypes.q(entityTypeIndex)).w.q() - 1;
											ct.R = prop.B;
											pendingComplexProperties.Add(ct);
									}
								}
						}
							else if (localName.Equals("NavigationProperty"))
						{
								yIq np = new yIq();
								np.f = Q.LL("Name");
								// From 4.0 on, the Type, Partner, Nullable and ContainsTarget
								// values are used. Earlier versions use roles and Relationship.
								if (crb >= 4.0d)
								{
                                    if (!ytj.NX(Q.LL("ContainsTarget")))
                                    {
                                        np.csd = ytj.Z(Q.LL("ContainsTarget"), false);
                                    }
                                    np.m = Q.LL("Partner");
                                    np.A = Q.LL("Type");
                                    np.E = Q.LL("Nullable");
								}
								else
								{
								    np.Y = Q.LL("ToRole");
								    np.u = Q.LL("FromRole");
									np.h = Q.LL("Relationship");
								}
								((yIj)entityTypes.q(entityTypeIndex)).F.Add(np);
						}
						else if (localName.Equals("ReferentialConstraint"))
						{
							// From 4.0 on, a constraint attaches to the navigation property most
							// recently added to the current entity type. It is ignored if that
							// type has none.
							if (crb >= 4.0d)
							{
								if (((yIj)entityTypes.q(entityTypeIndex)).F.Y() > 0)
								{
									yIq np = ((yIj)entityTypes.q(entityTypeIndex)).F.v();
									yIS constraintProperty = new yIS();
									constraintProperty.csf = Q.LL("Property");
									constraintProperty.Q = Q.LL("ReferencedProperty");
									np.Q.Add(constraintProperty);
								}
							}
						}
						else if (localName.Equals("ComplexType"))
						{
							// Complex and enum types share typeIndex and the types list, so one
							// index lookup can return either, told apart with "is yIf".
							typeIndex++;
							yIE ct = new yIE();
							ct.P = Q.LL("Name");
							ct.D = Q.LL("BaseType");
							ct.V = currentNamespace;
							types.Add(ct);
							typeIndexes.v(ct.V + "." + ct.P, typeIndex);
						}
							else if (localName.Equals("EnumType"))
						{
								typeIndex++;
								yIf sh = new yIf();
								sh.P = Q.LL("Name");
                                if (!ytj.NX(Q.LL("IsFlags")))
                                {
								    sh.d = ytj.Z(Q.LL("IsFlags"), false);
                                }
								if (!ytj.NX(Q.LL("UnderlyingType")))
								{
									sh.A = Q.LL("UnderlyingType");
								}
								sh.V = currentNamespace;
								types.Add(sh);
								typeIndexes.v(sh.V + "." + sh.P, typeIndex);
						}
							else if (localName.Equals("Property") && currentPath.ToLower().Equals("/edmx/dataservices/schema/complextype/property"))
						{
								yIr prop = new yIr();
								prop.D = Q.LL("Name");
								prop.B = Q.LL("Type");
								prop.E = Q.LL("Nullable");
								prop.h = Q.LL("Unicode");
								prop.X = Q.LL("MaxLength");
								// Complex type properties are never marked required.
								prop.V = "false";
								((yIE)types.q(typeIndex)).Q.Add(prop);
						}
							else if (localName.Equals("Member") && currentPath.ToLower().Equals("/edmx/dataservices/schema/enumtype/member"))
						{
								// Members go into the last type added, which is expected to be
								// this EnumType.
								yIf sh = (yIf)types.q(typeIndex);
								sh.U.v(Q.LL("Name"), Q.LL("Value"));
							}
						}
					}
				}
				}
			    catch (Exception e)
				{
					// The exception is not rethrown here. It is kept for P, and later callbacks
					// are skipped.
					parseError = e;
				}
			}

		/// <summary>
		/// Called for each element end. It removes the last path segment, for example
		/// "/edmx/DataServices/Schema" becomes "/edmx/DataServices".
		/// </summary>
		public void j(string ns, string localName, string fullName, bool hasChildren)
		{
				try
			    {
				if (parseError == null)
				{
					currentPath = currentPath.Substring(0, currentPath.LastIndexOf('/'));
				}
			    }
			    catch (Exception e)
			    {
			        parseError = e;
			    }
			}

        /// <summary>
        /// Flattens a complex type into the entity. Property Address of type NS.Address with member
        /// City of type Edm.String adds "Address.City" with type "NS.Address.Edm.String".
        /// </summary>
        private void AddComplexProperties(int typesIdx, yIr prop, int entityTypesIdx)
        {
            yIE complexType = (yIE)types.q(typesIdx);
            for (int i = 0; i < complexType.Q.q(); i++)
            {
                yIr cprop = (yIr)complexType.Q.q(i);
                yIr p = new yIr();
                p.D = prop.D + "." + cprop.D;
                p.B = prop.B + "." + cprop.B;
                p.X = cprop.X;
                p.E = cprop.E;
                p.h = cprop.h;
                p.V = cprop.V;
                ((yIj)entityTypes.q(entityTypesIdx)).w.Add(p);
            }
            // Properties of the base complex type are added after the derived ones, with the same
            // prefix. Nested complex members are not expanded further.
            if (!ytj.NX(complexType.D) && typeIndexes.ContainsKey(complexType.D))
            {
                int baseTypesIdx = (int)typeIndexes.R(complexType.D);
                AddComplexProperties(baseTypesIdx, prop, entityTypesIdx);
            }
        }

		/// <summary>
		/// Returns the part after the first colon, for example "edmx:Edmx" becomes "Edmx". Names
		/// without a colon are returned unchanged.
		/// </summary>
		private string StripPrefix(string localName)
		{
			string str;
			if (localName.IndexOf(':') != -1)
			{
				str = yqw.x(localName, localName.IndexOf(':') + 1);
			}
			else {
				str = localName;
			}
			return str;
		}
	}

	/// <summary>
	/// An entity type: Q is its name, X its namespace, c its base type, G its qualified key names,
	/// w its properties and F its navigation properties.
	/// </summary>
	internal sealed class yIj
	{
		public string Q = "";
		public string X = "";
		public string c = "";
		public yrP G = new yrP();
		public yrP w = new yrP();
		public yrV<yIq> F = new yrV<yIq>();
	}

	/// <summary>
	/// An entity set or singleton: A is the entity type name, d the set name, R marks a singleton
	/// and csb maps binding Path to Target.
	/// </summary>
	internal sealed class yIm
	{
		public string A = "";
		public string d = "";
        public bool R = false;
		public yrf csb = new yrf();
	}

	/// <summary>
	/// A property: D is its name, B its type and V its required flag. csc marks a collection. R and
	/// K hold the comma-joined extra attribute names and values.
	/// </summary>
	internal sealed class yIr
	{
		public string D = "";
		public string B = "";
		public string E = "";
		public string h = "";
		public string V = "";
		public string X = "";
		public bool csc = false;
		public string R = "";
		public string K = "";
	}

	/// <summary>
	/// A navigation property: f is its name. A, E, m and csd hold 4.0 values, Y, u and h hold
	/// pre-4.0 roles and relationship, and Q holds referential constraints.
	/// </summary>
	internal sealed class yIq
	{
		public string f = "";
		public string A = "";
		public string Y = "";
		public string u = "";
		public string h = "";
		public string E = "";
		public string m = "";
		public bool csd = false;
		public yrV<yIS> Q = new yrV<yIS>();
	}

	/// <summary>
	/// A complex type: P is its name, V its namespace, D its base type and Q its properties.
	/// </summary>
	internal class yIE
	{
		public string P = "";
		public string V = "";
		public string D = "";
		public yrP Q = new yrP();
	}

	/// <summary>
	/// An enum type: A is its underlying type, d the IsFlags value and U maps member name to value.
	/// </summary>
	internal sealed class yIf : yIE
	{
		public string A = "Edm.Int32";
		public bool d = false;
		public yrf U = new yrf();
	}

	/// <summary>
	/// A pending property: Q is the entity type index, y the property index and R the type name to
	/// resolve.
	/// </summary>
	internal sealed class yIt
	{
		public int Q = 0;
		public int y = 0;
		public string R = "";
	}

	/// <summary>
	/// An association: U is its name, D its ends and R its referential constraint.
	/// </summary>
	internal sealed class yIn
	{
		public string U = "";
		public yrP D = new yrP(2);
		public yIS R = new yIS();
	}
}
