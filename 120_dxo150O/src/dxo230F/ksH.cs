/*
 * Turns one table operation (read, insert, update or delete) into request descriptions for a
 * remote service and then filters the rows that come back. ki reads the settings in dgc. It works
 * out the key column and the column groups from the table schema. It then runs one pass per source
 * id when another table feeds the operation, and otherwise one pass. Each pass picks the action,
 * fills the request's path and value lists through BuildRequest and the Prepare helpers, and hands
 * them to base.x. Ue receives each result row. It records the affected-row status, adds the
 * paging, tenant and line-numbered Id values, and drops rows outside the requested window. Fields
 * such as dgi, A, N and k carry state from ki through BuildRequest into Ue. When a source table is
 * present, the status rows gathered in d are written back through y at the end of ki.
 */
using System;

namespace dxo230F {
	internal class ksH : ksA, vtr, us {

		/// <summary>
		/// Name of the key column, chosen once in ki by FindKeyColumn. It is used as a request
		/// parameter name and to read the key back from each result row.
		/// </summary>
		protected internal string g = "";

		/// <summary>
		/// Row handler passed to base.x.gJ at the end of each pass; a null value skips that call.
		/// </summary>
		protected internal us dgg;

		/// <summary>
		/// Resource id for the current pass. It may hold "line|id" until ki splits it, or a
		/// composed "projectId/childId" for project children.
		/// </summary>
		protected internal string dgi = "";

		/// <summary>
		/// Read only to extend rootPath for Accounting Post requests, so that BuildRequest and
		/// PrepareInvoiceLineAmounts build the same base path.
		/// </summary>
		protected internal string dgj = "";

		/// <summary>
		/// Action read from the "Action" setting. A Post that targets an existing id is rewritten
		/// to "Merge" within that pass.
		/// </summary>
		protected internal string dgf;

		/// <summary>
		/// Column metadata built in ki. Key lookup, column groups, request paths, response paths
		/// and type handling all read it, so it must exist before any of them run.
		/// </summary>
		private Gx tableSchema;

		/// <summary>
		/// Line number text of the current line item. It is taken from the part of dgi before "|",
		/// advanced per source row in BuildRequest, or set to the next free line for new items. Ue
		/// uses it to keep only one line on Get.
		/// </summary>
		protected internal string A = "";

		/// <summary>
		/// Running line counter used in Ue together with D. Consecutive rows sharing the same key
		/// value get 1, 2, 3 and so on.
		/// </summary>
		protected internal int t = 1;

		/// <summary>
		/// Key value of the previous row seen by Ue, compared to decide whether t restarts at 1.
		/// </summary>
		protected internal string D = "";

		/// <summary>
		/// Lower-cased names of array columns whose path is not under i. Their comma-separated
		/// values are expanded into indexed request paths, and they are read through the array
		/// response keys.
		/// </summary>
		protected internal vHL<string> m = new vHL<string>();

		/// <summary>
		/// Lower-cased names of array columns whose path lies under i. These are line-item columns
		/// that get a "#line" suffix in BuildRequest.
		/// </summary>
		protected internal vHL<string> b = new vHL<string>();

		/// <summary>
		/// Names of columns marked Required. A Post without an insert aggregate must supply each of
		/// them.
		/// </summary>
		protected internal vHL<string> Y = new vHL<string>();

		/// <summary>
		/// Root of all request and response paths: "/" for Files, Assets and Projects, "/Response"
		/// otherwise. Paths are made relative by cutting this prefix length.
		/// </summary>
		private string rootPath;

		/// <summary>
		/// Distinct key values read from the source table. Each entry drives one pass of ki.
		/// </summary>
		protected internal vHL<string> x = new vHL<string>();

		/// <summary>
		/// Status rows collected by Ue after writes. They are written to the source table by y once
		/// all passes finish.
		/// </summary>
		protected internal kCs<ktM> d = new kCs<ktM>();

		private string tenantId;

		/// <summary>
		/// Row limit for reads; -1 means no limit. Together with C it bounds k in Ue.
		/// </summary>
		protected internal int dgm = -1;

		/// <summary>
		/// Output offset taken from "OutputOffset". Rows counted while k is at or below it are not
		/// passed on.
		/// </summary>
		protected internal int C = 0;

		/// <summary>
		/// Count of rows seen by Ue. It is restored from the counter half of "rows@next" so that
		/// paging continues the count.
		/// </summary>
		protected internal int k = 0;

		/// <summary>
		/// Number of iterations of BuildRequest's value loop. It is set to 1 without a source
		/// table; otherwise LoadResourceIds raises it by one per source row.
		/// </summary>
		protected internal int dgn = 0;

		/// <summary>
		/// Affected-row count. Each pass resets it, and BuildRequest adds one per value iteration
		/// completed. Ue publishes it and may reset it on a not-found result.
		/// </summary>
		protected internal int N = 0;

		/// <summary>
		/// Set after a write is sent so that Ue records the affected-row status. It is cleared
		/// after the first row unless dgr keeps it set for every row.
		/// </summary>
		protected internal bool I = false;

		/// <summary>
		/// Repeat element path for result rows, replaced by the "SingularRepeatElement" setting in
		/// single-resource mode.
		/// </summary>
		protected internal string R;

		/// <summary>
		/// Sub-repeat element path for line items. When it is set, dgi may carry a "line|" prefix
		/// and Ue numbers the rows.
		/// </summary>
		protected internal string i;

		protected internal Bx dgk;

		/// <summary>
		/// Set when an Assets read with no id and no status sends one request per status. Ue then
		/// copies each row's values into base.x.pk().
		/// </summary>
		protected internal bool dgo = false;

		/// <summary>
		/// True for the Files, Assets and Projects kinds. It selects the "/" root and the
		/// kHZ/ksN/kHM handler and executor family.
		/// </summary>
		protected internal bool dgp = false;

		/// <summary>
		/// True when the table is a vFZ whose O() returns a source table. Pass counting, source
		/// reads and the final write-back all depend on it.
		/// </summary>
		protected internal bool dgq = false;

		/// <summary>
		/// Keyed write-back mode. Status rows carry the key column instead of "id", and every
		/// returned row records status.
		/// </summary>
		protected internal bool dgr = false;

		/// <summary>
		/// Source table returned by the vFZ table.
		/// </summary>
		protected internal vPA dgl;

		/// <summary>
		/// Name of the column flagged "other:xeroLineItemId", set by CollectSubmittedLineItemIds.
		/// Ue reads it to drop line items that were just submitted.
		/// </summary>
		protected internal string p;

		/// <summary>
		/// Single-resource mode: set when an id is present and the action is not Post. It switches
		/// to the singular repeat elements and stops Ue from writing "rows@next".
		/// </summary>
		protected internal bool q = false;

		/// <summary>
		/// Line item ids found in the outgoing request. Ue skips result rows whose column p holds
		/// one of them.
		/// </summary>
		protected internal CHH<string, string> dgs = new CHH<string, string>();


		public string UJ()
		{
			string a = "";
			return a;
		}

