using System;
using System.Data.Common;
namespace bs160y
{
   internal class Jsu: JsF, ss
	{
		protected internal System.Exception g;
		protected internal JdR h;
		protected internal JdR A;
		protected internal Jdw<string, Jdg<string>> o;
		protected internal Jdw<string, string> cgi;
		protected internal Jdw<string, string> cgj;
		protected internal JdQ<Jgg> D;
		protected internal JdQ<Jgg> B;
		protected internal JdQ<JdR> I;
		protected internal int U;
		protected internal Jgg cgk;
		protected internal Jgg E;
		protected internal Jxx cgl;
		protected internal Jxx y;
		protected internal Jxx cgm;
		protected internal Jdg<int> H;
		protected internal Jdg<int> F;
		protected internal Jdg<int> d;
		protected internal string N;
		protected internal string p;
		protected internal string a;
		protected internal string W;
		protected internal int l;
		protected internal int n;
		protected internal bool cgn;
		protected internal bool Q;
		public bool m;
		protected internal Jxx cgo;
		protected internal bool K;
		protected internal string q;
		protected internal bool X;
		internal JdR cgp;
		internal Jdw<string, Jxx> cgq;
		internal Jdw<string, Jxx> cgr;
		internal Jdw<string, Jxx> T;
		/// <summary>
		/// Placed between values when several occurrences accumulate into one column.
		/// </summary>
		private string valueSeparator;
		/// <summary>
		/// Replaces '/' and '[' in generated column names.
		/// </summary>
		private char pathSeparator;
		private string nestedFormat;
		/// <summary>
		/// Maps element paths, plain or relative, to the column that receives a nested element's
		/// serialized content.
		/// </summary>
		private JdR nestedElementPaths;
		/// <summary>
		/// True from the start of a nested element until WriteNestedValue sees its end; meanwhile
		/// values go to the nested writer instead of the row.
		/// </summary>
		private bool inNestedElement;
		private Jxx nestedPath;
		protected internal Jdg<int> r;
		private JsR nestedXmlWriter;
		private Jsx nestedJsonWriter;
		protected internal JFB O;
		internal Jee cgx;

		/// <summary>
		/// Counts how often each element name has occurred among siblings at depth U, using one map
		/// per depth in I. Entering a level clears the maps of all deeper levels, so child counts
		/// restart under each new parent. The first occurrence counts 0 and gets no suffix, the
		/// second gets "[1]" and the third "[2]". The suffix is appended to cgl when X is set and
		/// to nestedPath inside a nested element. When cgl equals N or p, n is 0.
		/// </summary>
		private void AppendRepeatIndex(string elementName)
		{
			U = U + 1;
			
			// With K set, the same name under different prefixes is counted separately.
			if (this.K)
			{
				elementName = this.W + ":" + elementName;
			}
			
			if (this.I.a() < this.U)
			{
				this.I.Add(new JdR());		
			}
			else if (this.U < this.I.a())
			{
				for (int level = this.U; level < this.I.a(); level++)
				{
					this.I.B(level).Clear();
				}
			}
			
			if ((this.cgl.ToString().Equals(this.N) || this.cgl.ToString().Equals(this.p)))
			{
				this.n = 0;
			}
			else
			{
				int count = 0;
				
				if (this.I.B(this.U - 1).ContainsKey(elementName))
				{
					count = (int)this.I.B(this.U - 1).v(elementName);
					count = count + 1;
					this.I.B(this.U - 1).v(elementName, count);
				}
				else
				{
					this.I.B(this.U - 1).v(elementName, count);
				}
				
				this.n = count;
				
				if (this.n >= 1)
				{
					if (this.X)
					{
						this.cgl.Ab("[").Ab(this.n).Ab("]");
					}
					if (this.inNestedElement)
					{
						this.nestedPath.Ab("[").Ab(this.n).Ab("]");
					}
				}
				
			}
		}
		
