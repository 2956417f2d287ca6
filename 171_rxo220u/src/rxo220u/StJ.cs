/*
 * Counts queue jobs that finish, whether they succeed or fail, using Interlocked so worker threads
 * can report at the same time. It also keeps a failure's exception, and SMZ polls w() and p() to
 * wait for the upload and detect errors.
 */
using System;
using System.Threading;

namespace rxo220u
{
	internal sealed class StJ : JJS
	{
		private System.Exception error;

		private int completed;

		public void aN(JcY queue)
		{
		}

		public void ae(JcY queue)
		{
		}

		public void ao(JcY queue)
		{
		}

		public void Dv(JcY queue, JJc job)
		{
		}

		public void Du(JcY queue, JJc job)
		{
			Interlocked.Increment(ref this.completed);
		}

		public void WQ(JcY queue, JJc job, System.Exception ex)
		{
			Interlocked.Increment(ref this.completed);
			// A later failure overwrites the exception stored by an earlier one.
			this.error = ex;
		}

		public System.Exception p()
		{
			return this.error;
		}

		public int w()
		{
			return this.completed;
		}
	}
}
