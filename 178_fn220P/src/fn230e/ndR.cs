/*
 * Rewrites a parsed statement before it runs so that reads of certain tables are narrowed by a
 * parent-table subquery and by login and user values read from the connection. yM checks the
 * statement kind, asks BuildParentFilter for extra criteria, and merges them into the WHERE clause
 * through CriteriaAppender before handing off to the base class. BuildParentFilter chooses a rule
 * by the lowercased table name, writes a SELECT over that table whose WHERE holds the subquery,
 * parses it and returns the criteria taken from the parse. HasAnyColumn walks the existing
 * criteria and records matches in matchedCriteria; later branches read that map, and
 * RemoveCriteria strips matched conditions from the statement.
 */
using System;
namespace fn230e
{
	internal class ndR : yd
	{
		private ME connection;

		/// <summary>
		/// Filled by HasAnyColumn when collect is set. A call with reset set first replaces it with
		/// an empty map, so it holds only the matches from the latest such walk. BuildParentFilter
		/// reads it right after those walks.
		/// </summary>
		private OdG<string, Hua> matchedCriteria;

		public ndR(ME a, Ra b) : base(a, b)
		{
			connection = a;
		}

		/// <summary>
		/// The statement is changed only when its kind is HQE.O and BuildParentFilter returns
		/// criteria. The Qd call runs only after such a change, and the base call runs in every
		/// case.
		/// </summary>
		public override PV yM(MJ command, OVE behavior, int flags)
		{
			OVd statement = command.TQ();
			bool rewritten = false;
			if (statement.q().m() == HQE.O)
			{
				HuW parentFilter = BuildParentFilter(statement);
				if (parentFilter != null)
				{
					CriteriaAppender appender = new CriteriaAppender(parentFilter);
					appender.Apply(statement.q().U());
					rewritten = true;
				}
			}
			if (rewritten)
			{
				new Qd(connection, null).kc(statement.q());
			}
			PV m = base.yM(command, behavior, flags);
			return m;
		}

