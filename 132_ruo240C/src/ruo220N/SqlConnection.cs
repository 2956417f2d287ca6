/*
 * Connection object that forwards session and parser calls to an FV built from them, and holds the
 * channel plus the last reader given to w. G closes that reader; uD resets the FV, forgets the
 * reader and closes the channel only when the connection owns it.
 */
using System.Security.Cryptography;
using ruo220N;

namespace ruo220N
{
	internal sealed class SqlConnection : Fb
	{
		private readonly FV inner;

		private readonly Ull channel;

		/// <summary>
		/// False for the session's stored channel, so uD leaves that channel open for the session;
		/// true for a channel opened just for this connection.
		/// </summary>
		private readonly bool ownsChannel;

		/// <summary>
		/// Set by SqlSession.QJ after each execution so SqlSession.pJ can close it through G.
		/// </summary>
		private USb reader;

		private bool isSet;

		public SqlConnection(FQ session, Rbe parser, Ull channel) : this(session, parser, channel, false)
		{
		}

		public SqlConnection(FQ session, Rbe parser, Ull channel, bool ownsChannel)
		{
			this.inner = new FV(session, parser);
			this.channel = channel;
			this.ownsChannel = ownsChannel;
		}

		public FQ up()
		{
			FQ result = this.inner.up();
			return result;
		}

		public string uJ()
		{
			string result = this.inner.uJ();
			return result;
		}

		public Rbe uA()
		{
			Rbe result = this.inner.uA();
			return result;
		}

		public void gg(Rbe parser)
		{
			this.inner.gg(parser);
		}

		public Rbt uW()
		{
			Rbt result = null;
			return result;
		}

		public void gu(Rbt parameters)
		{
		}

		public void uD()
		{
			this.inner.uD();
			this.reader = null;
			bool flag = this.ownsChannel;
			if (flag)
			{
				this.channel.OQ();
			}
		}

		public void gA(bool flag)
		{
			this.isSet = flag;
		}

		public bool un()
		{
			return this.isSet;
		}

		public void G()
		{
			bool flag = this.reader != null;
			if (flag)
			{
				this.reader.i();
			}
		}

		public void w(USb reader)
		{
			this.reader = reader;
		}

		public Ull h()
		{
			return this.channel;
		}

		public int ug()
		{
			int result = -1;
			return result;
		}

		public void gp(int i)
		{
		}

		public bool uu()
		{
			bool result = true;
			return result;
		}

		public void gJ(bool flag)
		{
		}
	}
}
