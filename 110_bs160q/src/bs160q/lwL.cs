/*
 * Receives parser callbacks for element starts, ends and text, and turns matched elements and
 * attributes into named values on rows. Start and end keep several path buffers in step, each with
 * a stack of earlier lengths so an end can trim back. The paths are looked up in maps from path to
 * column name, and text is gathered in cjs between a start and its end. When the element recorded
 * in cjq ends, the gathered values are flushed into cjn and rows are added to j. Aggregation
 * serializes a whole subtree through LwO or Lwe into one column. Once Y holds an exception, the
 * callbacks do nothing.
 */
using bs160q;
using System;

namespace bs160q
{
    internal class LwL : Ltt, wp
	{
		public static string f = "xml";
		public static string o = "json";
		protected internal Exception Y;

		protected internal LjO p;

		protected internal LjO a;

		protected internal Ljv<string, LSa<string>> cji;

		protected internal Ljv<string, string> cjj;

		protected internal Ljv<string, string> cjk;

		protected internal LjS<Lda> j;

		protected internal LjS<Lda> cjl;

		protected internal LjS<LjO> cjm;

		protected internal int e;

		protected internal Lda cjn;

		protected internal Lda q;

		protected internal Lme cjo;

		protected internal Lme H;

		protected internal Lme D;

		protected internal LSa<int> cjp;

		protected internal LSa<int> M;

		protected internal LSa<int> y;

		protected internal string cjq;

		protected internal string W;

		protected internal string cjr;

		protected internal string u;

		protected internal int T;

		protected internal int I;

		protected internal bool w;

		protected internal bool R;

		public bool i;

		protected internal Lme cjs;

		protected internal bool cjt;

		protected internal string b;

		protected internal bool cju;

		internal LjO C;

		internal Ljv<string, Lme> cjv;

		internal Ljv<string, Lme> X;

		internal Ljv<string, Lme> c;

		private string valueSeparator;

		private char nameSeparator;

		private string outputFormat;

		private LjO aggregateColumns;

		private bool aggregating;

		private Lme aggregatePath;

		protected internal LSa<int> cjy;

		private LwO xmlWriter;

		private Lwe jsonWriter;

		protected internal Lvk ckb;

		internal LpQ h;

		private void TrackElement(string name)
		{
			this.e++;
			if (this.cjt)
			{
				name = this.u + ":" + name;
			}
			if (this.cjm.C() < this.e)
			{
				this.cjm.Add(new LjO());
			}
			else if (this.e < this.cjm.C())
			{
				int level = this.e;
				while (level < this.cjm.C())
				{
					this.cjm.t(level).Clear();
					level++;
				}
			}
			if (this.cjo.ToString().Equals(this.cjq) || this.cjo.ToString().Equals(this.W))
			{
				this.I = 0;
			}
			else
			{
				int count = 0;
				if (this.cjm.t(this.e - 1).ContainsKey(name))
				{
					count = (int)this.cjm.t(this.e - 1).l(name);
					count++;
					this.cjm.t(this.e - 1).Y(name, count);
				}
				else
				{
					this.cjm.t(this.e - 1).Y(name, count);
				}
				this.I = count;
				if (this.I >= 1)
				{
					if (this.cju)
					{
						this.cjo.GW("[").GW(this.I).GW("]");
					}
					if (this.aggregating)
					{
						this.aggregatePath.GW("[").GW(this.I).GW("]");
					}
				}
			}
		}

		/// <summary>
		/// Takes the current path below the row element: H after cjq and its slash inside W,
		/// otherwise cjo after cjq. Then '/' and '[' become nameSeparator, and '.' and ']' are
		/// dropped. With separator '_' and cjq "/rows/row", cjo "/rows/row/item[2]" gives "item_2".
		/// When neither case applies, the path passed in is used.
		/// </summary>
		private string BuildColumnName(string path)
		{
			if (this.R)
			{
				if (this.W.Length <= this.H.X())
				{
					path = Lja.D(this.H, this.cjq.Length + 1);
				}
			}
			else if (this.w)
			{
				int length = this.cjq.Length;
				if (length == 1 && this.cjq.Equals("/"))
				{
					path = Lja.D(this.cjo, length);
				}
				else if (length < this.cjo.X())
				{
					path = Lja.D(this.cjo, length + 1);
				}
			}
			char[] buffer = new char[path.Length];
			int count = 0;
			for (int index = 0; index < path.Length; index++)
			{
				char ch = path[index];
				if (ch == '/' || ch == '[')
				{
					buffer[count] = this.nameSeparator;
					count++;
				}
				else if (ch != '.' && ch != ']')
				{
					buffer[count] = ch;
					count++;
				}
			}
			return new string(buffer, 0, count);
		}

