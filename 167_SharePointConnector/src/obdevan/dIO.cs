/*
 * Produces the column schema for one list. iU resolves the requested name through the catalog from
 * q.f to find the internal list name, base template and version-view flag. It then fills o with
 * field rows from an inner operation: dWs on the original list for a version view, otherwise dbm.
 * qP places key fields at the front. LoadColumns filters, names and types each field, adds "_ID"
 * companions for lookup-like fields, makes duplicate names unique and writes one schema row per
 * column.
 */
using System;

namespace obdevan
{
	internal class dIO : dps, ce, Jp {
		/// <summary>
		/// Set from the catalog's "isversionview" entry. It selects which inner operation fills o.
		/// </summary>
		private bool isVersionView = false;

	
		public void iU(Uqm context){
			G(context);
			string originalTable = "";
			string list = context.PY("List");
			M.oq("List", context.PY("List"));
			string baseTemplate = "";
			geI tables;
			string edition;
			bool isOnline;
			UKX versionId, versionLabel;
			bool skip;
			try{
				// Any failure during the catalog lookup is rethrown as a SharePoint exception
				// carrying the text from Uha.a.
				tables = q.f((string)null, (string)null, list, true);
				skip = !tables.u(list);
				if(!skip){
					M.oq("list", tables.YV(list, "internaltablename"));
					M.oq("query:table", tables.YV(list, "internaltablename"));
					baseTemplate = Lc.MU(tables.YV(list, "basetemplate"), "");
					isVersionView = Lc.MN(tables.YV(list, "isversionview"), false);
					skip = !isVersionView;
					if(!skip){
						originalTable = tables.YV(list, "originaltablename");
					}
				}
			}catch(Exception ex){
				throw dvg.I("SharePoint Exception", Uha.a(ex), new object[0]);
			}
			// If the catalog supplied no internal name, the list is queried by the name the caller
			// passed.
			skip = !Lc.hh(M.PP("list"));
			if(!skip){
				M.oq("list", list);
				M.oq("query:table", list);
			}
			o.Clear();
			// The version path needs both the flag and a non-empty originaltablename. In that case
			// the fields come from the original list, and for the editions "sharepointonline" and
			// "online" two read-only nullable columns are appended: VersionID (integer) and
			// VersionLabel (text).
			skip = !isVersionView || Lc.hh(originalTable);
			if(!skip){
				M.oq("list", originalTable);
				((Uqc)context).sY((ce)new dWs(), M, (Jp)this);
				edition = M.PP("edition");
				isOnline = edition.Equals("sharepointonline") || edition.Equals("online");
				skip = !isOnline;
				if(!skip){
					versionId = gTc.Q();
					versionId.oq("hidden", "false");
					versionId.oq("iskey", "false");
					versionId.oq("isreadonly", "true");
					versionId.oq("name", "VersionID");
					versionId.oq("displayname", "Version ID");
					versionId.oq("description", "The version id of current item.");
					versionId.oq("type", "integer");
					versionId.oq("IsNullable", "true");
					o.Add(versionId);
					versionLabel = gTc.Q();
					versionLabel.oq("hidden", "false");
					versionLabel.oq("iskey", "false");
					versionLabel.oq("isreadonly", "true");
					versionLabel.oq("name", "VersionLabel");
					versionLabel.oq("displayname", "Version Label");
					versionLabel.oq("description", "The version label of current item.");
					versionLabel.oq("type", "text");
					versionLabel.oq("IsNullable", "true");
					o.Add(versionLabel);
				}
			}else{
				((Uqc)context).sY((ce)new dbm(), M, (Jp)this);
			}
			// The caller's name is passed rather than the internal one, so the "calendar" and
			// "pages" checks in LoadColumns compare against it.
			LoadColumns(list, baseTemplate);
		}

