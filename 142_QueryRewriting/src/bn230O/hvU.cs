/*
 * Runs statements with a helper that is rebuilt for each select. MB serializes calls on this
 * instance with a lock and rethrows any exception stored in eio during the base query. The Mo, Mq,
 * Mu and Ml checks delegate to the helper and answer false when no helper exists.
 */
using System;


using bn230O;
using System.Runtime.CompilerServices;
using bn230O.haJ;
namespace bn230O
{
	internal class hVU : Sht
	{
		public override ShQ MB(CGl query)
		{
			object syncRoot = this;
			bool lockTaken = false;
			ShQ result;
			try
			{
				System.Threading.Monitor.Enter(syncRoot, ref lockTaken);
				// eio is cleared first, so an exception left over from an earlier call is not
				// rethrown.
				eio = null;
				ShQ response = base.MB(query);
				if (eio != null)
				{
					throw eio;
				}
				result = response;
			}
			finally
			{
				if (lockTaken)
				{
					System.Threading.Monitor.Exit(syncRoot);
				}
			}
			return result;
		}

		protected internal override ShQ Mf(Sah select)
		{
			try
			{
				// Failures while building the helper or passing columns are swallowed, so the
				// select still runs through the base implementation.
				this.b();
				bool unfiltered = select.lq().N() == 0;

				if (unfiltered)
				{
					this.PrepareColumns(select);
				}
			}
			catch (Exception)
			{
			}
			ShQ result = base.Mf(select);
			// go is called only when fM() is non-zero and the select has a Q() value.
			bool notify = (int)result.fM() != 0 && select.Q() != null;

			if (notify)
			{
				this.go(select.Q(), SZt.Ts);
			}

			return result;
		}

		public void b()
		{
			helper = new hVa(bzy.X().b(), oj.O(bzx, bzy.X().b().E()));
		}

		private void PrepareColumns(Sah select)
		{
			Sir<Siw> columns = select.oI();
			// A lone star column is not passed to the helper.
			bool singleStar = columns.C(0) is SoS && columns.N() == 1;
			if (!singleStar)
			{
				helper.p(columns);
			}
		}

		protected internal override bool Mo(SiU statement)
		{
			bool result;
			try
			{
				bool hasHelper = helper != null;
				if (hasHelper)
				{
					result = !helper.O(statement, new hhY(), null, false);
					return result;
				}
			}
			catch (YP)
			{
			}
			result = false;
			return result;
		}

		protected internal override bool Mq(SVU statement)
		{
			bool result;
			try
			{
				bool hasHelper = helper != null;
				if (hasHelper)
				{
					result = helper.R(bzy.X().b(), new hhY());
					return result;
				}
			}
			catch (YP)
			{
			}
			result = false;
			return result;
		}

		protected internal override bool Mu(SiU statement)
		{
			bool result;
			try
			{
				bool hasEntries = helper != null && helper.eil.F() != 0;

				if (hasEntries)
				{
					result = helper.J(bzy.X().b());
					return result;
				}
			}
			catch (Exception)
			{
			}
			result = false;
			return result;
		}

		protected internal override bool Ml(SrC statement)
		{
			bool result;
			if (helper != null)
			{
				result = helper.p(statement, new hhY());
			}
			else
			{
				result = false;
			}
			return result;
		}

		private hVa helper;

		protected internal Exception eio;
	}
}