		/// <summary>
		/// Makes a column name from the path relative to N, taken from y while inside p and from
		/// cgl inside a record. '/' and '[' become pathSeparator, and '.' and ']' are dropped.
		/// Example with separator '_': cgl "/root/rec/item[2]/name" and N "/root/rec" give
		/// "item_2_name". Without a relative part the given path is used.
		/// </summary>
		private string BuildColumnName(string path)
		{
			if (this.Q)
			{
				if (this.p.Length <= this.y.G())
				{
					path = Jxg.f(this.y, this.N.Length + 1);
				}
				
			}
			
			else if (this.cgn)
			{
			   int rootLength = N.Length;
			
			   if ((rootLength == 1 && N.Equals("/")))
			   {
				   path = Jxg.f(this.cgl, rootLength);
			   }
			   
			   else if (rootLength < this.cgl.G())
			   {
				   path = Jxg.f(this.cgl, rootLength + 1);
			   }
			}
			
			char[] chars = new char[path.Length];
			int length;
			int index;
			
			for (length = 0, index = 0; index < path.Length; index++)
			{
				char current = path[index];
				
				if (current == '/' || current == '[')
				{
					chars[length] = this.pathSeparator;
					length++;
				}
				else if (current != '.' && current != ']')
				{
					chars[length] = current;
					length++;
				}
			}
			
			string columnName = new string(chars, 0, length);
			return columnName;
		}
		
		/// <summary>
		/// Adds prefix q unless the name already has a colon.
		/// </summary>
		private string AddPrefix(string name)
		{
			string prefixed = name;
			if (this.q != null && !JRu.QG(q) && name.IndexOf(':') == -1)
			{
				prefixed = this.q + ":" + name;
			}
			string result = prefixed;
			return result;
		}
		
		public void oU(string text)
		{
			if (this.g != null)
			{
				return;
			}
			
			try
			{
				this.cgo.Ab(JRu.Qi(text));
			}
			catch (System.Exception ex)
			{
				this.g = ex;
			}
		}
		
