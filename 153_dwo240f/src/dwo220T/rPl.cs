/*
 * Turns delimited or fixed-width text into output rows. rPl collects the read settings from the
 * input item's attributes and, unless SkipSchemaIni is set, lets an rPv schema replace the format,
 * scan depth, header flag and charset. rPt.wj calls Initialize, which builds those settings and
 * the parser h, then H, which builds a reader from a config given h and calls its iB, then
 * PushEmptyRow, and finally raises any error stored in x. dR adds each value to the current row in
 * values, and lm closes the row, applying skipTop, header handling, the limit and the push.
 */
using System;
using MelmeTro;

namespace dwo220T
{
    internal class rPl
	{
		public Sj O;

		public string o;

		public string w;

		public bool b;

		public bool W;

		public string c;

		public string dxc;

		/// <summary>
		/// Read from verbosity with 3 passed to Wv.wH; LogBuffer writes buffers only when this is 3
		/// or more.
		/// </summary>
		public int j;

		public int S;

		public int G;

		public bool f;

		public int K;

		public bool dxd;

		/// <summary>
		/// Assigned together with t and o only when the schema loads; read by I, Initialize and
		/// ProcessHeader.
		/// </summary>
		public rPv dxe;

		public bool dxf;

		public string r;

		public bool l;

		public string p;

		public bool t;

		public string H;

		public bool h;

		public string B;

		public bool Q;

		public string N;

		public bool dxg;

		public char e;

		public char A;

		public bool dxh;

		public bool dxi;

		public string v;

		public bool U;

		public int n;

		public bool dxj;

		public string Y;

		public bool dxk;

		public int dxl;

		public bool dxm;

		public string dxn;

		public bool M;

		private rPl()
		{
		}

		// Methods
        public static rPl D(MelmeTro.RSBContext rSBContext, MelmeTro.RSBItem rSBItem, ggv dLLException)
        {
            rPl result = a(rSBContext, rSBItem, rSBItem.GetAttr("TableName"), dLLException);
            return result;
        }

