/*
 * Fetches every page on a background thread and writes the rows as string columns into a gAB
 * buffer that callers reach through K(). a() starts the thread. Its Run calls FetchPage for the
 * first page and then while tokens are queued, and always calls buffer.i() when it ends. A gJT
 * error with ThrowsKeyNotFound off goes to bpw and other errors to error, read through H(). ED and
 * LJ throw, so rows are read from the buffer.
 */
using System;

namespace dwo240f
{
	internal sealed class gOP : gOL
	{
		private string nextToken;

		private string lastToken = null;

		private bool firstPagePending;

		private gAB buffer;

		private int timeout;

		/// <summary>
		/// Select statements use their own column names; any other statement gets the single
		/// AffectRows column.
		/// </summary>
		private string[] columns;

		private static readonly string AffectRowsColumn = "AffectRows";

		private System.Threading.Thread worker = null;

		private System.Exception error;

		private fk settings;

		private DJC statement;

		public gOP(hf f, fk g, MelmeTro.RSBContext k, JAC l, kY n, DJC o, object p, int r) : base(f, g, k, l, n, o, p, r)
		{
			this.statement = o;
			this.settings = g;
			// Buffer capacity comes from PageBufferCount, 15 when unset.
			this.buffer = new gAB(g.JO(DDP.PageBufferCount, 15), g);
			// Timeout is in seconds and becomes milliseconds; 0, negative values or LQ's fallback
			// of -1 all become -1.
			this.timeout = LA.LQ(g.Wu("Timeout"), -1) * 1000;
			this.timeout = ((this.timeout <= 0) ? -1 : this.timeout);
			this.firstPagePending = true;
			this.InitBuffer();
		}

		public override bool ED()
		{
			throw new MelmeTro.RSBException(global::System.String.Empty, hN.j("Feature is not supported.", new object[0]));
		}

		public gAB K()
		{
			return this.buffer;
		}

		public override string EJ()
		{
			return this.lastToken;
		}

		/// <summary>
		/// Dedupes against nextToken, not lastToken, and then makes the accepted token the new
		/// nextToken.
		/// </summary>
		public override void DX(string f)
		{
			if (LA.Gh(f))
			{
				return;
			}
			if (!LA.Gh(this.nextToken) && this.nextToken.Equals(f))
			{
				return;
			}
			base.K.Enqueue(f);
			this.nextToken = f;
		}

		/// <summary>
		/// Interrupts the worker first; base.Eg runs even if that throws.
		/// </summary>
		public override void Eg()
		{
			try
			{
				if (this.worker != null)
				{
					this.worker.Interrupt();
				}
			}
			finally
			{
				base.Eg();
			}
		}

		public void a()
		{
			if (this.worker == null)
			{
				this.worker = new System.Threading.Thread(new System.Threading.ThreadStart(this.Run));
				this.worker.IsBackground = true;
				this.worker.Start();
			}
		}

		public System.Exception H()
		{
			return this.error;
		}

		protected internal override gEA<MelmeTro.RSBItem> LJ()
		{
			throw new MelmeTro.RSBException(global::System.String.Empty, hN.j("Feature is not supported.", new object[0]));
		}

		private bool HasPending()
		{
			return base.K.Count > 0;
		}

