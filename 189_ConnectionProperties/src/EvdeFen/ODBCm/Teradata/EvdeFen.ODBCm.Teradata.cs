/*
 * Passes each channel call straight through to an inner channel; only Attach does more, first
 * dropping any held handle from the registry, pool and inner channel, committing, then attaching
 * the new context.
 */
using System;
using System.Collections.Generic;

namespace EvdeFen.ODBCm.Teradata
{
	internal sealed class ForwardingChannel : ChannelBase, IChannel
	{
		public void SetPrimaryFlag(System.Boolean a)
		{
			this.inner.SetPrimaryFlag(a);
		}

		public void SetSecondaryFlag(System.Boolean a)
		{
			this.inner.SetSecondaryFlag(a);
		}

		public override void Dispose()
		{
			// Base disposal runs before the inner channel is disposed.
			base.Dispose();
			this.inner.Dispose();
		}

		public void Attach(ChannelContext a)
		{
			// Zero marks that no handle is held, so this cleanup runs only while one is.
			if (this.currentHandle != 0)
			{
				this.registry.Remove(this.currentHandle);
				this.pool.Return(this.currentHandle);
				this.inner.ReleaseHandle(this.currentHandle);
				this.inner.Commit();
				// Resetting to zero stops a later Attach from releasing this handle again.
				this.currentHandle = 0;
			}
			this.inner.Attach(a);
		}

		public void Write(System.Byte[] a, System.Int32 b, System.Int32 c)
		{
			this.inner.Write(a, b, c);
		}

		public void SetPrimaryValue(System.Int32 a)
		{
			this.inner.SetPrimaryValue(a);
		}

		public void SetSecondaryValue(System.Int32 a)
		{
			this.inner.SetSecondaryValue(a);
		}

		public void Start()
		{
			this.inner.Start();
		}

		public void Finish()
		{
			this.inner.Finish();
		}

		public void WriteText(System.String a)
		{
			this.inner.WriteText(a);
		}

		public void ReleaseHandle(System.Int64 a)
		{
			this.inner.ReleaseHandle(a);
		}
	}
}