		/// <summary>
		/// Returns null, leaving the statement untouched, when no rule fits the table or the query
		/// already filters on the parent key. The branches form an else-if chain, so a name
		/// matching several tests follows the first one. For example, a name containing both
		/// "expensegroupconfiguration" and "reportdetails" gets the first rule.
		/// </summary>
		private HuW BuildParentFilter(OVd statement)
		{
			string reportLimit = aB.MK(connection.kE("ReportLimit"), "25");
			string userId = ndM.bg(connection, "userid");
			string loginId = ndM.bg(connection, "loginid");
			// userScoped comes from ndM.bN over the login and user values. The ReportComments,
			// Expenses and reports branches use it to choose between a literal 'ALL' filter and
			// filters built from the collected conditions.
			bool userScoped = ndM.bN(loginId, userId);
			HyE select = statement.q().v();
			string table = select.H().ToLower();
			HuW result = null;
			if (table.Contains("expensegroupconfiguration") && !aB.MC(table, "expensegroupconfigurations"))
			{
				if (select.rQ() == null || !HasColumn(select.rQ(), "expensegroupconfigurationid"))
				{
					nnx query = new nnx();
					query.Wi("SELECT * FROM " + table + " WHERE ExpenseGroupConfigurationId IN (SELECT ExpenseGroupConfigurations.Id FROM ExpenseGroupConfigurations");
					// Passing collect and reset rebuilds matchedCriteria, so the "loginid" lookup
					// just below reads conditions from this statement. Those values go into the
					// parent subquery instead of the ndM.Y clause.
					if (HasAnyColumn(select.rQ(), new string[1]
					{
						"LoginId"
					}, true, true))
					{
						string loginIds = ndM.aF(matchedCriteria.Mx("loginid"));
						query.Wi(" WHERE [ExpenseGroupConfigurations].[LoginId] IN (").Wi(loginIds)
							.Wi(")");
					}
					else
					{
						// When ndM.ax reports false, the fallback text passed to ndM.Y is empty.
						string allUsers = (ndM.ax(connection) ? " WHERE [ExpenseGroupConfigurations].[LoginId] = 'ALL'" : "");
						query.Wi(ndM.Y(loginId, userId, " WHERE [ExpenseGroupConfigurations].", allUsers));
					}
					query.Wi(")");
					result = HyO.G(query.ToString()).v().rQ();
				}
			}
			else if (table.Contains("trip") && !table.Equals("trips"))
			{
				if (select.rQ() == null || !HasColumn(select.rQ(), "tripid"))
				{
					nnx query = new nnx();
					// Unlike the expense group branch, this passes a bare " WHERE " to ndM.Y with
					// no table prefix.
					query.Wi("SELECT * FROM [" + table + "] WHERE [TripId] IN (SELECT [Trips].[Id] FROM [Trips]");
					if (HasAnyColumn(select.rQ(), new string[1]
					{
						"loginid"
					}, true, true))
					{
						string loginIds = ndM.aF(matchedCriteria.Mx("loginid"));
						query.Wi(" WHERE [Trips].[LoginId] IN (").Wi(loginIds)
							.Wi(")");
					}
					else
					{
						string allUsers = (ndM.ax(connection) ? " WHERE [Trips].[LoginId] = 'All'" : "");
						query.Wi(ndM.Y(loginId, userId, " WHERE ", allUsers));
					}
					query.Wi(")");
					result = HyO.G(query.ToString()).v().rQ();
				}
			}
			else if (aB.MC(table, "formfields"))
			{
				if (select.rQ() == null || !HasColumn(select.rQ(), "formid"))
				{
					HyO parsed = HyO.G("Select * FROM " + table + " WHERE FormId IN (SELECT Forms.Id FROM Forms)");
					result = parsed.v().rQ();
				}
			}
			else if (aB.MC(table, "usersdetails"))
			{
				if (select.rQ() == null || !HasColumn(select.rQ(), "loginid"))
				{
					nnx where = new nnx();
					where.Wi(" WHERE LoginId ");
					// A login value is compared directly, with quotes doubled by EscapeLiteral.
					// Otherwise the filter falls back to the LoginID values of rows in Users whose
					// Active is 'true'.
					if (!aB.yj(loginId))
					{
						where.Wi("= '").Wi(EscapeLiteral(loginId)).Wi("'");
					}
					else
					{
						where.Wi("IN (SELECT Users.LoginID FROM Users WHERE Active = 'true')");
					}
					HyO parsed = HyO.G("Select * FROM " + table + where.ToString());
					result = parsed.v().rQ();
				}
			}
			else if (table.Contains("reportdetails"))
			{
				if (select.rQ() == null || !HasColumn(select.rQ(), "reportid"))
				{
					nnx query = new nnx();
					query.Wi("SELECT * FROM " + table + " WHERE ReportId IN (SELECT Reports.Id FROM Reports");
					// On this path the subquery is narrowed only when login conditions were
					// collected. A LIMIT is added inside it only when select.v() is positive.
					if (ndM.ax(connection))
					{
						if (HasAnyColumn(select.rQ(), new string[1]
						{
							"loginId"
						}, true, true))
						{
							string loginIds = ndM.aF(matchedCriteria.Mx("loginid"));
							query.Wi(" WHERE Reports.LoginId IN (").Wi(loginIds)
								.Wi(")");
							if (select.v() > 0)
							{
								query.Wi(" LIMIT ").Wi(select.v());
							}
						}
						query.Wi(")");
						result = HyO.G(query.ToString()).v().rQ();
					}
					else
					{
						HyO parsed;
						int limit;
						// The query's own select.v() is used only for the exact table
						// "reportdetails" and when it is not -1. Otherwise reportLimit decides.
						// For example, "25" parses and gives "LIMIT 25", while an empty value,
						// "-1" or non-numeric text gives no LIMIT.
						if (aB.MC(table, "reportdetails") && select.v() != -1)
						{
							parsed = HyO.G("Select * FROM " + table + " WHERE ReportId IN (SELECT Reports.Id FROM Reports LIMIT " + select.v() + ")");
						}
						else if (aB.yj(reportLimit) || aB.MC(reportLimit, "-1") || !int.TryParse(reportLimit, out limit))
						{
							parsed = HyO.G("Select * FROM " + table + " WHERE ReportId IN (SELECT Reports.Id FROM Reports)");
						}
						else
						{
							parsed = HyO.G("Select * FROM " + table + " WHERE ReportId IN (SELECT Reports.Id FROM Reports LIMIT " + limit + ")");
						}
						result = parsed.v().rQ();
					}
				}
			}
			else if (aB.MC(table, "ReportComments") || aB.MC(table, "Expenses"))
			{
				if (ndM.ax(connection))
				{
					HuW criteria = select.rQ();
					nnx query = new nnx();
					// On this path rows are matched as (userid, ReportId) pairs from a join of
					// Reports with UsersV4 on owner login and user name. The WHERE after the join
					// is filled in by the cases below.
					query.Wi("SELECT * FROM ").Wi(table).Wi(" WHERE (userid, ReportId) IN (")
						.Wi("SELECT [UsersV4].[Id] AS UserId,[Reports].[Id] AS ReportId")
						.Wi(" FROM [Reports] ")
						.Wi("INNER JOIN [UsersV4] ON [Reports].[OwnerLoginID] = [UsersV4].[UserName]")
						.Wi(" WHERE ");
					bool filtered = criteria != null && HasAnyColumn(select.rQ(), new string[2]
					{
						"userid",
						"reportid"
					}, true, true);
					// With no userid or reportid condition and a scoped user, the join is limited
					// to LoginId 'ALL'.
					if (!filtered && userScoped)
					{
						query.Wi("[Reports].[LoginId] = 'ALL'");
					}
					else if (HasAnyColumn(criteria, new string[2]
					{
						"userid",
						"reportid"
					}, true, true) || !userScoped)
					{
						if (matchedCriteria.D() == 0)
						{
							query.Wi(ndM.P(loginId, userId, 2, "", ""));
						}
						else if (matchedCriteria.D() == 1)
						{
							if (matchedCriteria.Mx("userid") != null)
							{
								string userIds = ndM.aF(matchedCriteria.Mx("userid"));
								// The collected user ids move into the subquery, and the userid
								// conditions are removed from the statement so they are not
								// applied twice.
								RemoveCriteria(new string[1]
								{
									"userid"
								}, select);
								query.Wi("[UsersV4].[Username] IN ( SELECT [UsersV4].[Username] FROM [usersV4] WHERE [UsersV4].[id] IN (")
									.Wi(userIds)
									.Wi("))");
								query.Wi(" AND [Reports].[OwnerLoginID] IN ( SELECT [UsersV4].[Username] FROM [usersV4] WHERE [UsersV4].[id] IN (")
									.Wi(userIds)
									.Wi("))");
							}
							else if (matchedCriteria.Mx("reportid") != null)
							{
								Hua reportCriteria = matchedCriteria.Mx("reportid");
								if (!userScoped)
								{
									// When the user is not scoped, the joined subquery is dropped
									// and the text restarts as a plain filter from ndM.P. Because
									// the restarted text is not empty, the closing parenthesis is
									// still added below.
									query.G(0);
									query.Wi("SELECT * FROM ").Wi(table).Wi("  WHERE (")
										.Wi(ndM.P(loginId, userId, "", ""));
								}
								else
								{
									string reportIds = ndM.aF(reportCriteria);
									RemoveCriteria(new string[1]
									{
										"reportid"
									}, select);
									query.Wi("[Reports].[Id] IN (").Wi(reportIds).Wi(")")
										.Wi(ndM.P(loginId, userId, 0, " AND ", ""));
								}
							}
						}
						else
						{
							// With more than one collected condition, or in the outer else,
							// query.G is called with 0. The query.G() > 0 check that follows then
							// skips building a filter for those cases.
							query.G(0);
						}
					}
					else
					{
						query.G(0);
					}
					if (query.G() > 0)
					{
						query.Wi(")");
						result = HyO.G(query.ToString()).v().rQ();
					}
				}
				else if (select.rQ() == null || !HasColumn(select.rQ(), "reportid"))
				{
					HyO parsed = HyO.G("SELECT * FROM " + table + " WHERE ReportId IN (SELECT Reports.Id FROM Reports)");
					result = parsed.v().rQ();
				}
			}
			else if (aB.MC(table, "reports"))
			{
				if (ndM.ax(connection))
				{
					HuW reports = null;
					// Collects conditions on any of four columns. Only two cases yield a filter:
					// no such condition at all, or only an id condition. Filtering by loginId or
					// OwnerLoginId returns null, and so does every call where ndM.ax reports
					// false.
					bool filtered = select.rQ() != null && HasAnyColumn(select.rQ(), new string[4]
					{
						"OwnerLoginId",
						"loginId",
						"id",
						"username"
					}, true, true);
					if (!filtered)
					{
						HyO parsed = HyO.G("SELECT * FROM " + table + " WHERE [Reports]." + ndM.Y(loginId, userId, "", "[LoginId] = 'ALL'"));
						reports = parsed.v().rQ();
					}
					else if (!HasAnyColumn(select.rQ(), new string[2]
					{
						"loginId",
						"OwnerLoginId"
					}, true, true) && HasColumn(select.rQ(), "id"))
					{
						HyO parsed = HyO.G("SELECT * FROM " + table + " WHERE [Reports]." + ndM.Y(loginId, userId, "", "[LoginId]='ALL'"));
						reports = parsed.v().rQ();
						if (userScoped)
						{
							// The return value of this call is not used here.
							ndM.Y(connection, table, "id");
						}
					}
					result = reports;
				}
			}
			else if (aB.MC(table, "ExpenseDetails"))
			{
				string[] keyColumns;
				string parentQuery;
				nnx query = new nnx();
				// The key tuple compared against Expenses has three columns when ndM.ax reports
				// true (expenseid, reportid, userid), and two otherwise.
				if (ndM.ax(connection))
				{
					keyColumns = new string[3]
					{
						"expenseid",
						"reportid",
						"userid"
					};
					parentQuery = "(SELECT [Expenses].[ExpenseId],[Expenses].[ReportId],[Expenses].[UserId] FROM Expenses";
					query.Wi("SELECT * FROM ").Wi(table).Wi(" WHERE ");
				}
				else
				{
					keyColumns = new string[2]
					{
						"expenseid",
						"reportid"
					};
					parentQuery = "(SELECT [Expenses].[ExpenseId],[Expenses].[ReportId] FROM Expenses";
					query.Wi("SELECT * FROM ").Wi(table).Wi(" WHERE ");
				}
				// When no key column is filtered, the whole key tuple must appear in the
				// unfiltered Expenses subquery.
				if (select.rQ() == null || !HasAnyColumn(select.rQ(), keyColumns, true, true))
				{
					query.Wi(" (").Wi(ndM.Jh(keyColumns, "ExpenseDetails")).Wi(") IN ").Wi(parentQuery)
						.Wi(")");
					result = HyO.G(query.ToString()).v().rQ();
				}
				else if (matchedCriteria.D() >= keyColumns.Length)
				{
					query.Wi("(").Wi(ndM.Jh(keyColumns, "ExpenseDetails")).Wi(") IN ");
					query.Wi(parentQuery).Wi(" WHERE (")
						.Wi(BuildCriteria(keyColumns, statement.q().v().rQ()))
						.Wi("))");
					RemoveCriteria(keyColumns, select);
					result = HyO.G(query.ToString()).v().rQ();
				}
			}
			else if (aB.MC(table, "UsersV4"))
			{
				if (ndM.ax(connection))
				{
					nnx query = new nnx();
					query.Wi("SELECT * FROM ").Wi(table).Wi(" WHERE ");
					// Username is preferred: a login value is used only when the query has no
					// username condition. Otherwise an id condition is added from userId. If
					// neither applies, no filter is built. HasColumn on null criteria returns
					// false.
					if (!HasColumn(select.rQ(), "username") && !aB.yj(loginId))
					{
						query.Wi("[UsersV4].[Username] = '").Wi(EscapeLiteral(loginId)).Wi("'");
					}
					else if (!HasColumn(select.rQ(), "id") && !aB.yj(userId))
					{
						query.Wi("[UsersV4].[Id] = '").Wi(EscapeLiteral(userId)).Wi("'");
					}
					else
					{
						query.G(0);
					}
					result = ((query.G() > 0) ? HyO.G(query.ToString()).v().rQ() : null);
				}
				else if (select.rQ() == null || !HasColumn(select.rQ(), "username"))
				{
					// Without ndM.ax, the filter uses the connection's "username" property, and
					// only when ndM.ao reports true.
					if (ndM.ao(connection))
					{
						string userName = connection.kE("username");
						nnx query = new nnx();
						query.Wi("SELECT * FROM ").Wi(table).Wi(" WHERE [UsersV4].[Username] = '")
							.Wi(EscapeLiteral(userName))
							.Wi("'");
						result = HyO.G(query.ToString()).v().rQ();
					}
				}
			}
			else if (aB.gx(new string[4]
			{
				"Attendees",
				"Entries",
				"Itemizations",
				"EntryAttendeeAssociations"
			}, table, true) && ndM.ax(connection))
			{
				HuW criteria = select.rQ();
				if (criteria == null || !HasColumn(criteria, "loginid"))
				{
					string[] parts = new string[6]
					{
						"SELECT * FROM ",
						table,
						" WHERE [",
						table,
						"].",
						ndM.Y(loginId, userId, "", "[LoginId]='ALL'")
					};
					HyO parsed = HyO.G(string.Concat(parts));
					result = parsed.v().rQ();
				}
			}
			else if (aB.MC(table, "ReceiptImages") && ndM.ax(connection))
			{
				HuW criteria = select.rQ();
				if (criteria == null || !HasColumn(criteria, "loginId"))
				{
					string[] parts = new string[6]
					{
						"SELECT * FROM ",
						table,
						" WHERE [",
						table,
						"].",
						ndM.Y(loginId, userId, "", "[LoginId] IN (SELECT [UsersV4].[Username] FROM [UsersV4])")
					};
					HyO parsed = HyO.G(string.Concat(parts));
					result = parsed.v().rQ();
				}
			}
			return result;
		}

