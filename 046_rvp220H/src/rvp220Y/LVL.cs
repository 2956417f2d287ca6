/*
 * Applies inserts and key-based rewrites to a text table. b copies the settings, opens the streams
 * through g and has to run first. C writes one row or a header straight to the writer, while m and
 * k (reached by key name through the A overloads) stream the input through an Ftk parser built
 * with this object, where la collects each field and xB finishes each row. xB builds an LVj with
 * the key column, any replacement values and the keys, and passes it to the writer (LVU for fixed
 * length, LVV otherwise). Write errors are kept in gln and thrown later, and X closes everything
 * and, for key-based runs, moves the output onto the input.
 */
using rvp220Y;
using System;
namespace rvp220Y
{
	internal class LVL : Ftt
	{
		private bool hasHeader = false;

		private bool firstRow = true;

		private IkV<string> headers = new IkV<string>();

		private IkV<string> values = new IkV<string>();

		private int keyIndex = -1;

		private bool generateKey = false;

		private bool rowStart = true;

		/// <summary>
		/// Generated key for the current data row; the first data row gets 1 with or without a
		/// header row.
		/// </summary>
		private int rowNumber = 1;

		protected internal VRI f;

		protected internal VRI y;

		private bool fixedLength = false;

		protected internal VFP G;

		private LVS writer;

		private LVj.GK operation;

		private IkV<string> keys;

		private SXI<string, SXI<string, string>> replacements;

		private Ftk parser;

		private FCt decoder;

		private string keyColumn;

		private int[] columnWidths;

		protected internal FCL gln = null;

		protected internal SaX glo = null;

		public void b(VFP d)
		{
			this.G = IXk.S();
			FtU.EY(d, this.G, false);
			string text = FtU.PA(d.QD("delimiter"), ",");
			bool flag = FtU.Pg(text, "FixedLength");
			if (flag)
			{
				this.fixedLength = true;
			}
			this.parser = new Ftk(this, text[0]);
			this.decoder = new FCt(FtU.PA(d.QD("encoding"), "UTF-8"));
			this.hasHeader = FtU.Pl(d.QD("HDR"), true);
			this.generateKey = FtU.Pl(d.QD("GenerateKey"), false);
			string text2 = d.QD("InputStreamURI");
			string text3 = d.QD("OutputStreamURI");
			// The output's last byte is read before g opens it; anything but CR, LF or 0 sets
			// StartWithNewLine in the settings the writer gets. Any read error gives 0, which
			// counts as a line end.
			byte lastByte = this.ReadLastByte(text3);
			bool flag2 = lastByte != 13 && lastByte != 10 && lastByte != 0;
			if (flag2)
			{
				this.G.lJ("StartWithNewLine", "True");
			}
			this.g(text2, text3);
			try
			{
				// An output for which FtU.I is above zero gets HDR False; errors from that check
				// are ignored.
				bool flag3 = FtU.I(text3) > 0L;
				if (flag3)
				{
					this.G.lJ("HDR", "False");
				}
			}
			catch (System.Exception)
			{
			}
		}

		/// <summary>
		/// A null value list makes this a header-only row.
		/// </summary>
		public void C(IkV<string> d, IkV<string> l)
		{
			this.Insert(d, l, l == null);
		}

		private void Insert(IkV<string> names, IkV<string> rowValues, bool headerOnly)
		{
			this.Prepare(null, LVj.GK.j, false);
			this.WriteRow(names, rowValues, headerOnly, 0);
		}

		private void WriteRow(IkV<string> names, IkV<string> rowValues, bool headerOnly, int keyOffset)
		{
			LVj.Gh builder = LVj.Gh.m();
			builder.y(headerOnly);
			builder.k(names);
			builder.n(rowValues);
			builder.H(LVj.GK.j);
			builder.W(keyOffset);
			this.writer.eiM(builder.r());
		}

		public void A(string d, IkV<string> l, SXI<string, SXI<string, string>> n)
		{
			this.keyColumn = d;
			this.m(-1, l, n);
		}

		/// <summary>
		/// keyIndex -1 (from A) means the key column is looked up by keyColumn at the first data
		/// row. n maps a lower-cased key value to a map from lower-cased column name to new value.
		/// </summary>
		public void m(int d, IkV<string> l, SXI<string, SXI<string, string>> n)
		{
			this.keyIndex = d;
			this.Prepare(l, LVj.GK.L, true);
			this.G.lJ("HDR", "FALSE");
			this.replacements = n;
			this.ReadInput();
		}

		public void A(string d, IkV<string> l)
		{
			this.keyColumn = d;
			this.k(-1, l);
		}

