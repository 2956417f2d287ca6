/*
 * Reads rows through a gAB buffer published in the context under QueryPageBuffer, driving a gON
 * provider to produce pages. ED fetches pages until the buffer reports Ef(), then takes the next
 * chunk with the timeout, adds its EM() count to rowCount and logs it. Eg logs the totals, then
 * closes the provider and the buffer.
 */
using System;

namespace dwo240f
{
	internal sealed class gOk : gDI, gDf
	{
		public readonly string bqm = "QueryPageBuffer";

		private bool firstPage;

		private gJV buffer;

		private gON provider;

		private int timeout;

		private gDY current;

		private fk settings;

		private DJC statement;

		private long startTime;

		private long rowCount;

		public gOk(hf a, fk b, MelmeTro.RSBContext d, JAC e, kY f, DJC g, object i, int j)
		{
			this.settings = b;
			this.provider = new gON(a, b, d, e, f, g, i, j);
			this.buffer = new gAB(b.JO(DDP.PageBufferCount, 15), b);
			this.firstPage = true;
			this.provider.Q();
			this.statement = g;
			this.startTime = JAA.t();
			// With no Timeout setting, timeout keeps its default of 0.
			string text = b.Wu("Timeout");
			if (!LA.Gh(text))
			{
				this.timeout = LA.LQ(text, -1) * 1000;
				if (this.timeout <= 0)
				{
					this.timeout = -1;
				}
			}
			d.SetObject(this.bqm, this.buffer);
		}

		public gDY Eq()
		{
			return this.current;
		}

		public void Eg()
		{
			IO.Q(this.settings, this.statement.BM(), 0, this.rowCount, this.startTime);
			this.provider.Eg();
			this.buffer.EI();
		}

		public bool ED()
		{
			long num = JAA.t();
			while (!this.buffer.Ef())
			{
				// The first pass fetches without asking the provider; later passes return false
				// once provider.ED() has no more pages.
				if (!this.firstPage && !this.provider.ED())
				{
					return false;
				}
				this.firstPage = false;
				this.provider.EV();
			}
			this.current = this.buffer.qf(this.timeout);
			// A null from qf ends reading with false, without counting or logging.
			if (this.current == null)
			{
				return false;
			}
			this.rowCount += this.current.EM();
			this.LogPage(this.EJ(), this.current.EM(), num);
			return true;
		}

		public string EJ()
		{
			return this.provider.EJ();
		}

		public gEA<MelmeTro.RSBItem> EV()
		{
			return this.provider.EV();
		}

		public gEA<MelmeTro.RSBItem> EW()
		{
			return this.provider.EW();
		}

		public XM EO()
		{
			return this.provider.EO();
		}

		public System.Exception EA()
		{
			return this.provider.EA();
		}

		private void LogPage(string f, int i, long j)
		{
			IO.n(this.settings, f, (long)i, j);
		}
	}
}
