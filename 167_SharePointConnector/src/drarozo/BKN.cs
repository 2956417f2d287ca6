/*
 * Sets up a read of one table. After base setup it fixes a date format and settings, then loads
 * the table's info through NB.m and changes flags for large lists. It builds a Bux for the query.
 * For Attachments, the role tables, Subsites and Users, it builds the request URL from the table's
 * href template and the query's list, itemid, groupid and PrincipalId values. Files reads switch
 * to JSON: Ot gives the folder href, G finishes each row and lG adds navigation aliases.
 */
using System;
using System.Data.SqlTypes;

namespace drarozo {
	class BKN: Bpx, yB
	{
		/// <summary>
		/// Name of the table from the query; it stays empty when there is no query, and Ot, G and
		/// lG compare it with "Files".
		/// </summary>
		private string tableName;
		/// <summary>
		/// Set by Ot for Files reads; G copies the last stored value into each row's List field.
		/// </summary>
		private string listName;
		/// <summary>
		/// Assigned only for Files reads; G puts it in front of each row's server-relative URL.
		/// </summary>
		private string siteUrl;
		public void Xv(AyI input) {
			base.D(input);
			this.L("yyyy-MM-dd'T'HH:mm:ss.fffzzz");
			eas = 5000;
			eaw = true;
		    tableName = "";
			BuG.D(dzj, input, dzc);
			GKr query = (GKr)input.kd("query");
			bool cond = query == null || query.o() == null;
			if (!cond) {
				tableName = query.o().e();
				AGA tableInfo = NB.m(input, tableName, true);
				// Example: an item count of 5000 is not below 4950, so this branch runs. With
				// DisableFilterLimit off, eap, C and eaq are cleared; with it on, only W is.
				cond = lT.z(tableInfo.br("other:itemcount"), 0) < 4950;
				if (!cond) {
					cond = lT.Ds(dzj.WX("DisableFilterLimit"), false);
					if (!cond) {
						eap = false;
						C = false;
						eaq = false;
					} else {
						W = false;
					}
				}
				T = new Bux();
				((Bux)T).x(lT.Ds(dzj.WX("DisableFilterLimit"), false));
				((Bux)T).o(NB.x(dzj, (string)null, (string)null, tableName, true, false));
				((Bux)T).e(dzj.td("UseDisplayNames", false) ? "1250" : "1500");
				T.y(NB.m(input, query.o().au().U(), BMy.F(dzj, dzc, query.o().au()), tableName));
				// Tables reached through fixed href templates instead of a list query come here,
				// and W is cleared for them.
				cond = !lT.DW(tableName, "Attachments") && !lT.DW(tableName, "RoleAssignments") && !lT.DW(tableName, "RoleAssignmentMember") && !lT.DW(tableName, "RoleDefinitionBindings") && !lT.DW(tableName, "Subsites") && !lT.DW(tableName, "Users");
				if (!cond) {
					W = false;
					String list = NB.h((GIv)query.o().aO(), "list");
					String itemid = NB.h((GIv)query.o().aO(), "itemid");
					String groupid = NB.h((GIv)query.o().aO(), "groupid");
					String principalid = NB.h((GIv)query.o().aO(), "PrincipalId");
					// A list value has its single quotes doubled, goes through lT.kd, and has any
					// "+" turned into "%20". Example: O'Brien becomes O''Brien before the last two
					// steps. An empty list stays as it is.
					list = lT.ks(list) ? list : lT.DT(lT.kd(lT.DT(list, "'", "''")), "+", "%20");
					cond = !lT.ks(list) && !lT.ks(itemid) || !lT.DW(tableName, "Attachments");
					if (!cond) {
						throw new Jy("500", "Both a List and an ItemId must be specified to return Attachments.");
					}
					cond = !lT.DW(tableName, "RoleAssignmentMember") && !lT.DW(tableName, "RoleDefinitionBindings") || !lT.ks(principalid);
					if (!cond) {
						throw new Jy("500", "PrincipalId must be specified to return " + tableName);
					}
					cond = !lT.DW(tableName, "Attachments") && !lT.DW(tableName, "Subsites");
					if (!cond) {
						// Attachments fill {List} and {ItemID} in the href, and Subsites use the
						// href unchanged. Unlike the role and user URLs below, neither gets dzd in
						// front.
						this.u = lT.DW(tableName, "Attachments") ? tableInfo.br("other:tablehref").Replace("{List}", list).Replace("{ItemID}", itemid) : tableInfo.br("other:tablehref");
						ean = this.u;
					} else {
						cond = !lT.DW(tableName, "RoleAssignments") && !lT.DW(tableName, "RoleAssignmentMember") && !lT.DW(tableName, "RoleDefinitionBindings") && !lT.DW(tableName, "Users");
						if (!cond) {
							// The href holds ";"-separated templates. For role tables, index 0 is
							// used with no list, 1 with a list, and 2 when an item id is given.
							// For Users, index 0 is used with no group and 1 with a group.
							String[] args = lT.ss(tableInfo.br("other:tablehref"), ";");
							cond = !lT.DW(tableName, "RoleAssignments");
							if (!cond) {
								// Without an item id, a given list selects args[1] over args[0].
								// With an item id the list is required, and args[2] gets
								// PrincipalId, List and ItemId.
								cond = !lT.ks(itemid);
								if (!cond) {
									this.u = dzd + (lT.ks(list) ? args[0] : lT.DT(args[1], "{List}", list));
									ean = this.u;
								} else {
									cond = !lT.ks(list);
									if (!cond) {
										throw new Jy("400", "ListName must be specified along with the Item id to return " + tableName);
									}
									this.u = dzd + lT.DT(lT.DT(lT.DT(args[2], "{PrincipalId}", principalid), "{List}", list), "{ItemId}", itemid);
									ean = this.u;
								}
							} else {
								cond = !lT.DW(tableName, "RoleAssignmentMember") && !lT.DW(tableName, "RoleDefinitionBindings");
								if (!cond) {
									cond = !lT.ks(itemid);
									if (!cond) {
										// Same choice as for RoleAssignments, except that
										// PrincipalId is filled into every template.
										this.u = dzd + (lT.ks(list) ? lT.DT(args[0], "{PrincipalId}", principalid) : lT.DT(lT.DT(args[1], "{PrincipalId}", principalid), "{List}", list));
										ean = this.u;
									} else {
										cond = !lT.ks(list);
										if (!cond) {
											throw new Jy("400", "ListName must be specified along with the Item id to return " + tableName);
										}
										this.u = dzd + lT.DT(lT.DT(lT.DT(args[2], "{PrincipalId}", principalid), "{List}", list), "{ItemId}", itemid);
										ean = this.u;
									}
								} else {
									this.u = dzd + (lT.ks(groupid) ? args[0] : lT.DT(args[1], "{GroupId}", groupid));
									ean = this.u;
								}
							}
						}
					}
				}
				// When reading Lists with Bux's x() true, the expand column and element map pull
				// ServerRelativeUrl from inline entries.
				cond = !lT.DW(tableName, "Lists") || !((Bux)T).x();
				if (!cond) {
					dzc.YY("expandColumn", tableInfo.br("other:expand"));
					dzc.Yb("elementmap:path", "/feed/entry/link/inline/entry/content/properties/serverrelativeurl");
					dzc.Yb("elementmap:name", "ServerRelativeUrl");
					dzc.Yb("subrepeatXPath", "/feed/entry/link/inline/entry");
				}
			}
			dzc.YY("url", dzd + "_api");
			dzc.YY("maxselectlength", "1500");
            dzc.YY("setIndexParentNodes", "true");
			// Files reads take at most 2000 rows per request, clear C, use JSON and keep the site
			// root for row URLs.
			cond = !lT.DW(tableName, "Files");
			if (!cond) {
				dzc.YY("top", "2000");
				((BMy)this).C = false;
				dzl = "JSON";
				siteUrl = lT.DK(dzd, true);
			}
			try {
				K(input);
			} catch (Jy ex) {
				// Only one case is rewritten: a Files read where dzd equals the lT.DK root plus
				// "/" and the error text holds "Unknown error". That becomes a 400 asking for a
				// site. Every other Jy is rethrown with its stack intact.
				cond = !lT.DW("Files", tableName) || !lT.DW(dzd, lT.DK(dzd, true) + "/") || !lT.h(lT.XH(ex), "Unknown error", true);
				if (!cond) {
					throw new Jy("400", "Site must be specified in the URL connection property to return Files");
				}
				throw;
			}
		}
		public override string Ot() {
			bool cond = !lT.DW(tableName, "Files");
			string pz;
			if (!cond) {
				// The List condition chooses the folder, with "Documents" passed to lT.Du as the
				// fallback. The result also becomes listName for G.
				string list = NB.h((GIv)I.o().aO(), "List");
				listName = lT.Du(list, "Documents");
				pz = lT.DT(NB.m(((BMy)this).O, "Files", true).br("other:tablehref"), "{List}", listName);
			} else {
				pz = base.Ot();
			}
			return pz;
		}
		protected internal override void G(BGA row, bool setId, Aps<string, string> columnMap, string value1, string value2, int position, bool option, int limit, Aps<string, string> valueMap, Gpf<string> columnNames) {
			bool cond = !lT.DW(tableName, "Files");
			if (!cond) {
				// A row without file_odata.id returns before base.G, so it is not passed on.
				cond = !(row.jW("file_odata.id") == null);
				if (!cond) {
					return;
				}
				row.YY("URL", siteUrl + row.jW("file_serverrelativeurl"));
				row.YY("List", listName);
				cond = !setId;
				if (!cond) {
					// When ids are wanted, the file's unique id becomes the row id.
					BBv item = (BBv)(object)row.uj();
					item.T("id", item.x("file_uniqueid"));
				}
			}
			base.G(row, setId, columnMap, value1, value2, position, option, limit, valueMap, columnNames);
		}
		public override Aps<string, string> lG(GZw[] columns, bool includeAll, bool forInsert) {
			Aps<string, string> aliases = base.lG(columns, includeAll, forInsert);
			bool cond = !lT.DW(tableName, "Files");
			Aps<string, string> pz;
			if (!cond) {
				int index = 0;
				while (index < columns.Length) {
					GZw column = columns[index];
					// Navigation columns get an alias from their nav property and internal name.
					cond = !lT.DD(column.br("other:isnavigation"), false);
					if (!cond) {
						this.AddNavigationAlias(aliases, column.F(), column.br("other:internalcolumnname"), column.br("other:navproperty"));
					}
					index++;
				}
				pz = aliases;
			} else {
				pz = aliases;
			}
			return pz;
		}
		private void AddNavigationAlias(Aps<string, string> aliases, string columnName, string internalName, string navProperty) {
			// Example: nav property "ListItemAllFields" and internal name "Author/Title" give
			// "ListItemAllFields_Author_Title". That is stored lowercased against the lowercased
			// column name. Nothing is added when either part is missing or the alias equals the
			// column name.
			bool cond = lT.ks(internalName) || lT.ks(navProperty);
			if (!cond) {
				internalName = navProperty + "_" + internalName;
				internalName = internalName.Replace(".", "_");
				internalName = internalName.Replace("/", "_");
				cond = lT.DW(internalName, columnName);
				if (!cond) {
					aliases.x(internalName.ToLower(), columnName.ToLower());
				}
			}
		}
	}
}