		/// <summary>
		/// Adds the prefix b and ':' unless b is null or blank or the name already contains a
		/// colon.
		/// </summary>
		private string AddPrefix(string name)
		{
			string text = name;
			if (this.b != null && !LBL.BH(this.b) && name.IndexOf(':') == -1)
			{
				text = this.b + ":" + name;
			}
			return text;
		}

		/// <summary>
		/// A failure while appending is kept in Y instead of being thrown.
		/// </summary>
		public void fk(string text)
		{
			if (this.Y != null)
			{
				return;
			}
			try
			{
				this.cjs.GW(LBL.BL(text));
			}
			catch (Exception ex)
			{
				this.Y = ex;
			}
		}

		public void x(string namespaceUri, string localName, string qualifiedName, bool isEmpty)
		{
			if (this.Y != null)
			{
				return;
			}
			// With cjt set, the prefix of the qualified name is kept in u; the local name always
			// loses any prefix.
			int colon = qualifiedName.IndexOf(':');
			if (this.cjt && colon > 0)
			{
				this.u = Lja.O(qualifiedName, 0, colon);
			}
			colon = localName.IndexOf(':');
			if (colon > 0)
			{
				localName = Lja.O(localName, colon + 1);
			}
			try
			{
				this.T = this.h.S().C();
				string wildcardPath = this.cjo.ToString() + "/*";
				// Each buffer's length is pushed before "/localName" is appended, so n can cut it
				// back to the parent's path.
				this.cjp.Add(this.cjo.X());
				this.cjo.GW("/").GW(localName);
				this.M.Add(this.H.X());
				this.H.GW("/").GW(localName);
				this.y.Add(this.D.X());
				this.D.GW("/").GW(localName);
				if (this.aggregating)
				{
					this.cjy.Add(this.aggregatePath.X());
					this.aggregatePath.GW("/").GW(this.cjt && !LBL.BH(this.u) ? this.u + ":" : "").GW(localName);
				}
				// elementPath is cjo without the repeat index that TrackElement may add;
				// indexedPath includes it.
				string elementPath = this.cjo.ToString();
				if (this.cju || this.aggregating)
				{
					this.TrackElement(localName);
				}
				string indexedPath = this.cjo.ToString();
				string plainPath = this.H.ToString();
				// Outside a row, a wildcard key for the parent in cjk, or this path in cjj, starts
				// a row. w is set and cjq becomes the plain path; for a wildcard, cjr keeps the
				// key and D is rebuilt from it.
				if (!this.w)
				{
					if (this.cjk.ContainsKey(wildcardPath))
					{
						this.cjr = wildcardPath;
						this.D.I(0);
						this.y.Clear();
						this.y.D(this.cjp);
						this.y.Add(this.cjo.X());
						this.D.GW(wildcardPath);
						this.cjq = plainPath;
						this.w = true;
					}
					else if (this.cjj.ContainsKey(indexedPath) || this.cjj.ContainsKey(plainPath))
					{
						this.w = true;
						this.cjq = plainPath;
					}
				}
				if (plainPath.Equals(this.W))
				{
					this.R = true;
				}
				// Aggregation starts at the first element inside a row whose plain path or D path
				// is a key of aggregateColumns, and aggregatePath restarts at that element.
				if (!this.aggregating && this.w && this.aggregateColumns.w() > 0)
				{
					if (this.aggregateColumns.ContainsKey(plainPath) || this.aggregateColumns.ContainsKey(this.D.ToString()))
					{
						this.aggregating = true;
						this.aggregatePath.I(0);
						this.cjy.Clear();
						this.cjy.Add(this.aggregatePath.X());
						this.aggregatePath.GW("/").GW(this.cjt && !LBL.BH(this.u) ? this.u + ":" : "").GW(localName);
						if (!this.cju)
						{
							this.TrackElement(localName);
						}
						else if (this.I >= 1)
						{
							this.aggregatePath.GW("[").GW(this.I).GW("]");
						}
						// A new writer is made for each aggregated subtree; the XML one leaves out
						// the declaration.
						if (this.outputFormat.Equals(f))
						{
							this.xmlWriter = new LwO();
							this.xmlWriter.A(false);
						}
						else if (this.outputFormat.Equals(o))
						{
							this.jsonWriter = new Lwe();
							this.jsonWriter.X(true);
						}
					}
				}
				int index = 0;
				while (index < this.T)
				{
					string column = null;
					string indexedAttribute = indexedPath + "@" + this.h.R(index);
					string elementAttribute = elementPath + "@" + this.h.R(index);
					// Attributes are checked against the maps in a fixed order, keyed by path, '@'
					// and the name from h.R. Outside a row, matches in p are collected in cji
					// lists and not written. Matches in C are joined with valueSeparator into c, X
					// or cjv, depending on whether R, w or neither holds. With i and w, a column
					// name is built from the path.
					if (this.p.ContainsKey(indexedAttribute))
					{
						column = (string)this.p.l(indexedAttribute);
						if (!this.w)
						{
							if (!this.cji.ContainsKey(column))
							{
								this.cji.S(column, new LSa<string>());
							}
							this.cji.O(column).Add(this.h.H(index));
							column = null;
						}
					}
					else if (this.R && this.p.ContainsKey(plainPath + "@" + this.h.R(index)))
					{
						column = (string)this.p.l(plainPath + "@" + this.h.R(index));
					}
					else if (this.C.ContainsKey(elementAttribute))
					{
						column = (string)this.C.l(elementAttribute);
						if (this.R)
						{
							if (this.c.ContainsKey(column))
							{
								this.c.O(column).GW(this.valueSeparator).GW(LBL.BL(this.h.H(index)));
							}
							else
							{
								this.c.S(column, new Lme(LBL.BL(this.h.H(index))));
							}
						}
						else if (this.w)
						{
							if (this.X.ContainsKey(column))
							{
								this.X.O(column).GW(this.valueSeparator).GW(LBL.BL(this.h.H(index)));
							}
							else
							{
								this.X.S(column, new Lme(LBL.BL(this.h.H(index))));
							}
						}
						else if (this.cjv.ContainsKey(column))
						{
							this.cjv.O(column).GW(this.valueSeparator).GW(LBL.BL(this.h.H(index)));
						}
						else
						{
							this.cjv.S(column, new Lme(LBL.BL(this.h.H(index))));
						}
						column = null;
					}
					else if (this.i && this.w)
					{
						column = this.BuildColumnName("/") + "@" + this.h.R(index);
						if (this.cjt && !LBL.BH(this.u))
						{
							column = this.u + ":" + column;
						}
					}
					// While aggregating, attributes reach only the XML writer.
					if (column != null)
					{
						if (this.aggregating)
						{
							if (this.outputFormat.Equals(f))
							{
								this.WriteAggregateValue(this.aggregatePath.ToString() + "@" + this.h.R(index), LBL.BL(this.h.H(index)));
							}
						}
						else
						{
							this.AddAttribute(this.AddPrefix(column), LBL.BL(this.h.H(index)));
						}
					}
					index++;
				}
			}
			catch (Exception ex)
			{
				this.Y = ex;
			}
			// cjs is cleared even after an error, so this element's text starts empty.
			this.cjs.I(0);
		}