		public static rPl a(MelmeTro.RSBContext objContext, MelmeTro.RSBItem objInput, string tableName, ggv dLLException)
		{
			rPl result = new rPl();
			String text = objInput.GetAttr("Charset");
			if (Wv.gm(text))
			{
				text = "utf-8";
			}
			result.O = new Sj(text);
			result.dxc = objInput.GetAttr("logFile");
			result.c = objInput.GetAttr("URI");
			result.W = Wv.wv(objInput.GetAttr("IncludeEmptyHeaders"), false);
			result.dxd = Wv.wv(objInput.GetAttr("pushrowsnext"), false);
			result.b = Wv.wv(objInput.GetAttr("HDR"), false);
			result.dxf = Wv.wv(objInput.GetAttr("userownumbers"), false);
			result.S = Wv.wH(objInput.GetAttr("rowScanDepth"), 1000);
			result.j = Wv.wH(objInput.GetAttr("verbosity"), 3);
			result.K = Wv.wH(objInput.GetAttr("limit"), -1);
			result.G = Wv.wH(objInput.GetAttr("skipTop"), 0);
			result.f = Wv.wv(objInput.GetAttr("skipHeaderComments"), false);
			result.r = Wv.wf(objInput.GetAttr("secondarypath"), null);
			result.h = Wv.wv(objInput.GetAttr("IncludeSubDirectories"), false);
			result.n = Wv.wH(objInput.GetAttr("DirectoryRetrievalDepth"), -1);
			result.l = Wv.wv(objInput.GetAttr("ColumnsFromRSD"), false);
			result.p = Wv.wf(objInput.GetAttr("Method"), "GET");
			result.H = Wv.wf(objInput.GetAttr("Data"), "");
			result.B = Wv.wf(objInput.GetAttr("IncludeFiles"), "CSV,TXT,TAB");
			result.dxj = Wv.wv(objInput.GetAttr("ExcludeFileExtensions"), false);
			result.N = Wv.wf(objInput.GetAttr("MetadataDiscoveryURI"), "");
			result.dxg = Wv.wv(objInput.GetAttr("AggregateFiles"), false);
			result.Q = Wv.wv(objInput.GetAttr("IncludeResourceColumns"), false);
			result.e = Wv.wf(objInput.GetAttr("QuoteCharacter"), "\"")[0];
			result.A = Wv.wf(objInput.GetAttr("QuoteEscapeCharacter"), "\0")[0];
			result.dxh = Wv.wv(objInput.GetAttr("PushEmptyValuesAsNull"), false);
			result.dxi = Wv.wv(objInput.GetAttr("PushNullTextAsNull"), false);
			result.v = Wv.wf(objInput.GetAttr("NullValues"), "");
			result.U = Wv.wv(objInput.GetAttr("IgnoreBlankRows"), false);
			result.dxk = Wv.wv(objInput.GetAttr("IgnoreIncompleteRows"), false);
			result.Y = Wv.wf(objInput.GetAttr("PathSeparator"), "_");
			result.dxl = Wv.wH(objInput.GetAttr("MaxCellLength"), -1);
			result.dxm = Wv.wv(objInput.GetAttr("TrimSpaces"), false);
			result.dxn = Wv.wf(objInput.GetAttr("BatchNamingConvention"), "Timestamp_BatchNumber");
			result.M = Wv.wv(objInput.GetAttr("CreateBatchFolder"), true);
			// Checked on the full text because e already holds only its first character, 'N'; when
			// Wv.wq holds for NONE, quoting is turned off with '\0'.
			if (Wv.wq(Wv.wf(objInput.GetAttr("QuoteCharacter"), "\""), "NONE"))
			{
				result.e = '\0';
			}
			result.o = J(objInput.GetAttr("FMT"));
			result.w = Wv.wf(objInput.GetAttr("RowDelimiter"), null);
			// Runs unless SkipSchemaIni evaluates true, and uses the URI as read, because the
			// baseuri fallback is applied only after this block.
			if (!Wv.wv(objInput.GetAttr("SkipSchemaIni"), false))
			{
				String attr = objInput.GetAttr("schemaIniLocation");
				String basePath = result.c;
				Mx objConnection = (Mx)objContext.GetObject("connection");
				if (result.dxg)
				{
					basePath = QtM.W(objConnection, objInput);
				}
				rPv schema = new rPv(basePath, attr, tableName, dLLException, objConnection, result.dxg, result.B);
				// Format, t and dxe change only when both schema.a and schema.C return true; the
				// scan depth, header and charset overrides below are applied whatever that result
				// is.
				if (schema.a(objContext, objInput) && schema.C())
				{
					result.o = schema.J();
					result.t = schema.W();
					result.dxe = schema;
				}
				if (schema.N() != -1)
				{
					result.S = schema.N();
				}
				if (schema.Q())
				{
					result.b = schema.b();
				}
				if (schema.H())
				{
					result.O = new Sj(schema.r());
				}
			}
			if (Wv.gm(result.c))
			{
				result.c = objInput.GetAttr("baseuri");
			}
			return result;
		}

		// Methods
		public int[] I()
		{
			// In a, t is set only alongside dxe, so s() has a schema to read; without t the result
			// is null.
			if (t)
			{
                gCx<MelmeTro.RSBItem> s = dxe.s();
                int[] ret_vals = new int[s.Pj()];
				for (int i = 0; i < s.Pj(); i++)
				{
					ret_vals[i] = Wv.wH(s.wj(i).GetAttr("columnsize"), 0);
				}
				return ret_vals;
			}
			return null;
		}

		// Methods
		public static string J(string text1)
		{
			String Result = ",";
			if (!Wv.gm(text1))
			{
				string s = text1.ToLower();
				if (Wv.wq(text1, "CSVDelimited"))
				{
					Result = ",";
				}
				else
				{
					if (Wv.wq(text1, "TabDelimited"))
					{
						Result = "\t";
					}
					else
					{
						if (Wv.wq(text1, "FixedLength"))
						{
							Result = "FixedLength";
						}
						else
						{
							// The prefix test uses the lowered text, so delimiter( or delimited(
							// is accepted in any letter case.
							if ((s.StartsWith("delimiter(") || s.StartsWith("delimited(")) && s.EndsWith(")"))
							{
								int i = text1.IndexOf("(") + 1;
								int length = text1.Length - 1;
								// Rejects empty parentheses: for "Delimited()", i is 10 and length
								// is 10, so the difference is 0 and code 300 is thrown.
								if (i - length == 0)
								{
									throw new MelmeTro.RSBException("300", "Please pass the delimiter between the parenthesis. For eg. Delimited(|) or delimiter(|).");
								}
								Result = PkH.Sl(text1, text1.IndexOf("(") + 1, text1.Length - 1);
							}
							else
							{
								// After PkH.x(text1, 2), each two-character piece is parsed with
								// NumberStyles.HexNumber and cast to a char; a piece that is not
								// hex makes int.Parse throw FormatException.
								if (text1.StartsWith("0x"))
								{
									text1 = PkH.x(text1, 2);
									Pkl stringBuilder = new Pkl();
									for (int i = 0; i < text1.Length; i += 2)
									{
										String hex = PkH.Sl(text1, i, i + 2);
										char ch = (char)int.Parse(hex, System.Globalization.NumberStyles.HexNumber, System.Globalization.CultureInfo.InvariantCulture);
										stringBuilder.hA(ch);
									}
									Result = stringBuilder.ToString();
								}
								else
								{
									// Any other FMT value is used as the delimiter text itself.
									Result = text1 + "";
								}
							}
						}
					}
				}
			}
			return Result;
		}


	}

