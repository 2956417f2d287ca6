/*
 * Adjusts SQL parsing and SQL output for SQL Server syntax. CJ chooses a statement object from the
 * leading token, and Cr turns certain tokens into expression nodes. Cm, wC and ww produce
 * replacement SQL text, and hg prefixes bracket characters in identifiers with a backslash. Each
 * method returns null when it has no special case for its input.
 */
using System;
using ruo199u;

namespace ruo200u
{
	internal class WRH : Hv
	{
		public override uXz CJ(uHK a)
		{
			uXz ret = null;
			uiz tok = a.u();
			if (tok.p("SET"))
			{
				ret = new WRp(a, this);
			}
            else if (tok.p("DECLARE"))
            {
                ret = new WRi(a, this);
            }
            else if (tok.p("execute"))
            {
                // beginIndex comes from a.R(). If the second token after EXECUTE is not
                // sp_executesql, it is handed back to a.W(int) and null is returned.
                int beginIndex = a.R();
                a.W();
                tok = a.W();
                if (!tok.p(WRH.spexecutesql))
                {
                    a.W(beginIndex);
                    return ret;
                }
                // The token after sp_executesql has its text passed to uiv.K. The T() result of
                // that call becomes the returned statement.
                tok = a.W();
                uiv parser = uiv.K(tok.w, this);
                ret = parser.T();
            }
			
			return ret;
		}


		public override uRn Cr(uHK a)
		{
			uiz tok = a.u();
			uRn ret = null;
			// Tokens starting with "@@" become WRd nodes that keep their exact text.
			if (tok.L == uHM.de && tok.w.StartsWith("@@"))
			{
				a.W();
				ret = new WRd(tok.w);
			}
			else if (tok.L == uHM.df)
			{
				// maybe convert the float to normal type.
				string upper = tok.w.ToUpper();
				if (Xz.qZ(upper, true) && !Xz.qZ(upper, false))
				{
					// if it is like 2e10, cannot convert to long , convert it to double.
					if( upper.IndexOf("E") > -1 )
					{
						double val = Xz.a(tok.w, 0.0);
						ret = new uHi(uHH.ue, string.Format("{0}",val));
						a.W();
					}
				}
			}
			else if (tok.L == uHM.dg)
			{
				a.W();
				// A null token text stays null. Otherwise the constant is "1" when Xz.vf matches
				// the text with "true", and "0" when it does not.
				ret = new uHi(uHH.ue, tok.w == null ? null : (Xz.vf("true", tok.w) ? "1" : "0"));
			}
			else if (tok.L == uHM.dc && Xz.vf("DATEADD", tok.w))
			{				
				uij parser = new uij(null);
				uRn expr = unK.M(a, parser);
				if (expr is ubX)
                {
                    ubX func = (ubX)expr;
                    //convert the number part from string to normal number type.
                    //from "'month' , '2'" to "'month' , 2"
                    uRn n = func.H().W(0);
                    // The call is returned only when argument 0 is a ubb node; in that case it is
                    // swapped for a constant built from its T() text. In every other case ret
                    // stays null.
                    if (n is ubb)
                    {
                        n = new uHi(uHH.ue, ((uRS)n).T());//transfer to constant
                        func.H().Y(0, n);
                        ret = func;
                    }
                }

			}
			return ret;
		}


		public override string Cm(uRn a)
		{
			string ret;
			// WRd nodes are written back as their own T() text, unchanged.
			if (a is WRd)
			{
				WRd func = (WRd)a;
				ret = func.T();
			}
			// if it is 'count(*)' expression, convert it to count_big(*) for sqlserver 2005			
			else if (a is ubX && Xz.vf("COUNT", ((ubX)a).T()))
			{
				// deparser
				uRF visitor = uRF.G(this);
				// copy the function and set name to count_big
				ubX func = new ubX("COUNT_BIG", ((ubX)a).Y(), ((ubX)a).H(), ((ubX)a).Ak(), null);
				// The copy keeps the original's arguments and other parts, and only the name
				// changes, so the output differs from the input only in the function name.
				ret = visitor.mJ(func);
			}		
			else
				ret = null;
			return ret;
		}

		public override string hg(string a, string c, string d)
		{
			string ret;
			// An empty or null a is returned as given. An empty open or close marker also returns
			// a unchanged, and a null marker falls back to [ and ].
			if(a==null || a.Length==0){
				ret = a;
			}else{
				if((c!=null && c.Length==0) || (d!=null && d.Length==0))
				{
					ret = a;
				}else{
					if(c == null || d ==null)
					{
						c = "[";
						d = "]";
					}
					// Only the first character of each marker is checked. For example, hg("a]b",
					// "[", "]") puts a backslash before the ], which gives a\]b.
					char c1 = c[0];
					char c2 = d[0];
					FdK buf = new FdK();
					for (int i=0; i<a.Length; i++){
						char l = a[i];
						if (l == c1 || l == c2)
							buf.lg('\\');
						buf.lg(l);
					}
					ret = buf.ToString();
				}
			}
			return ret;
		}

		public override string wC(uRC a)
		{
			string ret;
			if ("UUID".Equals(a.t))
			{
				// Only a column whose type is "UUID" gets a definition: its escaped name in
				// brackets followed by uniqueidentifier. Any other type returns null.
				ret = "["+ hg(a.k, "[", "]") + "] uniqueidentifier";
			}
			else
				ret = null;
			return ret;
		}

		public override string ww(uRb<uRC> a)
		{
			bool hasCloumnUUID = false;
			using (uRH<uRC> items = a.u())
			{
				while (items.MoveNext())
				{
					uRC ai = items.Current;
					// If any column with K true has type "UUID", the first pass makes ww return
					// null and emit no PRIMARY KEY clause.
					if(ai.K && "UUID".Equals(ai.t)){
						hasCloumnUUID = true;
					}
				}
			}

			//do not define sys.
			if(hasCloumnUUID)
			{
				return null;
			}
			
			FdK buf = new FdK();
			using (uRH<uRC> items = a.u())
			{
				while (items.MoveNext())
				{
					uRC ai = items.Current;
					if(!ai.K){
						continue;
					}
					if ( buf.M() > 0 )
						buf.lg(", ");
					// Columns with K true are listed with comma separators. For example, columns
					// id and code give "PRIMARY KEY([id], [code])". With none, the result is
					// "PRIMARY KEY()".
					buf.lg("[").lg(hg(ai.k, "[", "]")).lg("]");
				}
			}
			string ret2 = "PRIMARY KEY(" + buf.ToString() + ")";
			return ret2;
		}
		/// <summary>
		/// CJ compares this name with the second token after EXECUTE.
		/// </summary>
		private static readonly string spexecutesql = "sp_executesql";
	}
}