		public void LoadColumns(string table, string baseTemplate){
			geN<UKX> columns = new geN<UKX>();
			UTF<string, geN<UKX>> columnsByName = new UTF<string, geN<UKX>>();
			bool showHidden = Lc.MN(q.gP("showhiddencolumns"), false);
			bool showPredefined = Lc.MN(q.gP("showpredefinedcolumns"), true);
			bool useSimpleNames = Lc.MN(q.gP("usesimplenames"), false);
			bool includeLookups = Lc.MN(q.gP("IncludeLookupColumns"), true);
			bool useDisplayNames = Lc.MN(q.gP("usedisplaynames"), false);
			bool createIdColumns = Lc.MN(q.gP("createidcolumns"), true);
			bool appendInternalName = Lc.MN(q.gP("appendInternalName"), false);
			string calculatedType = q.gP("calculateddatatype");
			// An empty "calculateddatatype" becomes "Calculated". It is lower-cased so it can be
			// compared with lower-cased field types.
			bool flag = !Lc.hh(calculatedType);
			if(!flag){
				calculatedType = "Calculated";
			}
			calculatedType = calculatedType.ToLower();
			for(int index = 0; index < o.O(); index++){
				UKX source = (UKX)o.e(index);
				bool isKey = Lc.MN(source.PP("iskey"), false);
				bool hidden = Lc.MN(source.PP("hidden"), false);
				bool fromBaseType = Lc.MN(source.PP("frombasetype"), false);
				int size = Lc.MY(source.PP("columnsize"), 0);
				string name = source.PP("displayname");
				string internalName = source.PP("name");
				// The display name is kept only when usedisplaynames is on and the display name is
				// non-empty. Otherwise the internal name is used.
				flag = Lc.hh(name)? false : useDisplayNames;
				if(!flag){
					name = internalName;
				}
				// This reduces to: usedisplaynames on, name matches a reserved display name, and
				// the pair is not a reserved pair. For example, a custom field shown as "Title" is
				// skipped, while the field whose internal name is also "title" is kept.
				flag = useDisplayNames && (!useDisplayNames || IsReservedName(name) && (!IsReservedName(name) || !IsReservedColumn(name, internalName)));
				if(flag){
					continue;
				}
				// Key fields, and FileRef in a DocumentLibrary, bypass the hidden and predefined
				// filters.
				flag = isKey || baseTemplate.Equals("DocumentLibrary") && name.ToLower().Equals("fileref");
				if(!flag){
					flag = !hidden? true : showHidden;
					if(!flag){
						continue;
					}
					flag = !fromBaseType? true : showPredefined;
					if(!flag){
						continue;
					}
				}
				flag = !useSimpleNames;
				if(!flag){
					name = Lc.hl(name);
				}else{
					name = Lc.hP(name);
				}
				// The type is lower-cased for matching. The original spelling still goes into
				// "other:datasourcedatatype" and the description.
				string type = source.PP("type").ToLower();
				UKX column = c.FA();
				// User and lookup fields are dropped when IncludeLookupColumns is false.
				flag = !type.Equals("user") && !type.Equals("lookup")? true : includeLookups;
				if(!flag){
					continue;
				}
				column.oq("BaseCatalogName", q.sW());
				column.oq("BaseSchemaName", q.sY());
				column.oq("hidden", Lc.vc(hidden));
				column.oq("other:frombasetype", Lc.vc(fromBaseType));
				column.oq("other:datasourcedatatype", source.PP("type"));
				column.oq("other:displayname", name);
				// In a DocumentLibrary, FileRef is marked as the key whatever the field's own
				// iskey says.
				flag = !baseTemplate.Equals("DocumentLibrary") || !name.ToLower().Equals("fileref");
				if(!flag){
					column.oq("IsKey", "true");
				}else{
					column.oq("IsKey", Lc.vc(isKey));
				}
				// A field whose internal name is "basename" is always writable. Every other field
				// takes its "readonly" value.
				flag = !Lc.Mx("basename", internalName);
				if(!flag){
					column.oq("IsReadOnly", "false");
				}else{
					column.oq("IsReadOnly", Lc.vc(Lc.MN(source.PP("readonly"), false)));
				}
				column.oq("internalcolumnname", internalName);
				column.oq("ColumnName", name);
				column.oq("Description", name + " of type " + source.PP("type"));
				// A "calculated…" type maps to the configured calculated type unless that setting
				// is "calculated". Otherwise the chain runs: number becomes double, currency
				// becomes decimal, integer/counter becomes int, then boolean, datetime, note
				// (string of int.MaxValue size), text (string of 255), and anything else becomes
				// string. With the default setting, "calculated(number)" becomes double.
				flag = !type.StartsWith("calculated") || calculatedType.Equals("calculated");
				if(!flag){
					column.oq("DataTypeName", calculatedType);
				}else{
					flag = !type.Equals("number") && !type.Equals("calculated(number)");
					if(!flag){
						column.oq("DataTypeName", "double");
					}else{
						flag = !type.Equals("currency") && !type.Equals("calculated(currency)");
						if(!flag){
							column.oq("DataTypeName", "decimal");
						}else{
							// In a table named "calendar", integer and counter fields skip int and
							// fall through to string, with ColumnSize only when columnsize is
							// positive.
							flag = !type.Equals("integer") && !type.Equals("counter") || table.ToLower().Equals("calendar");
							if(!flag){
								column.oq("DataTypeName", "int");
							}else{
								flag = !type.Equals("boolean");
								if(!flag){
									column.oq("DataTypeName", "boolean");
								}else{
									flag = !type.Equals("datetime") && !type.Equals("calculated(datetime)");
									if(!flag){
										column.oq("DataTypeName", "datetime");
									}else{
										flag = !type.Equals("note");
										if(!flag){
											column.oq("DataTypeName", "string");
											column.oq("ColumnSize", int.MaxValue + "");
										}else{
											flag = !type.Equals("text");
											if(!flag){
												column.oq("DataTypeName", "string");
												column.oq("ColumnSize", "255");
											}else{
												column.oq("DataTypeName", "string");
												flag = size <= 0;
												if(!flag){
													column.oq("ColumnSize", Lc.vm(size));
												}
											}
										}
									}
								}
							}
						}
					}
				}
				// In a "pages" table, a column whose Lc.hl form is page_content or
				// publishingpagecontent gets ColumnSize 10000, overriding any size set above.
				flag = !table.ToLower().Equals("pages") || !Lc.hl(name).ToLower().Equals("page_content") && !Lc.hl(name).ToLower().Equals("publishingpagecontent");
				if(!flag){
					column.oq("ColumnSize", "10000");
				}
				// Only key columns are marked non-nullable.
				column.oq("IsNullable", Lc.vc(!isKey));
				columns.Add(column);
				// Columns are grouped by Lc.vq(name) so duplicates can be renamed once every field
				// has been seen.
				string key = Lc.vq(name);
				flag = columnsByName.Nk(key) == null;
				if(!flag){
					geN<UKX> group = columnsByName.Nk(key);
					group.Add(column);
				}else{
					geN<UKX> group = new geN<UKX>();
					group.Add(column);
					columnsByName.ik(key, group);
				}
				// With createidcolumns on, lookup, lookupmulti, user and taxonomyfieldtype fields
				// get a companion int column named with "_ID" appended. It shares the same
				// internal column name.
				flag = !createIdColumns || !type.Equals("lookupmulti") && !type.Equals("lookup") && !type.Equals("user") && !type.Equals("taxonomyfieldtype");
				if(!flag){
					column = c.FA();
					name += "_ID";
					column.oq("BaseCatalogName", q.sW());
					column.oq("BaseSchemaName", q.sY());
					column.oq("hidden", Lc.vc(hidden));
					column.oq("other:frombasetype", Lc.vc(fromBaseType));
					column.oq("other:datasourcedatatype", source.PP("type") + "_id");
					column.oq("other:displayname", name);
					column.oq("Filterable", source.PP("filterable"));
					column.oq("IsKey", Lc.vc(isKey));
					column.oq("IsReadOnly", Lc.vc(Lc.MN(source.PP("readonly"), false)));
					column.oq("internalcolumnname", internalName);
					column.oq("ColumnName", name);
					column.oq("Description", "The id value of " + internalName + ".");
					column.oq("DataTypeName", "int");
					column.oq("IsNullable", Lc.vc(!isKey));
					columns.Add(column);
					key = Lc.vq(name);
					flag = columnsByName.Nk(key) == null;
					if(!flag){
						geN<UKX> group = columnsByName.Nk(key);
						group.Add(column);
					}else{
						geN<UKX> group = new geN<UKX>();
						group.Add(column);
						columnsByName.ik(key, group);
					}
				}
			}
			// Within each group of two or more columns, the name is rebuilt from
			// other:displayname. When appendInternalName and usedisplaynames are both on and the
			// column is from the base type, "_" plus the internal name is appended. Otherwise the
			// second and later entries get position+1: three "Status" columns become Status,
			// Status2 and Status3.
			UJe keys = columnsByName.J();
			while(keys.Ek()){
				string key = (string)keys.EL();
				flag = columnsByName.Nk(key).DE() <= 1;
				if(!flag){
					geN<UKX> group = columnsByName.Nk(key);
					for(int position = 0; position < group.DE(); position++){
						UKX duplicate = group.oH(position);
						string uniqueName = duplicate.PP("other:displayname");
						flag = !appendInternalName || !useDisplayNames || !Lc.MN(duplicate.PP("other:frombasetype"), false);
						if(!flag){
							uniqueName += "_" + duplicate.PP("internalcolumnname");
						}else{
							flag = position <= 0;
							if(!flag){
								uniqueName += "" + (position + 1);
							}
						}
						duplicate.oq("other:displayname", uniqueName);
						duplicate.oq("ColumnName", uniqueName);
					}
				}
			}
			// Each kept column is written as its own output row, in the order it was collected.
			UJW<UKX> enumerator = columns.p();
			try{
				while(enumerator.MoveNext()){
					UKX column = enumerator.Current;
					UKX row = c.FB();
					row.PL("*");
					row.PH(false);
					row.Pk(column);
					c.FZ();
				}
			}finally{
				flag = enumerator == null;
				if(!flag){
					((System.IDisposable)enumerator).Dispose();
				}
			}
		}