		///
		/// Initalize resultset
		///
		/// <param name="info">Connection info</param>
		public void ki(CGt info)
		{
			// Every read of dgc and dgd below comes after this call.
			base.D(info);
			dgf = dgc.YL("Action");
			R = AQ.HP(dgc.YL("RepeatElement"), "");
			i = AQ.HP(dgc.YL("SubRepeatElement"), "");
			dgp = dgd == ksA.PN.Files || dgd == ksA.PN.Assets || dgd == ksA.PN.Projects;
			var resource = "";
			if (dgp) {
				rootPath = "/";
			} else {
				rootPath = "/Response";
			}
			resource = dgc.YL("Resource");
			// "rows@next" holds the "counter|token" pair that Ue writes. The counter goes back
			// into k, and the token becomes "offset" for Journals resources and "page" for all
			// others.
			if (!AQ.hL(dgc.YL("rows@next"))) {
				var nextParts = AQ.Wr(dgc.YL("rows@next"), "|");
				if (AQ.Hb(resource, "Journals")) {
					k = AQ.HH(nextParts[0], 0);
					dgc.ff("offset", nextParts[1]);
				} else {
					k = AQ.HH(nextParts[0], 0);
					dgc.ff("page", nextParts[1]);
				}
			}
			// A vFZ table with a non-null source turns on source mode: ids are collected from it,
			// and statuses are written back to it later.
			var table = base.K.F();
			if (table is vFZ) {
				dgl = ((vFZ)table).O();
				dgq = (dgl != null);
				if (dgq) {
					x = new vHL<string>();
					dgk = M.sh();
					dgr = AQ.HV(ksd.P, base.K.F().y());
				}
			}
			// The schema is built before FindKeyColumn and ClassifyColumns. ClassifyColumns also
			// needs R and i, which were read above.
			var tableInfo = table.hT();
			var columns = OH.y((dx)M, tableInfo.H(), tableInfo.j(), tableInfo.P());
			tableSchema = new Gx(columns);
			g = FindKeyColumn();
			ClassifyColumns();
			dgc.ff("XeroKeyAttr", g);
			var connection = (dx)info.YJ("connection");
			// For vrx tables accepted by ksF.M, the resource id comes from the query's value under
			// the column name that ksF.n returns.
			if (table is vrx && ksF.M(connection, tableInfo.P())) {
				var query = (vLZ)info.YJ("query");
				dgi = OH.S(query.F().he(), ksF.n(connection, tableInfo.P()));
			}
			// The tenant id comes from the table's TenantId value for vrx, vrL and vFd tables. For
			// vFG tables it comes from the first column named tenantid whose value passes the
			// check.
			if ((table is vrx) || (table is vrL) || (table is vFd)) {
				tenantId = OH.S(table.he(), "TenantId");
			} else if ((table is vFG)) {
                vPO<vPu> enumerator = table.hp().F();
                try {
                    while (enumerator.MoveNext()) {
                        var column = enumerator.Current;
                        if (AQ.Hb(column.I(), "tenantid") && column.om() != null)
                        {
                            var value = column.om().hz().y("");
                            if (!AQ.hL(value))
                            {
                                tenantId = value;
                                break;
                            }
                        }
                    }
                }
                finally {
                    if (enumerator != null) {
                        enumerator.Dispose();
                    }
                }
            }
			// A tenant id rejected by ksj.G stops the operation before any request is built. An
			// accepted one is passed on as the TenantId parameter.
			if (!AQ.hL(tenantId)) {
				if (!ksj.G(tenantId)) {
					throw new yw("Xero", "Provided TenantId value '" + tenantId + "' is not valid, check the Tenants view.");
				}
				dgc.ff("TenantId", tenantId);
			}
			var isHistory = false;
			// History tables swap the resource for the "History" setting and prefix it. A setting
			// of "Invoices" makes the Resource parameter "HistoryInvoices", while the local
			// resource becomes "Invoices".
			if (dgd == ksA.PN.Accounting && AQ.Hb(resource, "History")) {
				isHistory = true;
				resource = dgc.YL("History");
				dgc.ff("Resource", "History" + resource);
			}
			// With a source table and no fixed id, LoadResourceIds counts source rows into dgn.
			// When table.c(g, null).n() is positive, it also collects the distinct key values, one
			// pass each. If none are collected, passCount is 0 and the loop body never runs.
			int passCount = 1;
			if (dgq && AQ.hL(dgi)) {
				if (table.c(g, null).n() > 0) {
					x = LoadResourceIds(table, dgk, g, tableSchema, true);
					passCount = x.ho();
				} else {
					x = LoadResourceIds(table, dgk, g, tableSchema, false);
					passCount = 1;
				}
			} else {
				dgn = 1;
			}
			// The template is captured once before any per-pass value is written, and each pass
			// rebuilds dgc from it.
			var template = base.x.pd();
			AQ.bl(dgc, template, false);
			var pass = 0;
			while (pass < passCount) {
				N = 0;
				dgc = base.x.pd();
				AQ.bl(template, dgc, false);
				if (dgq) {
					// A and dgf are reset each pass because an earlier pass may have split a line
					// number into A or turned Post into Merge.
					A = "";
					dgf = dgc.YL("Action");
					if (x.ho() > 0) {
						dgi = x.fC(pass);
					}
				}
				// Fallback order for the id: the pass's source id, then the table's "Id" value,
				// then its key column value.
				if (AQ.hL(dgi)) {
					dgi = kss.v(table, "Id");
				}
				if (AQ.hL(dgi)) {
					dgi = kss.v(table, g);
				}
				q = (!AQ.hL(dgi) && !dgf.Equals("Post"));
				// File associations use ObjectId as the id, with a leading "/" added when it
				// passes the check.
				if ((AQ.hL(dgi) && dgd == ksA.PN.Files && resource.Equals("Associations"))) {
					dgi = kss.v(table, "ObjectId");
					if (!AQ.hL(dgi)) {
						dgi = "/" + dgi;
					}
				}
				// Contact groups read through a vFG table drop the id but still use
				// single-resource mode.
				if (dgd == ksA.PN.Accounting && resource.Equals("ContactGroups") && (table is vFG)) {
					dgi = null;
					q = true;
				}
				// Project tasks and time entries use "projectId/childId" when both parts are
				// present, for example "p1/t9". With only a project id and no id yet, the project
				// id alone is used. Single-resource mode holds only for the composite form.
				if ((dgd == ksA.PN.Projects && !(table is vFG))) {
					var projectId = kss.v(table, "ProjectId");
					string childKey;
					if (resource.Equals("tasks")) {
						childKey = "TaskId";
					} else if (resource.Equals("time")) {
						childKey = "TimeEntryId";
					} else {
						childKey = null;
					}
					if ((childKey != null)) {
						string childId = kss.v(table, childKey);
						if (!AQ.hL(projectId) && !AQ.hL(childId)) {
							dgi = projectId + "/" + childId;
						} else if (!AQ.hL(projectId) && AQ.hL(dgi)) {
							dgi = projectId;
						}
						q = (dgi != null && dgi.Contains("/"));
					}
				}
				if (dgd == ksA.PN.Projects && resource.Equals("projectsusers")) {
					dgi = null;
					q = false;
				}
				// History reads cannot list everything, so an id is demanded for Get.
				if ((AQ.hL(dgi) && isHistory && dgf.Equals("Get"))) {
					throw new yw("Xero", "A " + g + " is required when using this history table");
				}
				if (q) {
					R = AQ.HP(dgc.YL("SingularRepeatElement"), R);
					i = AQ.HP(dgc.YL("SingularSubRepeatElement"), i);
				}
				// When i and dgi are both set and dgi holds "|", dgi keeps only the text after the
				// first "|", and A is derived from the part before it. For "2|abc", dgi becomes
				// "abc".
				if (!(AQ.hL(i) || AQ.hL(dgi))) {
					if (dgi.Contains("|")) {
						var pos = dgi.IndexOf("|");
						A = kkx.M(dgi, 0, pos);
						dgi = dgi.Substring(pos + 1);
					}
				} else if ((isHistory && !AQ.hL(dgi))) {
					if (dgi.Contains("/")) {
						var pos = dgi.IndexOf("/");
						dgi = kkx.n(dgi, pos + 1);
					}
				}
				if (dgf.Equals("Get")) {
					if ((dgp)) {
						dgg = new kHZ();
					} else if (isHistory) {
						dgg = new kHG();
					} else {
						dgg = new kHu();
					}
					// Where clauses are only built for Accounting and Payroll, and only when the
					// resource's "SupportsWhere" setting allows it.
					bool supportsWhere = (dgd == ksA.PN.Accounting || dgd == ksA.PN.Payroll) && AQ.HF(dgc.YL("SupportsWhere"), false);
					bool hasSpecialFilter = AQ.HF(dgc.YL("HasSpecialFilter"), false);
					// For each criteria call in this branch, yw errors pass through unchanged and
					// every other exception is wrapped in a yw carrying the kxk.v message.
					if (!AQ.hL(dgi)) {
						dgc.ff("ResourceId", dgi);
						if ((hasSpecialFilter)) {
							try {
								base.A.v((vPA)base.K.O(), tableSchema, dgc);
							} catch (yw) {
								throw;
							} catch (Exception ex) {
								throw new yw("Xero", kxk.v(ex), ex);
							}
						}
					} else if ((supportsWhere)) {
						// "updateddateutc" is cleared before the criteria are applied, and the
						// or-clause flag is recorded next to the resulting where text.
						dgc.ff("updateddateutc", "");
						string where = "";
						try {
							where = base.A.v((vPA)base.K.O(), tableSchema, dgc);
							dgc.ff("isOrClause", "" + base.A.y());
						} catch (yw) {
							throw;
						} catch (Exception ex) {
							throw new yw("Xero", kxk.v(ex), ex);
						}
						if (!AQ.hL(where)) {
							dgc.ff("where", where);
						}
					} else if ((dgd == ksA.PN.Accounting || dgd == ksA.PN.Payroll)) {
						// Without where support, "modifiedafter" and "createddateutc" are cleared
						// before the criteria are applied to dgc.
						dgc.ff("modifiedafter", "");
						dgc.ff("createddateutc", "");
						try {
							base.A.v((vPA)base.K.O(), tableSchema, dgc);
						} catch (yw) {
							throw;
						} catch (Exception ex) {
							throw new yw("Xero", kxk.v(ex), ex);
						}
					} else if ((dgd == ksA.PN.Assets && resource.Equals("Assets"))) {
						try {
							base.A.v((vPA)base.K.O(), tableSchema, dgc);
						} catch (yw) {
							throw;
						} catch (Exception ex) {
							throw new yw("Xero", kxk.v(ex), ex);
						}
					}
					if (!AQ.hL(dgc.YL("OutputOffset"))) {
						C = AQ.HH(dgc.YL("OutputOffset"), -1);
					}
					// The row limit is only taken for non-dgp kinds, and only when base.A.v()
					// holds and a positive limit is given.
					if (!dgp && base.A.v() && base.K.O().x() > 0) {
						dgm = base.K.O().x();
					}
					AddResponsePaths(dgc);
					// An Assets listing with no id and no status sends three requests: Registered,
					// Draft and Disposed. dgg is then nulled so that the shared call after the
					// branch does not send a fourth, and dgo makes Ue merge the rows.
					if (dgd == ksA.PN.Assets && resource.Equals("Assets") && AQ.hL(dgi) && AQ.hL(dgc.YL("AssetStatusValue"))) {
						dgo = true;
						dgc.ff("AssetStatusValue", "Registered");
						base.x.gJ(dgg, dgc, this);
						dgc.ff("AssetStatusValue", "Draft");
						base.x.gJ(dgg, dgc, this);
						dgc.ff("AssetStatusValue", "Disposed");
						base.x.gJ(dgg, dgc, this);
						dgg = null;
					}
				} else if (dgf.Equals("Post")) {
					// A Post with an id becomes an UPDATE sent as Merge. File associations are the
					// exception and stay an INSERT with ResourceId set.
					if (!AQ.hL(dgi)) {
						dgc.ff(g, dgi);
						if ((dgd == ksA.PN.Files && resource.Equals("Associations"))) {
							dgc.ff("ResourceId", dgi);
							dgc.ff("Operation", "INSERT");
						} else {
							dgc.ff("ResourceId", dgi);
							dgc.ff("Operation", "UPDATE");
							dgf = "Merge";
						}
					} else {
						dgc.ff("Operation", "INSERT");
					}
					us executor;
					if ((dgp)) {
						executor = new ksN();
					} else if (isHistory) {
						executor = new ksk();
					} else {
						executor = new ksC();
					}
					try {
						// PaySlip inserts on vFd tables take their values from base.K.u(); all
						// other inserts use base.K.P().
						if ((resource.Equals("PaySlip") && (table is vFd))) {
							BuildRequest(dgc, base.K.u().hp());
						} else {
							BuildRequest(dgc, base.K.P().hp());
						}
					} catch (yw) {
						throw;
					} catch (Exception ex) {
						throw new yw("Xero", kxk.v(ex), ex);
					}
					// The Accounting adjustments run after BuildRequest because they rewrite the
					// path lists it filled.
					if ((dgd == ksA.PN.Accounting)) {
						if ((resource.Equals("ContactGroups"))) {
							PrepareContactGroupInsert(dgc, base.K.P().hp());
						} else if (((resource.Equals("Invoices") && !isHistory))) {
							PrepareInvoiceLineAmounts(dgc, base.K.P().hp(), A);
						}
						CollectSubmittedLineItemIds(dgc);
					}
					// The first response's "responseXML" is copied into dgc before the response
					// paths are added and the handler runs.
					ktM[] responses = base.x.dY(executor, dgc);
					if (!AQ.hL(responses[0].YL("responseXML"))) {
						dgc.ff("responseXML", responses[0].YL("responseXML"));
					}
					AddResponsePaths(dgc);
					I = true;
					if ((dgp)) {
						dgg = new kHZ();
					} else if (isHistory) {
						dgg = new kHG();
					} else {
						dgg = new kHu();
					}
				} else {
					if (dgf.Equals("Merge")) {
						dgc.ff("Operation", "UPDATE");
						if (!AQ.hL(dgi)) {
							dgc.ff(g, dgi);
							dgc.ff("ResourceId", dgi);
						}
						us executor;
						if ((dgp)) {
							executor = new ksN();
						} else {
							executor = new ksC();
						}
						try {
							BuildRequest(dgc, base.K.FF().hp());
						} catch (yw) {
							throw;
						} catch (Exception ex) {
							throw new yw("Xero", kxk.v(ex), ex);
						}
						if ((dgd == ksA.PN.Accounting)) {
							if ((resource.Equals("Accounts"))) {
								PrepareAccountStatusUpdate(dgc, base.K.FF().hp());
							} else if ((resource.Equals("ContactGroups"))) {
								PrepareContactGroupUpdate(dgc, base.K.FF().hp());
								// Returning here ends ki entirely, so any later passes, the
								// handler call and the source write-back are skipped for this
								// operation.
								if (!A.Equals("1")) {
									return;
								}
							} else if ((resource.Equals("Invoices"))) {
								PrepareInvoiceLineAmounts(dgc, base.K.FF().hp(), A);
							}
						}
						if ((dgd == ksA.PN.Projects)) {
							if ((resource.Equals("projects"))) {
								PrepareProjectStatusUpdate(dgc, base.K.FF().hp());
							}
						}
						ktM[] responses = base.x.dY(executor, dgc);
						if (!AQ.hL(responses[0].YL("responseXML"))) {
							dgc.ff("responseXML", responses[0].YL("responseXML"));
						}
						I = true;
						AddResponsePaths(dgc);
						if ((dgp)) {
							dgg = new kHZ();
						} else {
							dgg = new kHu();
						}
					} else {
						if (dgf.Equals("Delete")) {
							dgc.ff("Operation", "DELETE");
							if (!AQ.hL(dgi)) {
								dgc.ff(g, dgi);
								dgc.ff("ResourceId", dgi);
							}
							try {
								BuildRequest(dgc, base.K.u().hp());
							} catch (Exception ex) {
								throw new yw("Xero", kxk.v(ex));
							}
							// Removing a contact from a group needs the contact id of the group
							// line, which PrepareContactGroupDelete looks up. Any failure is
							// reported with the group id.
							if ((dgd == ksA.PN.Accounting && resource.Equals("ContactGroups"))) {
								try {
									PrepareContactGroupDelete(dgc, dgi, A);
								} catch (Exception ex) {
									throw new yw("Xero", "Could not get contact ID for ContactGroup ID: " + AQ.pR(ex));
								}
							}
							I = true;
							if ((dgp)) {
								dgg = new kHM();
							} else {
								dgg = new kHw();
							}
						} else {
							// Any action other than Get, Post, Merge or Delete ends the operation
							// here.
							throw new eO("Only Get, Post, Merge, and Delete are valid actions.");
						}
					}
				}
				if ((dgg != null)) {
					base.x.gJ(dgg, dgc, this);
				}
				pass++;
			}
			// Keyed mode writes the key column g back to the source. Otherwise y falls back to an
			// "id" column.
			if ((dgq)) {
				if (dgr) {
					vZj[] keyColumns = new vZj[1];
					keyColumns[0] = new vZj(g, 16, 32);
					y(keyColumns, dgk, d);
				} else {
					y(null, dgk, d);
				}
			}
		}

