/*
 * Turns a query object into text fragments: a parenthesized filter, a comma-separated sort list, a
 * limit, a statement string and a list of column names. Each public method checks the query's
 * runtime type first and returns an empty string when it does not match. Filter text is built
 * recursively by AppendFilter, which maps condition names through the query's columns and picks
 * value types from the schema.
 */
#pragma warning disable

using System;

namespace rxo220u
{
	internal class IR
	{
		public string E(JXk query, OY schema, bool quoteNames)
		{
			ckS builder = new ckS();
			bool skip = !(query is JMR) || (query.oZ() == null);
			if (!skip)
			{
				AppendFilter(query.oZ(), builder, schema, query.oX(), quoteNames);
			}
			string text;
			text = builder.ToString();
			// AppendFilter wraps every group and condition it writes in "(" and ")". Text of two
			// characters or fewer, such as an empty builder, is returned as it is. Longer text
			// goes to cuZ.m with bounds 1 and Length-1, the positions just inside that outer pair.
			skip = text.Length <= 2;
			if (!skip)
			{
				text = cuZ.m(text, 1, text.Length - 1);
			}
			string result;
			result = text;
			return result;
		}
		/// <summary>
		/// Only a JMt query with a non-null rk() yields text. For items a (C() == 0) and b, the
		/// result is "[a] ASC, [b] DESC" when names are quoted and "a ASC, b DESC" when they are
		/// not.
		/// </summary>
		public string K(JXk query, bool quoteNames)
		{
			ckS builder = new ckS();
			bool skip = !(query is JMt);
			if (!skip)
			{
				JMt select = (JMt)query;
				skip = select.rk() == null;
				if (!skip)
				{
					Jhp<JMd> orderBy = select.rk();
					int count = 0;
					Jhl<JMd> enumerator = orderBy.m();
					try
					{
						while (true)
						{
							JMd item;
							skip = !enumerator.MoveNext();
							if (skip)
							{
								break;
							}
							item = enumerator.get_Current();
							skip = count++ == 0;
							if (!skip)
							{
								builder.Mg(", ");
							}
							skip = !quoteNames;
							if (!skip)
							{
								builder.Mg("[" + item.p() + "]");
							}
							else
							{
								builder.Mg(item.p());
							}
							builder.Mg(" " + ((int)item.C() == 0 ? "ASC" : "DESC"));
						}
					}
					finally
					{
						skip = enumerator == null;
						if (!skip)
						{
							((IDisposable)enumerator).Dispose();
						}
					}
				}
			}
			string result;
			result = builder.ToString();
			return result;
		}
		public string m(JXk query)
		{
			string limit = "";
			bool skip = !(query is JMt);
			if (!skip)
			{
				// A limit is returned only when the query is both JMt and JMR and x() is zero or
				// more; every other case gives "".
				skip = !(query is JMR) || ((JMt)query).x() < 0;
				if (!skip)
				{
					limit = ((JMt)query).x().ToString();
				}
			}
			string result;
			result = limit;
			return result;
		}
		public string f(JXk query)
		{
			bool skip = !(query is JMR) && !(query is JnV) && !(query is JtA) && !(query is Jnc) && !(query is JtW) && !(query is Jnl);
			string text;
			if (!skip)
			{
				text = query.C();
			}
			else
			{
				text = "";
			}
			string result;
			result = text;
			return result;
		}
		/// <summary>
		/// Names a JtW column when re() is true, or when rN() is true and its ra() is null or has a
		/// null rQ(). The builder's length decides whether a comma goes before the name.
		/// </summary>
		public string T(JXk query)
		{
			ckS builder = new ckS(200);
			bool skip = !(query is JtW);
			if (!skip)
			{
				JtW statement = (JtW)query;
				Jhl<JhX> enumerator = statement.oX().m();
				try
				{
					while (true)
					{
						JhX column;
						skip = !enumerator.MoveNext();
						if (skip)
						{
							break;
						}
						column = enumerator.get_Current();
						bool include;
						include = false;
						skip = !column.re();
						if (!skip)
						{
							include = true;
						}
						else
						{
							skip = !column.rN();
							if (!skip)
							{
								JtX parameter = (JtX)column.ra();
								skip = parameter != null && parameter.rQ() != null;
								if (!skip)
								{
									include = true;
								}
							}
						}
						skip = !include;
						if (!skip)
						{
							skip = builder.Y() <= 0;
							if (!skip)
							{
								builder.Mg(",");
							}
							builder.Mg(column.G());
						}
					}
				}
				finally
				{
					skip = enumerator == null;
					if (!skip)
					{
						((IDisposable)enumerator).Dispose();
					}
				}
			}
			string result;
			result = builder.ToString();
			return result;
		}
		private void AppendFilter(JhV filter, ckS builder, OY schema, Jhp<JhX> columns, bool quoteNames)
		{
			// A Jhe group recurses into both sides, giving "(left AND right)" or "(left OR
			// right)"; any other filter is cast to a Jhf condition.
			bool skip = !(filter is Jhe);
			if (!skip)
			{
				Jhe group = (Jhe)filter;
				builder.Mg("(");
				AppendFilter(group.m(), builder, schema, columns, quoteNames);
				builder.Mg(" ");
				switch (group.G())
				{
					case Jnf.and:
						{
							builder.Mg("AND ");
							break;
						}
					case Jnf.or:
						{
							builder.Mg("OR ");
							break;
						}
				}
				AppendFilter(group.n(), builder, schema, columns, quoteNames);
				builder.Mg(")");
			}
			else
			{
				Jhf condition = (Jhf)filter;
				string columnName = condition.i();
				// Each non-JnB column whose T() equals the current name replaces it with its G().
				// Because the name is overwritten on a match, later columns are compared with the
				// new name.
				Jhl<JhX> enumerator = columns.m();
				try
				{
					while (true)
					{
						JhX column;
						skip = !enumerator.MoveNext();
						if (skip)
						{
							break;
						}
						column = enumerator.get_Current();
						skip = column is JnB || !column.T().Equals(columnName);
						if (!skip)
						{
							columnName = column.G();
						}
					}
				}
				finally
				{
					skip = enumerator == null;
					if (!skip)
					{
						((IDisposable)enumerator).Dispose();
					}
				}
				builder.Mg("(");
				skip = !quoteNames;
				if (!skip)
				{
					builder.Mg("[" + columnName + "]");
				}
				else
				{
					builder.Mg(columnName);
				}
				builder.Mg(" ").Mg(condition.m().ToUpper()).Mg(" ");
				JXl value = condition.K();
				// A parameter condition with a non-null rQ() is rebuilt from rg(). The type is
				// Jth.number when the schema types the column as "string" or does not know the
				// column, and Jth.binary for any other type.
				skip = !condition.O();
				if (!skip)
				{
					JtX parameter = (JtX)condition.K();
					skip = parameter == null || parameter.rQ() == null;
					if (!skip)
					{
						Jth valueType = Jth.number;
						string dataType = "string";
						skip = !schema.T(columnName);
						if (!skip)
						{
							dataType = schema.Wg(columnName, "SystemDataType").ToLower();
						}
						skip = dataType.Equals("string");
						if (!skip)
						{
							valueType = Jth.binary;
						}
						value = new JtX(valueType, parameter.rg());
					}
				}
				// Values accepted by Jel.h are written through rP(); any other value is converted
				// by Jtc.R, and an exception there is rethrown as Af carrying ckk.i's text.
				skip = !Jel.h(value);
				if (!skip)
				{
					builder.Mg(((JtX)value).rP());
				}
				else
				{
					try
					{
						builder.Mg(Jtc.R(value.rH()));
					}
					catch (Exception ex)
					{
						throw new Af("", ckk.i(ex), ex);
					}
				}
				builder.Mg(")");
			}
		}
	}
}
