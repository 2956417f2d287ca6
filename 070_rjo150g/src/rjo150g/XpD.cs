/*
 * Executes parsed SQL statements by their runtime type and turns the results into row sets or
 * plain results. f is the central router. Select, delete, insert and both update kinds go through
 * abstract members that a derived class implements, and each answer is wrapped here as an XiT
 * (table name, column metadata, rows) or an Xii. SHOW, DESCRIBE, SET and single-variable
 * statements are answered in this class from the connection properties in ckl and the static
 * tables on XiC and Xjr. Almost every path reads ckl, so l must run before any statement is
 * executed.
 */
using System;

namespace rjo150g
{
	/// <summary>
	/// This class implements the MYSQL dialect.
	/// </summary>
	internal abstract class XpD
	{
		/// <summary>
		/// The property set.
		/// </summary>
		protected internal Xis o;
		/// <summary>
		/// The connection properties.
		/// </summary>
		protected internal Xjs ckl;

		public abstract object Le(string str, string str2, int flag);
		protected internal abstract Xms xD(im filter, string str);
		protected internal abstract Xms JQ(im filter);
		protected internal abstract Xms xW(string str, im filter);
		protected internal abstract Xms xx(string str, im filter);
		protected internal abstract Xms xi(string tableName, im filter);
		protected internal abstract object[] F(string sQLText, Xpl select, XmT<li> request, int cursorType);
		protected internal abstract object[] LY(string tableName2, XpZ update, int cursorType);
		protected internal abstract int LL(string sQLText, XpT delete2, XmT<li> request);
		protected internal abstract int LD(string sQLText, XpW insert, XmT<li> request);
		protected internal abstract int LW(string sQLText, Xpv updateInPlace, XmT<li> request);
		protected internal abstract Xms Jp(im filter);
		protected internal abstract Xms Jt(im filter);

		/// <summary>
		/// Only properties is checked for null (error code -1); propertySet is stored as given.
		/// Calling any statement path before this leaves ckl null, and the first ckl access fails.
		/// </summary>
		public virtual void l(Xis propertySet, Xjs properties)
		{
			if (properties == null)
			{
				throw new XiB(-1, XpH.s("The property bag cannot be null.", new object[0]));
			}
			this.o = propertySet;
			ckl = properties;
		}

		/// <summary>
		/// Runs table.X through f with a null request. It reads the SQL text from table.y() once up
		/// front so the catch block can quote it.
		/// </summary>
		public object R(Xpu table, int cursorType)
		{
			string sqlText = table.y();
			try
			{
				iX statement = table.X;
				return f(statement, table.y(), null, cursorType);
			}
			catch (XiB ex)
			{
				// An XiB whose P() is 4 does not propagate. It becomes a warning result from XpG.a
				// that quotes Xiu.V and the SQL text. Every other XiB is rewrapped with code 2.
				if (ex.P() == 4)
				{
					XpG warnings = XpG.a;
					string format = "There is an error in the SQL syntax; check the manual that corresponds to your '{0}' for the right syntax for SQL '{1}'";
					object[] args = (new object[2]);
					args[0] = Xiu.V;
					args[1] = sqlText;
					return warnings.H(XpH.s(format, args));
				}
				throw new XiB(2, XDj.l(ex));
			}
		}

		/// <summary>
		/// Chooses a handler by the keyword string from sQLStmt.l(): CREATE USER goes to d, DROP
		/// USER to y, GRANT to b. Any other keyword yields an empty Xii. The three handlers throw
		/// by default unless a derived class overrides them.
		/// </summary>
		public object T(string str, Xjy sQLStmt)
		{
			string str2 = sQLStmt.l();
			object result;
			if ("CREATE USER".Equals(str2))
			{
				result = d(str, sQLStmt);
			}
			else
			{
				if ("DROP USER".Equals(str2))
				{
					result = y(str, sQLStmt);
				}
				else
				{
					if ("GRANT".Equals(str2))
					{
						result = b(str, sQLStmt);
					}
					else
					{
						result = new Xii();
					}
				}
			}
			return result;
		}