		/// <summary>
		/// Finds the first column flagged "other:xeroLineItemId", keeps its name in p and reads its
		/// xpath. Each request path containing "[" has the text from the first "[" through the
		/// first "]" cut out. When the result ends with that xpath, the paired value is stored in
		/// dgs. For example, ".../LineItem[0]/LineItemID" is compared as ".../LineItem/LineItemID".
		/// </summary>
		private void CollectSubmittedLineItemIds(ktM request)
		{
			var lineItemPath = "";
			for (int col = 0; col < tableSchema.P(); col++) {
				var flag = tableSchema.Xi(col, "other:xeroLineItemId");
				if (!AQ.HF(flag, false)) {
					continue;
				}
				lineItemPath = tableSchema.Xi(col, "other:xpath");
				p = tableSchema.H(col);
				break;				
			}
			// Without a flagged column no ids are collected, and Ue's filter stays off.
			if (AQ.hL(lineItemPath)) {
				return;
			}
			for (int pos = 0; pos < request.YN("xmlRequestPath"); pos++) {
				var path = request.fd("xmlRequestPath", pos);
				var open = path.IndexOf('[');
				if ((open == -1)) {
					continue;
				}
				var close = path.IndexOf(']');
				var plainPath = kkx.M(path, 0, open) + kkx.n(path, close + 1);
				var value = request.fd("xmlRequestPathValue", pos);
				if (plainPath.EndsWith(lineItemPath)) {
					dgs.K(value, value);
				}
			}
		}