		/// <summary>
		/// Handles an element start. It pushes the current lengths, extends every path buffer and
		/// applies repeat indices. It then decides whether a record, the element p or a nested
		/// element begins, resolves a column for each attribute and writes its value.
		/// </summary>
		public void t(string uri, string localName, string qualifiedName, bool isEmpty)
		{
			if (this.g != null)
			{
				return;
			}
			
			int colonIndex = qualifiedName.IndexOf(':');
			
			// W keeps the element's prefix when K is set; J clears it again.
			if (this.K && colonIndex > 0)
			{
				this.W = Jxg.Y(qualifiedName, 0, colonIndex);
			}
			
			colonIndex = localName.IndexOf(':');
			
			if (colonIndex > 0)
			{
				localName = Jxg.n(localName, colonIndex + 1);
			}
			
			try
			{
				this.l = this.cgx.k().G();
				string wildcardPath = this.cgl.ToString() + "/*";
				this.H.Add(this.cgl.G());
			    this.cgl.Ab("/").Ab(localName);
			    this.F.Add(this.y.G());
			    this.y.Ab("/").Ab(localName);
			    this.d.Add(this.cgm.G());
			    this.cgm.Ab("/").Ab(localName);
			    if (this.inNestedElement)
			    {
					this.r.Add(this.nestedPath.G());
					this.nestedPath.Ab("/").Ab(this.K && !JRu.QG(this.W) ? this.W + ":" : "").Ab(localName);
				}
			        
			    string unindexedPath = this.cgl.ToString();
			    
		       if ((this.X || this.inNestedElement))
		       {
				   this.AppendRepeatIndex(localName);
			   }
			   string indexedPath = this.cgl.ToString();
			   string plainPath = this.y.ToString();
			   
			   // A wildcard in cgj makes each child of that parent a record: a remembers the
			   // wildcard, cgm is rebuilt to start at it, and N becomes the child's plain path.
			   // Otherwise an entry in cgi, indexed or plain, starts the record.
			   if (!this.cgn)
			   {
				   if (this.cgj.ContainsKey(wildcardPath))
				   {
					   this.a = wildcardPath;
					   this.cgm.D(0);
					   this.d.Clear();
					   this.d.f(this.H);
					   this.d.Add(this.cgl.G());
					   this.cgm.Ab(wildcardPath);
					   this.N = plainPath;
					   this.cgn = true;
				   }
				   else if (this.cgi.ContainsKey(indexedPath) || this.cgi.ContainsKey(plainPath))
				   {
					   this.cgn = true;
					   this.N = plainPath;
				   }
			   }
			   
			   if (plainPath.Equals(this.p))
			   {
				   this.Q = true;
			   }
			   
			   if (!this.inNestedElement && this.cgn && this.nestedElementPaths.O() > 0)
			   {
				   if (this.nestedElementPaths.ContainsKey(plainPath) || this.nestedElementPaths.ContainsKey(this.cgm.ToString()))
				   {
					   this.inNestedElement = true;
					   this.nestedPath.D(0);
					   this.r.Clear();
					   this.r.Add(this.nestedPath.G());
					   this.nestedPath.Ab("/").Ab(this.K && !JRu.QG(this.W) ? this.W + ":" : "").Ab(localName);
					   // AppendRepeatIndex ran above only when X was set, so this makes it run
					   // exactly once for the element; with X set, the index already computed is
					   // added to nestedPath.
					   if (!this.X)
					   {
						   this.AppendRepeatIndex(localName);
					   }
					   else if (this.n >= 1)
					   {
						   this.nestedPath.Ab("[").Ab(this.n).Ab("]");
					   }
					   if (this.nestedFormat.Equals(v))
					   {
							this.nestedXmlWriter = new JsR();
							this.nestedXmlWriter.x(false);
					   }
					   else if (this.nestedFormat.Equals(s))
					   {
							this.nestedJsonWriter = new Jsx();
							this.nestedJsonWriter.x(true);
					   }
				   }
			   }
			   
			   string columnName;
			   int attrIndex;

			   // Attribute lookups go in this order: h by indexed path, h by plain path inside p,
			   // then cgp by unindexed path. cgp values accumulate with valueSeparator into T
			   // inside p, into cgr inside a record, and into cgq otherwise. Last comes a
			   // generated name when m is set inside a record.
			   for (attrIndex = 0; attrIndex < this.l; attrIndex++)
			   {
				   columnName = null;
				   
				  string indexedAttrPath = indexedPath + "@" + this.cgx.Q(attrIndex);
				  
				  string unindexedAttrPath = unindexedPath + "@" + this.cgx.Q(attrIndex);
				  
				  if (this.h.ContainsKey(indexedAttrPath))
				  {
					   columnName = (string)this.h.v(indexedAttrPath);
					   // Outside a record the value is only collected into the list in o under its
					   // column, not written to a row.
					   if (!this.cgn)
					   {
						   if (!this.o.ContainsKey(columnName))
						   {
							   this.o.O(columnName, new Jdg<string>());
						   }
						   this.o.c(columnName).Add(this.cgx.Y(attrIndex));
						   columnName = null;
					   }
				  }
				  
				  else if (this.Q && this.h.ContainsKey(plainPath + "@" + this.cgx.Q(attrIndex)))
				  {
					   columnName = (string)this.h.v(plainPath + "@" + this.cgx.Q(attrIndex));
				  }
				  
				  else if (this.cgp.ContainsKey(unindexedAttrPath))
				  {
					   columnName = (string)this.cgp.v(unindexedAttrPath);

					  if (this.Q)
					  {
						   if (this.T.ContainsKey(columnName))
						   {
								this.T.c(columnName).Ab(this.valueSeparator).Ab(JRu.Qi(this.cgx.Y(attrIndex)));
						   }
						   else
						   {
								this.T.O(columnName, new Jxx(JRu.Qi(this.cgx.Y(attrIndex))));
						   }
					  }
					  else
					  {
						   if (this.cgn)
						   {
								if (this.cgr.ContainsKey(columnName))
								{
									 this.cgr.c(columnName).Ab(this.valueSeparator).Ab(JRu.Qi(this.cgx.Y(attrIndex)));
								}
								else
								{
									 this.cgr.O(columnName, new Jxx(JRu.Qi(this.cgx.Y(attrIndex))));
								}
						   }
						   else
						   {
								if (this.cgq.ContainsKey(columnName))
								{
									 this.cgq.c(columnName).Ab(this.valueSeparator).Ab(JRu.Qi(this.cgx.Y(attrIndex)));
								}
								else
								{
									 this.cgq.O(columnName, new Jxx(JRu.Qi(this.cgx.Y(attrIndex))));
								}
						   }
					  }
							
					  columnName = null;
				  }
				  else if (this.m && this.cgn)
				  {
					   columnName = this.BuildColumnName("/") + "@" + this.cgx.Q(attrIndex);
					   if (this.K && !JRu.QG(W))
					   {
						   columnName = this.W + ":" + columnName;
					   }
				  }

				  if (columnName != null)
				  {
					  // Inside a nested element, attributes are sent to the nested writer only for
					  // the xml format.
					  if (this.inNestedElement)
					  {
							if (this.nestedFormat.Equals(v))
							{
								this.WriteNestedValue(this.nestedPath.ToString() + "@" + this.cgx.Q(attrIndex), JRu.Qi(this.cgx.Y(attrIndex)));
							}
					  }
					  else
					  {
						   this.SetAttribute(this.AddPrefix(columnName), JRu.Qi(this.cgx.Y(attrIndex)));
					  }
				  }
			   }
			}
			catch (System.Exception ex)
			{
			   this.g = ex;
			}
			
			// Because the text buffer is cleared at every start and end, an element's text read in
			// J holds only what came after its last child.
			this.cgo.D(0);
		}
		