		/// <summary>
		/// Builds one row per database name from ckl.n(), each row holding a single Database
		/// column. A null array gives an empty list, and null or blank entries are skipped after
		/// trimming. For example, {" shop ", null, ""} yields one row with Database = "shop".
		/// </summary>
		protected internal virtual Xms j()
		{
			Xms array = new Xms();
			string[] array2 = ckl.n();
			int num = 0;
			while (array2 != null && num < array2.Length)
			{
				string text = array2[num];
				if (text != null)
				{
					text = text.Trim();
					if (text.Length > 0)
					{
						Xaa xaa = new Xil();
						try
						{
							xaa.Wk("Database", text);
							array.Add(xaa);
						}
						catch (XHa e)
						{
							throw new XiB(1, XDj.l(e));
						}
					}
				}
				num += 1;
			}
			Xms result = array;
			return result;
		}

		/// <summary>
		/// For every row returned by xD, builds a status row with NAME copied from TableName, a
		/// fixed engine string and an empty COMMENT. The row is kept only when XjH.C accepts it
		/// against filter on the TableName column.
		/// </summary>
		protected internal virtual Xms X(im filter)
		{
			Xms array = xD(filter, null);
			Xms array2 = new Xms();
			int j = 0;
			while (j < array.f())
			{
				Xaa row = (Xaa)array.K(j);
				Xaa xaa = new Xil();
				try
				{
					xaa.Wk("NAME", row.Qh("TableName"));
					xaa.Wk("ENGINE", "InnoDB");
					xaa.Wk("COMMENT", "");
					if (XjH.C(filter, row, "TableName"))
					{
						array2.Add(xaa);
					}
				}
				catch (XHa e)
				{
					throw new XiB(2, XDj.l(e));
				}
				j++;
			}
			Xms result = array2;
			return result;
		}

		/// <summary>
		/// Lists the variable names of the chosen scope and lets XjH.n copy the names that pass
		/// filter into array. Each remaining name becomes a VARIABLE_NAME/VALUE row, and names
		/// whose value lookup returns null are dropped.
		/// </summary>
		protected internal virtual Xms a(string scope, im filter)
		{
			Xjn variables = GetVariables(scope);
			string[] names = variables.K();
			Xms array = new Xms();
			XjH.n(names, filter, array);
			Xms array2 = new Xms();
			for (int j = 0; j < array.f(); j++)
			{
				string text = (string)array.K(j);
				string text2 = variables.O(text);
				if (text2 != null)
				{
					Xaa xaa = new Xil();
					try
					{
						xaa.Wk("VARIABLE_NAME", text);
						xaa.Wk("VALUE", text2);
						array2.Add(xaa);
					}
					catch (XHa e)
					{
						throw new XiB(1, XDj.l(e));
					}
				}
			}
			Xms result = array2;
			return result;
		}

		/// <summary>
		/// Rebuilds a CREATE TABLE statement from the column rows returned by xi. It reads FIELD,
		/// TYPE, NULL and KEY from each row. For columns id (KEY PRI, NULL false) and name (NULL
		/// true) the text is "CREATE TABLE `t` (\n  `id` int NOT NULL,\n  `name` varchar, \n
		/// PRIMARY KEY(`id`)\n)  DEFAULT CHARSET=utf8", stored under CREATE_TABLE.
		/// </summary>
		protected internal virtual Xaa E(string tableName)
		{
			Xil result = new Xil();
			Xms array = xi(tableName, null);
			Xra stringBuffer = new Xra();
			stringBuffer.pW("CREATE TABLE `").pW(tableName).pW("` (");
			Xra stringBuffer2 = new Xra();
			string text = "\n";
			string text2 = "  ";
			for (int i = 0; i < array.f(); i++)
			{
				Xaa xaa = (Xaa)array.K(i);
				try
				{
					string text3 = xaa.Qh("FIELD");
					string text4 = xaa.Qh("TYPE");
					int num = Xor.AX(xaa.Qh("COLUMNSIZE"), 0);
					string value = xaa.Qh("KEY");
					// The key test is a substring match, so any KEY value containing PRI marks the
					// column as part of the primary key.
					bool flag = value.IndexOf("PRI") > -1;
					if (flag && num > 255)
					{
						num = 255;
					}
					bool propNull = Xor.Ak(xaa.Qh("NULL"), false);
					string text5 = (propNull) ? "" : "NOT NULL";
					string text6 = "";
					// The comma goes before every column except the first, so no trailing comma is
					// left before the PRIMARY KEY clause or the closing parenthesis.
					if (i > 0)
					{
						stringBuffer.pW(",");
					}
					stringBuffer.pW(text).pW(text2).pW("`").pW(text3).pW("`");
					stringBuffer.pW(" ").pW(text4);
					if (text5 != "")
					{
						stringBuffer.pW(" ").pW(text5);
					}
					if (text6 != "")
					{
						stringBuffer.pW(" ").pW(text6);
					}
					if (flag)
					{
						// stringBuffer2 collects the backticked names of the primary key columns,
						// separated by ", ", in column order.
						if (stringBuffer2.P() > 0)
						{
							stringBuffer2.pW(", ");
						}
						stringBuffer2.pW("`").pW(text3).pW("`");
					}
				}
				catch (XHa e)
				{
					throw new XiB(1, XDj.l(e));
				}
			}
			// The PRIMARY KEY clause is written only when at least one column matched PRI.
			if (stringBuffer2.P() > 0)
			{
				stringBuffer.pW(", ").pW(text).pW(text2).pW("PRIMARY KEY(").pW(stringBuffer2.ToString()).pW(")");
			}
			stringBuffer.pW(text).pW(")  DEFAULT CHARSET=utf8");
			try
			{
				result.Wk("CREATE_TABLE", stringBuffer.ToString());
			}
			catch (XHa e)
			{
				throw new XiB(1, XDj.l(e));
			}
			Xaa result2 = result;
			return result2;
		}

