/*
 * Serves paged results on the caller's thread with no fetching ahead. LJ runs the query for the
 * oldest queued token, or the base query when none is queued, caches the rows in d, and queues
 * both the last row's rows@next value and any state store tokens. ED clears d when a token is
 * queued so the next LJ fetches a new page. Eg sends the tokens still queued to the close script.
 */
using System;
using MelmeTro;

namespace dwo240f
{
	/// <summary>
	///   <para>Provides sync access to paged results from a single thread.</para>
	/// </summary>
	internal sealed class gON : gOL, gDf
	{
		/// <summary>
		/// Head of the queue after the latest LJ; EJ returns it.
		/// </summary>
		private string nextToken;

		/// <summary>
		/// Token sent with the latest query, or last accepted by DX, used to drop repeats.
		/// </summary>
		private string lastToken;

		private bool closed;

		public gON(hf f, fk i, MelmeTro.RSBContext j, JAC k, kY l, DJC m, object o, int p) : base(f, i, j, k, l, m, o, p)
		{
			this.closed = false;
		}

		protected internal override gEA<MelmeTro.RSBItem> LJ()
		{
			// The cached page is returned again until ED clears d.
			if (this.d != null)
			{
				return this.d;
			}
			string text = null;
			if (base.K.Count > 0)
			{
				text = base.K.Dequeue();
			}
			JAC jAC;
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
			// A bpu of 0 marks the first page: the start time is set and the row total reset.
			if (this.bpu == 0L)
			{
				this.bpu = JAA.t();
				this.bpt = 0;
			}
			PZ span = Ph.c.S(gOJ.o + ".paging.nextpage");
			try
			{
				span.U();
				gDu query = this.y.e(this.D, this.bpr, jAC);
				gOL.U(base.s, query);
				this.d = query.Es();
				span.U("page.size", global::System.Convert.ToString(this.d.Lq()));
				this.bpt += this.d.Lq();
			}
			finally
			{
				if (span != null)
				{
					((global::System.IDisposable)span).Dispose();
				}
			}
			// Only the last row's rows@next is read. An empty page queues nothing, and a value
			// equal to the token just used is not queued, so a page pointing to itself is not
			// fetched again.
			if (this.d.Lq() > 0)
			{
				MelmeTro.RSBItem rSBItem = this.d.EN(this.d.Lq() - 1);
				text = rSBItem.GetAttr("rows@next");
				if (!LA.Gh(text) && (LA.Gh(this.lastToken) || !this.lastToken.Equals(text)))
				{
					base.K.Enqueue(text);
				}
			}
			if (this.D.GetObject("statestore") != null)
			{
				gJE stateStore = (gJE)this.D.GetObject("statestore");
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
			if (this.c)
			{
				this.n(this.nextToken, this.d.Lq());
			}
			// Resets the start time so the next page's log measures from now.
			this.bpu = JAA.t();
			return this.d;
		}

		public override string EJ()
		{
			return this.nextToken;
		}

		/// <summary>
		/// Returns false when Yq reports u, else true only when a token is queued.
		/// </summary>
		public override bool ED()
		{
			if (Yq.e(this.u) || Yq.o(this.u))
			{
				return false;
			}
			if (base.K.Count > 0)
			{
				this.d = null;
				return true;
			}
			return false;
		}

		/// <summary>
		/// base.Eg runs even if the close script fails, but closed is set only when nothing threw.
		/// </summary>
		public override void Eg()
		{
			if (this.closed)
			{
				return;
			}
			if (this.c)
			{
				IO.Q(base.s, this.M.BM(), 0, (long)this.bpt, this.bpv);
			}
			try
			{
				JAC jAC = new JAC();
				gEA<string> tokens = null;
				if (base.K.Count > 0)
				{
					string[] array = base.K.ToArray();
					for (int i = 0; i < array.Length; i++)
					{
						if (tokens == null)
						{
							tokens = new gEA<string>();
						}
						tokens.Add(array[i]);
					}
				}
				if (tokens != null)
				{
					jAC.j("pagetoken", tokens);
				}
				hO request = new hO(null, this.M, null, 0, "sys_resultset_close.rsd", -1, 0, jAC);
				hV engine = this.y.H();
				string x = request.l();
				SchemaFile hW = engine.AO(x);
				if (hW != null)
				{
					MelmeTro.RSBContext rSBContext = engine.Vs(request, null);
					rSBContext.SetObject("statestore", this.D.GetObject("statestore"));
					engine.VD(rSBContext, hW);
				}
			}
			finally
			{
				base.Eg();
			}
			this.closed = true;
		}

		/// <summary>
		/// Queues an outside token unless it is empty or equal to lastToken.
		/// </summary>
		public override void DX(string f)
		{
			if (LA.Gh(f))
			{
				return;
			}
			if (!LA.Gh(this.lastToken) && this.lastToken.Equals(f))
			{
				return;
			}
			base.K.Enqueue(f);
			this.lastToken = f;
		}

		internal void n(string f, int i)
		{
			IO.n(base.s, f, (long)i, this.bpu);
		}
	}
}