		/// <summary>
		/// Sorts the written column names into group id, contact columns and other fields, ignoring
		/// tenantid. Contact inserts need a group id and no other fields. The request is then
		/// rebuilt as a "/Contacts" aggregate holding one &lt;Contact&gt;&lt;ContactID&gt; element
		/// per ContactID path value, followed by any existing aggregate text. It is aimed at
		/// "ContactGroup#Contacts" with the group id as ResourceId.
		/// </summary>
		private void PrepareContactGroupInsert(ktM request, vPL<vPu> values)
		{
            bool hasGroupId = false;
            bool hasContacts = false;
            bool hasOtherFields = false;
            vPO<vPu> enumerator = values.F();
            try {
                while (enumerator.MoveNext()) {
                    vPu column = enumerator.Current;
                    var name = column.I().ToLower();
                    if (name.Equals("tenantid")) {
                        continue;
                    } else if (name.Equals("contactgroupid")) {
                        hasGroupId = true;
                    } else if (name.StartsWith("contact_contactid")) {
                        hasContacts = true;
                    } else if (name.StartsWith("contactaggregate")) {
                        hasContacts = true;
                    } else {
                        hasOtherFields = true;
                    }
                }
            }
            finally {
                if (enumerator != null) {
                    enumerator.Dispose();
                }
            }
			if ((hasContacts && !hasGroupId)) {
				throw new yw("Xero", "ContactGroupID must be provided when inserting contacts into a group");
			}
			if ((hasContacts && hasOtherFields)) {
				throw new yw("Xero", "Xero does does not allow contacts to be inserted with other fields. Please insert just the fields starting with [Contact_].");
			}
			if ((hasContacts)) {
				var groupId = "";
				var contactIds = new vHL<string>();
				for (int pos = 0; pos < request.YN("xmlRequestPath"); pos++) {
					var path = request.fd("xmlRequestPath", pos);
					var value = request.fd("xmlRequestPathValue", pos);
					if (path.EndsWith("ContactGroupID")) {
						groupId = value;
					} else if (path.EndsWith("ContactID")) {
						contactIds.Add(value);
					}
				}
				// The group id is read again from the request paths, because the column check
				// above only shows that a ContactGroupID column was written.
				if ((AQ.hL(groupId))) {
					throw new yw("Xero", "ContactGroupID cannot be NULL or empty when inserting contacts.");
				} else {
					request.Yz("xmlRequestPath");
					request.Yz("xmlRequestPathValue");
					var builder = new kke();
					for (int pos = 0; pos < contactIds.ho(); pos++) {
						builder.TV("<Contact><ContactID>");
						builder.TV(AQ.Mw(contactIds.fC(pos)));
						builder.TV("</ContactID></Contact>");
					}
					var aggregate = request.YL("xmlRequestAggregateValue");
					if (!AQ.hL(aggregate)) {
						builder.TV(aggregate);
					}
					request.ff("xmlRequestAggregateValue", builder.ToString());
					request.ff("xmlRequestAggregatePath", "/Contacts");
					request.ff("Operation", "INSERT");
					request.ff("Resource", "ContactGroup#Contacts");
					request.ff("ResourceId", groupId);
				}
			}
		}

		/// <summary>
		/// Contact columns cannot be changed in place. From the request, only the last
		/// ContactGroupID, Name and Status values are kept, and the path lists are rewritten with
		/// those at fixed paths. pos advances only when an entry is written, so the positions stay
		/// contiguous. For example, with Name and Status only, Name lands at 0 and Status at 1.
		/// </summary>
		private void PrepareContactGroupUpdate(ktM request, vPL<vPu> values)
		{
            vPO<vPu> enumerator = values.F();
            try {
                while (enumerator.MoveNext()) {
                    var column = enumerator.Current;
                    if (column.I().ToLower().StartsWith("contact_contactid")) {
                        throw new yw("Xero", "Contacts already within a group cannot be updated, please delete them and re-insert them");
                    }
                }
            }
            finally {
                if (enumerator != null) {
                    enumerator.Dispose();
                }
            }
            var groupId = null as string;
			var name = null as string;
			var status = null as string;
			var pos = 0;
			while (pos < request.YN("xmlRequestPath")) {
				var path = request.fd("xmlRequestPath", pos);
				var value = request.fd("xmlRequestPathValue", pos);
				if (path.EndsWith("ContactGroupID")) {
					groupId = value;
				} else if (path.EndsWith("Name")) {
					name = value;
				} else if (path.EndsWith("Status")) {
					status = value;
				}
				pos++;
			}
			request.Yz("xmlRequestPath");
			request.Yz("xmlRequestPathValue");
			pos = 0;
			if (!AQ.hL(groupId)) {
				request.gi("xmlRequestPath", "/ContactGroups/ContactGroup/ContactGroupID", pos);
				request.gi("xmlRequestPathValue", groupId, pos++);
			}
			if (!AQ.hL(name)) {
				request.gi("xmlRequestPath", "/ContactGroups/ContactGroup/Name", pos);
				request.gi("xmlRequestPathValue", name, pos++);
			}
			if (!AQ.hL(status)) {
				request.gi("xmlRequestPath", "/ContactGroups/ContactGroup/Status", pos);
				request.gi("xmlRequestPathValue", status, pos++);
			}
			// The ResourceId is reset to dgi, which ki has already stripped of any "line|" prefix.
			request.ff("ResourceId", dgi);
		}

		/// <summary>
		/// Queries the group line whose Id is "line|resourceId", for example '2|g1', and reads its
		/// Contact_ContactId. The request is redirected to remove that one contact from the group.
		/// Both parts are quote-escaped before being placed in the SQL text. The reader is closed
		/// in every case.
		/// </summary>
		private void PrepareContactGroupDelete(ktM request, string resourceId, string lineNumber)
		{
			var template = "SELECT Contact_ContactId FROM ContactGroups WHERE Id = '{0}|{1}'";
			var sql = AQ.WN(template, EscapeSqlLiteral(lineNumber), EscapeSqlLiteral(resourceId));
			var query = M.gL().Qp(M, 1, sql);
			var reader = query.kf(base.H);
			try {
				if (!reader.gf()) {
					throw new yw("Xero", "ContactGroup ID '" + lineNumber + "|" + resourceId + "' does not exist");
				}
				var contactId = (string)reader.gg(0);
				if (AQ.hL(contactId)) {
					throw new yw("Xero", "ContactGroup ID '" + lineNumber + "|" + resourceId + "' does not refer to a contact");
				}
				request.ff("Resource", "ContactGroups#Contacts");
				request.ff("ResourceId", resourceId);
				request.ff("DeleteContactId", contactId);
			} finally {
				reader.gC();
			}
		}

		/// <summary>
		/// Doubles each single quote so that the value stays inside a quoted SQL literal; "O'Neil"
		/// becomes "O''Neil". Null is returned as null.
		/// </summary>
		private static string EscapeSqlLiteral(string value)
		{
			return value == null ? null : value.Replace("'", "''");
		}

		/// <summary>
		/// If Status is not among the written columns, every request path ending in "/Status" is
		/// blanked so that it is not sent. If Status is written, it must be the only column, and
		/// every path except "/AccountID" and "/Status" is blanked. Paths are blanked in place
		/// rather than removed, so each still lines up with its value at the same position.
		/// </summary>
		private void PrepareAccountStatusUpdate(ktM request, vPL<vPu> values)
		{
            bool hasStatus = false;
            vPO<vPu> enumerator = values.F();            
            try {
                while (enumerator.MoveNext()) {
                    vPu column = enumerator.Current;
                    if (AQ.Hb(column.I(), "Status")) {
                        hasStatus = true;
                    }
                }
            }
            finally {
                if (enumerator != null) {
                    enumerator.Dispose();
                }
            }
            if (!hasStatus) {
                for (int pos = 0; pos < request.YN("xmlRequestPath"); pos++) {
                    var path = request.fd("xmlRequestPath", pos);
                    if (path.EndsWith("/Status")) {
                        request.gi("xmlRequestPath", "", pos);
                    }
                }
            } else {
                if (values.n() > 1) {
                    throw new yw("Xero", "Xero does not allow Accounts.Status to be set with other fields. Please update only the Status field.");
                }
                for (int pos = 0; pos < request.YN("xmlRequestPath"); pos++) {
                    var path = request.fd("xmlRequestPath", pos);
                    if (!(path.EndsWith("/AccountID") || path.EndsWith("/Status"))) {
                        request.gi("xmlRequestPath", "", pos);
                    }
                }
            }
        }

		/// <summary>
		/// Same rule as for accounts, with the lower-case "/status" and "/projectId" path endings
		/// used by project requests. If status is not written, its paths are blanked; if it is, it
		/// must be the only column, and only the id and status paths stay.
		/// </summary>
		private void PrepareProjectStatusUpdate(ktM request, vPL<vPu> values)
		{
            bool hasStatus = false;
            vPO<vPu> enumerator = values.F();
            try {
                while (enumerator.MoveNext()) {
                    vPu column = enumerator.Current;
                    if (AQ.Hb(column.I(), "Status")) {
                        hasStatus = true;
                    }
                }
            }
            finally {
                if (enumerator != null) {
                    enumerator.Dispose();
                }
            }
            if (!hasStatus) {
                for (int pos = 0; pos < request.YN("xmlRequestPath"); pos++) {
                    var path = request.fd("xmlRequestPath", pos);
                    if (path.EndsWith("/status")) {
                        request.gi("xmlRequestPath", "", pos);
                    }
                }
            } else {
                if (values.n() > 1) {
                    throw new yw("Xero", "Xero does not allow Projects.Status to be set with other fields. Please update only the Status field.");
                }
                for (int pos = 0; pos < request.YN("xmlRequestPath"); pos++) {
                    var path = request.fd("xmlRequestPath", pos);
                    if (!(path.EndsWith("/projectId") || path.EndsWith("/status"))) {
                        request.gi("xmlRequestPath", "", pos);
                    }
                }
            }
        }