		/// <summary>
		/// The default for GRANT always throws XiB code 2 with the statement text. A derived class
		/// must override it to support the statement.
		/// </summary>
		protected internal virtual object b(string sqlText, Xjy statement)
		{
			int item = 2;
			string item2 = "The SQL statement '{0}' is not supported.";
			object[] array = new object[] { sqlText };
			throw new XiB(item, XpH.s(item2, array));
		}

		protected internal virtual object d(string sqlText, Xjy statement)
		{
			int item = 2;
			string item2 = "The SQL statement '{0}' is not supported.";
			object[] array = new object[] { sqlText };
			throw new XiB(item, XpH.s(item2, array));
		}

		protected internal virtual object y(string sqlText, Xjy statement)
		{
			int item = 2;
			string item2 = "The SQL statement '{0}' is not supported.";
			object[] array = new object[] { sqlText };
			throw new XiB(item, XpH.s(item2, array));
		}

		/// <summary>
		/// A select for which select.m() is true and whose r is accepted by Xpa.a skips F entirely
		/// and is answered by ExecuteFunction. Otherwise F must return [table name, XiZ[] metadata,
		/// rows], where rows is either an lF or an Xms. Exceptions thrown by F itself propagate
		/// unchanged. Only a bad cast or a short array in the unpacking step becomes XiB code 2.
		/// </summary>
		private XiT ExecuteSelect(string sqlText, Xpl select, XmT<li> request, int cursorType)
		{
			object[] array;
			if (select != null)
			{
				if (select.m())
				{
					if (Xpa.a(select.r))
					{
						return ExecuteFunction(select.r);
					}
				}
			}
			array = F(sqlText, select, request, cursorType);
			string tableName;
			XiZ[] meta;
			XiT result;
			try
			{
				tableName = (string)array[0];
				meta = (XiZ[])array[1];
				if (array[2] is lF)
				{
					lF jd = (lF)array[2];
					result = new XiT(tableName, meta, jd);
				}
				else
				{
					Xms array2 = (Xms)array[2];
					result = new XiT(tableName, meta, array2);
				}
			}
			catch (Exception e)
			{
				throw new XiB(2, XDj.l(e));
			}
			return result;
		}

		/// <summary>
		/// A null SQL text is rejected with code 4 before LL runs. The count LL returns becomes the
		/// first value of an Xii whose other values are 0, 0 and "". The insert and update-in-place
		/// methods below follow the same pattern with LD and LW.
		/// </summary>
		private object ExecuteDelete(string sqlText, XpT delete, XmT<li> request)
		{
			if (sqlText == null)
			{
				throw new XiB(4, XpH.s("The SQL text cannot be null.", new object[0]));
			}
			int num = LL(sqlText, delete, request);
			object result = new Xii(num, 0, 0, "");
			return result;
		}

