/*
 * Turns a parsed query on a Graph table into a Microsoft Graph v1.0 URL, plus the metadata needed
 * to read its result. e(context) must run first: it loads the table, its info, the owner user or
 * group, the reference column cxf and, for Update and Delete, the target id. y(expression) gathers
 * column-literal pairs from the criteria into cxe. M() then joins the base URL, the owner prefix
 * from y() and the path for the operation. Along the way it sets hrefType, resultType, entityHref,
 * queryString and referencedColumns, which the accessors at the end expose.
 */
using ceo200D;
using System;

namespace ceo200D
{
	internal class ruZ : rnO
	{
		private tyw tableInfo;
		private string tableName;
		private string userId;
		private string groupId;
		private bool appOnly;
		/// <summary>
		/// Lowercased column name mapped to a literal value. y(expression) and EnsureDateRange fill
		/// it, and M(table), e() and k() read ids and dates from it.
		/// </summary>
		public ftZ<string, string> cxe = new ftZ<string, string>();
		private tKp query = null;
		internal ter cxf = null;
		private string entityId = null;
		private string hrefType = "";
		private string resultType = "";
		private string queryString = "";
		private bool entityHref = false;
		private bool enabled = true;
		private tnc<string> referencedColumns = new tnc<string>();
		public ruZ()
		{
			base.C(true);
			this.S("");
		}
		public ruZ(twX expression)
		{
			base.C(true);
			this.S("");
			this.y(expression);
		}
		/// <summary>
		/// Order matters here: query, tableName and cru must be set before ResolveOwner, which
		/// reads them.
		/// </summary>
		public void e(fOu context)
		{
			SS connection = (SS)context.tK("connection");
			this.query = (tKp)context.tK("query");
			this.tableName = this.query.C().x();
			this.tableInfo = vd.R(connection, connection.Ha(), connection.Hr(), this.tableName, true, false);
			this.cru = vd.N(connection, this.tableName);
			this.ResolveOwner(context);
			this.cxf = ruK.h(connection, this.tableName);
			// Only Update and Delete take entityId from the id criteria; GetEntityPath falls back
			// to the Id column when entityId satisfies eL.
			bool flag = this.query.F() != tOl.Update && this.query.F() != tOl.Delete;
			if (!flag)
			{
				this.entityId = vd.eD(this.query.C().XW(), "id");
			}
		}
		public string M(string table)
		{
			string result;
			// For EventInstances with an eventid value, that value is the id. Otherwise the id
			// value is used, and null is returned when neither is present.
			bool flag = !table.rp("EventInstances") || !this.cxe.ContainsKey("eventid");
			if (!flag)
			{
				result = this.cxe.w("eventid");
			}
			else
			{
				flag = !this.cxe.ContainsKey("id");
				if (!flag)
				{
					result = this.cxe.w("id");
				}
				else
				{
					result = null;
				}
			}
			return result;
		}
		/// <summary>
		/// Produces StartDateTime=&lt;start&gt;&amp;EndDateTime=&lt;end&gt;&amp;, with both values
		/// parsed by qj.N and written with YE(""). The keys must already exist, which
		/// EnsureDateRange ensures before k() calls this.
		/// </summary>
		public string e()
		{
			feO builder = new feO();
			builder.uH("StartDateTime=");
			builder.uH(qj.N(this.cxe.w("start_datetime"), false, true).YE(""));
			builder.uH("&EndDateTime=");
			builder.uH(qj.N(this.cxe.w("end_datetime"), false, true).YE(""));
			builder.uH("&");
			string result = builder.ToString();
			return result;
		}
		/// <summary>
		/// Descends into both sides of each tur node and records each tuq that compares a tub
		/// column with a tOj literal, in either order. The operator is not inspected, and a literal
		/// whose text is null is skipped. For example, UserId = 'abc' stores userid mapped to abc.
		/// </summary>
		public void y(twX expression)
		{
			bool flag = expression is tur;
			if (flag)
			{
				tur logical = (tur)expression;
				this.y(logical.O());
				this.y(logical.P());
			}
			else
			{
				bool flag2 = expression is tuq;
				if (flag2)
				{
					tuq comparison = (tuq)expression;
					bool flag3 = comparison.v() is tub && comparison.L() is tOj;
					if (flag3)
					{
						string text = ((tOj)comparison.L()).qb().U(null);
						flag3 = (text != null);
						if (flag3)
						{
							this.cxe.P(((tub)comparison.v()).S().ToLower(), text);
						}
					}
					else
					{
						flag3 = (comparison.L() is tub && comparison.v() is tOj);
						if (flag3)
						{
							string text2 = ((tOj)comparison.v()).qb().U(null);
							flag3 = (text2 != null);
							if (flag3)
							{
								this.cxe.P(((tub)comparison.L()).S().ToLower(), text2);
							}
						}
					}
				}
			}
		}
		/// <summary>
		/// Returns true for every pair of operands and every operator.
		/// </summary>
		protected internal override bool HI(twX left, tGS op, twX right)
		{
			return true;
		}
		public string M()
		{
			return "https://graph.microsoft.com/v1.0/" + this.y() + this.GetOperationPath();
		}
		protected internal string y()
		{
			string path = "";
			// The no-owner branch is taken only when groupId satisfies eL, and in addition the
			// table has neither a userId nor a groupId column, or userId satisfies eL, or userId
			// is "me". That branch adds "me/" unless the connection is app-only or the table is
			// users or groups. Otherwise a group id wins over a user id.
			bool flag = (!this.cru.T("userId") && !this.cru.T("groupId") || this.userId.eL() || "me".Equals(this.userId)) && this.groupId.eL();
			if (!flag)
			{
				this.entityHref = true;
				this.hrefType = "entityhref";
				flag = this.groupId.eL();
				if (!flag)
				{
					path = path + "groups/" + this.groupId + "/";
				}
				else
				{
					flag = this.userId.eL();
					if (!flag)
					{
						path = path + "users/" + this.userId + "/";
					}
				}
			}
			else
			{
				flag = this.appOnly || this.tableName.rp("users") || this.tableName.rp("groups");
				if (!flag)
				{
					path += "me/";
				}
			}
			return path;
		}
		private string GetOperationPath()
		{
			tOl operation = this.query.F();
			string result;
			bool flag = operation == tOl.Select;
			if (flag)
			{
				result = this.k();
			}
			else
			{
				flag = operation == tOl.Insert;
				if (flag)
				{
					result = this.GetInsertPath();
				}
				else
				{
					flag = operation == tOl.Update || operation == tOl.Delete;
					if (flag)
					{
						result = this.GetEntityPath();
					}
					else
					{
						result = "";
					}
				}
			}
			return result;
		}
		protected internal string k()
		{
			string text = "";
			string text2 = this.M(this.tableName);
			// When the reference column has a criteria value, it is recorded in referencedColumns.
			// If other:ExpansionUrl passes eq for it, that URL is used with {column} replaced by
			// the value, so "calendars/{CalendarId}/events" with CalendarId c1 gives
			// "calendars/c1/events".
			bool flag = this.cxf != null && !vd.eD(this.query.y().XW(), this.cxf.A()).eL();
			if (flag)
			{
				this.referencedColumns.Add(this.cxf.A());
				flag = this.tableInfo.Xr("other:ExpansionUrl").eq(this.cxf.A(), true);
				if (flag)
				{
					text = this.tableInfo.Xr("other:ExpansionUrl").Replace("{" + this.cxf.A() + "}", vd.eD(this.query.y().XW(), this.cxf.A()));
					this.hrefType = "entityhref";
					this.entityHref = true;
				}
			}
			else
			{
				// Without a value, a table whose other:requiredReferenceId passes rj(false) raises
				// "Column X is required"; otherwise the lowercased table name is the path.
				flag = (this.cxf != null && vd.eD(this.query.y().XW(), this.cxf.A()).eL() && this.tableInfo.Xr("other:requiredReferenceId").rj(false));
				if (flag)
				{
					throw rKt.B("500", "Column {0} is required", new object[]
					{
						this.cxf.A()
					});
				}
				text = this.tableName.ToLower();
			}
			// CalendarView keeps the path bare and puts the date range in queryString, which is
			// read through N(), instead of appending it.
			flag = this.tableName.rp("CalendarView");
			string result;
			if (flag)
			{
				this.EnsureDateRange();
				this.entityHref = true;
				this.hrefType = "entityhref";
				this.queryString = this.e();
				result = text;
			}
			else
			{
				// ExtendedProperties builds Entity plus "s/" plus EntityId, so Entity Message and
				// EntityId m1 give "messages/m1". It also adds singleValueExtendedProperties with
				// the filter id eq '<id>' to crr, doubling single quotes.
				flag = this.tableName.rp("ExtendedProperties");
				if (flag)
				{
					this.entityHref = true;
					this.hrefType = "entityhref";
					string text3 = vd.eD(this.query.y().XW(), "Entity");
					string text4 = vd.eD(this.query.y().XW(), "EntityId");
					text = text3.ToLower() + "s/" + text4;
					this.crr.O.Add("singleValueExtendedProperties");
					this.crr.F.Add(new feO("id eq '" + (text2 ?? "").Replace("'", "''") + "'"));
					this.crr.S.Add(false);
				}
				// An id turns the path into one item: "messages" with id x1 becomes "messages/x1"
				// with resultType Singleton. EventInstances instead appends ? and the date range,
				// and is read as an EntitySet with hrefType direct.
				flag = (!text2.eL() && !this.tableName.rp("ExtendedProperties"));
				if (flag)
				{
					this.hrefType = "id";
					flag = this.tableName.rp("EventInstances");
					if (flag)
					{
						this.EnsureDateRange();
						text = string.Concat(new object[]
						{
							text,
							'?',
							this.e()
						});
						this.hrefType = "direct";
						this.resultType = "EntitySet";
					}
					else
					{
						text = string.Concat(new object[]
						{
							text,
							'/',
							text2
						});
						this.entityHref = true;
						this.resultType = "Singleton";
					}
				}
				result = text;
			}
			return result;
		}
		/// <summary>
		/// Fills a missing side of the date range from the other side. With only end E, start is E
		/// shifted by i(-30); with only start S, end is S shifted by i(30); with neither, both come
		/// from qj.i() and start is shifted by i(-30). When both are present nothing changes, and
		/// afterwards both keys are set in cxe.
		/// </summary>
		private void EnsureDateRange()
		{
			qj end = null;
			qj start = null;
			bool flag = !this.cxe.ContainsKey("start_datetime");
			if (flag)
			{
				flag = !this.cxe.ContainsKey("end_datetime");
				if (flag)
				{
					end = qj.i();
					start = qj.i();
				}
				else
				{
					start = qj.w(this.cxe.w("end_datetime"));
				}
				start.i(-30);
			}
			else
			{
				flag = (!this.cxe.ContainsKey("end_datetime") && this.cxe.ContainsKey("start_datetime"));
				if (flag)
				{
					end = qj.w(this.cxe.w("start_datetime"));
					end.i(30);
				}
			}
			flag = (start != null);
			if (flag)
			{
				this.cxe.P("start_datetime", start.ToString());
			}
			flag = (end != null);
			if (flag)
			{
				this.cxe.P("end_datetime", end.ToString());
			}
		}
		/// <summary>
		/// Insert needs no entity id. The path is other:ExpansionUrl with {column} replaced through
		/// eT by the reference column's insert value, then passed through eT again with "/" plus
		/// the lowercased table name and "". Without a reference value the path is "", and the URL
		/// ends at the owner prefix.
		/// </summary>
		private string GetInsertPath()
		{
			string result = "";
			bool flag = this.cxf != null;
			if (flag)
			{
				string text = this.S(this.cxf.A(), this.cxf.qE());
				flag = !text.eL();
				if (flag)
				{
					result = this.tableInfo.Xr("other:ExpansionUrl").eT("{" + this.cxf.A() + "}", text).eT("/" + this.tableName.ToLower(), "");
				}
			}
			return result;
		}
		/// <summary>
		/// Returns the literal only when exactly one value matches. Zero or several matches, or a
		/// single value whose qf() holds, give "".
		/// </summary>
		public string S(string text, string text2)
		{
			string result = "";
			twb<twl> values = this.query.C().T(text, text2);
			bool flag = values.A() == 1;
			if (flag)
			{
				result = (values.d(0).qf() ? "" : values.d(0).qK().qb().U(""));
			}
			return result;
		}
		/// <summary>
		/// Update and Delete need an id: entityId from e(), otherwise the Id criteria, otherwise an
		/// error with code 500. The path is the lowercased table name, a slash, and the id.
		/// </summary>
		private string GetEntityPath()
		{
			bool flag = this.entityId.eL();
			string result;
			if (flag)
			{
				flag = !vd.eD(this.query.C().XW(), "Id").eL();
				if (!flag)
				{
					throw rKt.B("500", "Column {0} is required", new object[]
					{
						"Id"
					});
				}
				this.entityId = vd.eD(this.query.C().XW(), "Id");
			}
			result = this.tableName.ToLower() + "/" + this.entityId;
			return result;
		}
		protected internal override void Ys(ter column, string alias, feO builder, tnc<string> columns)
		{
			// A column whose Xz() does not satisfy eL is left out of the select list unless its
			// includeinselect property passes rj(false).
			bool flag = !column.Xz().eL() && !column.Xr("includeinselect").rj(false);
			if (!flag)
			{
				base.Ys(column, alias, builder, columns);
			}
		}
		/// <summary>
		/// Reads UserId and GroupId from the criteria; when there is no XW(), Update and Insert
		/// read them from the query's column values instead. The connection's UserId and GroupId
		/// are used only when both still satisfy eL. An app-only connection on a table with a
		/// userId column and no user id raises an error.
		/// </summary>
		private void ResolveOwner(fOu context)
		{
			SS connection = (SS)context.tK("connection");
			this.appOnly = rnu.P(connection);
			bool flag = this.query.C().XW() != null;
			if (flag)
			{
				this.userId = vd.eD(this.query.C().XW(), "UserId");
				this.groupId = vd.eD(this.query.C().XW(), "GroupId");
			}
			else
			{
				flag = (this.query.F() == tOl.Update || this.query.F() == tOl.Insert);
				if (flag)
				{
					this.userId = this.GetCriteriaValue("userId");
					this.groupId = this.GetCriteriaValue("groupId");
				}
			}
			flag = (this.userId.eL() && this.groupId.eL());
			if (flag)
			{
				this.userId = connection.HK("UserId");
				this.groupId = connection.HK("GroupId");
			}
			flag = (this.appOnly && this.cru.T("userId") && this.userId.eL());
			if (flag)
			{
				throw rKt.B("500", "Required Input or Connection Property: [{0}] is missing, or not supported by this query.", new object[]
				{
					"UserId"
				});
			}
		}
		private string GetCriteriaValue(string name)
		{
			// Scans the column values in order, and the first column with no qK() ends the search
			// with null. A match needs a non-null value and a name that matches through rp.
			twc<twl> enumerator = this.query.C().Xo().v();
			try
			{
				while (enumerator.MoveNext())
				{
					twl column = enumerator.Current;
					dd value = new dd();
					bool flag = (column.qK() == null);
					if (flag)
					{
						return null;
					}
					vd.ee(column.qK(), value);
					flag = (value.w != null && name.rp(column.S()));
					if (flag)
					{
						return value.w;
					}
				}
			}
			finally
			{
				bool flag = enumerator != null;
				if (flag)
				{
					((IDisposable)enumerator).Dispose();
				}
			}
			return null;
		}
		/// <summary>
		/// hrefType is set by y() and may be replaced in k(), so it and the accessors below reflect
		/// the last M() call.
		/// </summary>
		public string P()
		{
			return this.hrefType;
		}
		public string w()
		{
			return this.resultType;
		}
		public bool O()
		{
			return this.entityHref;
		}
		public string[] F()
		{
			return this.referencedColumns.B();
		}
		public string N()
		{
			return this.queryString;
		}
		public bool eb()
		{
			return this.enabled;
		}
		public string ee()
		{
			return this.tableName;
		}
		public tKp eM()
		{
			return this.query;
		}
		public yG ey()
		{
			return this.cru;
		}
	}
}