		/// <summary>
		/// Doubles each single quote so that a value placed between quotes stays one SQL string
		/// literal; for example, a'b becomes a''b. Null passes through as null.
		/// </summary>
		private static string EscapeLiteral(string value)
		{
			return (value == null) ? null : value.Replace("'", "''");
		}

		/// <summary>
		/// Rebuilds SQL text for the conditions on the given columns. HIx.bw nodes are joined by
		/// their operator value, and every other node kind yields an empty string. A matching leaf
		/// whose right side is HQn or Huk emits the column, condition.Y() and the values from
		/// ndM.aF in parentheses. A matching leaf of any other kind emits only the column name.
		/// </summary>
		private string BuildCriteria(string[] columns, HGz criteria)
		{
			nnx c = new nnx();
			if (criteria is HuE && ((HuE)criteria).v() == HIx.bw)
			{
				HuE andNode = (HuE)criteria;
				string left = BuildCriteria(columns, andNode.m());
				string right = BuildCriteria(columns, andNode.X());
				if (!aB.yj(left))
				{
					c.Wi(left).Wi(" ");
				}
				if (!aB.yj(right))
				{
					// The operator is written only when a left part exists, so a lone right part
					// carries no leading operator.
					if (c.G() > 0)
					{
						c.Wi(andNode.v());
					}
					c.Wi(" ").Wi(right);
				}
			}
			else if (criteria is Hua)
			{
				Hua condition = (Hua)criteria;
				if (condition.P() is Huz && aB.gx(columns, ((Huz)condition.P()).P(), true))
				{
					c.Wi(((Huz)condition.P()).P());
					if (condition.q() is HQn || condition.q() is Huk)
					{
						c.Wi(" ").Wi(condition.Y()).Wi(" (")
							.Wi(ndM.aF(condition))
							.Wi(")");
					}
				}
			}
			string m = c.ToString();
			return m;
		}