		/// <summary>
		/// Matches the text gathered in cjs against the same maps as x. If the ending element is
		/// cjq or W, it then closes the row, and finally trims every path buffer back to the
		/// parent.
		/// </summary>
		public void n(string namespaceUri, string localName, string qualifiedName, bool isEmpty)
		{
			if (this.Y != null)
			{
				return;
			}
			if (this.cju || this.aggregating)
			{
				this.e--;
			}
			if (localName.IndexOf(':') > 0)
			{
				localName = Lja.O(localName, localName.IndexOf(':') + 1);
			}
			string indexedPath = this.cjo.ToString();
			string plainPath = this.H.ToString();
			try
			{
				string column = null;
				if (this.p.ContainsKey(indexedPath))
				{
					column = (string)this.p.l(indexedPath);
					if (!this.w)
					{
						if (!this.cji.ContainsKey(column))
						{
							this.cji.S(column, new LSa<string>());
						}
						this.cji.O(column).Add(this.cjs.ToString());
						column = null;
					}
				}
				else if (this.a.ContainsKey(plainPath))
				{
					column = (string)this.a.l(plainPath);
					if (!this.w)
					{
						if (!this.cji.ContainsKey(column))
						{
							this.cji.S(column, new LSa<string>());
						}
						this.cji.O(column).Add(this.cjs.ToString());
						column = null;
					}
				}
				else if (this.C.ContainsKey(plainPath))
				{
					column = (string)this.C.l(plainPath);
					if (this.R)
					{
						if (this.c.ContainsKey(column))
						{
							this.c.O(column).GW(this.valueSeparator).GW(this.cjs.ToString());
						}
						else
						{
							this.c.S(column, new Lme(this.cjs.ToString()));
						}
					}
					else if (this.w)
					{
						if (this.X.ContainsKey(column))
						{
							this.X.O(column).GW(this.valueSeparator).GW(this.cjs.ToString());
						}
						else
						{
							this.X.S(column, new Lme(this.cjs.ToString()));
						}
					}
					else if (this.cjv.ContainsKey(column))
					{
						this.cjv.O(column).GW(this.valueSeparator).GW(this.cjs.ToString());
					}
					else
					{
						this.cjv.S(column, new Lme(this.cjs.ToString()));
					}
					column = null;
				}
				else if (this.R && this.p.ContainsKey(plainPath))
				{
					column = (string)this.p.l(plainPath);
				}
				else if (this.i && this.w)
				{
					column = this.BuildColumnName("/");
					// With text present, repeats indexed and a repeat index, the "_n" suffix is cut,
					// so "item_2" becomes "item".
					if (this.cjs.X() > 0 && this.cju)
					{
						string suffix = "_" + LBL.BJ(this.I);
						if (this.I > 0)
						{
							column = Lja.O(column, 0, column.Length - suffix.Length);
						}
					}
					if (this.cjt && !LBL.BH(this.u))
					{
						column = this.u + ":" + column;
					}
				}
				// While aggregating, the text goes to the writer and no column is set. Otherwise
				// the column is written, and its name is also stored under xml:repeatElementOrder.
				if (this.aggregating)
				{
					this.WriteAggregateValue(this.aggregatePath.ToString(), this.cjs.ToString());
				}
				else if (column != null)
				{
					this.AddAttribute(this.AddPrefix(column), this.cjs.ToString());
					this.AddAttribute("xml:repeatElementOrder", column);
				}
				// End of the row element: the joined values in X become attributes of cjn. Rows
				// collected from W elements are each merged with cjn through LBL.z and added to j
				// in place of cjn.
				if (indexedPath.Equals(this.cjq))
				{
					if (Ltt.I())
					{
						this.X = Ltt.H(this.X);
					}
					Lje keys = this.X.D();
					while (keys.Uo())
					{
						string key = (string)keys.Ux();
						this.AddAttribute(key, this.X.O(key).ToString());
					}
					this.X.Clear();
					this.w = false;
					if (this.cjl.C() > 0)
					{
						Ljm<Lda> rows = this.cjl.H();
						try
						{
							while (rows.MoveNext())
							{
								Lda row = rows.Current;
								LBL.z(this.cjn, row, false);
								this.j.Add(row);
							}
						}
						finally
						{
							if (rows != null)
							{
								((IDisposable)rows).Dispose();
							}
						}
						this.cjl = new LjS<Lda>();
					}
					else if (LBL.BH(this.cjr) || !(this.cjq + "/*").Equals(this.cjr))
					{
						// cjn is added on its own unless this row was started by the wildcard for
						// cjq.
						this.j.Add(this.cjn);
					}
					this.cjn = R(this.ckb, this.cjn);
					if (!LBL.BH(this.cjr))
					{
						this.cjq = Lja.O(this.cjr, 0, this.cjr.Length - 2);
					}
				}
				else if (plainPath.Equals(this.W))
				{
					// End of a W element: its values go into q, and q waits in cjl until the
					// enclosing row ends.
					if (Ltt.I())
					{
						this.c = Ltt.H(this.c);
					}
					Lje keys = this.c.D();
					while (keys.Uo())
					{
						string key = (string)keys.Ux();
						this.AddAttribute(key, this.c.O(key).ToString());
					}
					this.c.Clear();
					this.R = false;
					this.cjl.Add(this.q);
					this.q = R(this.ckb, this.q);
				}
			}
			catch (Exception ex)
			{
				this.Y = ex;
			}
			// H must end with "/localName" after its last pushed length; otherwise Y records an
			// unbalanced tag and H is left as it is. The other buffers are trimmed either way,
			// even after an exception was stored.
			int last = this.M.A() - 1;
			if (Lja.D(this.H, this.M.w(last) + 1).Equals(localName))
			{
				this.H.I(this.M.w(last));
				this.M.F(last);
			}
			else
			{
				this.Y = new Lva("RSBXmlBaseFireEndElement", "Unbalanced element tag: " + localName);
			}
			last = this.cjp.A() - 1;
			this.cjo.I(this.cjp.w(last));
			this.cjp.F(last);
			last = this.y.A() - 1;
			this.D.I(this.y.w(last));
			this.y.F(last);
			if (this.aggregating)
			{
				last = this.cjy.A() - 1;
				if (last >= 0)
				{
					this.aggregatePath.I(this.cjy.w(last));
					this.cjy.F(last);
				}
			}
			this.u = "";
			this.cjs.I(0);
		}

