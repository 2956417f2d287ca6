/*
 * Wraps ix as a statement bound to one connection, delegating query and settings access to it and
 * tracking the reader from the last execution. Closing through lg forgets that reader, restores
 * the connection's default timeout and calls uu(true). It closes the connection only when the
 * statement was created with closeConnection set.
 */
namespace ruo240C
{
	internal sealed class KCJ : iW
	{
		private readonly ix inner;

		private readonly KWx connection;

		/// <summary>
		/// Set by KCm after each execution; D closes it, while lg only forgets it.
		/// </summary>
		private KWt reader;

		private readonly bool closeConnection;

		public KCJ(il settings, GKF query, KWx connection) : this(settings, query, connection, false)
		{
		}

		public KCJ(il settings, GKF query, KWx connection, bool closeConnection)
		{
			this.inner = new ix(settings, query);
			this.connection = connection;
			this.closeConnection = closeConnection;
		}

		public il lP()
		{
			return this.inner.lP();
		}

		public string lX()
		{
			return this.inner.lX();
		}

		public GKF ll()
		{
			return this.inner.ll();
		}

		public void wB(GKF query)
		{
			this.inner.wB(query);
		}

		public GKt lY()
		{
			return null;
		}

		public void wa(GKt parameters)
		{
		}

		public void lg()
		{
			this.inner.lg();
			this.reader = null;
			this.E();
			this.connection.uu(true);
			if (this.closeConnection)
			{
				this.connection.BV();
			}
		}

		public void D()
		{
			if (this.reader != null)
			{
				this.reader.q();
			}
		}

		public void I(KWt reader)
		{
			this.reader = reader;
		}

		public KWx n()
		{
			return this.connection;
		}

		public int lK()
		{
			return -1;
		}

		public void wu(int timeout)
		{
			this.connection.uT(timeout);
		}

		/// <summary>
		/// Resets the timeout to the value held in the connection's BM() settings.
		/// </summary>
		public void E()
		{
			this.connection.uT(this.connection.BM().P);
		}

		public bool lw()
		{
			return true;
		}

		public void wT(bool value)
		{
		}

		public string[] lV()
		{
			return null;
		}

		public string wQ(string name)
		{
			return null;
		}

		public void Xg(string name, string value)
		{
		}

		public GGO lR()
		{
			return this.inner.lR();
		}
	}
}