		/// <summary>
		/// The stripped tree is computed before the statement is given null. Only a non-null
		/// remainder is re-applied through CriteriaAppender. If every condition named a listed
		/// column, nothing is re-applied.
		/// </summary>
		private void RemoveCriteria(string[] columns, MIVAVIK statement)
		{
			HuW remaining = (HuW)StripColumns(columns, statement.rQ());
			statement.Jh(null);
			if (remaining != null)
			{
				CriteriaAppender appender = new CriteriaAppender(remaining);
				appender.Apply(statement);
			}
		}

		/// <summary>
		/// Drops each Hua leaf whose Huz column is listed. When one side of a HuE disappears, the
		/// other side takes the node's place. A HuE is rebuilt with its original operator only when
		/// both sides survive. Any node kind other than HuE and Hua yields null.
		/// </summary>
		private HGz StripColumns(string[] columns, HGz criteria)
		{
			HGz result;
			if (criteria is HuE)
			{
				HuE node = (HuE)criteria;
				HuW left = (HuW)StripColumns(columns, node.m());
				HuW right = (HuW)StripColumns(columns, node.X());
				if (left != null && right != null)
				{
					result = new HuE(left, node.v(), right);
				}
				else if (left != null)
				{
					result = left;
				}
				else
				{
					result = right;
				}
			}
			else if (criteria is Hua)
			{
				Hua condition = (Hua)criteria;
				if (!(condition.P() is Huz) || !aB.gx(columns, ((Huz)condition.P()).P(), true))
				{
					result = condition;
				}
				else
				{
					result = null;
				}
			}
			else
			{
				result = null;
			}
			return result;
		}

