/*
 * Job-pool listener that StX polls. It counts finished jobs, failed ones included, with an atomic
 * increment, and it keeps a failed job's exception so the upload can be aborted.
 */
using System;
using System.Threading;
namespace rxo220u
{

	internal sealed class Stn : JJS
	{

		public void aN(JcY jcY)
		{
		}

		public void ae(JcY jcY)
		{
		}

		public void ao(JcY jcY)
		{
		}

		public void Dv(JcY jcY, JJc job)
		{
		}

		public void Du(JcY jcY, JJc job)
		{
			Interlocked.Increment(ref this.completed);
		}

		public void WQ(JcY jcY, JJc job, Exception e)
		{
			Interlocked.Increment(ref this.completed);
			// Only the latest failure is kept, because each one overwrites the previous one.
			this.error = e;
		}

		public Exception h()
		{
			Exception result = this.error;
			return result;
		}

		public int U()
		{
			int result = this.completed;
			return result;
		}

		private Exception error;

		private int completed = 0;
	}
}