		public void k(int d, IkV<string> l)
		{
			this.keyIndex = d;
			this.Prepare(l, LVj.GK.O, true);
			this.G.lJ("HDR", "FALSE");
			this.replacements = null;
			this.ReadInput();
		}

		/// <summary>
		/// Fails unless b opened an output, turns null keys into an empty list, builds the writer
		/// only on first use and records the kind; the input check comes after the writer exists.
		/// </summary>
		private void Prepare(IkV<string> keyValues, LVj.GK kind, bool inputRequired)
		{
			this.EnsureOutput();
			this.SetKeys(keyValues);
			this.CreateWriter();
			this.operation = kind;
			bool flag = inputRequired && this.f == null;
			if (flag)
			{
				throw new FCL("300", "InputStream required for updates and deletes");
			}
		}

		private void CreateWriter()
		{
			bool flag = this.writer == null;
			if (flag)
			{
				bool flag2 = this.fixedLength;
				if (flag2)
				{
					// columnWidths must be set through j(int[]) before the first write, since the
					// writer is built only once.
					this.writer = new LVU(this.y, this.G, this.columnWidths);
				}
				else
				{
					this.writer = new LVV(this.y, this.G);
				}
			}
		}

		private void ReadInput()
		{
			byte[] array = new byte[1024];
			int count;
			// Input is decoded and parsed in 1024-byte chunks; a parser error stops the run at
			// once.
			while ((count = this.f.zN(array)) > 0)
			{
				try
				{
					this.parser.aP(this.decoder.b(array, 0, count));
				}
				catch (System.Exception ex)
				{
					throw new FCL("300", FtU.xE(ex));
				}
			}
			// Errors raised at the end of parsing are thrown; otherwise the first write error,
			// recorded in gln during row callbacks, is thrown.
			try
			{
				this.parser.ON();
			}
			catch (System.Exception ex)
			{
				throw new FCL("300", FtU.xE(ex));
			}
			bool flag2 = this.gln != null;
			if (flag2)
			{
				throw this.gln;
			}
		}

		protected internal virtual void g(string d, string l)
		{
			bool flag = FtU.Ew(l);
			if (flag)
			{
				throw new FCL("300", "Invalid output URI, null or empty.");
			}
			try
			{
				bool flag2 = !FtU.Ew(d);
				if (flag2)
				{
					this.f = VRj.r(d, false);
				}
				this.y = VRj.r(l, true);
			}
			catch (System.Exception ex)
			{
				throw new FCL("300", FtU.xE(ex));
			}
		}

		/// <summary>
		/// For updates and deletes with no recorded error the rewritten output replaces the input: the
		/// input is deleted, the output is moved onto it, and the output is removed if it is still present.
		/// </summary>
		public virtual void X()
		{
			// j runs first so errors from flushing and closing reach gln before it is checked.
			this.j();
			bool flag = this.operation != LVj.GK.j;
			if (flag)
			{
				if (this.gln != null)
				{
					throw this.gln;
				}
				FtU.nV(this.G.QD("InputStreamURI"));
				FtU.q(this.G.QD("OutputStreamURI"), this.G.QD("InputStreamURI"));
				bool flag2 = FtU.nn(this.G.QD("OutputStreamURI"));
				if (flag2)
				{
					FtU.nV(this.G.QD("OutputStreamURI"));
				}
			}
		}

		private byte ReadLastByte(string path)
		{
			VVL file = null;
			byte[] array = new byte[1];
			try
			{
				file = new VVL(path, "r");
				file.n(file.A() - 1L);
				file.C(array);
			}
			catch (System.Exception)
			{
				return 0;
			}
			finally
			{
				bool flag = file != null;
				if (flag)
				{
					try
					{
						file.r();
					}
					catch (System.Exception)
					{
					}
				}
			}
			return array[0];
		}

		private void SetKeys(IkV<string> keyValues)
		{
			bool flag = keyValues == null;
			if (flag)
			{
				keyValues = new IkV<string>();
			}
			this.keys = keyValues;
		}

		private void EnsureOutput()
		{
			bool flag = this.y == null;
			if (flag)
			{
				throw new FCL("300", "You need to call initializeStreams first.");
			}
		}

