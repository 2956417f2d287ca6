/*
 * Base for bulk and single-item list operations. U must run first: it stores the context,
 * connection, query and parameters in fields and builds the property bag V. SQY.R then copies
 * connection settings into V, and h adds literal values taken from the query's WHERE condition.
 * For spsUpdate, spsDelete or spsInsert, q looks for a temporary table attached to the query. If
 * it finds one, it reads every row from the store, resolves each column through n's field map,
 * writes per-row attr_ entries into V and sends V through the context's Is call. The bool it
 * returns tells subclasses whether this bulk path ran; when it is false they build a single-item
 * request themselves.
 */
using System;

namespace rxo220u
{
	internal class SQJ
	{
		protected internal void U(cef context)
		{
			this.x = context;
			this.V = context.JZ();
			pO.KK(context.JQ(), this.V, false);
			this.a = (tB)context.kX("connection");
			this.o = (JMV)context.kX("query");
			this.s = (JGp)context.kX("parameters");
			this.dfa = new SQB();
			SQY.R(context, this.V, this.a);
			SQJ.h(this.o, this.V);
			this.V.NI("preauthenticate", "true");
		}

		/// <summary>
		/// Any other operation name leaves tempTable null, so the method returns false and sends
		/// nothing. The handler is cast to SQA, SQS or SQW according to operation, so it must be
		/// the subclass that matches.
		/// </summary>
		protected internal bool q(string operation, uh handler)
		{
			bool result = false;
			JMt tempTable = null;
			string action = "";
			if (operation.Equals("spsUpdate"))
			{
				action = "update";
				if (!pO.YF(((SQA)handler).V.MH("continueonerror")))
				{
					this.V.NI("continueonerror", ((SQA)handler).V.MH("continueonerror"));
				}
				tempTable = this.o.Gt().d();
			}
			else if (operation.Equals("spsDelete"))
			{
				action = "delete";
				if (!pO.YF(((SQS)handler).V.MH("continueonerror")))
				{
					this.V.NI("continueonerror", ((SQS)handler).V.MH("continueonerror"));
				}
				tempTable = this.o.GF().q();
			}
			else if (operation.Equals("spsInsert"))
			{
				action = "insert";
				if (!pO.YF(((SQW)handler).V.MH("continueonerror")))
				{
					this.V.NI("continueonerror", ((SQW)handler).V.MH("continueonerror"));
				}
				tempTable = this.o.GL().w();
			}
			if (tempTable != null)
			{
				result = true;
				bool useDisplayNames = pO.QH(this.a.DJ("UseDisplayNames"), false);
				string tempTableName = ((JXk)tempTable).C();
				// The rows can only be read by the temporary table's name, so an empty name throws
				// pS before anything is sent.
				if (tempTableName.Equals(""))
				{
					throw new pS("Unable to determine the name of the temporary table used to perform the bulk operation!");
				}
				string listName = this.o.O().C();
				JMk table = this.o.O().og();
				// Field map keyed by lower-cased column name, used below to resolve every column
				// of every row.
				cut fieldInfo = this.n(table);
				eS store = this.a.IX();
				cOA[] rows;
				try
				{
					rows = store.R(tempTableName);
				}
				catch (System.Exception ex)
				{
					throw new Af("", ckk.i(ex));
				}
				try
				{
					JQn lists = new JQn(this.a.sg(null, null, null));
					// When lists.T accepts the name, the list is addressed by its
					// internaltablename value instead.
					if (lists.T(listName))
					{
						listName = lists.Wg(listName, "internaltablename");
					}
				}
				catch (System.Exception ex2)
				{
					throw SGd.R("SharePoint Exception", ckk.i(ex2), new object[0]);
				}
				this.V.NI("List", listName);
				// ItemCount is the number of temporary rows; for example, 3 rows gives "3".
				this.V.NI("ItemCount", rows.Length + "");
				cup fieldNames = new cup();
				for (int rowIndex = 0; rowIndex < rows.Length; rowIndex++)
				{
					cOA row = rows[rowIndex];
					// Every column of every row must be in the field map, so one unknown column
					// aborts the whole batch.
					for (int columnIndex = 0; columnIndex < row.Ma("*").Length; columnIndex++)
					{
						string column = row.Ma("*")[columnIndex].ToString().ToLower();
						SQJ.PS field = (SQJ.PS)fieldInfo.U(column);
						if (field == null)
						{
							throw new pS("The '" + column + "' column is not found in table.");
						}
						// fieldNames ensures that each field's fieldname and format entries are
						// written only once, at the index fieldNames.O() gives before the Add.
						if (!fieldNames.Contains(field.U.ToLower()))
						{
							this.V.Iy("fieldname", field.U, fieldNames.O());
							this.V.Iy("format", field.N + "", fieldNames.O());
							fieldNames.Add(field.U.ToLower());
						}
						string attribute = "attr_" + field.U.ToLower();
						// With UseDisplayNames on, the row value is read under the column's own
						// name; otherwise it is read under the field's internal name U.
						string value = row.MH(useDisplayNames ? column : field.U);
						// A value that is the same reference as SpJ.Q is sent as an empty string
						// for that row.
						if (object.ReferenceEquals(SpJ.Q, value))
						{
							this.V.Iy(attribute, "", rowIndex);
						}
						else
						{
							this.V.Iy(attribute, value, rowIndex);
						}
					}
				}
				this.R.Clear();
				if (action.Equals("insert"))
				{
					((ceO)this.x).Is(new SfY(), this.V, handler);
				}
				else if (action.Equals("update"))
				{
					// Update and delete send the literal itemid "placeholder"; insert sets no
					// itemid here.
					this.V.NI("itemid", "placeholder");
					((ceO)this.x).Is(new SGQ(), this.V, handler);
				}
				else if (action.Equals("delete"))
				{
					this.V.NI("itemid", "placeholder");
					((ceO)this.x).Is(new SfI(), this.V, handler);
				}
			}
			return result;
		}