		/// <summary>
		/// Handles an element end. It resolves a column for the element text, writes it, and closes
		/// a record or p element when its path ends. It then pops all path buffers back to their
		/// lengths before the element.
		/// </summary>
		public void J(string uri, string localName, string qualifiedName, bool isEmpty)
		{
			if (this.g != null)
			{
				return;
			}
			    
			if (this.X || this.inNestedElement)
			{
				this.U = this.U - 1;
			}	
				
			if (localName.IndexOf(':') > 0)
			{
				localName = Jxg.n(localName, localName.IndexOf(':') + 1);
			}
			
			string fullPath = this.cgl.ToString();
 			string path = this.y.ToString();
			
			try
			{
				string columnName = null;
				
				// Lookup order: h by indexed path, A by plain path, cgp by plain path (accumulated
				// as in t), h by plain path inside p, then a generated name when m is set inside a
				// record.
				if (this.h.ContainsKey(fullPath))
				{
					columnName = (string)this.h.v(fullPath);
					
					if (!this.cgn)
					{
						if (!this.o.ContainsKey(columnName))
						{
							this.o.O(columnName, new Jdg<string>());
						}
						this.o.c(columnName).Add(this.cgo.ToString());
						columnName = null;
					}
				}
				
				else if (this.A.ContainsKey(path))
				{
					columnName = (string)this.A.v(path);
					
					if (!this.cgn)
					{
						if (!this.o.ContainsKey(columnName))
						{
							this.o.O(columnName, new Jdg<string>());
						}
						this.o.c(columnName).Add(this.cgo.ToString());
						columnName = null;
					}
				}
				
				else if (this.cgp.ContainsKey(path))
				{
					columnName = (string)this.cgp.v(path);
	
					if (this.Q)
					{
						if (this.T.ContainsKey(columnName))
						{
							this.T.c(columnName).Ab(this.valueSeparator).Ab(this.cgo.ToString());
						}
						else
						{
							this.T.O(columnName, new Jxx(this.cgo.ToString()));
						}
					}
					else
					{
						if (this.cgn)
						{
							if (this.cgr.ContainsKey(columnName))
							{
								this.cgr.c(columnName).Ab(this.valueSeparator).Ab(this.cgo.ToString());
							}
							else
							{
								this.cgr.O(columnName, new Jxx(this.cgo.ToString()));
							}
						}
						else
						{
							if (this.cgq.ContainsKey(columnName))
							{
								this.cgq.c(columnName).Ab(this.valueSeparator).Ab(this.cgo.ToString());
							}
							else
							{
								this.cgq.O(columnName, new Jxx(this.cgo.ToString()));
							}
						}
					}
					
					columnName = null;
				}
				
				else if (this.Q && this.h.ContainsKey(path))
			   {
					columnName = (string)this.h.v(path);
			   }
				
				else if (this.m && this.cgn)
				{
					 columnName = this.BuildColumnName("/");
					 
					 // With repeats indexed, this removes the trailing "_n" that BuildColumnName
					 // added from the repeat index, so repeated text maps back to the base column.
					 // Attributes keep the index.
					 if (cgo.G() > 0 && this.X)
					 {
						 string suffix = "_" + JRu.QP(this.n);
						 
						 if (this.n > 0)
						 {
							 columnName = Jxg.Y(columnName, 0, columnName.Length - suffix.Length);
						 }
					 }
					 
					 if (this.K && !JRu.QG(this.W))
					 {
						   columnName = this.W + ":" + columnName;
					 }
				}
				 
				if (this.inNestedElement)
				{
					this.WriteNestedValue(this.nestedPath.ToString(), this.cgo.ToString());
				}
				else if (columnName != null)
				{
					this.SetAttribute(this.AddPrefix(columnName), this.cgo.ToString());
					// A second entry named "xml:repeatElementOrder" is added to the same row,
					// holding the column name.
					this.SetAttribute("xml:repeatElementOrder", columnName);
				}

				// End of the record: values accumulated in cgr are written and cgn drops. The rows
				// collected from p elements in B are each combined with cgk via JRu.RA and added
				// to D; without such rows, cgk itself is added. cgk is then replaced by x(O, cgk).
				if (fullPath.Equals(N))
				{
					if (base.Q())
					{
						this.cgr = JsF.Y(this.cgr);
					}
					Jdx keys = this.cgr.T();
				
					while (keys.qp())
					{
						string key = (string)keys.qt();
						this.SetAttribute(key, this.cgr.c(key).ToString());
					}

					this.cgr.Clear();
					this.cgn = false;
					
					if (B.a() > 0)
					{
						Jdn<Jgg> rows = B.j();
						
						try
						{
							while (rows.MoveNext())
							{
							   Jgg row = rows.Current;
							   JRu.RA(this.cgk, row, false);
							   this.D.Add(row);
							}
						}
						finally
						{
							if (rows != null)
							{
								((IDisposable)rows).Dispose();
							}
						}
						
						this.B = new JdQ<Jgg>();
					}
					else if (JRu.QG(this.a) || !(N + "/*").Equals(this.a))
					{
						this.D.Add(this.cgk);
					}
					
					this.cgk = this.x(this.O, this.cgk);
					
					if (!JRu.QG(a))
					{
						N = Jxg.Y(a, 0, a.Length - 2);
					}
				}
				else if (path.Equals(p))
				{
					 if (base.Q())
					 {
						   this.T = JsF.Y(this.T);
					 }
					 Jdx keys = this.T.T();
				
					 while (keys.qp())
					 {
						  string key = (string)keys.qt();
						  this.SetAttribute(key, this.T.c(key).ToString());
					 }
					 
					 this.T.Clear();
					 this.Q = false;
					 this.B.Add(this.E);
					 this.E = this.x(this.O, this.E);
				}
				
			}
			catch (System.Exception ex)
			{
				this.g = ex;
			}
			
			// The plain path y must end with "/" plus this element's name; otherwise an
			// unbalanced-tag error is stored. Example: y "/a/b" with saved length 2 leaves "b",
			// which matches, and y is cut back to "/a".
			int last = this.F.P() - 1;
			if (Jxg.f(this.y, this.F.T(last) + 1).Equals(localName))
			{
				this.y.D(this.F.T(last));
				this.F.Y(last);
			}
			else
			{
				this.g = new JFg("MIRORELXmlBaseFireEndElement", "Unbalanced element tag: " + localName);
			}
			
			// The other buffers are cut back whatever that check found.
			last = this.H.P() - 1;
			this.cgl.D(this.H.T(last));
			this.H.Y(last);
			last = this.d.P() - 1;
		    this.cgm.D(this.d.T(last));
		    this.d.Y(last);
		    if (this.inNestedElement)
		    {
				last = this.r.P() - 1;
				if (last >= 0)
				{
				     this.nestedPath.D(this.r.T(last));
				     this.r.Y(last);
				}
			}
			this.W = "";
			
		    this.cgo.D(0);
		}
		
