/*
 * Walks an array of iterators, keeping one provider built by factory.M at a time with the same
 * paging parameters. ED moves to the next iterator when the current provider has no more pages,
 * closing the old one first. EV skips empty pages, and when ThrowsKeyNotFound is off it also skips
 * gJT errors by advancing. The remaining members forward to the current provider.
 */
using System;

namespace dwo240f
{
	/// <summary>
	///   <para>Pages through the results of several iterators, one provider after another.</para>
	/// </summary>
	internal sealed class gOr : gDf, gDZ, qM
	{
		private int index = 0;

		private gDf current;

		private readonly hf factory;

		private readonly kY tq;

		private readonly DJC[] iterators;

		private readonly DJu nextParams;

		private readonly int pageSize;

		private readonly int queryTimeout;

		private readonly string iteratorId;

		private readonly JAC dbpds;

		public gOr(hf factory, kY tq, DJC[] eventiterators, DJu nextparams, int pagesize, int queryTimeout, string itrid, JAC dbpds)
		{
			this.index = 0;
			this.iteratorId = itrid;
			this.tq = tq;
			this.iterators = eventiterators;
			this.factory = factory;
			this.pageSize = pagesize;
			this.queryTimeout = queryTimeout;
			this.dbpds = dbpds;
			this.nextParams = nextparams;
			// The iterator array must hold at least one element, since index 0 is used here.
			this.current = this.factory.M(tq, this.iterators[this.index], this.nextParams, this.pageSize, this.queryTimeout, this.iteratorId, this.dbpds);
		}

		public gEA<MelmeTro.RSBItem> EV()
		{
			gEA<MelmeTro.RSBItem> result;
			try
			{
				result = this.current.EV();
			}
			catch (MelmeTro.RSBException ex)
			{
				bool flag = LA.TM(ex, typeof(gJT));
				// With ThrowsKeyNotFound off, a gJT error moves on to the next page or iterator;
				// when nothing is left an empty list is returned.
				if (flag && !this.factory.blc.Jg("ThrowsKeyNotFound", false))
				{
					if (this.ED())
					{
						result = this.EV();
					}
					else
					{
						result = new gEA<MelmeTro.RSBItem>();
					}
				}
				else
				{
					throw;
				}
			}
			// Keeps advancing while the page is null or empty; with three iterators whose second
			// yields only empty pages, the call returns the third's first page.
			while ((result == null || result.Lq() == 0) && this.ED())
			{
				result = this.EV();
			}
			return result;
		}

		public string EJ()
		{
			return this.current.EJ();
		}

		public gEA<MelmeTro.RSBItem> EW()
		{
			return this.current.EW();
		}

		public XM EO()
		{
			return this.current.EO();
		}

		/// <summary>
		/// Returns true when the current provider has more pages or a next iterator exists; with
		/// three iterators at index 2 it returns false once the current provider ends.
		/// </summary>
		public bool ED()
		{
			if (this.current.ED())
			{
				return true;
			}
			if (this.index + 1 >= this.iterators.Length)
			{
				return false;
			}
			this.index++;
			DJC dJC = this.iterators[this.index];
			this.current.Eg();
			this.current = this.factory.M(this.tq, dJC, this.nextParams, this.pageSize, this.queryTimeout, this.iteratorId, this.dbpds);
			return true;
		}

		/// <summary>
		/// Closes only the current provider, because ED closed each earlier one as it moved on.
		/// </summary>
		public void Eg()
		{
			this.current.Eg();
		}

		/// <summary>
		/// Only gOL and gJh providers receive the token; any other provider type ignores it.
		/// </summary>
		public void DX(string f)
		{
			if (this.current is gOL)
			{
				((gOL)this.current).DX(f);
				return;
			}
			if (this.current is gJh)
			{
				((gJh)this.current).DX(f);
			}
		}

		public System.Exception EA()
		{
			return this.current.EA();
		}
	}
}
