/*
 * Computes four derived query properties from a parsed statement and its column metadata: a filter
 * expression, a field list, an XML body for create and update, and a comma-joined list of delete
 * keys. cp stores the passed context in current before dispatching, and every private builder
 * reads the statement (current.u), the bound parameters (current.B) and the column metadata
 * (current.i) from it, so they give meaningful results only inside a cp call. Each builder walks
 * the condition tree recursively, treating sO nodes as boolean branches with children B and h and
 * every other node as an sz comparison. Names not handled here fall through to the base class.
 */
using System;
using System.Data.Common;
using System.Resources;
namespace beldatia
{
	internal class FBO : NF
	{
		/// <summary>
		/// These four property names match the keys that FBx.G reads back from the query object
		/// ("Query", "IntacctColumns", "RequestXML", "DeleteKeys").
		/// </summary>
		public static string u = "Query";

		public static string cfa = "IntacctColumns";

		public static string v = "RequestXML";

		public static string D = "DeleteKeys";
		/// <summary>
		/// Context of the cp call in progress; overwritten on every call, so one instance should
		/// not serve two calls at once.
		/// </summary>
		private xQ current;

		/// <summary>
		/// Root path prefixes for the path/value pairs that FNx turns into XML; the first path
		/// segment becomes the operation element.
		/// </summary>
		private static string UpdatePath = "/update/";

		private static string CreatePath = "/create/";

		/// <summary>
		/// Extends the base list of property names with the four names computed here, in addition
		/// to whatever the base supplies.
		/// </summary>
		public override FgI<string> Bd()
		{
			FgI<string> names = base.Bd();
			names.Add(u);
			names.Add(cfa);
			names.Add(v);
			names.Add(D);
			FgI<string> result = names;
			return result;
		}

		/// <summary>
		/// Dispatches on the property name by Fgs.J comparison against each field; the context is
		/// saved first because the builders take no parameters.
		/// </summary>
		public override string cp(string name, xQ context)
		{
			current = context;
			string result;
			if (Fgs.J(name, u))
			{
				result = this.BuildQuery();
			}
			else if (Fgs.J(name, cfa))
			{
				result = GetColumnList();
			}
			else if (Fgs.J(name, v))
			{
				result = BuildRequestXml();
			}
			else if (Fgs.J(name, D))
			{
				result = GetDeleteKeys();
			}
			else
			{
				result = base.cp(name, context);
			}
			return result;
		}

		/// <summary>
		/// Builds the comma-separated field list for readByQuery; returns an empty string when the
		/// statement has no select part or no column list.
		/// </summary>
		private string GetColumnList()
		{
			string fields = "";
			FgI<FuB> columns = current.i;
			if (current.u.X() != null && current.u.X().s() != null)
			{
				if (columns != null)
				{
					// Only the first selected entry is checked for "*", so "*" must appear alone
					// to expand to every column.
					if (current.u.X().s().C(0).Equals("*"))
					{
						foreach (FuB column in columns)
						{
							if (!fields.Equals(""))
							{
								fields += ",";
							}
							fields += column.Ot("other:internalName");
						}
					}
					else
					{
						// With metadata, each selected name is swapped for its internal name; a
						// name matching no ColumnName adds nothing. Example: selecting Name and
						// Bogus, where Name maps to NAME, gives "NAME".
						foreach (string selected in current.u.X().s())
						{
							foreach (FuB column in columns)
							{
								if (Fgs.J(selected, column.Ot("ColumnName")))
								{
									if (!fields.Equals(""))
									{
										fields += ",";
									}
									fields += column.Ot("other:internalName");
									break;
								}
							}
						}
					}
				}
				else
				{
					// Without metadata, "*" or the selected names are passed through unchanged,
					// joined by commas.
					if (current.u.X().s().C(0).Equals("*"))
					{
						fields = "*";
					}
					else
					{
						foreach (string selected in current.u.X().s())
						{
							if (!fields.Equals(""))
							{
								fields += ",";
							}
							fields += selected;
						}
					}
				}
			}
			string result = fields;
			return result;
		}

		/// <summary>
		/// Produces the create or update XML body by collecting parallel lists of paths and values
		/// and handing them to FNx.
		/// </summary>
		private string BuildRequestXml()
		{
			int count = -1;
			// The statement text's prefix decides the branch: text starting with UPDATE uses the
			// update part F(), anything else the insert part r().
			bool isUpdate = current.u.I().StartsWith("UPDATE");
			FgI<xd> parameters = current.B;
			FgI<FuB> columns = current.i;
			FQx paths = new FQx();
			FQx values = new FQx();
			string path;
			string table;
			if (isUpdate)
			{
				count = current.u.F().w.K();
			}
			else
			{
				count = current.u.r().w.K();
			}
			path = isUpdate ? UpdatePath : CreatePath;
			// Paths and values are kept at equal length; the empty values for the root and table
			// paths make them container elements.
			paths.Add(path);
			values.Add("");
			table = isUpdate ? current.u.F().bee : current.u.r().bee;
			path += table;
			paths.Add(path);
			values.Add("");
			if (isUpdate)
			{
				// For updates the key comparisons from the WHERE clause are added before the
				// assigned fields.
				AddWhereKeys(paths, values, path);
			}
			for (int index = 0; index < count; index++)
			{
				sx item;
				if (isUpdate)
				{
					item = current.u.F().w.C(index);
				}
				else
				{
					item = current.u.r().w.C(index);
				}
				// Each field path comes from its internal name with dots turned into slashes.
				// Example: inserting into CUSTOMER a column whose internal name is CONTACT.NAME
				// gives "/create/CUSTOMER/CONTACT/NAME".
				string itemPath = path + "/" + FBx.P(columns, item.j).Replace(".", "/");
				// When the value node is flagged by F(), its text names a bound parameter and the
				// parameter's value is used; otherwise the literal text is used.
				string itemValue = item.c.F() ? xg.N(parameters, item.c.q).m.ToString() : item.c.q;
				paths.Add(itemPath);
				values.Add(itemValue);
			}
			FNx writer = new FNx(paths, values);
			writer.o(false);
			string xml = writer.ToString();
			return xml;
		}