		/// <summary>
		/// Unlike oU, this text is added without JRu.Qi.
		/// </summary>
		public void so(string name, string text)
		{
			if (this.g != null)
			{
				return;
			}
			this.cgo.Ab(text);
		}
		
		/// <summary>
		/// This and the following handlers ignore their events.
		/// </summary>
		public void oV(string text)
		{
		}
		
		public void sC(int code, string text)
		{
		}
		
		public void sr(string name, string[] values)
		{
		}
		
		public void ow(string text)
		{
		}
		
		public void oX(string text)
		{
		}
		
		public void ob(string text)
		{
		}
		
		public void sq(string name, string text)
		{
		}
		
		public void oy(string text)
		{
		}
		
		/// <summary>
		/// Writes to E while inside p and to cgk otherwise. Unless base.Q() is true, the name goes
		/// through JRu.Qt piece by piece around '@', so the separator survives.
		/// </summary>
		private void SetAttribute(string name, string value)
		{
			Jgg row = this.cgk;
			
			if (this.Q)
			{
				row = this.E;
			}
			
			if (!base.Q())
			{
				if (name.IndexOf('@') > 0)
				{
					string[] parts = JRu.fM(name, "@");
					Jxx encoded = new Jxx();
				
					for (int index = 0; index < parts.Length; index++)
					{
						encoded.Ab(JRu.Qt(parts[index]));
						if (index < parts.Length - 1)
						{
							encoded.Ab("@");
						}
					}
				
					name = encoded.ToString();
				}
				else
				{
					name = JRu.Qt(name);
				}
			}
			
			row.AppendAttr(name, value);
		}
		