		/// <summary>
		/// At most one of LineAmount, DiscountRate and DiscountAmount may be given a non-null
		/// value. The line-item paths in the request are then indexed by their "[n]" number. On the
		/// line whose 1-based number equals lineNumberText, the other two amount paths are blanked.
		/// For example, A="2" with LineAmount set keeps LineItem[1]/LineAmount and blanks that
		/// line's two discount paths. On the other lines, a DiscountAmount blanks LineAmount and
		/// DiscountRate, and a DiscountRate alone blanks LineAmount.
		/// </summary>
		private void PrepareInvoiceLineAmounts(ktM request, vPL<vPu> values, string lineNumberText)
		{
			// A non-numeric line number yields -1, so no line takes the targeted branch.
			var lineNumber = AQ.HH(lineNumberText, -1);
			var setCount = 0;
			var hasDiscountRate = false;
			var hasDiscountAmount = false;
			var hasLineAmount = false;
			vPO<vPu> enumerator = values.F();
			try {
                while (enumerator.MoveNext()) {
                    vPu column = enumerator.Current;
                    var kind = column.om().hz().K();
                    if ((kind == vOv.Null)) {
                        continue;
                    } else if (AQ.Hb(column.I(), "LineItem_DiscountRate")) {
                        hasDiscountRate = true;
                        setCount++;
                    } else if (AQ.Hb(column.I(), "LineItem_DiscountAmount")) {
                        hasDiscountAmount = true;
                        setCount++;
                    } else if (AQ.Hb(column.I(), "LineItem_LineAmount")) {
                        hasLineAmount = true;
                        setCount++;
                    }
                }
			}
			finally {
				if (enumerator != null) {
					enumerator.Dispose();
				}
			}
			if (setCount > 1) {
				throw new yw("Xero", "Can only set one of LineItem_DiscountAmount, LineItem_DiscountRate or LineItem_LineAmount");
			}
			var lineCount = 0;
			var pathIndexes = new CHH<string, int>();
			// This base path matches the one BuildRequest used, so the line-item path prefix here
			// matches the paths it wrote.
			var basePath = (dgd == ksA.PN.Accounting && dgf.Equals("Post")) ? rootPath + "/" + dgj : rootPath;
			var lineItemsPath = kkx.n(i, basePath.Length);
			for (int pos = 0; pos < request.YN("xmlRequestPath"); pos++) {
				var path = request.fd("xmlRequestPath", pos);
				if (!path.StartsWith(lineItemsPath)) {
					continue;
				}
				var open = path.IndexOf('[');
				var close = path.IndexOf(']');
				var itemIndex = AQ.HH(kkx.M(path, open + 1, close), -1);
				// lineCount ends as the highest index plus one. Paths with [0] and [2] give three
				// lines, and lines with no amount paths simply find no positions.
				if ((itemIndex + 1 > lineCount)) {
					lineCount = itemIndex + 1;
				}
				pathIndexes.K(path, pos);
			}
			for (int line = 0; line < lineCount; line++) {
				var lineAmountPath = lineItemsPath + "[" + line + "]/LineAmount";
				var discountRatePath = lineItemsPath + "[" + line + "]/DiscountRate";
				var discountAmountPath = lineItemsPath + "[" + line + "]/DiscountAmount";
				var lineAmountPos = pathIndexes.ContainsKey(lineAmountPath) ? pathIndexes.H(lineAmountPath) : -1;
				var discountRatePos = pathIndexes.ContainsKey(discountRatePath) ? pathIndexes.H(discountRatePath) : -1;
				var discountAmountPos = pathIndexes.ContainsKey(discountAmountPath) ? pathIndexes.H(discountAmountPath) : -1;
				if ((line + 1 == lineNumber)) {
					if ((hasLineAmount)) {
						if ((discountAmountPos > -1)) {
							request.gi("xmlRequestPath", "", discountAmountPos);
						}
						if ((discountRatePos > -1)) {
							request.gi("xmlRequestPath", "", discountRatePos);
						}
					} else if ((hasDiscountAmount)) {
						if ((lineAmountPos > -1)) {
							request.gi("xmlRequestPath", "", lineAmountPos);
						}
						if ((discountRatePos > -1)) {
							request.gi("xmlRequestPath", "", discountRatePos);
						}
					} else if ((hasDiscountRate)) {
						if ((lineAmountPos > -1)) {
							request.gi("xmlRequestPath", "", lineAmountPos);
						}
						if ((discountAmountPos > -1)) {
							request.gi("xmlRequestPath", "", discountAmountPos);
						}
					}
				} else if ((discountAmountPos > -1)) {
					if ((lineAmountPos > -1)) {
						request.gi("xmlRequestPath", "", lineAmountPos);
					}
					if ((discountRatePos > -1)) {
						request.gi("xmlRequestPath", "", discountRatePos);
					}
				} else if ((discountRatePos > -1 && lineAmountPos > -1)) {
					request.gi("xmlRequestPath", "", lineAmountPos);
				}
			}
		}

		///
		/// Return resultset
		///
		/// <param name="row">Resultset data</param>
		public void Ue(ktM row)
		{
			ktQ resultRow = (ktQ)row;
			resultRow.D().pC();
			// After a write, the current row is saved and the key value is read. A
			// "CaughtNotFound" result counts as 0 affected rows. "@affectedrows" is then set on
			// the cleared output row.
			if (I) {
				var saved = base.x.pd();
				saved.Tm(row.pJ());
				AQ.bl(row, saved, true);
				var keyValue = base.x.pk().YL(g);
				if (AQ.Hb(saved.YL("CaughtNotFound"), "true")) {
					N = 0;
				}
				base.x.pk().Yz("*");
				base.x.@do("@affectedrows", AQ.hG(N));
				if ((dgq)) {					
					var status = base.x.pd();
					if (!dgr) {
						status.ff("id", keyValue);
					} else {
						status.ff(g, keyValue);
						N = 1;
					}
					status.ff("AffectedRows", AQ.hG(N));
					status.ff("Success", "true");
					d.Add(status);
				}
				base.x.pf();
				if (!dgr) {
					I = false;
				}
				// The saved values are copied onto the next output row so that the result row
				// continues from there.
				row = base.x.pk();
				row.Tm(saved.pJ());
				AQ.bl(saved, row, true);
			}
			// For the three-request Assets read, every column of the row is copied by name onto
			// base.x.pk().
			if ((dgo)) {
				base.x.pk().Tm(false);
				var columnNames = row.pV();
				foreach (string name in columnNames) {
					base.x.@do(name, row.YL(name));
				}
				row = base.x.pk();
			}
			// Rows pass only when there is no key column or the row has a key value. Without a
			// limit, every row is counted. With dgm=10 and C=5, k climbs from 1 to 15, and only k
			// of 6 through 15 reach base.x.pf, which is ten rows.
			if ((AQ.hL(g)) || (!AQ.hL(row.YL(g)))) {
				if (dgm < 0 || k < (dgm + C)) {
					k++;
					var nextPage = row.YL("nextPage");
					// "rows@next" is written only when a next page exists, the window is not yet
					// used up and a collection is being read. Its "counter|token" form is read
					// back by ki.
					if ((!AQ.hL(nextPage)) && (k < (dgm + C) || dgm < 0) && (!q)) {
						row.ff("rows@next", "" + k + "|" + nextPage);
					}
					if (!AQ.hL(tenantId)) {
						row.ff("TenantId", tenantId);
					}
					// Rows that share a key in sequence are numbered; three lines of "INV1" get
					// the Ids "1|INV1", "2|INV1" and "3|INV1". A key that comes back after a
					// different key restarts at 1.
					if (!AQ.hL(i)) {
						var keyText = AQ.HP(row.YL(g), "");
						if (keyText.Equals(D)) {
							t++;
						} else {
							t = 1;
							D = keyText;
						}
						row.ff("Id", "" + t + "|" + D);
					}
					// A line item that was just submitted is not passed on, although k has already
					// counted it.
					if (!AQ.hL(p)) {
						var lineKey = row.YL(p);
                        if (dgs.ContainsKey(lineKey)) {
                            return;
                        }
					}
					// On a Get for one line, only the row whose line counter equals A is passed
					// on.
					if (kkx.l(dgf, "Get") && !AQ.hL(A) && AQ.HH(A, 1) != t) {
						return;
					}
					if (k > C) {
						base.x.pf();
					}
				}
			}
		}