		private bool HasColumn(HGz criteria, string column)
		{
			string[] c = new string[1]
			{
				column
			};
			return HasAnyColumn(criteria, c, false, false);
		}

		/// <summary>
		/// reset applies only at the top call. It is cleared before the recursion, so the child
		/// walks add to the same map. Only HIx.bw nodes are searched through, so conditions under
		/// any other HuE operator are never found.
		/// </summary>
		private bool HasAnyColumn(HGz criteria, string[] columns, bool collect, bool reset)
		{
			if (reset)
			{
				matchedCriteria = new OdG<string, Hua>();
				reset = false;
			}
			if (criteria is HuE)
			{
				HuE node = (HuE)criteria;
				HIx op = node.v();
				if (op == HIx.bw)
				{
					bool left = HasAnyColumn(node.m(), columns, collect, reset);
					bool right = HasAnyColumn(node.X(), columns, collect, reset);
					return left || right;
				}
			}
			else if (criteria is HuR)
			{
				bool found = false;
				HuR condition = (HuR)criteria;
				if (condition.P() is Huk)
				{
					Huk list = (Huk)condition.P();
					HGz[] items = list.v();
					// found is overwritten on each Huz item, so the result reflects the last such
					// item in the list. With collect set, every matching item is still recorded.
					for (int index = 0; index < items.Length; index++)
					{
						HGz item = items[index];
						if (item is Huz)
						{
							string name = ((Huz)item).P();
							found = aB.gx(columns, name, true);
							if (found && collect)
							{
								matchedCriteria.dW(aB.kd(name), condition);
							}
						}
					}
				}
				else if (condition.P() is Huz)
				{
					Huz column = (Huz)condition.P();
					found = aB.gx(columns, column.P(), true);
					if (found && collect)
					{
						matchedCriteria.dW(aB.kd(column.P()), condition);
					}
				}
				return found;
			}
			else if (criteria is Hua)
			{
				Hua condition = (Hua)criteria;
				HMB kind = condition.K();
				// Only conditions of kind HMB.v or HMB.Q count. With collect set, the map is
				// created here if no reset walk has run yet.
				if ((kind == HMB.v || kind == HMB.Q) && aB.gx(columns, condition.R(), true))
				{
					if (collect)
					{
						if (matchedCriteria == null)
						{
							matchedCriteria = new OdG<string, Hua>();
						}
						matchedCriteria.dW(aB.kd(condition.R()), condition);
					}
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Adds its criteria once, at the first ky call where bau equals HMd.Where. When the
		/// statement has no criteria there, the added criteria become the whole WHERE. Otherwise
		/// they are joined after the existing ones with HIx.bw.
		/// </summary>
		private sealed class CriteriaAppender : xP
		{
			private HuW extraCriteria;

			private bool applied = false;

			public CriteriaAppender(HuW criteria)
			{
				extraCriteria = criteria;
				// Built with null, it starts as already applied, so Apply leaves the statement
				// unchanged.
				applied = criteria == null;
			}

			public void Apply(MIVAVIK statement)
			{
				kc(statement);
			}

			protected override bool kc(MIVAVIK a)
			{
				return base.kc(a);
			}

			protected override HuW ky(HuW a)
			{
				if (bau == HMd.Where && !applied)
				{
					applied = true;
					a = ((a == null) ? extraCriteria : new HuE(a, HIx.bw, extraCriteria));
				}
				return base.ky(a);
			}
		}
	}
}