		private object ExecuteInsert(string sqlText, XpW insert, XmT<li> request)
		{
			if (sqlText == null)
			{
				throw new XiB(4, XpH.s("The SQL text cannot be null.", new object[0]));
			}
			int num = LD(sqlText, insert, request);
			object result = new Xii(num, 0, 0, "");
			return result;
		}

		private object ExecuteUpdateInPlace(string sqlText, Xpv updateInPlace, XmT<li> request)
		{
			if (sqlText == null)
			{
				throw new XiB(4, XpH.s("The SQL text cannot be null.", new object[0]));
			}
			int num = LW(sqlText, updateInPlace, request);
			object result = new Xii(num, 0, 0, "");
			return result;
		}

		/// <summary>
		/// Maps the numeric kind from show.K() to a builder. Kind 31 is answered only when Xor.AE
		/// accepts SESSION against show.m(); otherwise it falls through, as every unlisted kind
		/// does, to the XiB code 4 "not supported" error.
		/// </summary>
		private XiT ExecuteShow(Xpp show, string sqlText)
		{
			switch (show.K())
			{
				case 2:
					return ShowCharacterSets(show.x);
				case 3:
					return ShowCollations(show.x);
				case 4:
					return ShowColumns(show.m(), show.e, show.x);
				case 8:
					return ShowCreateTable(show.e);
				case 10:
					return ShowDatabases();
				case 15:
					return ShowProviderDetails(show.x);
				case 17:
					return ShowIndex(show.e, show.x);
				case 25:
					return ShowProviderListing(show.x);
				case 31:
					if (Xor.AE("SESSION", show.m()))
					{
						return ShowSessionStatus(show.x);
					}
					break;
				case 32:
					return ShowTableStatus(show.Ji(), show.m(), show.x);
				case 33:
					return ShowTables(show.Ji(), show.m(), show.x);
				case 34:
					return ShowTableKeys(show.e, show.x);
				case 35:
					return ShowVariables(show.m(), show.x);
				case 36:
					return ShowEmptyResult();
			}
			int item = 4;
			string item2 = "The SQL statement '{0}' is not supported.";
			object[] array = new object[]
			{
				sqlText
			};
			throw new XiB(item, XpH.s(item2, array));
		}

		/// <summary>
		/// LY receives the table name from update.g(). If the returned metadata array is empty the
		/// result is a plain Xii; otherwise element 2 must be an Xms, which becomes the rows of an
		/// XiT.
		/// </summary>
		private object ExecuteUpdate(XpZ update, int cursorType)
		{
			object[] array = LY(update.g(), update, cursorType);
			string tableName;
			XiZ[] meta;
			object result;
			try
			{
				tableName = (string)array[0];
				meta = (XiZ[])array[1];
				if (meta.Length == 0)
				{
					result = new Xii();
				}
				else
				{
					Xms array2 = (Xms)array[2];
					result = new XiT(tableName, meta, array2);
				}
			}
			catch (Exception e)
			{
				throw new XiB(2, XDj.l(e));
			}
			return result;
		}

		/// <summary>
		/// DESCRIBE reuses ShowColumns with a null modifier, so the non-FULL metadata is used. Any
		/// exception, including an XiB raised inside, is rewrapped as XiB code 2.
		/// </summary>
		private object ExecuteDescribe(Xpi describe, int cursorType)
		{
			object result;
			try
			{
				result = ShowColumns(null, describe.e, describe.x);
			}
			catch (Exception e)
			{
				throw new XiB(2, XDj.l(e));
			}
			return result;
		}

