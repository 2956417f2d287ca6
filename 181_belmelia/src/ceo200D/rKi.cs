/*
 * Works out which parent table a query must read first, as a rwH.jp dependency joined on Id. YH
 * stores the current statement, and sX later uses it to find the reference column and ask
 * RequiresDependency. v then puts a WHERE on UserId or GroupId into the dependency.
 * dependencyAdded is set once a dependency is made and is not cleared in this class.
 */
using System;

namespace ceo200D
{
	internal class rKi : rwH
	{
		private tKZ statement;
		private Kp connection = null;
		private bool dependencyAdded = false;
		public rKi(Kp connection, wb settings) : base(connection, settings)
		{
			base.w = true;
			this.connection = connection;
		}
		public override Or YH(yX context, teZ target, int index)
		{
			// The statement must be captured here before base.YH, because sX reads it. Before the
			// first YH call it is null, and sX returns an empty list.
			this.statement = context.VZ().i().y();
			return base.YH(context, target, index);
		}
		public override tnc<rwH.jp> sX(string table)
		{
			tnc<rwH.jp> dependencies = new tnc<rwH.jp>();
			bool flag = this.statement != null;
			if (flag)
			{
				ter column = ruK.h(this.connection, this.statement.x());
				flag = this.RequiresDependency(column, this.statement, table);
				if (flag)
				{
					// The parent table is the part of column.Xz() before the first dot, and the
					// parent column is Id.
					rwH.jp dependency = new rwH.jp(column.A(), column.Xz().Ij('.')[0], "Id");
					this.v(dependency);
					dependencies.Add(dependency);
					this.dependencyAdded = true;
				}
			}
			return dependencies;
		}
		private bool RequiresDependency(ter column, tKZ criteria, string table)
		{
			bool result;
			bool flag = this.connection == null || column == null;
			if (flag)
			{
				result = false;
			}
			else
			{
				// flag2 holds when the criteria has no XW() or when Q lacks the lowercased column
				// name.
				bool flag2 = criteria.XW() == null || !this.Q.ContainsKey(column.A().ToLower());
				int i = 0;
				// For Events, EventAttachments and MessageAttachments (matched by rp), flag2 alone
				// decides; the checks after the loop apply only to other tables.
				while (i < rKi.dependentTables.Length)
				{
					string text2 = rKi.dependentTables[i];
					flag = table.rp(text2);
					if (flag)
					{
						result = flag2;
						return result;
					}
					i++;
				}
				// For other tables every condition must hold. No dependency may have been added
				// yet by this instance, other:reflectvalue must pass rj(false), and flag2 must
				// hold. In addition, either criteria.T for the column gives a nonzero A(), or the
				// alwaysrequesttabledependencies connection property passes rj(false).
				bool flag3 = !this.dependencyAdded && column.Xr("other:reflectvalue").rj(false);
				bool flag4 = criteria.T(column.A(), column.qE()).A() != 0;
				bool flag5 = this.connection.HK("alwaysrequesttabledependencies").rj(false);
				result = (column != null && flag3 && (flag4 || flag5) && flag2);
			}
			return result;
		}
		/// <summary>
		/// Tries UserId, then GroupId, and takes the first one that is in Q or whose connection
		/// property HK does not satisfy eL. The connection value is used when present, otherwise
		/// the statement's criteria value. Single quotes are doubled, so O'Neil gives WHERE
		/// UserId='O''Neil'. If neither name qualifies, t is left as it was.
		/// </summary>
		public void v(rwH.jp dependency)
		{
			string[] array = new string[]
			{
				"UserId",
				"GroupId"
			};
			string[] array2 = array;
			for (int i = 0; i < array2.Length; i++)
			{
				string text = array2[i];
				bool flag = !this.Q.ContainsKey(text.ToLower()) && this.connection.HK(text).eL();
				if (!flag)
				{
					string text2 = this.connection.HK(text).eL() ? vd.eD(this.statement.XW(), text) : this.connection.HK(text);
					rwH.jp target = dependency;
					array = new string[]
					{
						"WHERE ",
						text,
						"='",
						(text2 == null) ? null : text2.Replace("'", "''"),
						"'"
					};
					target.t = string.Concat(array);
					break;
				}
			}
		}
		private static string[] dependentTables = new string[]
		{
			"Events",
			"EventAttachments",
			"MessageAttachments"
		};
	}
}