		/// <summary>
		/// This array and reservedInternalNames are read as parallel arrays: entry i pairs a
		/// display name with its internal name. The static constructor fills both with "title".
		/// </summary>
		private static string[] reservedDisplayNames;
		
		
		private static string[] reservedInternalNames;

		public string qV(){
			string result = "";
			return result;
		}
		
		/// <summary>
		/// True when the name matches any reserved display name under UJJ.I.
		/// </summary>
		private bool IsReservedName(string name){
			bool found = false;
			for(int index = 0; index < reservedDisplayNames.Length; index++){
				found |= UJJ.I(name, reservedDisplayNames[index]);
			}
			return found;
		}
		
		/// <summary>
		/// True only when the name and the internal name match entries at the same index.
		/// </summary>
		private bool IsReservedColumn(string name, string internalName){
			bool found = false;
			for(int index = 0; index < reservedDisplayNames.Length; index++){
				found |= UJJ.I(name, reservedDisplayNames[index]) && UJJ.I(internalName, reservedInternalNames[index]);
			}
			return found;
		}
		
		
		static dIO() {
			string[] names = new string[1];
			names[0] = "title";
			reservedDisplayNames = names;
			names = new string[1];
			names[0] = "title";
			reservedInternalNames = names;
		}

		/// <summary>
		/// Key columns are passed to o.a with index 0. All other columns are appended in arrival
		/// order.
		/// </summary>
		public void qP(UKX column) {
			bool notKey = !Lc.MN(column.PP("iskey"), false);
			if(!notKey){
				o.a(column, 0);
			}else{
				o.Add(column);
			}
		}
	}
}