		private void WriteNestedValue(string path, string value)
		{
			int bracketIndex = path.IndexOf('[', 1);
			int slashIndex = path.IndexOf('/', 1);
			int atIndex = path.IndexOf('@', 1);
			
			if (bracketIndex > 0 && ((slashIndex < 0) || bracketIndex < slashIndex))
			{
				if (atIndex > 0 && slashIndex < 0)
				{
					path = Jxg.Y(path, 0, bracketIndex) + Jxg.n(path, atIndex);
				}
				else
				{
					path = Jxg.Y(path, 0, bracketIndex) + (slashIndex > 0 ? Jxg.n(path, slashIndex) : "");
				}
			}
			
			if (this.nestedFormat.Equals(v))
			{
				this.nestedXmlWriter.v(path, value);
			}
			else if (this.nestedFormat.Equals(s))
			{
				this.nestedJsonWriter.B(path, value, JsL.C);
			}
			
			string plainPath = this.y.ToString();
			string relativePath = this.cgm.ToString();
			
			if (cgn && (this.nestedElementPaths.ContainsKey(plainPath) || this.nestedElementPaths.ContainsKey(relativePath)) && atIndex < 0)
			{
				if (this.nestedFormat.Equals(v))
				{
					if (this.nestedElementPaths.ContainsKey(plainPath))
					{
						this.SetAttribute((string)this.nestedElementPaths.v(plainPath), this.nestedXmlWriter.ToString());
					}
					else
					{
						this.SetAttribute((string)this.nestedElementPaths.v(relativePath), this.nestedXmlWriter.ToString());
					}
				}
				else if (this.nestedFormat.Equals(s))
				{
					if (this.nestedElementPaths.ContainsKey(plainPath))
					{
						this.SetAttribute((string)this.nestedElementPaths.v(plainPath), this.nestedJsonWriter.ToString());
					}
					else
					{
						this.SetAttribute((string)this.nestedElementPaths.v(relativePath), this.nestedJsonWriter.ToString());
					}
				}
				
				this.inNestedElement = false;
			}
		}
		
		/// <summary>
		/// Values of nestedFormat that select the JsR or Jsx writer.
		/// </summary>
		public static string v = "xml";
		public static string s = "json";
	}
}