		/// <summary>
		/// Returns an empty string when the statement has no delete part or no condition tree.
		/// </summary>
		private string GetDeleteKeys()
		{
			FgR keys = new FgR();
			if (current.u != null && current.u.s() != null && current.u.s().t != null)
			{
				CollectDeleteKeys(current.u.s().t, keys);
			}
			string result = keys.ToString();
			return result;
		}

		/// <summary>
		/// AND and OR branches are treated alike here; every qualifying comparison adds a key.
		/// </summary>
		private void CollectDeleteKeys(sv node, FgR keys)
		{
			if (node is sO)
			{
				CollectDeleteKeys(((sO)node).B, keys);
				CollectDeleteKeys(((sO)node).h, keys);
			}
			else
			{
				FgI<xd> parameters = current.B;
				FgI<FuB> columns = current.i;
				sz condition = (sz)node;
				string columnName = condition.ber.q;
				// Only columns whose metadata marks other:isDeleteKey contribute; with no metadata
				// nothing qualifies.
				if (FBx.X(columns, columnName, true))
				{
					string value = condition.bet.F() ? xg.N(parameters, condition.bet.q).m.ToString() : condition.bet.q;
					// Values for which Fmy.PQ is true are skipped; the rest are XML-escaped and
					// comma-joined. Example: RECORDNO = 7 OR RECORDNO = 9 gives "7,9".
					if (!Fmy.PQ(value))
					{
						if (!keys.ToString().Equals(""))
						{
							keys.UE(",");
						}
						keys.UE(System.Security.SecurityElement.Escape(value));
					}
				}
			}
		}

		/// <summary>
		/// Turns the select part's condition tree into the filter text for readByQuery; empty when
		/// there is no condition.
		/// </summary>
		private string BuildQuery()
		{
			FgR query = new FgR();
			if (current.u != null && current.u.X() != null && current.u.X().t != null)
			{
				AppendCondition(current.u.X().t, query);
			}
			string result = query.ToString();
			return result;
		}

		private void AppendCondition(sv node, FgR query)
		{
			if (node is sO)
			{
				AppendCondition(((sO)node).B, query);
				// Branches are written in order as left, lowercased operator, right, without
				// adding parentheses.
				query.UE(" " + ((sO)node).l.ToString().ToLower() + " ");
				AppendCondition(((sO)node).h, query);
			}
			else
			{
				FgI<xd> parameters = current.B;
				FgI<FuB> columns = current.i;
				sz condition = (sz)node;
				// Column names are mapped through FBx.P, so names containing an underscore are
				// replaced by their internal names.
				string columnName = FBx.P(columns, condition.ber.q);
				string op = condition.bes;
				string value = condition.bet.F() ? xg.N(parameters, condition.bet.q).m.ToString() : condition.bet.q;
				// The value is XML-escaped before quoting because the text is placed inside the
				// query element of the request.
				value = System.Security.SecurityElement.Escape(value);
				// Values for which Fmy.SE is false are quoted, with true and false first turned
				// into T and F. Example: Active = true becomes "'T'".
				if (!Fmy.SE(value))
				{
					if (Fgs.J(value, "false"))
					{
						value = "F";
					}
					else if (Fgs.J(value, "true"))
					{
						value = "T";
					}
					value = "'" + value + "'";
				}
				query.UE(columnName);
				// The operator text is passed through Fmy.Pv before being written between column
				// and value.
				query.UE(" " + Fmy.Pv(op) + " ");
				query.UE(value);
			}
		}

		private void AddWhereKeys(FQx paths, FQx values, string path)
		{
			if (current.u != null && current.u.F() != null && current.u.F().t != null)
			{
				CollectWhereKeys(current.u.F().t, paths, values, path);
			}
		}

		/// <summary>
		/// Adds one path/value pair for each comparison on a column marked isKey; comparisons on
		/// other columns are ignored.
		/// </summary>
		private void CollectWhereKeys(sv node, FQx paths, FQx values, string path)
		{
			if (node is sO)
			{
				CollectWhereKeys(((sO)node).B, paths, values, path);
				CollectWhereKeys(((sO)node).h, paths, values, path);
			}
			else
			{
				sz condition = (sz)node;
				FgI<xd> parameters = current.B;
				FgI<FuB> columns = current.i;
				string columnName = condition.ber.q;
				if (FBx.H(columns, columnName))
				{
					string value = condition.bet.F() ? xg.N(parameters, condition.bet.q).m.ToString() : condition.bet.q;
					// The key path sits directly under the table path. Example: RECORDNO = 5 on
					// CUSTOMER gives "/update/CUSTOMER/RECORDNO" with value "5".
					paths.Add(path + "/" + FBx.P(columns, columnName));
					values.Add(value);
				}
			}
		}
	}
}