		/// <summary>
		/// Applies each assignment in order, so if a later one fails with an unknown variable, the
		/// earlier ones in the same statement stay applied. Scope "@" writes into the non-GLOBAL
		/// set from GetVariables with no existence check. TRANSACTION assignments are skipped.
		/// </summary>
		private object ExecuteSet(Xpj set)
		{
			for (int i = 0; i < set.y(); i++)
			{
				string text = set.JS(i);
				string text2 = set.Jo(i);
				string value = set.JM(i);
				Xjn session = GetVariables(text);
				if (text == "@")
				{
					session.xp(text2, value);
				}
				else
				{
					// For NAMES the value is split on "." and only the first part is kept. "utf8"
					// gives "utf8", and "utf8.x" also gives "utf8". Three or more parts store an
					// empty string. The same value goes into the three Xjn keys v, c and t.
					if (Xry.K(text2, "NAMES"))
					{
						string[] array = Xry.g(value, ".");
						string array2 = "";
						if (array.Length == 1)
						{
							array2 = array[0];
						}
						else
						{
							if (array.Length == 2)
							{
								array2 = array[0];
							}
						}
						session.xp(Xjn.v, array2);
						session.xp(Xjn.c, array2);
						session.xp(Xjn.t, array2);
					}
					else
					{
						// CHARACTER SET stores its value under keys v and c, but always stores
						// "utf8" under t.
						if (Xry.K(text2, "CHARACTER SET"))
						{
							string text3 = value;
							session.xp(Xjn.v, text3);
							session.xp(Xjn.c, text3);
							session.xp(Xjn.t, "utf8");
						}
						else
						{
							if (Xry.K(text2, "TRANSACTION"))
							{
								continue;
							}
							// Any other name must already exist in the chosen set. An unknown name
							// throws XiB code 2 rather than creating the variable.
							if (session.P(text2))
							{
								session.xp(text2, value);
							}
							else
							{
								int item = 2;
								string item2 = "The variable '{0}' cannot be found.";
								object[] array4 = new object[]
								{
									text2
								};
								throw new XiB(item, XpH.s(item2, array4));
							}
						}
					}
				}
			}
			object result = new Xii();
			return result;
		}

		/// <summary>
		/// Produces a single-column result named after the variable, holding one row when the scope
		/// has a value for it and no rows when the lookup returns null.
		/// </summary>
		private XiT ShowVariable(string scope, string name)
		{
			XiZ[] meta = Xjr.d(name);
			Xjn variables = GetVariables(scope);
			string text = variables.O(name);
			XiT result;
			if (text != null)
			{
				Xaa xaa = new Xil();
				try
				{
					xaa.Wk(name, text);
				}
				catch (XHa e)
				{
					throw new XiB(1, XDj.l(e));
				}
				result = new XiT("", meta, xaa);
			}
			else
			{
				result = new XiT("", meta);
			}
			return result;
		}

		/// <summary>
		/// A null name throws XiB code 3. Metadata comes from Xjr.H when Xor.AE accepts Xpa.e
		/// against the name, and from Xjr.v otherwise. The value from Xpa.a, which is given ckl,
		/// fills one row, or no row when it is null.
		/// </summary>
		private XiT ExecuteFunction(string functionName)
		{
			if (functionName == null)
			{
				throw new XiB(3, XpH.s("The function name cannot be null.", new object[0]));
			}
			XiZ[] meta;
			if (Xor.AE(Xpa.e, functionName))
			{
				meta = Xjr.H;
			}
			else
			{
				meta = Xjr.v(functionName);
			}
			string text = Xpa.a(functionName, ckl);
			XiT result;
			if (text != null)
			{
				Xaa xaa = new Xil();
				try
				{
					xaa.Wk(functionName, text);
				}
				catch (XHa e)
				{
					throw new XiB(1, XDj.l(e));
				}
				result = new XiT("", meta, xaa);
			}
			else
			{
				result = new XiT("", meta);
			}
			return result;
		}

		/// <summary>
		/// Gathers the T() name of every entry in XiC.h and lets XjH.n filter those names. It then
		/// looks each surviving name up again through XiC.q, silently skipping names that do not
		/// resolve. Numeric fields are turned into text with string.Concat.
		/// </summary>
		private XiT ShowCharacterSets(im filter)
		{
			XiZ[] meta = Xjr.D;
			string[] array = new string[XiC.h.Length];
			int num = 0;
			while (num < XiC.h.Length)
			{
				XiC xiC = XiC.h[num];
				array[num] = xiC.T();
				num++;
			}
			Xms array2 = new Xms();
			XjH.n(array, filter, array2);
			Xms array3 = new Xms();
			for (int j = 0; j < array2.f(); j++)
			{
				string text = (string)array2.K(j);
				XiC xiC = XiC.q(text);
				if (xiC != null)
				{
					Xaa xaa = new Xil();
					try
					{
						xaa.Wk("CHARSET", xiC.T());
						xaa.Wk("DESCRIPTION", xiC.w());
						xaa.Wk("DEFAULT_COLLATION", xiC.I() ?? "");
						xaa.Wk("MAXLEN", string.Concat(xiC.X()));
						array3.Add(xaa);
					}
					catch (XHa e)
					{
						throw new XiB(1, XDj.l(e));
					}
				}
			}
			XiT result = new XiT("INFORMATION_SCHEMA", meta, array3);
			return result;
		}