    internal class rPt : MelmeTro.RSBOperation, Wz, Si, gjv
	{
		// Fields
		private int loggedBytes = 0;

		private int columnIndex = 0;

		/// <summary>
		/// Counts data rows only after skipTop and the header; it drives the limit checks,
		/// rows@next and PushEmptyRow.
		/// </summary>
		private int rowCount = 0;

		private int pushedRows = 0;

		private int lineCount = 0;

		private string[] columnNames = null;

		private int rowsNextIndex = -1;

		private int rowNumberIndex = -1;

		private bool skipNextRow = false;

		private int resourceUriIndex = -1;

		private int headerCount = -1;

		private int cellCount = 0;

		protected internal MelmeTro.RSBContext dxo;

		protected internal Mx d;

		protected internal Qv h;

		protected internal bool D;

		/// <summary>
		/// Holds an error caught in the callbacks so the read can finish; wj raises it afterwards
		/// as code 300, and a later error replaces an earlier one.
		/// </summary>
		protected internal Exception x;

		protected internal rPl q;

		private Pun values;

		private PkQ keyIndex;

		private bool firstRow;

		private bool[] numericColumns;

		private bool rowHasData;

		private Qbz reader;

		// Methods
		public void Exec(MelmeTro.RSBContext rSBContext)
		{
			this.dxo = rSBContext;
			this.d = (Mx)this.dxo.GetObject("connection");
			// RSBException passes through unchanged; any other exception is wrapped with code 500
			// and the text from Wv.Tu.
			try
			{
			    goP task = new goP(this.d, this);
				task.wj();
			}
			catch (MelmeTro.RSBException rSBEx)
			{
				throw rSBEx;
			}
			catch (System.Exception exception)
			{
				throw new MelmeTro.RSBException("500", Wv.Tu(exception));
			}
		}

		// Methods
		public void wj()
		{
			// Initialize must run first, because H passes this.h into the reader config and the
			// callbacks read q, values and keyIndex.
			this.Initialize();
			this.H();
			this.PushEmptyRow();
			if(this.x != null)
			{
				throw new MelmeTro.RSBException("300", Wv.Tu(this.x));
			}
		}

		// Methods
		public gCx<MelmeTro.RSBItem> wT()
		{
			gCx<MelmeTro.RSBItem> result = null;
			return result;
		}

		protected internal void H()
		{
			QtP objConfig = new QtP(this.dxo, this.dxo.GetInputItem());
			objConfig.J(this.h);
			this.reader = Qtg.F().C(objConfig);
			Qlt xKtaLogger = new Qlt(objConfig.x(), objConfig.H());
			try
			{
				this.reader.iB(xKtaLogger);
			}
			finally
			{
				// vX runs even when iB throws; in that case Q is skipped, because the exception
				// leaves H first.
				this.reader.vX();
			}
			this.Q();
		}

		protected internal virtual void Q()
		{
			if (this.h != null)
			{
				// Exceptions from h.j() are dropped so that D is still set.
				try
				{
					this.h.j();
				}
				catch (System.Exception)
				{
				}
			}
			this.D = true;
		}