		/// <summary>
		/// Adds a response path and attribute name for each schema column. A relative "other:xPath"
		/// is prefixed with R, and columns in m use the array response keys. A column without an
		/// xpath reads from R plus its name, except "Id", which gets no path. Each entry is
		/// preceded by the column's value format.
		/// </summary>
		private void AddResponsePaths(ktM request)
		{
			for (int col = 0; col < tableSchema.P(); col++) {
				string name = AQ.HP(tableSchema.H(col), "");
				string path = AQ.HP(tableSchema.Xi(col, "other:xPath"), "");
				string format = AQ.HP(tableSchema.Xi(col, "other:valueformat"), "");
				if (!AQ.hL(path)) {
					request.ff("valueFormat#", format);
					if (!path.StartsWith("/")) {
						path = R + "/" + path;
					}
					if (!m.Contains(name.ToLower())) {
						request.ff("xmlResponsePath#", path);
						request.ff("xmlResponseAttrName#", name);
					} else {
						request.ff("xmlArrayResponsePath#", path);
						request.ff("xmlArrayResponseAttrName#", name);
					}
				} else if (!AQ.Hb(name, "Id")) {
					request.ff("valueFormat#", format);
					request.ff("xmlResponsePath#", R + "/" + name);
					request.ff("xmlResponseAttrName#", name);
				}
			}
		}

		/// <summary>
		/// The key column is the first one flagged "other:xeroId". Failing that, it is the first
		/// column for which vU holds. If neither is found the result is "", and the key-dependent
		/// steps in ki and Ue then change behaviour.
		/// </summary>
		private string FindKeyColumn()
		{
			var col = 0;
			while (col < tableSchema.P()) {
				if ((AQ.HF(tableSchema.Xi(col, "other:xeroId"), false))) {
					var name = tableSchema.H(col);
					return name;
				}
				col++;
			}
			col = 0;
			while (col < tableSchema.P()) {
				if ((tableSchema.vU(col))) {
					var name = tableSchema.H(col);
					return name;
				}
				col++;
			}
			return "";
		}