		/// <summary>
		/// Works the same way as ShowCharacterSets, but keys on the I() collation names and
		/// resolves them through XiC.a. The two flags are rendered as "Yes" or "No".
		/// </summary>
		private XiT ShowCollations(im filter)
		{
			XiZ[] meta = Xjr.cky;
			string[] array = new string[XiC.h.Length];
			int num = 0;
			while (num < XiC.h.Length)
			{
				XiC xiC = XiC.h[num];
				array[num] = xiC.I();
				num++;
			}
			Xms array2 = new Xms();
			XjH.n(array, filter, array2);
			Xms array3 = new Xms();
			for (int j = 0; j < array2.f(); j++)
			{
				string text = (string)array2.K(j);
				XiC xiC = XiC.a(text);
				if (xiC != null)
				{
					Xaa xaa = new Xil();
					try
					{
						xaa.Wk("COLLATION", xiC.I());
						xaa.Wk("CHARSET", xiC.T());
						xaa.Wk("ID", string.Concat(xiC.s()));
						xaa.Wk("DEFAULT", (xiC.v()) ? "Yes" : "No");
						xaa.Wk("COMPILED", (xiC.j()) ? "Yes" : "No");
						xaa.Wk("SORTLEN", string.Concat(xiC.f()));
						array3.Add(xaa);
					}
					catch (XHa e)
					{
						throw new XiB(1, XDj.l(e));
					}
				}
			}
			XiT result = new XiT("INFORMATION_SCHEMA", meta, array3);
			return result;
		}

		/// <summary>
		/// full is true only for a non-null modifier that Xry.K matches against FULL. It selects
		/// the metadata layout, while the rows always come from xi.
		/// </summary>
		private XiT ShowColumns(string modifier, string tableName, im filter)
		{
			bool full = modifier != null && Xry.K(modifier, "FULL");
			XiZ[] meta = Xjr.s(full);
			Xms columns = xi(tableName, filter);
			XiT result = new XiT(ckl.R(), meta, columns);
			return result;
		}

		private XiT ShowIndex(string tableName, im filter)
		{
			XiZ[] meta = Xjr.L;
			Xms tables = xx(tableName, filter);
			XiT result = new XiT(ckl.R(), meta, tables);
			return result;
		}

		private XiT ShowTableKeys(string tableName, im filter)
		{
			XiZ[] meta = Xjr.L;
			Xms tables = xW(tableName, filter);
			XiT result = new XiT(ckl.R(), meta, tables);
			return result;
		}

		private XiT ShowProviderListing(im filter)
		{
			XiZ[] meta = Xjr.ckz;
			Xms tables = Jp(filter);
			XiT result = new XiT(ckl.R(), meta, tables);
			return result;
		}

		private XiT ShowProviderDetails(im filter)
		{
			XiZ[] meta = Xjr.Q;
			Xms tables = Jt(filter);
			XiT result = new XiT(ckl.R(), meta, tables);
			return result;
		}

		/// <summary>
		/// The same text, Database, is passed as all three arguments to Xjr.n. The rows come from
		/// j, so they share the same column name.
		/// </summary>
		private XiT ShowDatabases()
		{
			XiZ[] meta = Xjr.n("Database", "Database", "Database");
			Xms databases = j();
			XiT result = new XiT("INFORMATION_SCHEMA", meta, databases);
			return result;
		}

		private XiT ShowCreateTable(string tableName)
		{
			XiZ[] meta = Xjr.T;
			Xaa create = E(tableName);
			XiT result = new XiT(ckl.R(), meta, create);
			return result;
		}