		// Methods
		public void dR(string text1)
		{
			this.cellCount = this.cellCount + 1;
			this.rowHasData = true;
			// A value counts as null when it is empty under PushEmptyValuesAsNull, passes Wv.wq
			// against "null" under PushNullTextAsNull, or is found by Wv.wG in the comma-split
			// NullValues list.
			bool flag = (this.q.dxh && text1.Length == 0) || (this.q.dxi && Wv.wq(text1, "null")) || (!Wv.gm(this.q.v) && Wv.wG(Wv.cN(this.q.v, ","), text1));
			if (this.firstRow)
			{
				// Under HDR, first-row values are kept unchanged as column names; without HDR this
				// row is data, so the null rule applies.
				if (!this.q.b && flag)
				{
					text1 = null;
				}
				this.values.Add(text1);
			}
			else
			{
				if (flag)
				{
					text1 = null;
				}
				// The first row fixes the width, so extra cells in later rows are dropped;
				// CleanNumeric runs only on these later rows.
				if (this.columnIndex < this.values.F())
				{
					this.values.XY(this.CleanNumeric(text1), this.columnIndex);
					this.columnIndex++;
				}
			}
		}

		// Methods
		public void lm()
		{
			// With HDR and IgnoreIncompleteRows both on, a row is pushed only if its cell count
			// equals headerCount; for example, with 5 header cells a 4-cell row is not pushed, yet
			// rowCount and pushedRows still grow.
			bool flag = !this.q.b || !this.q.dxk || this.cellCount == this.headerCount;
			this.cellCount = 0;
			// With IgnoreBlankRows, a row end with no values since the last one is ignored: it is
			// not counted in lineCount, and values is not reset.
			if ((!this.q.U) || this.rowHasData)
			{
				this.rowHasData = false;
				this.columnIndex = 0;
				this.lineCount = this.lineCount + 1;
				// With K=10 and G=2, rows 11 to 13 are counted but not pushed, and the next row
				// end sets D and calls reader.oj().
				if (this.q.K != -1 && this.rowCount > this.q.K + this.q.G)
				{
					this.D = true;
					this.reader.oj();
				}
				else
				{
					// The first G row ends only clear values, so firstRow stays true and row G+1
					// is handled as the header or first row.
					if (this.q.G != 0 && this.lineCount <= this.q.G)
					{
						this.values.Clear();
					}
					else
					{
						try
						{
							// A header row returns here and is never pushed; a header error is
							// stored in x and the row is dropped.
							if (this.ProcessHeader())
							{
								return;
							}
						}
						catch (MelmeTro.RSBException ex)
						{
							this.x = ex;
							return;
						}
						if (!this.skipNextRow)
						{
							this.rowCount++;
						}
						if (this.skipNextRow || (this.q.K != -1 && this.rowCount > this.q.K))
						{
							this.skipNextRow = false;
							this.values = new Pun(this.keyIndex.y());
							this.values.hA(this.keyIndex.y());
							return;
						}
						else
						{
							// pushedRows grows before the incomplete-row test, so the RowNumber
							// values skip past rows that were dropped.
							this.pushedRows++;
							try
							{
								if (flag)
								{
									this.PushRow();
								}
							}
							catch (System.Exception ex)
							{
								this.x = ex;
							}
						}
						this.values = new Pun(this.keyIndex.y());
						this.values.hA(this.keyIndex.y());
					}
				}
			}
		}

		// Methods
		public string Info()
		{
			string ret = null;
			return ret;
		}

		public virtual void W()
		{
			this.Q();
		}

		// Methods
		public void Y(char[] array1, int int1, int int2)
		{
			this.h.K(array1, int1, int2);
			this.LogBuffer(array1, int1, int2);
		}

		private void Initialize()
		{
			this.q = rPl.D(this.dxo, this.dxo.GetInputItem(), this.d.tV());
			// When t is set, aQ gets one columnsize per schema column; otherwise aP gets the
			// delimiter, row delimiter, quote, escape, skipHeaderComments and MaxCellLength.
			if (this.q.t)
			{
                gCx<MelmeTro.RSBItem> s = this.q.dxe.s();
				int[] array = new int[s.Pj()];
				for (int i = 0; i < s.Pj(); i++)
				{
					array[i] = Wv.wH(s.wj(i).GetAttr("columnsize"), 0);
				}
				this.h = new aQ(this, array, this.q.dxm);
			}
			else
			{
				this.h = new aP(this, this.q.o, this.q.dxm, this.q.w);
				((aP)this.h).N(this.q.e);
				((aP)this.h).M(this.q.A);
				((aP)this.h).Q(this.q.f);
				((aP)this.h).J(this.q.dxl);
			}
			this.loggedBytes = 0;
			this.keyIndex = new PkQ();
			this.values = new Pun();
			this.firstRow = true;
			this.rowHasData = false;
			int num = this.dxo.GetInputCount("colname");
			this.columnNames = new string[num];
			this.numericColumns = new bool[num];

			for (int i = 0; i < num; i++)
			{
				this.columnNames[i] = this.dxo.GetInput("colname", i);
				String attr = this.dxo.GetInput("datatype", i);
				if (!Wv.gm(attr) && Wv.wq(attr, "decimal"))
				{
					this.numericColumns[i] = true;
				}
			}
		}