		public void sf(string name, string text)
		{
			if (this.Y == null)
			{
				this.cjs.GW(text);
			}
		}

		/// <summary>
		/// These callbacks are accepted and ignored; their content never reaches cjs.
		/// </summary>
		public void fb(string text)
		{
		}

		public void sT(int value, string text)
		{
		}

		public void si(string name, string[] values)
		{
		}

		public void fd(string text)
		{
		}

		public void fv(string text)
		{
		}

		public void fW(string text)
		{
		}

		public void sU(string target, string data)
		{
		}

		public void fQ(string text)
		{
		}

		/// <summary>
		/// Writes to q inside a W element and to cjn otherwise. Unless Ltt.I() holds, the name goes
		/// through LBL.BR one piece at a time around each '@', so the separator itself is kept.
		/// </summary>
		private void AddAttribute(string name, string value)
		{
			Lda row = this.cjn;
			if (this.R)
			{
				row = this.q;
			}
			if (!Ltt.I())
			{
				if (name.IndexOf('@') > 0)
				{
					string[] parts = LBL.xJ(name, "@");
					Lme builder = new Lme();
					for (int index = 0; index < parts.Length; index++)
					{
						builder.GW(LBL.BR(parts[index]));
						if (index < parts.Length - 1)
						{
							builder.GW("@");
						}
					}
					name = builder.ToString();
				}
				else
				{
					name = LBL.BR(name);
				}
			}
			row.AppendAttr(name, value);
		}

