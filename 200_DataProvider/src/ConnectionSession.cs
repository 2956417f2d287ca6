/*
 * Connection that records its lifecycle state (StateNone, StateLoading, StateReady), creation and
 * last-use times, and the pool it belongs to. It can also copy its properties out to a CookieJar
 * and replace them from one.
 */
namespace DataProvider
{
	internal class ConnectionSession : ConnectionContext, IFlushable
	{
		public static readonly int StateNone = 0;
		public static readonly int StateLoading = 1;
		public static readonly int StateReady = 2;
		private int state = 0;
		private long lastUsed = 0L;
		private long creationTime = 0L;
		private ConnectionPool2 pool;
		private bool dirty = false;
		public ConnectionSession(string connectionString) : base(connectionString)
		{
			creationTime = Clock.r();
		}

		public override ISessionFactory GetTransaction()
		{
			ISessionFactory factory = new StatementFactory();
			return factory;
		}

		public int GetState()
		{
			return state;
		}

		public bool IsDirty()
		{
			return dirty;
		}

		public long Open()
		{
			return lastUsed;
		}

		public long GetCreationTime()
		{
			return creationTime;
		}

		public void SetState(int value)
		{
			state = value;
		}

		public void SetLastUsed(long value)
		{
			lastUsed = value;
		}

		internal ConnectionPool2 GetCatalog()
		{
			return pool;
		}

		public CookieJar RollbackTransaction()
		{
			CookieJar properties = new CookieJar();
			ConnectionStringEnumerator keys = connectionProperties.Y();
			while (keys.ie())
			{
				string key = (string)keys.ib();
				properties.U(key, connectionProperties.j(key));
			}

			return properties;
		}

		public void ImportProperties(CookieJar properties)
		{
			// The map is cleared first, so keys missing from the jar are removed rather than kept.
			connectionProperties.Clear();
			ConnectionStringEnumerator keys = properties.W();
			while (keys.ie())
			{
				string key = (string)keys.ib();
				connectionProperties.I(key, properties.Y(key));
			}
		}

		internal void SetCatalog(ConnectionPool2 value)
		{
			pool = value;
		}

		public void Refresh()
		{
			// The state is captured before Close, because Close sets it to StateReady. The dirty
			// check therefore sees the state as it was before closing.
			int currentState = state;
			if (currentState == StateReady)
			{
				return;
			}

			if (IsOpen())
			{
				Close();
			}

			if (pool != null && (currentState == StateNone || currentState == StateLoading))
			{
				dirty = true;
			}
		}

		public override void Close()
		{
			// Any closed session is treated as ready, and a later Refresh returns immediately.
			state = StateReady;
			base.Close();
		}
	}
}
