/*
 * Builds name lookups from a statement's select list: function and expression columns become CyX
 * evaluators, and constant columns become literals. Both are stored under the uppercased column
 * alias t(). Y (or F, given a query) clears both maps and collects again, recursing into
 * subqueries so that their items go into the same maps. oy and ou uppercase the name they are
 * given as well, so lookups ignore case, and an unknown name gives null.
 */
using System;

namespace eo160m
{
	internal class CyZ : CyF
	{
		private Xo context;
		private CyU provider;
		private string scope;
		private ClW<string, Sp> functions = new ClW<string, Sp>();
		private ClW<string, CmA> constants = new ClW<string, CmA>();
		public CyZ(Xo context)
		{
			this.context = context;
			this.provider = context.Y();
			this.scope = null;
		}
		public Sp oy(string name)
		{
			string key = name.ToUpper();
			Sp found;
			if (this.functions.ContainsKey(key))
			{
				found = this.functions.K(key);
			}
			else
			{
				found = null;
			}
			Sp result = found;
			return result;
		}

		public CmA ou(string name)
		{
			string key = name.ToUpper();
			CmA found;
			if (this.constants.ContainsKey(key))
			{
				found = this.constants.K(key);
			}
			else
			{
				found = null;
			}
			CmA result = found;
			return result;
		}

		public void m(string scope)
		{
			this.scope = scope;
		}

		public void F(CJH query, ClW<string, ZW> tables)
		{
			this.Y(query.D(), tables);
		}

		public void Y(CoC statement, ClW<string, ZW> tables)
		{
			// A null map is replaced by an empty one. A non-null map is filled in place with the
			// table info fetched during collection.
			if (tables == null)
			{
				tables = new ClW<string, ZW>();
			}
			this.functions.Clear();
			this.constants.Clear();
			this.Collect(statement, tables);
		}

		private void Collect(CoC statement, ClW<string, ZW> tables)
		{
			Cod<Con> columns = null;
			CmI table = null;
			if (statement is CJZ)
			{
				columns = statement.pf();
				table = statement.ps();
			}
			else
			{
				if (statement is Com && ((Com)statement).nn() != null)
				{
					columns = ((Com)statement).nn().pf();
					table = ((Com)statement).nn().ps();
				}
			}
			if (columns != null)
			{
				string catalogName = null;
				string schemaName = null;
				string tableName = "";
				if (table != null)
				{
					catalogName = table.e();
					schemaName = table.l();
					tableName = table.c();
				}
				int num = 0;
				while (columns != null && num < columns.e())
				{
					Con column = columns.j(num);
					ZW info = null;
					// Table info is fetched through context.u once per lowercased table name and
					// cached in tables. When there is no table name, info stays null.
					if (column is CJo || column is CJG)
					{
						if (!WI.pm(tableName))
						{
							string key = tableName.ToLower();
							if (tables.ContainsKey(key))
							{
								info = tables.K(key);
							}
							else
							{
								info = this.context.u(catalogName, schemaName, tableName);
								tables.m(key, info);
							}
						}
						CJo call;
						if (column is CJo)
						{
							call = (CJo)column;
						}
						else
						{
							if (column is CJG)
							{
								// A CJG is wrapped as an EXPR call with its expression as the only
								// argument, and it carries the alias when there is one.
								Cod<Cov> arguments = new Cod<Cov>();
								arguments.Add(column.EL());
								string alias = null;
								if (column.EC())
								{
									alias = column.t();
								}
								if (!WI.pm(alias))
								{
									call = new CJo("EXPR", alias, arguments);
								}
								else
								{
									call = new CJo("EXPR", arguments);
								}
							}
							else
							{
								throw CyE.I("Invalid column name '{0}'.", column.D(), new object[0]);
							}
						}
						string functionScope;
						// A scope set through m wins; otherwise the FunctionScope property is
						// read, with an empty default.
						if (this.scope == null)
						{
							functionScope = EBQ.j.Y(CAm.FunctionScope, "");
						}
						else
						{
							functionScope = this.scope;
						}
						// Building the CyX here validates the call, so an unknown function or a
						// wrong argument count throws during collection.
						this.functions.m(column.t().ToUpper(), CyX.J(this.context, this.provider, statement, call, tableName, info, functionScope));
					}
					else
					{
						if (column is CoZ)
						{
							this.constants.m(column.t().ToUpper(), column.pB());
						}
						else
						{
							if (column is CmE)
							{
								CmU subquery = (CmU)((CmE)column).EL();
								if (subquery != null)
								{
									// Subquery items go into the same maps and share the same
									// table cache.
									this.Collect(subquery.R(), tables);
								}
							}
						}
					}
					num++;
				}
			}
		}
	}
}