		private void WriteAggregateValue(string path, string value)
		{
			int bracket = path.IndexOf('[', 1);
			int slash = path.IndexOf('/', 1);
			int at = path.IndexOf('@', 1);
			if (bracket > 0 && (slash < 0 || bracket < slash))
			{
				if (at > 0 && slash < 0)
				{
					path = Lja.O(path, 0, bracket) + Lja.O(path, at);
				}
				else
				{
					path = Lja.O(path, 0, bracket) + ((slash > 0) ? Lja.O(path, slash) : "");
				}
			}
			if (this.outputFormat.Equals(f))
			{
				this.xmlWriter.l(path, value);
			}
			else if (this.outputFormat.Equals(o))
			{
				this.jsonWriter.e(path, value, LtX.H);
			}
			string text = this.H.ToString();
			string text2 = this.D.ToString();
			// Applies when the ending element is the aggregated one, found through H or D in
			// aggregateColumns and not an attribute. The writer's whole output becomes that
			// column's value, with the H key taking precedence, and aggregation stops.
			if (this.w && (this.aggregateColumns.ContainsKey(text) || this.aggregateColumns.ContainsKey(text2)) && at < 0)
			{
				if (this.outputFormat.Equals(f))
				{
					if (this.aggregateColumns.ContainsKey(text))
					{
						this.AddAttribute((string)this.aggregateColumns.l(text), this.xmlWriter.ToString());
					}
					else
					{
						this.AddAttribute((string)this.aggregateColumns.l(text2), this.xmlWriter.ToString());
					}
				}
				else if (this.outputFormat.Equals(o))
				{
					if (this.aggregateColumns.ContainsKey(text))
					{
						this.AddAttribute((string)this.aggregateColumns.l(text), this.jsonWriter.ToString());
					}
					else
					{
						this.AddAttribute((string)this.aggregateColumns.l(text2), this.jsonWriter.ToString());
					}
				}
				this.aggregating = false;
			}
		}
	}
}
