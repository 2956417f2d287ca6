/*
 * Base for the request handlers. t binds the context, settings, connection and query into shared
 * fields, and F adds statement-specific state for SELECT, INSERT, UPDATE and DELETE. Subclasses
 * collect response rows in C and call d to write the affected-row count followed by each row.
 */
using System;

namespace fn220P
{
	internal class Iyx
	{
		protected internal Njq I;
		protected internal Ifc p;
		public static string[] csp = new string[2]
		{
			"/json/Message",
			"json/Error/Message"
		};

		protected internal Nou<kbh> C = new Nou<kbh>();

		protected internal string D = "";

		protected internal kbh G = null;

		protected internal kwM T = null;

		protected internal NSg csq = null;

		protected internal NcS csr = null;

		protected internal ey css = null;

		protected internal bN M = null;

		protected internal string m = "";

		protected internal string cst = "";

		protected internal void t(kwM context)
		{
			T = context;
			G = context.NS();
			css = (ey)context.TX("connection");
			csq = (NSg)context.TX("query");
			fc.xI(context.Nl(), G, false);
			// D starts as the tablename setting; F later replaces it with the statement's
			// lowercased table name.
			D = G.TD("tablename");
			fc.xJ(G, csp);
			new Ifz().G(G, css);
			m = G.TD("baseurl");
		}

		protected internal void F(kwM context)
		{
			t(context);
			if (csq == null)
			{
				throw Iyv.L("500", "Statement is empty");
			}
			switch (csq.e())
			{
				case Nee.SelectStatement:
				case Nee.InsertStatement:
				case Nee.DeleteStatement:
				case Nee.UpdateStatement:
					// Sets up p with dl.J's result, the lowercased table and the loginid setting.
					// Callers such as IyI then use p to build the URL and body.
					D = csq.b().J().ToLower();
					M = dl.J(css, D);
					p = new Ifc();
					p.r(M);
					p.b(D);
					cst = G.TD("loginid");
					p.m(cst);
					csr = dl.r(T, D, true);
					I = csq.b();
					break;
				default:
					throw Iyv.L("500", "Statement {0} is not supported", dl.Z(csq.e()));
			}
		}

		public string U(Nou<co> columns)
		{
			Pu builder = new Pu();
			for (int i = 0; i < columns.pN(); i++)
			{
				co column = columns.RM(i);
				string postDataName = column.X.uT("other:postDataName");
				bool isArray = fc.wI(column.X.uT("other:isArrayOfPrimitives"));
				int dataType = dl.cM(column.Dp().F(), Iq<Px>.J);
				if (!fc.UY(postDataName))
				{
					// Columns without other:postDataName are left out. Type codes 5 and 6 pass the
					// lowercased value through ht.v, and code 3 values are lowercased. Arrays
					// split on commas into indexed paths, so Tags "a,b" gives /JSON/Tags[0] and
					// /JSON/Tags[1].
					if (dataType == 5 || dataType == 6)
					{
						builder.H("/JSON/" + postDataName, ht.v(column.DR().ToLower()).Bk(""), dataType);
					}
					else if (isArray)
					{
						string[] values = fc.gw(column.DR(), ",");
						for (int j = 0; j < values.Length; j++)
						{
							builder.H("/JSON/" + postDataName + "[" + j + "]", values[j], dataType);
						}
					}
					else
					{
						builder.H("/JSON/" + postDataName, (dataType == 3) ? column.DR().ToLower() : column.DR(), dataType);
					}
				}
			}
			return builder.ToString();
		}

		public Nou<string> L()
		{
			Nou<string> formCodes = new Nou<string>();
			G.Ry("requestType", "GET");
			G.Ry("repeatElementXPath", "/json");
			G.Ry("url", m + "expense/expensereport/v1.1/report/Forms");
			kbh[] forms = T.Dq(new Iyc(), G);
			for (int i = 0; i < forms.Length; i++)
			{
				formCodes.Add(forms[i].TD("FormCode"));
			}
			return formCodes;
		}

		protected internal void r(Nou<string> target, string[] names)
		{
			for (int i = 0; i < names.Length; i++)
			{
				string item = W(names[i]);
				if (!target.Contains(item))
				{
					target.Add(item);
				}
			}
		}

		protected internal string W(string name)
		{
			string[] parts = fc.gw(name, "_");
			// Returns the second piece of fc.gw's split on "_", so "x_Name" gives "Name".
			string result = parts[1];
			return result;
		}

		protected internal void d()
		{
			T.NE().TM(true);
			// A DELETE always reports one affected row; other statements report the number of rows
			// in C.
			int affectedRows = ((csq.e() != Nee.DeleteStatement) ? C.pN() : 1);
			T.Du("@affectedrows", string.Concat(affectedRows));
			T.Nc();
			foreach (kbh item in C.H())
			{
				T.NE().Tq(item.wA());
				T.NE().Tf(item.wy());
				T.Nc();
			}
		}
	}
}