		/// <summary>
		/// The header column is named after the current database. For example, when ckl.R() returns
		/// "shop" it is "Tables_in_shop". Rows from JQ are appended to those from xD only when JQ
		/// returns a non-null, non-empty list.
		/// </summary>
		private XiT ShowTables(string database, string modifier, im filter)
		{
			string text = "Tables_in_" + ckl.R();
			bool hasStatus = modifier != null && Xry.K(modifier, "FULL");
			XiZ[] meta = Xjr.c(hasStatus, "TableName", text, text);
			Xms tables = xD(filter, null);
			Xms views = JQ(filter);
			if (views != null && views.f() > 0)
			{
				tables.a(views);
			}
			XiT result = new XiT("INFORMATION_SCHEMA", meta, tables);
			return result;
		}

		private XiT ShowTableStatus(string database, string modifier, im filter)
		{
			XiZ[] meta = Xjr.A;
			Xms status = X(filter);
			XiT result = new XiT("INFORMATION_SCHEMA", meta, status);
			return result;
		}

		private XiT ShowVariables(string scope, im filter)
		{
			XiZ[] meta = Xjr.g;
			Xms variables = a(scope, filter);
			XiT result = new XiT("INFORMATION_SCHEMA", meta, variables);
			return result;
		}

		private XiT ShowEmptyResult()
		{
			XiZ[] meta = Xjr.W;
			XiT result = new XiT("", meta, new Xms());
			return result;
		}

		/// <summary>
		/// Always answers with the Xjr.Y metadata and zero rows, whatever the filter holds.
		/// </summary>
		private XiT ShowSessionStatus(im filter)
		{
			XiZ[] meta = Xjr.Y;
			Xms rows = new Xms();
			XiT result = new XiT("INFORMATION_SCHEMA", meta, rows);
			return result;
		}

		/// <summary>
		/// Routes a statement by its runtime type. Unmatched types, including a null statement,
		/// yield an empty Xii. An Xjy reaching this path goes to the single-argument y and gets an
		/// empty Xii. It is not dispatched by keyword the way T does.
		/// </summary>
		internal object f(iX statement, string sqlText, XmT<li> request, int cursorType)
		{
			object result;
			if (statement is Xpl)
			{
				result = ExecuteSelect(sqlText, (Xpl)statement, request, cursorType);
			}
			else
			{
				if (statement is XpT)
				{
					result = ExecuteDelete(sqlText, (XpT)statement, request);
				}
				else
				{
					if (statement is XpW)
					{
						result = ExecuteInsert(sqlText, (XpW)statement, request);
					}
					else
					{
						if (statement is Xpv)
						{
							result = ExecuteUpdateInPlace(sqlText, (Xpv)statement, request);
						}
						else
						{
							if (statement is Xpp)
							{
								result = ExecuteShow((Xpp)statement, sqlText);
							}
							else
							{
								if (statement is Xpj)
								{
									result = ExecuteSet((Xpj)statement);
								}
								else
								{
									if (statement is Xjk)
									{
										Xjk xjk = (Xjk)statement;
										result = ShowVariable(xjk.y(), xjk.U());
									}
									else
									{
										if (statement is Xjy)
										{
											result = y((Xjy)statement);
										}
										else
										{
											if (statement is XpZ)
											{
												result = ExecuteUpdate((XpZ)statement, cursorType);
											}
											else
											{
												if (statement is Xpi)
												{
													result = ExecuteDescribe((Xpi)statement, cursorType);
												}
												else
												{
													result = new Xii();
												}
											}
										}
									}
								}
							}
						}
					}
				}
			}
			return result;
		}

		/// <summary>
		/// Returns an empty result for every Xjy that f receives. Being virtual, it can be
		/// overridden by a derived class.
		/// </summary>
		protected internal virtual object y(Xjy statement)
		{
			object result = new Xii();
			return result;
		}

		/// <summary>
		/// Only a non-null scope that Xry.K matches against GLOBAL selects ckl.I(). A null scope,
		/// "@", "SESSION" or anything else selects ckl.a().
		/// </summary>
		private Xjn GetVariables(string scope)
		{
			Xjn xjn = ckl.a();
			Xjn result;
			if (scope != null && Xry.K(scope, "GLOBAL"))
			{
				xjn = ckl.I();
			}
			result = xjn;
			return result;
		}
	}
}