		/// <summary>
		/// Fills the request's "xmlRequestPath#" and "xmlRequestPathValue#" entries from the
		/// written values. When an id is present, the existing row or rows are read first, so their
		/// non-empty values prefill the lists and set the line number. The supplied values then
		/// overwrite them, once per source row in source mode. Required columns are checked, insert
		/// aggregates and line items are assembled, and finally each name is turned into a path by
		/// GetColumnPath and the column's metadata.
		/// </summary>
		private void BuildRequest(ktM request, vPL<vPu> values)
		{
			var basePath = rootPath;
			var keyColumn = "";
			var subPath = "";
			// New line items are Posts without a line number, or Merges where base.K.M() equals
			// vOx.DELETE.
			bool isNewLineItem = (AQ.hL(A) && (kkx.l(dgf, "Post") || (kkx.l(dgf, "Merge") && base.K.M() == vOx.DELETE)));
			if (dgd == ksA.PN.Accounting && dgf.Equals("Post")) {
				basePath = basePath + "/" + dgj;
			}
			// keyColumn ends as the last column flagged "other:xeroId", because this loop does not
			// stop at the first one.
			var columnIndexes = new CHH<string, int>();
			for (int col = 0; col < tableSchema.P(); col++) {
				columnIndexes.K(tableSchema.H(col).ToLower(), col);
				if ((AQ.HF(tableSchema.Xi(col, "other:xeroId"), false))) {
					keyColumn = tableSchema.H(col);
				}
			}
			var names = new vHL<string>();
			var fieldValues = new vHL<string>();
			var aggregateValue = null as string;
			var aggregatePath = null as string;
			var lineNumber = "1";
			var rowCount = 0;
			var currentId = null as string;
			var currentLine = null as string;
			var lineOffset = 0;
			if ((!AQ.hL(dgi))) {
				subPath = AQ.hL(i) ? "" : kkx.n(i, basePath.Length);
				var resourceName = request.YL("resource");
				// PaySlip rows are read from the current table, and on vFd tables the row being
				// written is excluded from the query.
				var isPaySlip = AQ.Hb(resourceName, "PaySlip");
				if ((isPaySlip)) {
					resourceName = base.K.F().y();
				}
				var en = "SELECT * FROM {0} WHERE {1}='{2}'";
				var sql = AQ.WN(en, resourceName, keyColumn, EscapeSqlLiteral(dgi));
				if (!AQ.hL(tenantId))
				{
					sql = sql + " AND TenantId='" + EscapeSqlLiteral(tenantId) + "'";
				}
				if ((isPaySlip && base.K.F() is vFd))
				{
					currentId = kss.v(base.K.F(), "Id");
					currentLine = kkx.M(currentId, 0, currentId.IndexOf("|"));
					sql = sql + " AND Id!='" + EscapeSqlLiteral(currentId) + "'";
				}
				var query = M.gL().Qp(M, 1, sql);
				var reader = query.kf(base.H);
				try {
					var readerColumns = reader.gh();
					while (reader.gf()) {
						rowCount++;
						for (int col = 0; col < reader.go(); col++) {
							if (AQ.Hb(readerColumns[col].j(), "Id")) {
								var rowId = reader.gg(col).ToString();
								if (rowId.Contains("|")) {
									var separator = rowId.IndexOf("|");
									lineNumber = kkx.M(rowId, 0, separator);
									if ((currentLine != null))
									{
										int number = AQ.hI(lineNumber);
										if ((number > AQ.hI(currentLine)))
										{
											lineNumber = AQ.hG(number - 1);
										}
									}
								}
								break;
							}
						}
						for (int col = 0; col < reader.go(); col++) {
							var name = readerColumns[col].j();
							var cell = reader.gg(col);
							// For Quotes, an existing status is skipped when the supplied Status
							// differs from it.
							if (AQ.Hb(base.K.F().y(), "Quotes") && AQ.Hb(name, "status")) {
								var status = OH.M(values, "Status");
								if (!AQ.hL(status) && !AQ.Hb(status, (string)cell)) {
									continue;
								}
							}
							// Only non-empty values of known columns are prefilled, and line-item
							// columns under subPath get a "#line" suffix. Type code 3 values are
							// lower-cased, and codes 5 and 6 are reformatted as
							// yyyy-MM-ddTHH:mm:ss.
							var hasValue = cell != null && !AQ.hL(cell + "");
							if ((hasValue && columnIndexes.ContainsKey(name.ToLower()))) {
								var index = columnIndexes.H(name.ToLower());
								var path = GetColumnPath(index, basePath);
								if ((b.Contains(name.ToLower()) && path.StartsWith(subPath))) {
									names.Add(name.ToLower() + "#" + lineNumber);
								} else {
									names.Add(name.ToLower());
								}
								var dataType = tableSchema.vj(name);
								if ((dataType == 3)) {
									fieldValues.Add(reader.gg(col).ToString().ToLower());
								} else if (dataType == 5 || dataType == 6) {
									yQ date = yQ.t(reader.gg(col).ToString(), false, true);
									fieldValues.Add(date.Qo("yyyy-MM-dd'T'HH:mm:ss"));
								} else {
									fieldValues.Add("" + reader.gg(col));
								}
							}
						}
					}
				} finally {
					reader.gC();
				}
				if ((isNewLineItem)) {
					if (rowCount <= 0) {
						lineNumber = "0";
					}
					A = AQ.hG(AQ.HH(lineNumber, 1) + 1);
					lineOffset = AQ.HH(lineNumber, 0);
				}
			}
			Bv sourceRows = null;
			Bt sourceMap = null;
			if ((dgq)) {
				sourceRows = dgk.K(dgl.hT());
				sourceMap = new Bt(sourceRows, dgl.hp(), base.K.F().hp(), null, tableSchema, null, true);
			}
			// In source mode each iteration consumes one source row. With no id, A advances by one
			// per row and the loop stops when the rows run out. With an id, it moves to the next
			// row whose key equals dgi, and A advances from the second iteration on.
			for (int pass = 0; pass < dgn; pass++) {
				if ((dgq)) {
					if ((AQ.hL(dgi))) {
						A = AQ.hG(int.Parse(AQ.HP(A, "0")) + 1);
						if (!sourceRows.kb()) {
							break;
						}
					} else {
						if (pass > 0) {
							A = AQ.hG(int.Parse(AQ.HP(A, "0")) + 1);
						}
						if (!AdvanceToResource(sourceRows, sourceMap, dgi, g)) {
							break;
						}
					}
				}
				for (int col = 0; col < values.n(); col++) {
					var value = values.x(col);
					var name = value.I();
					var key = name;
					if ((AQ.Hb(name, "tenantid"))) {
						continue;
					}
					if ((columnIndexes.ContainsKey(key.ToLower()))) {
						var index = columnIndexes.H(key.ToLower());
						// An insert-aggregate column is not sent as a path. Its raw value and
						// xpath are kept for the aggregate instead.
						var isAggregate = AQ.HF(tableSchema.Xi(index, "other:insertAggregate"), false);
						if ((isAggregate)) {
							aggregateValue = value.B().y(null);
							aggregatePath = tableSchema.Xi(index, "other:xpath");
							continue;
						}
						var path = GetColumnPath(index, basePath);
						// Line-item columns under subPath, and every column in the ksd.P case, get
						// the suffix "#A", or "#1" when A is empty.
						if (((b.Contains(key.ToLower()) && path.StartsWith(subPath)) || (dgq && AQ.HV(ksd.P, base.K.F().y())))) {
							key = key + "#" + AQ.HP(A, "1");
						}
					}
					string text;
					try {
						// For names that already carry "#", the metadata is looked up under the
						// part before "#". For new line items the number after "#" is shifted by
						// lineOffset.
						String baseName = name;
						if (baseName.Contains("#"))
						{
							int hashPos = baseName.IndexOf('#');
							baseName = kkx.M(baseName, 0, hashPos);
							if ((isNewLineItem))
							{
								int itemNumber = AQ.HH(kkx.n(name, hashPos + 1), 0);
								key = baseName + "#" + (itemNumber + lineOffset);
							}
						}
						var isDate = (tableSchema.vj(baseName) == 5);
						var dateAsDateTime = AQ.HF(tableSchema.Xi(baseName, "other:dateasdatetime"), false);
						var isArray = AQ.HF(tableSchema.Xi(baseName, "other:isarray"), false);
						vrZ data = value.B();
						// In source mode a null written value is filled from the source row's
						// column of the same name, when that cell is present.
						if ((data.K() == vOv.Null))
						{
							if ((dgq))
							{
								text = data.y(null);
								for (int mapPos = 0; mapPos < sourceMap.K.Length; mapPos++)
								{
									int sourceIndex = sourceMap.D[mapPos];
									vZj sourceColumn = sourceMap.K[mapPos];
									if (!AQ.Hb(sourceColumn.j(), name))
									{
										continue;
									}
									if (sourceRows.kU(sourceIndex))
									{
										text = sourceRows.kd(sourceIndex);
										break;
									}
								}
							}
							else
							{
								text = null;
							}
						}
						else if ((isDate && dateAsDateTime))
						{							
							text = data.v(null, System.Globalization.CultureInfo.CurrentCulture).Qo("yyyy-MM-dd");
							text = text + "T00:00:00";
						} else if ((!isArray && isDate)) {
							text = data.v(null, System.Globalization.CultureInfo.CurrentCulture).Qo("yyyy-MM-dd");
						} else {
							text = data.y(null);
						}
					} catch (Exception ex) {
						throw new yw("", kxk.v(ex));
					}
					// A null is dropped from a Post. On a Merge, outside dgp kinds, a column with
					// type code 16 is sent as "" and other columns are dropped. dgp kinds keep the
					// null.
					if (text == null && dgf.Equals("Post"))
					{
						continue;
					}
					if (text == null && dgf.Equals("Merge"))
					{
						var keep = true;
						if (!dgp)
						{
							for (int schemaCol = 0; schemaCol < tableSchema.P(); schemaCol++)
							{
								if (tableSchema.H(schemaCol).ToLower().Equals(name.ToLower()))
								{
									if (tableSchema.S(schemaCol) == 16)
									{
										text = "";
									}
									else
									{
										keep = false;
									}
								}
							}
						}
						if (!keep)
						{
							continue;
						}
					}
					// A name already prefilled from the existing row has its value replaced, so
					// the supplied values take precedence.
					var existing = names.IndexOf(key.ToLower());
					if ((existing >= 0))
					{
						fieldValues.P(existing, text);
					}
					else
					{
						names.Add(key.ToLower());
						fieldValues.Add(text);
					}
				}
				N++;
			}
			// A Post without an aggregate must supply every required column, either plain or as
			// the first line ("name#1").
			if (kkx.l(dgf, "Post") && aggregateValue == null)
			{
				kCu<string> required = Y.j();
                try {
                    while (required.MoveNext())
					{
                        var requiredColumn = required.Current;
						if (!names.Contains(requiredColumn.ToLower()) && !names.Contains(requiredColumn.ToLower() + "#" + 1))
						{
							throw new yw("XeroADO", "Missing required column: " + requiredColumn);
						}
					}
				}
				finally {
					if (required != null) {
						required.Dispose();
					}
				}
			}
			// With no aggregate xpath, the aggregate path is derived from i after a trailing "/"
			// is trimmed.
			var hasAggregate = !AQ.hL(aggregateValue);
			if ((hasAggregate))
			{
				if ((AQ.hL(aggregatePath)))
				{
					if (i.EndsWith("/"))
					{
						i = i.Substring(0, i.Length - 1);
					}
					aggregatePath = kkx.M(i, basePath.Length, i.LastIndexOf('/'));
				}
			}
			// When a new line item with an aggregate is written to an existing resource, each "#n"
			// entry moves into a jk object for line n-1, with its path made relative to the
			// aggregate path. These are serialized ahead of the aggregate value. Without a new
			// line, the "#" entries are simply dropped, because the aggregate replaces them.
			if ((!AQ.hL(dgi) && hasAggregate))
			{
				if ((isNewLineItem))
				{
					vHL<jk> lineItems = new vHL<jk>();
					kke builder = new kke();
					var shift = 0;
					var count = names.ho();
					for (int pos = 0; pos < count; pos++)
					{
						var entry = names.fC(pos + shift);
						var hashPos = entry.IndexOf("#");
						if ((hashPos != -1))
						{
							var lineIndex = AQ.HH(kkx.n(entry, hashPos + 1), 1) - 1;
							while (lineItems.ho() <= lineIndex)
							{
								lineItems.Add(null);
							}
							if ((lineItems.fC(lineIndex) == null))
							{
								lineItems.P(lineIndex, new jk());
								lineItems.fC(lineIndex).u(false);
							}
							var columnName = kkx.M(entry, 0, hashPos);
							if ((columnIndexes.ContainsKey(columnName)))
							{
								var index = columnIndexes.H(columnName);
								var path = GetColumnPath(index, basePath).Replace(aggregatePath, "");
								if (!path.StartsWith("/"))
								{
									path = "/" + path;
								}
								lineItems.fC(lineIndex).l(path, fieldValues.fC(pos + shift));
								// Each removal shifts the later entries down one place. Lowering
								// shift keeps pos + shift on the next unread entry; for example,
								// after removing index 0, pos 1 reads index 0.
								names.RemoveAt(pos + shift);
								fieldValues.RemoveAt(pos + shift);
								shift--;
							}
						}
					}
					kCu<jk> items = lineItems.j();
                    try {
                        while (items.MoveNext())
						{
                            var item = items.Current;
							if (item != null)
							{
								builder.TV(item.ToString());
							}
						}
					}
					finally {
						if (items != null) {
							items.Dispose();
						}
					}
					builder.TV(aggregateValue);
					aggregateValue = builder.ToString();
				}
				else
				{					
					var shift = 0;
					var count = names.ho();
					for (int pos = 0; pos < count; pos++)
					{
						var entry = names.fC(pos + shift);
						if (entry.Contains("#"))
						{
							names.RemoveAt(pos + shift);
							fieldValues.RemoveAt(pos + shift);
							shift--;
						}
					}
				}
			}
			// The key path and dgi are written before any field entries.
			if ((!AQ.hL(dgi) && columnIndexes.ContainsKey(g.ToLower())))
			{
				var index = columnIndexes.H(g.ToLower());
				var path = GetColumnPath(index, basePath);
				request.ff("xmlRequestPath#", path);
				request.ff("xmlRequestPathValue#", dgi);
			}
			if ((hasAggregate))
			{
				if ((AQ.hL(aggregatePath)))
				{
					if (i.EndsWith("/"))
					{
						i = i.Substring(0, i.Length - 1);
					}
					aggregatePath = kkx.M(i, basePath.Length, i.LastIndexOf('/'));
				}
				request.ff("xmlRequestAggregatePath", aggregatePath);
				request.ff("xmlRequestAggregateValue", aggregateValue);
			}
			// Read-only columns are skipped. A null value is sent as "".
			kCu<string> nameEnumerator = names.j();
            try {
                while (nameEnumerator.MoveNext())
				{
                    string entry = nameEnumerator.Current;
					var columnName = entry;
					string text = fieldValues.fC(names.IndexOf(entry)) == null ? "" : fieldValues.fC(names.IndexOf(entry));
					var lineIndex = 0;
					var hashPos = columnName.IndexOf("#");
					if ((hashPos >= 0))
					{
						lineIndex = AQ.HH(kkx.n(columnName, hashPos + 1), 0);
						columnName = kkx.M(columnName, 0, hashPos);
					}
					if ((columnIndexes.ContainsKey(columnName.ToLower())))
					{
						var index = columnIndexes.H(columnName.ToLower());
						var dataType = tableSchema.j(index).D();
						var readOnly = tableSchema.j(index).x();
						if ((readOnly))
						{
							continue;
						}
						var path = GetColumnPath(index, basePath);
						var category = AQ.HP(tableSchema.Xi(index, "other:Category"), "");
						// An "other:Category" entry of the form name=value adds a sibling path
						// under the column's parent that carries that value.
						if ((!AQ.hL(category)))
						{
							var categoryPath = kkx.M(path, 0, path.LastIndexOf("/"));
							var equalsPos = category.LastIndexOf("=");
							var categoryValue = kkx.n(category, equalsPos + 1);
							category = kkx.M(category, 0, equalsPos);
							categoryPath = categoryPath + "/" + category;
							request.ff("xmlRequestPath#", categoryPath);
							request.ff("xmlRequestPathValue#", categoryValue);
						}
						// Line-item names become "linePath[n-1]/field", so "amount#2" is written
						// at index 1. They cannot be combined with an aggregate. The line path
						// comes from R in the ksd.P case and from i otherwise.
						if ((lineIndex > 0))
						{
							if ((aggregateValue != null))
							{
								throw new yw("Xero", "Cannot provide both insert aggregate and line item values");
							}
							String linePath;
							if (AQ.HV(ksd.P, base.K.F().y()))
							{
								linePath = kkx.n(R, basePath.Length);
							}
							else
							{
								linePath = kkx.n(i, basePath.Length);
							}
							if ((path.StartsWith(linePath)))
							{
								var fieldPath = kkx.n(path, linePath.Length + 1);
								var itemPath = linePath + "[" + (lineIndex - 1) + "]/" + fieldPath;
								request.ff("xmlRequestPath#", itemPath);
								if ((dataType == 3))
								{
									request.ff("xmlRequestPathValue#", text.ToLower());
								} else if ((dataType == 6))
								{
									var formatted = yQ.t(text, false, true).Qo("yyyy-MM-dd'T'HH:mm:ss");
									request.ff("xmlRequestPathValue#", formatted);
								} else {
									request.ff("xmlRequestPathValue#", text);
								}
							}
						} else if ((m.Contains(entry.ToLower()))) {
							var slashPos = path.LastIndexOf("/");
							var parentPath = kkx.M(path, 0, slashPos);
							var leafName = kkx.n(path, slashPos + 1);
							var arrayValues = AQ.yf(text, true, ",");
							for (int pos = 0; pos < arrayValues.Length; pos++) {
								var itemPath = parentPath + "[" + pos + "]/" + leafName;
								request.ff("xmlRequestPath#", itemPath);
								request.ff("xmlRequestPathValue#", arrayValues[pos]);
							}
						} else {
							request.ff("xmlRequestPath#", path);
							if ((dataType == 3))
							{
								request.ff("xmlRequestPathValue#", text.ToLower());
							} else if ((dataType == 6))
							{
								var formatted = yQ.t(text, false, true).Qo("yyyy-MM-dd'T'HH:mm:ss");
								request.ff("xmlRequestPathValue#", formatted);
							} else {
								request.ff("xmlRequestPathValue#", text);
							}
						}
					}
				}
			}
			finally {
				if (nameEnumerator != null) {
					nameEnumerator.Dispose();
				}
			}
		}