		private void PushEmptyRow()
		{
			// Applies only when no data row was counted, keys exist and pushempty is set; it
			// pushes one item with an empty string for each key.
			if (this.rowCount == 0 && this.keyIndex.y() > 0 && Wv.wv(this.dxo.GetInput("pushempty"), false))
			{
				this.dxo.GetOutputItem().UseVectorItem(true);
				Puu<string> objNames = new Puu<string>();
				objNames.hA(this.keyIndex.y());
				for (int i = 0; i < this.keyIndex.y(); i++)
				{
					objNames.Add("");
				}
				this.dxo.GetOutputItem().SetKeyIndex(this.keyIndex);
				this.dxo.GetOutputItem().SetValues(objNames);
				this.dxo.PushItem();
			}
		}

		// Methods
		private bool LoadSchemaColumns()
		{
            gCx<MelmeTro.RSBItem> s = this.q.dxe.s();
			int num = 0;
            MelmeTro.RSBItem[] array1 = s.s();
			// The schema may list more columns than there are colname inputs, so the flags array
			// is grown before it is indexed.
			if (this.numericColumns.Length < array1.Length)
			{
				Array.Resize(ref this.numericColumns, array1.Length);
			}
			foreach (MelmeTro.RSBItem rSBItem in array1)
			{
				if (Wv.wq(rSBItem.GetAttr("DataTypeName"), "currency"))
				{
					this.numericColumns[num] = true;
				}
				this.keyIndex.U(rSBItem.GetAttr("ColumnName"), num++);
			}
			if (this.q.b)
			{
				this.FinishHeaders(true);
				return true;
			}
			return true;
		}

		// Methods
		private void FinishHeaders(bool testHeaders)
		{
			// rows@next is appended as the last key; the ContainsKey test stops repeat calls from
			// adding it twice.
			if (this.q.dxd && !this.keyIndex.ContainsKey("rows@next"))
			{
				this.rowsNextIndex = this.keyIndex.y();
				this.keyIndex.U("rows@next", this.rowsNextIndex);
			}
			if (testHeaders)
			{
				this.values = new Pun(this.keyIndex.y());
				this.values.hA(this.keyIndex.y());
			}
		}

		private void NormalizeHeaders(Pun headers, bool includeEmptyHeaders)
		{
			PoP<string, string> hashSet = new PoP<string, string>();
			for (int j = 0; j < headers.F(); j++)
			{
				string text = "";
				if (includeEmptyHeaders)
				{
					text = "Col" + j;
				}
				if (!Wv.gm((string)headers.md(j)))
				{
					text = (string)headers.md(j);
				}
				string ms = text;
				// Duplicate names are found case-insensitively and numbered from 1, so Name, name
				// and NAME become Name, name1 and NAME2.
				for (int i = 1; !Wv.gm(ms) && hashSet.ContainsKey(ms.ToLower()); i++)
				{
					ms = text + i;
				}
				hashSet.Rf(ms.ToLower(), "");
				headers.XT(j, ms);
			}
		}

