/*
 * Builds column metadata rows for one list. Xv looks up the List input in a.g metadata to get an
 * internal name, base template and version-view flag. It then clears i and lets a Bwy or Bwc
 * request fill i through qu. D turns those field rows into output columns. It filters out hidden,
 * predefined, lookup and mis-titled fields, maps each source type to a data type, adds an _ID
 * column for lookup-like fields, renames duplicate names and writes one row per column through M.
 */
using System;
using System.Collections.Generic;

namespace drarozo {
	class BKr : BEu, yB, GGf {
		public void Xv(AyI input) {
			// Goes on only when schemaname is empty or SOAP.
			bool cond = lT.ks(input.kj("schemaname")) || lT.DW("SOAP", input.kj("schemaname"));
			if (!cond) {
				return;
			}
			R(input);
			string originalTableName = "";
			String tableID = input.kj("List");
			T.YY("List", input.kj("List"));
			string BaseTemplate = "";
			try {
				GpM metadata = a.g(null, null, tableID, true);
				// When the metadata has an entry for the id, list and query:table take its
				// internal name and the version flags are read.
				cond = !metadata.V(tableID);
				if (!cond) {
					T.YY("list", metadata.HO(tableID, "internaltablename"));
					T.YY("query:table", metadata.HO(tableID, "internaltablename"));
					BaseTemplate = lT.Du(metadata.HO(tableID, "basetemplate"), "");
					isVersionView = lT.Ds(metadata.HO(tableID, "isversionview"), false);
					if (isVersionView) {
						originalTableName = metadata.HO(tableID, "originaltablename");
					}
				}
			} catch (Exception ex) {
				// Any failure in the metadata lookup is rethrown through BOp.o as a "SharePoint
				// Exception" built from Bsu.x of the original.
				throw BOp.o("SharePoint Exception", Bsu.x(ex), new object[0]);
			}
			// If the metadata supplied no list name, the raw List value is used for both list and
			// query:table.
			cond = !lT.ks(T.jW("list"));
			if (!cond) {
				T.YY("list", tableID);
				T.YY("query:table", tableID);
			}
			i.Clear();
			// A version view with a known original list reads that list's fields through Bwy.
			// Everything else goes through Bwc.
			cond = !isVersionView || lT.ks(originalTableName);
			if (!cond) {
				T.YY("list", originalTableName);
				input.Wf(new Bwy(), T, this);
				String edition = T.jW("edition");
				// For the "sharepointonline" and "online" editions, two read-only columns are
				// added after the fill. They are appended directly, so they come after every field
				// placed by qu.
				bool isOnline = (edition.Equals("sharepointonline") || edition.Equals("online"));

				cond = !isOnline;
				if (!cond) {
					BGA columnDef = GMK.U();
					columnDef.YY("hidden", "false");
					columnDef.YY("iskey", "false");
					columnDef.YY("isreadonly", "true");
					columnDef.YY("name", "VersionID");
					columnDef.YY("displayname", "Version ID");
					columnDef.YY("description", "The version id of current item.");
					columnDef.YY("type", "integer");
					columnDef.YY("IsNullable", "true");
					i.Add(columnDef);

					BGA columnDef1 = GMK.U();
					columnDef1.YY("hidden", "false");
					columnDef1.YY("iskey", "false");
					columnDef1.YY("isreadonly", "true");
					columnDef1.YY("name", "VersionLabel");
					columnDef1.YY("displayname", "Version Label");
					columnDef1.YY("description", "The version label of current item.");
					columnDef1.YY("type", "text");
					columnDef1.YY("IsNullable", "true");
					i.Add(columnDef1);
				}
			} else {
				input.Wf(new Bwc(), T, this);
			}
			D(tableID, BaseTemplate);
		}
		public void D(string tableName, string baseTemplate) {
			Gpf<BGA> columns = new Gpf<BGA>();
			Aps<string, Gpf<BGA>> columnsByName = new Aps<string, Gpf<BGA>>();
			// Defaults: hidden columns off, predefined columns on, simple names off, lookups on,
			// display names off, _ID columns on, internal-name suffixes off.
			bool showHidden = lT.Ds(a.WX("showhiddencolumns"), false);
			bool showPredefined = lT.Ds(a.WX("showpredefinedcolumns"), true);
			bool useSimpleNames = lT.Ds(a.WX("usesimplenames"), false);
			bool includeLookups = lT.Ds(a.WX("IncludeLookupColumns"), true);
			bool useDisplayNames = lT.Ds(a.WX("usedisplaynames"), false);
			bool createIdColumns = lT.Ds(a.WX("createidcolumns"), true);
			bool appendInternalName = lT.Ds(a.WX("appendInternalName"), false);
			string calculatedType = a.WX("calculateddatatype");
			// The calculated-type setting defaults to "Calculated" and is lowercased, so
			// "calculated" means "keep per-type mapping".
			bool cond = !lT.ks(calculatedType);
			if (!cond) {
				calculatedType = "Calculated";
			}
			calculatedType = calculatedType.ToLower();
			for (int p = 0; p < i.T(); p++) {
				BGA field = (BGA)i.F(p);
				bool isKey = lT.Ds(field.jW("iskey"), false);
				bool isHidden = lT.Ds(field.jW("hidden"), false);
				bool fromBaseType = lT.Ds(field.jW("frombasetype"), false);
				int columnSize = lT.z(field.jW("columnsize"), 0);
				string columnName = field.jW("displayname");
				string internalName = field.jW("name");
				// The internal name is used unless display names are on and the field has a
				// display name.
				cond = lT.ks(columnName) ? false : useDisplayNames;
				if (!cond) {
					columnName = internalName;
				}
				// This reduces to: display names on, name matches "title" and the pair does not. A
				// field that only shows as Title without being the Title field is dropped, which
				// leaves that name to the real Title field.
				cond = useDisplayNames && (!useDisplayNames || MatchesTitle(columnName) && (!MatchesTitle(columnName) || !MatchesTitlePair(columnName, internalName)));
				if (!cond) {
					// Key fields, and FileRef in a DocumentLibrary, skip the hidden and predefined
					// filters.
					cond = isKey || baseTemplate.Equals("DocumentLibrary") && columnName.ToLower().Equals("fileref");
					if (!cond) {
						cond = !isHidden ? true : showHidden;
						if (!cond) {
							continue;
						}
						cond = !fromBaseType ? true : showPredefined;
						if (!cond) {
							continue;
						}
					}
					cond = !useSimpleNames;
					if (!cond) {
						columnName = lT.kg(columnName);
					} else {
						columnName = lT.ke(columnName);
					}
					string dataType = field.jW("type").ToLower();
					BGA column = M.uY();
					// User and lookup fields are dropped when IncludeLookupColumns is off. The
					// column from M.uY() above is then left unused.
					cond = !dataType.Equals("user") && !dataType.Equals("lookup") ? true : includeLookups;
					if (!cond) {
						continue;
					}
					column.YY("BaseCatalogName", a.WM());
					column.YY("BaseSchemaName", a.Wf());
					column.YY("hidden", lT.kk(isHidden));
					column.YY("other:frombasetype", lT.kk(fromBaseType));
					column.YY("other:datasourcedatatype", field.jW("type"));
					column.YY("other:displayname", columnName);
					// In a DocumentLibrary, FileRef is forced to be the key even if the field is
					// not marked as one.
					cond = !baseTemplate.Equals("DocumentLibrary") || !columnName.ToLower().Equals("fileref");
					if (!cond) {
						column.YY("IsKey", "true");
					} else {
						column.YY("IsKey", lT.kk(isKey));
					}
					// A field whose internal name is "basename" is always writable.
					cond = !lT.DW("basename", internalName);
					if (!cond) {
						column.YY("IsReadOnly", "false");
					} else {
						column.YY("IsReadOnly", lT.kk(lT.Ds(field.jW("readonly"), false)));
					}
					column.YY("internalcolumnname", internalName);
					column.YY("ColumnName", columnName);
					column.YY("Description", columnName + " of type " + field.jW("type"));
					// Example: calculateddatatype "String" makes every type starting with
					// "calculated" a "string" column. With the default, calculated(number),
					// calculated(currency) and calculated(datetime) map like their base types, and
					// other calculated types fall through to string.
					cond = !dataType.StartsWith("calculated") || calculatedType.Equals("calculated");
					if (!cond) {
						column.YY("DataTypeName", calculatedType);
					} else {
						cond = !dataType.Equals("number") && !dataType.Equals("calculated(number)");
						if (!cond) {
							column.YY("DataTypeName", "double");
						} else {
							cond = !dataType.Equals("currency") && !dataType.Equals("calculated(currency)");
							if (!cond) {
								column.YY("DataTypeName", "decimal");
							} else {
								// On a table named "calendar" (any case), integer and counter
								// fields are not made int and end up as string.
								cond = !dataType.Equals("integer") && !dataType.Equals("counter") || tableName.ToLower().Equals("calendar");
								if (!cond) {
									column.YY("DataTypeName", "int");
								} else {
									cond = !dataType.Equals("boolean");
									if (!cond) {
										column.YY("DataTypeName", "boolean");
									} else {
										cond = !dataType.Equals("datetime") && !dataType.Equals("calculated(datetime)");
										if (!cond) {
											column.YY("DataTypeName", "datetime");
										} else {
											// Note fields get the largest int as their size and
											// text fields get 255. Other types become string,
											// taking the field's columnsize only when it is
											// positive.
											cond = !dataType.Equals("note");
											if (!cond) {
												column.YY("DataTypeName", "string");
												column.YY("ColumnSize", int.MaxValue.ToString());
											} else {
												cond = !dataType.Equals("text");
												if (!cond) {
													column.YY("DataTypeName", "string");
													column.YY("ColumnSize", "255");
												} else {
													column.YY("DataTypeName", "string");
													cond = columnSize <= 0;
													if (!cond) {
														column.YY("ColumnSize", lT.kH(columnSize));
													}
												}
											}
										}
									}
								}
							}
						}
					}
					// On a "pages" table, Page_Content and PublishingPageContent get a size of
					// 10000, replacing any size set above.
					cond = !tableName.ToLower().Equals("pages") || !lT.kg(columnName).ToLower().Equals("page_content") && !lT.kg(columnName).ToLower().Equals("publishingpagecontent");
					if (!cond) {
						column.YY("ColumnSize", "10000");
					}
					column.YY("IsNullable", lT.kk(!isKey));
					columns.Add(column);
					// Columns are grouped by lT.tw of their name so that clashes can be renamed
					// after the loop.
					string nameKey = lT.tw(columnName);
					cond = columnsByName.T(nameKey) == null;
					if (!cond) {
						Gpf<BGA> existing = columnsByName.T(nameKey);
						existing.Add(column);
					} else {
						Gpf<BGA> newEntry = new Gpf<BGA>();
						newEntry.Add(column);
						columnsByName.x(nameKey, newEntry);
					}
					// Lookup, multi-lookup, user and taxonomy fields get an extra int column named
					// with "_ID". It has the same internal name, a source type ending in "_id",
					// and the same key and read-only flags.
					cond = !createIdColumns || !dataType.Equals("lookupmulti") && !dataType.Equals("lookup") && !dataType.Equals("user") && !dataType.Equals("taxonomyfieldtype");
					if (!cond) {
						column = M.uY();
						columnName += "_ID";
						column.YY("BaseCatalogName", a.WM());
						column.YY("BaseSchemaName", a.Wf());
						column.YY("hidden", lT.kk(isHidden));
						column.YY("other:frombasetype", lT.kk(fromBaseType));
						column.YY("other:datasourcedatatype", field.jW("type") + "_id");
						column.YY("other:displayname", columnName);
						column.YY("Filterable", field.jW("filterable"));
						column.YY("IsKey", lT.kk(isKey));
						column.YY("IsReadOnly", lT.kk(lT.Ds(field.jW("readonly"), false)));
						column.YY("internalcolumnname", internalName);
						column.YY("ColumnName", columnName);
						column.YY("Description", "The id value of " + internalName + ".");
						column.YY("DataTypeName", "int");
						column.YY("IsNullable", lT.kk(!isKey));
						columns.Add(column);
						nameKey = lT.tw(columnName);
						cond = columnsByName.T(nameKey) == null;
						if (!cond) {
							Gpf<BGA> existing = columnsByName.T(nameKey);
							existing.Add(column);
						} else {
							Gpf<BGA> newEntry = new Gpf<BGA>();
							newEntry.Add(column);
							columnsByName.x(nameKey, newEntry);
						}
					}
				}
			}
			BBf nameKeys = columnsByName.T();
			while (nameKeys.vW()) {
				string nameKey = (string)nameKeys.vH();
				// Example: three columns named Status become Status, Status2 and Status3, in the
				// order they were added. With appendInternalName and display names both on,
				// predefined columns instead get "_" plus their internal name, but they still
				// count in the numbering.
				cond = columnsByName.T(nameKey).an() <= 1;
				if (!cond) {
					Gpf<BGA> sameNamed = columnsByName.T(nameKey);
					int count = 0;
					while (count < sameNamed.an()) {
						BGA column = sameNamed.Yu(count);
						string uniqueName = column.jW("other:displayname");
						cond = !appendInternalName || !useDisplayNames || !lT.Ds(column.jW("other:frombasetype"), false);
						if (!cond) {
							uniqueName = uniqueName + "_" + column.jW("internalcolumnname");
						} else {
							cond = count <= 0;
							if (!cond) {
								uniqueName = uniqueName + (count + 1);
							}
						}
						column.YY("other:displayname", uniqueName);
						column.YY("ColumnName", uniqueName);
						count = count + 1;
					}
				}
			}
			// Each column is written as its own row after every rename, so the final names are the
			// ones stored.
			using (BBp<BGA> columnEnumerator = columns.N()) {
				while (columnEnumerator.MoveNext()) {
					BGA column = columnEnumerator.Current;
					BGA row = M.uq();
					row.jq("*");
					row.jY(false);
					row.jI(column);
					M.ub();
				}
			}
		}
		public string qf() {
			string pz = "";
			return pz;
		}
		/// <summary>
		/// Checks every entry without stopping early and is true if BBN.B matches any display name.
		/// </summary>
		private bool MatchesTitle(string name) {
			bool matched = false;
			int index = 0;
			while (index < TitleDisplayNames.Length) {
				matched = matched | BBN.B(name, TitleDisplayNames[index]);
				index = index + 1;
			}
			return matched;
		}
		
		/// <summary>
		/// Needs the display and internal names to match at the same index. TitleInternalNames must
		/// therefore be at least as long as TitleDisplayNames.
		/// </summary>
		private bool MatchesTitlePair(string name, string internalName) {
			bool matched = false;
			int index = 0;
			while (index < TitleDisplayNames.Length) {
				matched |= BBN.B(name, TitleDisplayNames[index]) && BBN.B(internalName, TitleInternalNames[index]);
				index = index + 1;
			}
			return matched;
		}
		/// <summary>
		/// Key columns are inserted at index 0 and the rest appended, so keys come first. A later
		/// key lands ahead of an earlier one.
		/// </summary>
		public void qu(BGA column) {
			bool cond = !lT.Ds(column.jW("iskey"), false);
			if (!cond) {
				i.i(column, 0);
			} else {
				i.Add(column);
			}
		}
		static BKr() {
			TitleDisplayNames = new String[] { "title" };
			TitleInternalNames = new String[] { "title"};
		}
		/// <summary>
		/// Starts false and is set only when the metadata has an entry for the requested list.
		/// </summary>
		private bool isVersionView = false;
		private static string[] TitleDisplayNames, TitleInternalNames;
	}
}