		/// <summary>
		/// Returns the column's path relative to basePath. An absolute "other:xPath" is cut by
		/// basePath's length. A relative xpath, or the column name when there is none, is appended
		/// to R cut the same way.
		/// </summary>
		private string GetColumnPath(int index, string basePath)
		{
			var path = AQ.HP(tableSchema.Xi(index, "other:xPath"), "");
			var name = AQ.HP(tableSchema.H(index), "");
			string result;
			if ((AQ.hL(path)))
			{
				path = kkx.n(R, basePath.Length) + "/" + name;
			}
			else if ((path.StartsWith("/")))
			{
				path = kkx.n(path, basePath.Length);
			}
			else
			{
				path = kkx.n(R, basePath.Length) + "/" + path;
			}
			result = path;
			return result;
		}

		/// <summary>
		/// Collects the required columns into Y. It splits array columns with an xpath into b when
		/// the path, after a relative one is prefixed with R, starts with i, and into m otherwise.
		/// Array columns without an xpath join neither list. Because R and i are used, this must
		/// run after ki reads them.
		/// </summary>
		private void ClassifyColumns()
		{
			for (int col = 0; col < tableSchema.P(); col++) {
				var isArray = AQ.HF(tableSchema.Xi(col, "other:isarray"), false);
				var isRequired = AQ.HF(tableSchema.Xi(col, "Required"), false);
				var name = tableSchema.H(col);
				if ((isRequired))
				{
					Y.Add(name);
				}
				if ((isArray))
				{
					if (!AQ.hL(tableSchema.Xi(col, "other:xPath")))
					{
						string path = AQ.HP(tableSchema.Xi(col, "other:xPath"), "");
						if ((!path.StartsWith("/")))
						{
							path = R + "/" + path;
						}
						if (!AQ.hL(path) && !AQ.hL(i))
						{
							if ((path.StartsWith(i)))
							{
								b.Add(name.ToLower());
								continue;
							}
						}
						m.Add(name.ToLower());
					}
				}
			}
		}

		/// <summary>
		/// Reads every source row and adds one to dgn per row. When collect is set, it also gathers
		/// the distinct non-empty values of the column mapped to keyName. Any exception in this
		/// block, including yw, is replaced by one generic error.
		/// </summary>
		private vHL<string> LoadResourceIds(vPA table, Bx source, string keyName, Gx schema, bool collect)
		{
			vHL<string> ids = new vHL<string>();
			vrx sourceTable = (vrx)(((vFZ)table).O());
			try {
				var rows = source.K(sourceTable.hT());
				var map = new Bt(rows, sourceTable.hp(), table.hp(), null, schema, null, true);
				while (rows.kb()) {
					dgn++;
					if ((collect))
					{
						for (int mapPos = 0; mapPos < map.K.Length; mapPos++)
						{
							int sourceIndex = map.D[mapPos];
							vZj column = map.K[mapPos];
							if (!AQ.Hb(column.j(), keyName)) {
								continue;
							}
							var id = null as string;
							if (rows.kU(sourceIndex))
							{
								id = rows.kd(sourceIndex);
							}
							if (!AQ.hL(id) && !ids.Contains(id))
							{
								ids.Add(id);
							}
						}
					}					
				}
			} catch (Exception) {
				throw new yw("Xero", "Unable to initialize resource Id list.");
			}
			return ids;
		}

		/// <summary>
		/// Moves forward through the rows until one has a cell under keyName equal to resourceId,
		/// and returns false when the rows run out. Rows passed over on the way are consumed and
		/// are not revisited.
		/// </summary>
		private static bool AdvanceToResource(Bv rows, Bt map, string resourceId, string keyName)
		{
			while (rows.kb()) {
				for (int mapPos = 0; mapPos < map.K.Length; mapPos++) {
					int sourceIndex = map.D[mapPos];
					vZj column = map.K[mapPos];
					if (!AQ.Hb(column.j(), keyName)) {
						continue;
					}
					if (rows.kU(sourceIndex) && rows.kd(sourceIndex).Equals(resourceId)) {
						return true;
					}
				}
			}
			return false;
		}

		///
		/// Write the collected result rows into the underlying source
		///
		/// <param name="columns">Result columns</param>
		/// <param name="source">Source holding the underlying table</param>
		/// <param name="rows">Result rows</param>
		public static void y(vZj[] columns, Bx source, kCs<ktM> rows)
		{
			vHL<vZj> allColumns;
			if (columns == null || columns.Length == 0)
			{
				columns = new vZj[1];
				columns[0] = new vZj("id", 16, 32);
			}
			allColumns = source.u();
			foreach (vZj column in columns) { 
				allColumns.Add(column);
			}
			vNH target = source.O();
			target.H(allColumns.K(typeof(vZj)));
			int columnCount = allColumns.ho();
			
            foreach (ktM row in rows) {
                kCH cells = new kCH(columnCount);
                kCu<vZj> enumerator = allColumns.j();
                try {
                    while (enumerator.MoveNext())
                    {
                        vZj column = enumerator.Current;
                        var name = column.j();
                        var value = row.YL(name);
                        cells.Add(value);
                    }
                }
                finally {
                    if (enumerator != null) {
                        enumerator.Dispose();
                    }
                }
                try {
                    target.j(cells);
                } catch (Exception ex) {
                    throw new yw("", kxk.v(ex), ex);
                }
            }
		}
	}
}