		// Methods
		private bool ProcessHeader()
		{
			if (!this.firstRow)
			{
				return false;
			}
			this.firstRow = false;
			if (this.q.dxe != null && this.q.dxe.s().Pj() > 0)
			{
				if (this.LoadSchemaColumns())
				{
					this.FinishHeaders(false);
					// The row is treated as a header, and not pushed, under HDR or when dxe.b() is
					// true.
					return this.q.b || this.q.dxe.b();
				}
			}
			else
			{
				// Under HDR without ColumnsFromRSD, the row's values become the keys, with
				// _ResourceURI and RowNumber appended after them when requested.
				if (this.q.b && !this.q.l)
				{
					this.headerCount = this.values.F();
					this.NormalizeHeaders(this.values, this.q.W);
					for (int i = 0; i < this.values.F(); i++)
					{
						this.keyIndex.U(this.values.md(i), i);
					}
					if (this.q.Q)
					{
						this.resourceUriIndex = this.keyIndex.y();
						this.keyIndex.U("_ResourceURI", this.resourceUriIndex);
					}
					if (this.q.dxf)
					{
						this.rowNumberIndex = this.keyIndex.y();
						this.keyIndex.U("RowNumber", this.rowNumberIndex);
					}
					this.FinishHeaders(true);
					return true;
				}
				// Under HDR with ColumnsFromRSD, the names come from elsewhere, so lm drops this
				// row through skipNextRow.
				if (this.q.b)
				{
					this.skipNextRow = true;
				}
				Ek dictColumns = new Ek();
				if (this.q.l)
				{
					Mx objConnection = (Mx)this.dxo.GetObject("connection");
					gfW objQuery = (gfW)this.dxo.GetObject("query");
					dictColumns = objConnection.N((string)null, (string)null, objQuery.J().O());
				}
				// Names come from the colname inputs, or, when none were given, from Col0, Col1
				// and so on, one per cell of the first row.
				gCx<string> columns = Wv.xV(this.columnNames);
				gCx<string> header = new gCx<string>();
				for (int i = 0; i < this.values.F(); i++)
				{
					header.Add("Col" + i);
				}
				if (columns.Pj() == 0)
				{
					columns = header;
				}
				for (int i = 0; i < columns.Pj(); i++)
				{
					string text = columns.wj(i);
					int value = i;
					if (this.q.l)
					{
						// With ColumnsFromRSD, a column's other:internalname sets its position,
						// looked up among the header texts under HDR or among the Col names
						// otherwise.
						String text2 = (dictColumns.N(text) != null) ? dictColumns.N(text).qj("other:internalname") : "";
						if (!Wv.gm(text2))
						{
							value = (this.q.b ? this.values.IndexOf(text2) : header.IndexOf(text2));
						}
					}
					this.keyIndex.U(text, value);
					if (this.q.dxf && Wv.wq(text, "RowNumber"))
					{
						this.rowNumberIndex = value;
					}
				}
				this.FinishHeaders(false);
				return false;
			}

			this.FinishHeaders(true);
			return true;
		}

		private void PushRow()
		{
			MelmeTro.RSBItem outputItem = this.dxo.GetOutputItem();
			outputItem.ClearAttrs((string)null);
			outputItem.UseVectorItem(true);
			outputItem.SetKeyIndex(this.keyIndex);
			if (this.q.dxd)
			{
				// Appended keys such as rows@next can lie past the data width, so values is
				// extended before each write.
				if (this.keyIndex.y() > this.values.F())
				{
					this.values.hA(this.keyIndex.y());
				}
				this.values[this.rowsNextIndex] = Wv.gP(this.rowCount);
			}
			if (this.q.Q && this.resourceUriIndex != -1)
			{
				if (this.keyIndex.y() > this.values.F())
				{
					this.values.hA(this.keyIndex.y());
				}
				this.values[this.resourceUriIndex] = this.q.c;
			}
			if (this.q.dxf && this.rowNumberIndex != -1)
			{
				if (this.keyIndex.y() > this.values.F())
				{
					this.values.hA(this.keyIndex.y());
				}
				this.values[this.rowNumberIndex] = Wv.gP(this.pushedRows);
			}
			outputItem.SetValues(this.values);
			this.dxo.PushItem();
		}

		// Methods
		private string CleanNumeric(string value1)
		{
			if (value1 != null && this.columnIndex < this.numericColumns.Length && this.numericColumns[this.columnIndex])
			{
				// Only columns flagged numeric are passed to Wv.IE, with a pattern that matches
				// runs of characters other than digits, '-', '.' and ','.
				value1 = Wv.IE(value1, "[^\\d-.,]+", "");
			}
			return value1;
		}

		// Methods
		private void Log(string message1)
		{
			if (!Wv.gm(this.q.dxc))
			{
				xH object1 = xH.x(this.q.dxc);
				object1.N(3, "\r\n" + message1);
			}
		}

		// Methods
		private void LogBuffer(char[] chars, int int2, int int3)
		{
			// Writes while below the 2097152 cap and at verbosity 3 or more; the counter adds
			// chars.Length, the whole array, not int3.
			if (this.loggedBytes < 2097152 && this.q.j >= 3)
			{
				this.Log("Current buffer data:");
				this.Log(new string(chars, int2, int3));
				this.loggedBytes = this.loggedBytes + chars.Length;
			}
		}

	}
}