		private void FetchPage()
		{
			JAC jAC = null;
			string text = null;
			// Takes the oldest queued token; with none queued the base parameters are used, which
			// is the first-page query.
			if (base.K.Count > 0)
			{
				text = base.K.Dequeue();
			}
			if (!LA.Gh(text))
			{
				jAC = gOL.a(base.bpq);
				jAC.j("rows@next", text);
				this.lastToken = text;
			}
			else
			{
				jAC = base.bpq;
			}
			if (this.bpu == 0L)
			{
				this.bpu = JAA.t();
				this.bpt = 0;
			}
			gEA<MelmeTro.RSBItem> rows = null;
			PZ span = Ph.c.S(gOJ.o + ".paging.nextpage");
			try
			{
				span.U();
				gDu query = base.y.e(base.D, base.bpr, jAC);
				gOL.U(this.settings, query);
				rows = query.Es();
				this.bpt += rows.Lq();
				// page.size here carries the running total bpt, so on the third page it includes
				// all three pages.
				span.U("page.size", global::System.Convert.ToString(this.bpt));
				if (rows.Lq() > 0)
				{
					this.FillBuffer(this.buffer, rows);
					MelmeTro.RSBItem rSBItem = rows.EN(rows.Lq() - 1);
					text = rSBItem.GetAttr("rows@next");
					// A rows@next equal to the token just used is not queued, so Run's loop ends
					// instead of refetching that page.
					if (!LA.Gh(text) && (LA.Gh(this.lastToken) || !this.lastToken.Equals(text)))
					{
						base.K.Enqueue(text);
					}
				}
			}
			finally
			{
				if (span != null)
				{
					((global::System.IDisposable)span).Dispose();
				}
			}
			if (base.D.GetObject("statestore") != null)
			{
				gJE stateStore = (gJE)base.D.GetObject("statestore");
				gOf tokenList = (gOf)stateStore.qY("tokenlist");
				if (tokenList != null)
				{
					string[] array = tokenList.i();
					for (int i = 0; i < array.Length; i++)
					{
						string item = array[i];
						base.K.Enqueue(item);
					}
				}
			}
			if (base.K.Count > 0)
			{
				this.nextToken = base.K.Peek();
			}
			else
			{
				this.nextToken = null;
			}
			this.LogPage(this.nextToken, rows.Lq());
			this.bpu = JAA.t();
			// Cleared after the first pass so Run continues only while tokens are queued.
			this.firstPagePending = false;
		}

		/// <summary>
		/// Sizes the buffer as PageSize times the column count; PageSize 100 with 4 columns gives
		/// 400. A missing or unparsable PageSize leaves the buffer as built.
		/// </summary>
		private void InitBuffer()
		{
			if (this.statement.BM().U() == Dsf.Select)
			{
				this.columns = this.ColumnNames();
			}
			else
			{
				string[] array = new string[1];
				array[0] = gOP.AffectRowsColumn;
				this.columns = array;
			}
			string text = this.settings.Wu("PageSize");
			if (text != null)
			{
				try
				{
					int num = global::System.Int32.Parse(text);
					this.buffer.Vr(num * this.columns.Length, this.columns);
				}
				catch (global::System.Exception)
				{
				}
			}
		}

		private string[] ColumnNames()
		{
			gZr statementInfo = this.statement.BM();
			gXL<string> names = statementInfo.b().uT();
			string[] array = new string[names.v()];
			for (int i = 0; i < names.v(); i++)
			{
				array[i] = names.e(i);
			}
			return array;
		}

		/// <summary>
		/// All items of a page go into one gDX from ET. EB is called per item and each column is
		/// set by position to its string form, with null kept as null. The filled row goes back
		/// through qT once.
		/// </summary>
		private void FillBuffer(gAB f, gEA<MelmeTro.RSBItem> g)
		{
			gDX row = f.ET();
			JAf<MelmeTro.RSBItem> enumerator = g.H();
			try
			{
				while (enumerator.MoveNext())
				{
					MelmeTro.RSBItem current = enumerator.Current;
					row.EB();
					for (int i = 0; i < this.columns.Length; i++)
					{
						object attr = current.GetAttr(this.columns[i]);
						row.VM(i, (attr == null) ? null : attr.ToString());
					}
				}
			}
			finally
			{
				if (enumerator != null)
				{
					((global::System.IDisposable)enumerator).Dispose();
				}
			}
			f.qT(row);
		}

		private void LogPage(string f, int g)
		{
			IO.n(this.settings, f, (long)g, this.bpu);
		}

		/// <summary>
		/// Also ends when the first fetch throws, since the catch leaves the loop; buffer.i() runs
		/// in every case.
		/// </summary>
		private void Run()
		{
			try
			{
				while (this.firstPagePending || this.HasPending())
				{
					this.FetchPage();
				}
			}
			catch (global::System.Exception ex)
			{
				bool flag = LA.TM(ex, typeof(gJT));
				if (flag && !this.settings.Jg("ThrowsKeyNotFound", false))
				{
					this.bpw = ex;
				}
				else
				{
					this.error = ex;
				}
			}
			finally
			{
				this.buffer.i();
			}
		}
	}
}
