/*
 * Sets up and runs a REST query for one table. iU fixes the date format, a limit value of 5000 in
 * c and T true, then reads the table's metadata. Large tables lose three dc options unless
 * DisableFilterLimit is set. A dIm is attached as dcl. For Attachments, the role tables, Subsites
 * and Users, the request URL is built from "other:tablehref" templates, with List, ItemId, GroupId
 * and PrincipalId read from the WHERE clause. O then runs the query.
 */
using System;

namespace obdevan
{
	internal class dIs : dNd, ce	{

		public void iU(Uqm context){
			a(context);
			y("yyyy-MM-dd'T'HH:mm:ss.fffzzz");
			c = 5000;
			T = true;
			string table = "";
			dIv.J(((dLa)this).c, context, day);
			gbe query = (gbe)context.Po("query");
			bool flag = query == null || query.p() == null;
			if(!flag){
				table = query.p().u();
				gaY tableInfo = vs.v(context, table, true);
				// With an itemcount of 5000 and DisableFilterLimit unset, the three options are
				// cleared. A count of 4949, or a missing count (read as 0), keeps them.
				flag = Lc.MY(tableInfo.RV("other:itemcount"), 0) < 4950 || Lc.MN(((dLa)this).c.gP("DisableFilterLimit"), false);
				if(!flag){
					dcu = false;
					dcx = false;
					dcw = false;
				}
				dcl = new dIm();
				((dIm)dcl).b(Lc.MN(((dLa)this).c.gP("DisableFilterLimit"), false));
				((dIm)dcl).O(vs.Q((pN)((dLa)this).c, (string)null, (string)null, table, true, false));
				((dIm)dcl).m("1500");
				flag = !Lc.Mx(table, "Attachments") && !Lc.Mx(table, "RoleAssignments") && !Lc.Mx(table, "RoleAssignmentMember") && !Lc.Mx(table, "RoleDefinitionBindings") && !Lc.Mx(table, "Subsites") && !Lc.Mx(table, "Users");
				if(!flag){
					dcy = false;
					string list = vs.pf(query.p().DA(), "list");
					string itemId = vs.pf(query.p().DA(), "itemid");
					string groupId = vs.pf(query.p().DA(), "groupid");
					string principalId = vs.pf(query.p().DA(), "PrincipalId");
					// A non-empty list name has its quotes doubled, is passed through Lc.hX, and
					// then has "+" replaced by "%20".
					list = Lc.hh(list)? list : Lc.ac(Lc.hX(Lc.ac(list, "'", "''")), "+", "%20");
					// Attachments throws unless both the list and itemid are present.
					flag = !Lc.hh(list) && !Lc.hh(itemId) || !Lc.Mx(table, "Attachments");
					if(!flag){
						throw new Om("500", "Both a List and an ItemId must be specified to return Attachments.");
					}
					// RoleAssignmentMember and RoleDefinitionBindings throw when no PrincipalId is
					// given.
					flag = !Lc.Mx(table, "RoleAssignmentMember") && !Lc.Mx(table, "RoleDefinitionBindings") || !Lc.hh(principalId);
					if(!flag){
						throw new Om("500", "PrincipalId must be specified to return " + table);
					}
					flag = !Lc.Mx(table, "Attachments") && !Lc.Mx(table, "Subsites");
					if(!flag){
						// Attachments and Subsites use the href without the daz prefix.
						// Attachments fills {List} and {ItemID}.
						M = dcn = Lc.Mx(table, "Attachments")? tableInfo.RV("other:tablehref").Replace("{List}", list).Replace("{ItemID}", itemId) : tableInfo.RV("other:tablehref");
					}else{
						flag = !Lc.Mx(table, "RoleAssignments") && !Lc.Mx(table, "RoleAssignmentMember") && !Lc.Mx(table, "RoleDefinitionBindings") && !Lc.Mx(table, "Users");
						if(!flag){
							// The href holds ";"-separated templates. Entry 0 has no list, entry 1
							// takes {List} (or {GroupId} for Users), and entry 2 takes
							// {PrincipalId}, {List} and {ItemId} for a single item. Role tables
							// with an itemid but no list throw.
							string[] hrefs = Lc.RK(tableInfo.RV("other:tablehref"), ";");
							flag = !Lc.Mx(table, "RoleAssignments");
							if(!flag){
								flag = !Lc.hh(itemId);
								if(!flag){
									M = dcn = daz + (Lc.hh(list)? hrefs[0] : Lc.ac(hrefs[1], "{List}", list));
								}else{
									flag = !Lc.hh(list);
									if(!flag){
										throw new Om("400", "ListName must be specified along with the Item id to return " + table);
									}
									M = dcn = daz + Lc.ac(Lc.ac(Lc.ac(hrefs[2], "{PrincipalId}", principalId), "{List}", list), "{ItemId}", itemId);
								}
							}else{
								flag = !Lc.Mx(table, "RoleAssignmentMember") && !Lc.Mx(table, "RoleDefinitionBindings");
								if(!flag){
									flag = !Lc.hh(itemId);
									if(!flag){
										M = dcn = daz + (Lc.hh(list)? Lc.ac(hrefs[0], "{PrincipalId}", principalId) : Lc.ac(Lc.ac(hrefs[1], "{PrincipalId}", principalId), "{List}", list));
									}else{
										flag = !Lc.hh(list);
										if(!flag){
											throw new Om("400", "ListName must be specified along with the Item id to return " + table);
										}
										M = dcn = daz + Lc.ac(Lc.ac(Lc.ac(hrefs[2], "{PrincipalId}", principalId), "{List}", list), "{ItemId}", itemId);
									}
								}else{
									M = dcn = daz + (Lc.hh(groupId)? hrefs[0] : Lc.ac(hrefs[1], "{GroupId}", groupId));
								}
							}
						}
					}
				}
			}
			day.oq("url", daz + "_api");
			day.oq("maxselectlength", "1500");
			day.oq("setIndexParentNodes", "true");
			try{
				O(context);
			}catch(Om ex){
				// A failure on Files is reported as a 400 asking for a site in the URL only when
				// daz equals Lc.MB(daz, true) plus "/" and the message contains "Unknown error".
				// Any other Om is rethrown.
				flag = !Lc.Mx("Files", table) || !Lc.Mx(daz, Lc.MB(daz, true) + "/") || !Lc.J(Lc.XD(ex), "Unknown error", true);
				if(!flag){
					throw new Om("400", "Site must be specified in the URL connection property to return Files");
				}
				throw ex;
			}
		}
	}
}