		/// <summary>
		/// Lists the table's columns with IV.i and keys each one by lower-cased column.T(), mapping
		/// it to a PS that holds its internalcolumnname value and column.C() as the format. Any
		/// failure is rethrown through SGd.R under the same exception title used elsewhere.
		/// </summary>
		protected internal cut n(JMk table)
		{
			cut fields = new cut();
			string tableName = table.G();
			string catalog = table.f();
			string schema = table.A();
			try
			{
				JOl[] columns = IV.i(this.a, catalog, schema, tableName);
				for (int index = 0; index < columns.Length; index++)
				{
					JOl column = columns[index];
					string columnName = column.T();
					SQJ.PS value = new SQJ.PS(column.eu("internalcolumnname"), column.C());
					fields.E(columnName.ToLower(), value);
				}
			}
			catch (System.Exception ex)
			{
				throw SGd.R("SharePoint Exception", ckk.i(ex), new object[0]);
			}
			return fields;
		}

		/// <summary>
		/// A null query or a null source leaves properties unchanged.
		/// </summary>
		public static void h(JMV query, cOA properties)
		{
			if (query != null)
			{
				JXk source = query.O();
				if (source != null)
				{
					JhI condition = source.oZ();
					SQJ.AddFilterValues(condition, properties);
				}
			}
		}

		/// <summary>
		/// Recurses into both operands of a Jhe only when its operator is Jnf.x. A comparison adds
		/// an entry only when its operator is JXY.p, its left side is a Jnd column and its right
		/// side is a JtX literal. Each match passes the column name and the literal's text to
		/// properties.NI, so two matching comparisons joined by a Jnf.x node both add entries.
		/// </summary>
		private static void AddFilterValues(JhI condition, cOA properties)
		{
			if (condition is Jhf)
			{
				Jhf comparison = (Jhf)condition;
				if (comparison.j() == JXY.p)
				{
					if (comparison.G() is Jnd && comparison.K() is JtX)
					{
						Jnd column = (Jnd)comparison.G();
						JtX literal = (JtX)comparison.K();
						string value = literal.rH().f("");
						properties.NI(column.G(), value);
					}
				}
			}
			else if (condition is Jhe)
			{
				Jhe logical = (Jhe)condition;
				if (logical.G() == Jnf.x)
				{
					if (logical.m() is JhI)
					{
						SQJ.AddFilterValues((JhI)logical.m(), properties);
					}
					if (logical.n() is JhI)
					{
						SQJ.AddFilterValues((JhI)logical.n(), properties);
					}
				}
			}
		}

		/// <summary>
		/// Emptied in q just before each bulk request is sent.
		/// </summary>
		protected internal cup R = new cup();

		protected internal cef x = null;

		protected internal cOA V = null;

		protected internal tB a = null;

		protected internal JMV o = null;

		protected internal JGp s;

		protected internal SQB dfa;

		/// <summary>
		/// Field descriptor: U is the internal column name, sent as fieldname and used in attr_
		/// keys; N is the format number sent alongside it.
		/// </summary>
		internal sealed class PS
		{
			public PS(string internalName, int format)
			{
				this.U = internalName;
				this.N = format;
			}

			public string U;

			public int N;
		}
	}
}
