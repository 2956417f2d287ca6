/*
 * Collects view entries as JSON-style text in Buffer and hands the finished text to
 * ViewProcessor.A on close. InitializeBuffer calls W on the session from P, then creates Buffer or
 * empties it. WriteView appends one entry per call. Close ends the object, passes the text on,
 * empties Buffer and closes the session.
 */
using System;

namespace App.FileWriting
{
	internal sealed class ViewWriter : ViewWriterBase
	{
		internal JsonBuffer Buffer = null;

		public ViewWriter(string path, TraceLogger logger) : base(path, logger)
		{
		}

		public void InitializeBuffer()
		{
			ViewSession session = P();
			session.W();
			bool hasBuffer = !(this.Buffer == null);
			if (!hasBuffer)
			{
				this.Buffer = new JsonBuffer();
			}
			else
			{
				this.Buffer.Y(0);
			}
		}

		public void Close()
		{
			// With no Buffer or an empty one, nothing is passed on; only the base.i step and the
			// session close run.
			bool condition = this.Buffer == null || !(this.Buffer.k() > 0);
			if (!condition)
			{
				this.Buffer.mp(RangeMath.t).mp("}");
				condition = !RangeMath.nk(base.i);
				if (!condition)
				{
					RangeMath.nF(base.i);
				}
				try
				{
					// If this write throws, the error is logged, the session closed and the error
					// rethrown; Buffer keeps its text.
					ViewProcessor.A(ViewOperation.u, this.Buffer.ToString(), base.i, 2, false);
				}
				catch (WriterException ex)
				{
					condition = this.Q != null;
					if (condition)
					{
						this.Q.wI(1, "UserDefinedViewWriter", "Closing the user defined view failed. Error: {0}", new string[]
						{
							RangeMath.tM(ex)
						});
					}
					try
					{
						this.P().P();
					}
					catch (WriterException)
					{
					}
					throw ex;
				}
				this.Buffer.Y(0);
			}
			else
			{
				condition = !RangeMath.nk(base.i);
				if (!condition)
				{
					RangeMath.nF(base.i);
				}
			}
			try
			{
				ViewSession session = this.P();
				session.P();
			}
			catch (WriterException ex)
			{
				condition = this.Q != null;
				if (condition)
				{
					this.Q.wI(3, "UserDefinedViewWriter", "Closing the user defined view failed. Error: {0}", new string[]
					{
						RangeMath.tM(ex)
					});
				}
			}
		}

		public void WriteView(string name, string query)
		{
			// WriteView needs InitializeBuffer first, since Buffer is used here without a null
			// check. The first entry opens the object with "{", and each later entry starts with a
			// comma.
			bool isFirst = this.Buffer.k() == 0;
			if (isFirst)
			{
				this.Buffer.mp("{").mp(RangeMath.t);
			}
			else
			{
				this.Buffer.mp(",").mp(RangeMath.t);
			}
			// Each entry has the form name:{"query":query}, with both values passed through UR.
			this.Buffer.mp("\t").mp(RangeMath.UR(name)).mp(":{").mp(RangeMath.t);
			this.Buffer.mp("\t\t\"query\":").mp(RangeMath.UR(query)).mp(RangeMath.t);
			this.Buffer.mp("\t}");
		}
	}
}
