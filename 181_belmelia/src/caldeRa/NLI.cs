using System;
using System.Security.Cryptography;
using System.Security.Principal;
using System.Windows.Forms;
using System.Xml.XPath;

namespace caldeRa
{
	/// <summary>
	/// Builds the request path and query of a statement.
	/// </summary>
	internal class NLI : NGW {
		private kaE query = null;
		internal kUY t = null;
		private khj table;
		private string idValue = null;
		private string pathKind = "";
		private string tableName;
		private string resourceKind = "";
		private string queryString = "";
		private bool usesHrefPath = false;
		private bool usesGet = true;
		// keep in the list only those expansions whose URL's have been appended to odata statement 
		private kTY<string> usedReferences = new kTY<string>();
		private string userId;
		private string groupId;
		private bool requiresExplicitUser;
		public RGT<string, string> o = new RGT<string, string>();
		public NLI() {
			R(true);
			J("");
		}
		public NLI(kLE criteria) {
			R(true);
			J("");
			e(criteria);
		}
		public void I(RjO context) {
			bG connection = (bG)context.Ch("connection");
			query = (kaE)context.Ch("query");
			tableName = query.u().Uh();
			table = VE.I(connection, connection.gv(), connection.gk(), tableName, true, false);
			cqp = VE.H(connection, tableName);
			ResolveUserAndGroup(context);
			t = NLR.R(connection, tableName);
			if (query.Y() == kbI.Insert || query.Y() == kbI.Delete) {
				idValue = VE.xa(query.u().xi(), "id");
			}
		}
		public string A(string name) {
			if (MF.OW(name, "EventInstances") && o.ContainsKey("eventid")) {
				return o.b("eventid");
			}
			if (o.ContainsKey("id")) {
				return o.b("id");
			}
			return null;
		}
		public string J() {
			ROM builder = new ROM();
			builder.En("StartDateTime=");
			builder.En(WO.m(o.b("start_datetime"), false, true).vy(""));
			builder.En("&EndDateTime=");
			builder.En(WO.m(o.b("end_datetime"), false, true).vy(""));
			builder.En("&");
			return builder.ToString();
		}
		public void e(kLE criteria) {
			if (criteria is kLU) {
				kLU logical = (kLU)criteria;
				e(logical.c());
				e(logical.d());
			} else if (criteria is kLF) {
				kLF comparison = (kLF)criteria;
				if (comparison.b() is kEP && comparison.W() is kba) {
					string value = ((kba)comparison.W()).Ug().N(null);
					if (value != null) {
						o.N(((kEP)comparison.b()).H().ToLower(), value);
					}
				} else if (comparison.W() is kEP && comparison.b() is kba) {
					string value = ((kba)comparison.b()).Ug().N(null);
					if (value != null) {
						o.N(((kEP)comparison.W()).H().ToLower(), value);
					}
				}
			}
		}
		protected internal override bool gF(kLE left, kYN op, kLE right) {
			bool supported = true;
			return supported;
		}
		/// <summary>
		/// Builds the request URL
		/// </summary>
		public string N() {
			string url = "https://graph.microsoft.com/v1.0/" + K() + BuildOperationPath();
			return url;
		}
		/// <summary>
		/// Builds the user, group or "me/" prefix of the path
		/// </summary>
		protected internal string K() {
			string path = "";
			if (!((!cqp.V("userId") && !cqp.V("groupId") || (MF.OO(userId) || "me".Equals(userId))) && MF.OO(groupId))) {
				usesHrefPath = true;
				pathKind = "entityhref";
				if (!MF.OO(groupId)) {
					path = path + "groups/" + groupId + "/";
				} else if (!MF.OO(userId)) {
					path = path + "users/" + userId + "/";
				}
			} else {
				if (!requiresExplicitUser && !MF.OW(tableName, "users") && !MF.OW(tableName, "groups")) {
					path += "me/";
				}
			}
			return path;
		}
		/// <summary>
		/// Builds the rest of the path based on the operation type
		/// </summary>
		private string BuildOperationPath() {
			switch (query.Y()) {
				case kbI.Select:
					return W();
				case kbI.Update:
					return BuildUpdatePath();
				case kbI.Delete:
				case kbI.Insert:
					return BuildInsertDeletePath();
			}
			return "";
		}
		/// <summary>
		/// Builds the path for a select statement
		/// </summary>
		protected internal string W() {
			string path = "";
			string id = A(tableName);
			if (t == null || MF.OO(VE.xa(query.J().xi(), t.A()))) {
				if (t != null && MF.OO(VE.xa(query.J().xi(), t.A())) && MF.OH(table.QD("other:requiredReferenceId"), false)) {
					throw NLh.d("500", "Column {0} is required", t.A());
				}
				path = tableName.ToLower();
			} else {
				usedReferences.Add(t.A());
				if (MF.d(table.QD("other:ExpansionUrl"), t.A(), true)) {
					path = table.QD("other:ExpansionUrl").Replace("{" + t.A() + "}", VE.xa(query.J().xi(), t.A()));
					pathKind = "entityhref";
					usesHrefPath = true;
				}
			}
			if (MF.OW(tableName, "CalendarView")) {
				ApplyDefaultDateRange();
				usesHrefPath = true;
				pathKind = "entityhref";
				queryString = J();
			} else {
				if (MF.OW(tableName, "ExtendedProperties")) {
					string entity = VE.xa(query.J().xi(), "Entity");
					string entityId = VE.xa(query.J().xi(), "EntityId");
					path = entity.ToLower() + "s/" + entityId;
					usesHrefPath = true;
					pathKind = "entityhref";
					cqn.D.Add("singleValueExtendedProperties");
					cqn.L.Add(new ROM("id eq '" + (id ?? "").Replace("'", "''") + "'"));
					cqn.N.Add(false);
				}
				if (!MF.OO(id) && !MF.OW(tableName, "ExtendedProperties")) {
					pathKind = "id";
					if (MF.OW(tableName, "EventInstances")) {
						ApplyDefaultDateRange();
						path = path + "?" + J();
						pathKind = "direct";
						resourceKind = "EntitySet";
					} else {
						path = path + "/" + id;
						usesHrefPath = true;
						resourceKind = "Singleton";
					}
				}
			}
			return path;
		}
		/// <summary>
		/// Fills in a default 30 day range for CalendarView and EventInstances
		/// </summary>
		private void ApplyDefaultDateRange() {
			WO end = null;
			WO start = null;
			if (!o.ContainsKey("start_datetime")) {
				if (!o.ContainsKey("end_datetime")) {
					end = WO.K();
					start = WO.K();
				} else {
					start = WO.e(o.b("end_datetime"));
				}
				start.f(-30);
			} else if (!o.ContainsKey("end_datetime") && o.ContainsKey("start_datetime")) {
				end = WO.e(o.b("start_datetime"));
				end.f(30);
			}
			if (start != null) {
				o.N("start_datetime", start.ToString());
			}
			if (end != null) {
				o.N("end_datetime", end.ToString());
			}
		}
		/// <summary>
		/// Build Href for update operation
		/// </summary>
		private string BuildUpdatePath() {
			string path = "";
			if (t != null) {
				string value = W(t.A(), t.Ur());
				if (!MF.OO(value)) {
					path = MF.Se(table.QD("other:ExpansionUrl"), "{" + t.A() + "}", value);
					path = MF.Se(path, "/" + tableName.ToLower(), "");
				}
			}
			return path;
		}
		/// <summary>
		/// Extracts the value set for a column
		/// </summary>
		public string W(string name, string alias) {
			string value = "";
			kLT<kLa> items = query.u().H(name, alias);
			if (items.e() == 1) {
				value = items.Y(0).UP() ? "" : items.Y(0).Un().Ug().N("");
			}
			return value;
		}
		/// <summary>
		/// Build Href for insert and delete operation
		/// </summary>
		private string BuildInsertDeletePath() {
			string path;
			if (MF.OO(idValue)) {
				if (MF.OO(VE.xa(query.u().xi(), "Id"))) {
					throw NLh.d("500", "Column {0} is required", "Id");
				}
				idValue = VE.xa(query.u().xi(), "Id");
			}
			path = tableName.ToLower() + "/" + idValue;
			return path;
		}
		/// <summary>
		/// Build odata query supported by the API
		/// </summary>
		protected internal override void kO(kUY column, string alias, ROM builder, kTY<string> names) {
			if (!(MF.OO(column.vq()) || MF.OH(column.QD("includeinselect"), false))) {
				return;
			}
			base.kO(column, alias, builder, names);
		}
		private void ResolveUserAndGroup(RjO context) {
			bG connection = (bG)context.Ch("connection");
			requiresExplicitUser = NGN.I(connection);
			if (query.u().xi() != null) {
				userId = VE.xa(query.u().xi(), "UserId");
				groupId = VE.xa(query.u().xi(), "GroupId");
			} else if (query.Y() == kbI.Insert || query.Y() == kbI.Update) {
				userId = FindInsertValue("userId");
				groupId = FindInsertValue("groupId");
			}
			if (MF.OO(userId) && MF.OO(groupId)) {
				userId = connection.OC("UserId");
				groupId = connection.OC("GroupId");
			}
			if (requiresExplicitUser && cqp.V("userId") && MF.OO(userId)) {
				throw NLh.d("500", "Required Input or Connection Property: [{0}] is missing, or not supported by this query.", "UserId");
			}
		}
		private string FindInsertValue(string name) {
			foreach (kLa item in query.u().xB().A()) {
				hY value = new hY();
				if (item.Un() == null) {
					return null;
				}
				VE.xK((kba)item.Un(), value);
				if (value.r != null && MF.OW(name, item.H())) {
					return value.r;
				}
			}
			return null;
		}
		/// <summary>
		/// Returns the kind of path built for the request
		/// </summary>
		public string ts() {
			string kind = pathKind;
			return kind;
		}
		/// <summary>
		/// Returns the kind of resource being queried
		/// </summary>
		public string tJ() {
			string kind = resourceKind;
			return kind;
		}
		/// <summary>
		/// Returns true if HrefPath needs to be specified for HTTP requests
		/// </summary>
		public bool tN() {
			bool result = usesHrefPath;
			return result;
		}
		/// <summary>
		/// Returns the reference columns whose values were used in the path
		/// </summary>
		public string[] tP() {
			string[] references = usedReferences.o();
			return references;
		}
		/// <summary>
		/// Returns Query string parameter, to be added to HrefPath
		/// </summary>
		public string tg() {
			string result = queryString;
			return result;
		}
		/// <summary>
		/// Returns true if GET methods is being used, it must return false for non GET commands used in 
		/// Update and Mutation queries.
		/// </summary>
		public bool tO() {
			bool result = usesGet;
			return result;
		}
		/// <summary>
		/// Returns name of the table being queried
		/// </summary>
		public string tK() {
			string name = tableName;
			return name;
		}
		/// <summary>
		/// Returns the kaE instance used in the current query execution
		/// </summary>
		public kaE te() {
			kaE current = query;
			return current;
		}
		/// <summary>
		/// Returns the instance of UN interface having all supported columns for the current table 
		/// </summary>
		public UN tM() {
			UN columns = cqp;
			return columns;
		}
	}
}