		/// <summary>
		/// The writer and input are closed in one attempt and the output in another, so the output
		/// is closed even when the first attempt fails. Nothing is thrown: the first attempt's
		/// error replaces gln, and the output's error is kept only when gln is empty.
		/// </summary>
		public void j()
		{
			try
			{
				bool flag = this.writer != null;
				if (flag)
				{
					this.writer.eeh();
				}
				bool flag2 = this.f != null;
				if (flag2)
				{
					this.f.Jx();
				}
			}
			catch (System.Exception ex)
			{
				this.gln = new FCL("300", FtU.xE(ex));
			}
			try
			{
				bool flag3 = this.y != null;
				if (flag3)
				{
					this.y.Jx();
				}
			}
			catch (System.Exception ex)
			{
				if (this.gln == null)
				{
					this.gln = new FCL("300", FtU.xE(ex));
				}
			}
		}

		public void la(string d)
		{
			// Fields go to headers until the header row is written, else to values. With
			// GenerateKey each row starts with "RowNumber" in the header or the current rowNumber
			// in data, so a 3-field row gives 4 entries.
			IkV<string> target = this.hasHeader ? this.headers : this.values;
			bool flag = this.generateKey && this.rowStart;
			if (flag)
			{
				target.Add(this.hasHeader ? "RowNumber" : (this.rowNumber + ""));
				this.rowStart = false;
			}
			target.Add(d);
		}

		public void xB()
		{
			this.rowStart = true;
			// Without HDR the first row is data: headers Col0, Col1, ... are made from its value
			// count, generated key included, and it is then handled like any other row. With HDR
			// the first row is written as a header-only row.
			bool flag = this.firstRow && !this.hasHeader;
			if (flag)
			{
				for (int i = 0; i < this.values.fK(); i = checked(i + 1))
				{
					this.headers.Add("Col" + i);
				}
				this.firstRow = false;
			}
			bool flag2 = this.firstRow;
			if (flag2)
			{
				this.WriteHeaderRow();
			}
			else
			{
				int keyOffset = this.generateKey ? 1 : 0;
				this.rowNumber = checked(this.rowNumber + 1);
				// The key column is found once by FtU.Pg against keyColumn, falling back to column
				// 0; headers [RowNumber, id, name] with keyColumn "id" give keyIndex 1.
				bool flag3 = this.keyIndex == -1;
				if (flag3)
				{
					for (int i = 0; i < this.headers.fK(); i = checked(i + 1))
					{
						bool flag4 = FtU.Pg(this.headers.fh(i), this.keyColumn);
						if (flag4)
						{
							this.keyIndex = i;
							break;
						}
					}
					this.keyIndex = ((this.keyIndex == -1) ? 0 : this.keyIndex);
				}
				LVj.Gh gh = LVj.Gh.m().H(this.operation).W(keyOffset).A(this.keyIndex).d(this.values).p(this.keys);
				// A header's value is replaced only when the outer map holds this row's
				// lower-cased key value and the inner map holds the lower-cased header name, so
				// both maps need lower-case keys. For example, {"42": {"name": "Bob"}} changes
				// only the name of the row keyed 42.
				bool flag5 = this.replacements != null;
				if (flag5)
				{
					for (int i = 0; i < this.headers.fK(); i = checked(i + 1))
					{
						string text = this.headers.fh(i);
						bool replaced = false;
						string key = this.values.fh(this.keyIndex).ToLower();
						bool flag7 = this.replacements.ContainsKey(key);
						if (flag7)
						{
							SXI<string, string> sXI = this.replacements.r(key);
							bool flag8 = sXI.ContainsKey(text.ToLower());
							if (flag8)
							{
								gh.j(text, sXI.r(text.ToLower()));
								replaced = true;
							}
						}
						bool flag9 = !replaced;
						if (flag9)
						{
							gh.j(text, this.values.fh(i));
						}
					}
				}
				this.values.Clear();
				try
				{
					// A write failure is kept in gln so parsing goes on; ReadInput throws it at
					// the end.
					this.writer.eiM(gh.r());
				}
				catch (FCL ex)
				{
					this.gln = ex;
				}
			}
		}

		private void WriteHeaderRow()
		{
			// Clearing hasHeader sends later fields to values; one null per header gives the
			// header-only row a matching value list.
			this.hasHeader = false;
			this.firstRow = false;
			try
			{
				VSh<string> iterator = this.headers.W();
				try
				{
					while (iterator.MoveNext())
					{
						string current = iterator.Current;
						this.values.Add(null);
					}
				}
				finally
				{
					bool flag = iterator != null;
					if (flag)
					{
						((IDisposable)iterator).Dispose();
					}
				}
				this.WriteRow(this.headers, this.values, true, this.generateKey ? 1 : 0);
				this.values.Clear();
			}
			catch (FCL ex)
			{
				this.gln = ex;
			}
		}

		public void j(int[] d)
		{
			this.columnWidths = d;
		}

		public void S(SaX d)
		{
			this.glo = d;
		}
	}
}
