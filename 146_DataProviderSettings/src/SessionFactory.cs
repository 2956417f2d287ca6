/*
 * Hands out sessions built from one stored connection string; each session creates its SqlTypeMap
 * connection on first request and returns that same object afterwards.
 */
namespace DataProviderSettings
{
	sealed class SessionFactory : IFactory
	{
		private string connectionString;

		public SessionFactory(string connectionString)
		{
			this.connectionString = connectionString;
		}

		/// <summary>
		/// Each call creates a new CachedSession, so the cached connection belongs to one session
		/// only.
		/// </summary>
		LicenseSession IFactory.o()
		{
			return new CachedSession(this.connectionString);
		}

		//Session that creates its connection once and reuses it.
		private sealed class CachedSession : LicenseSession
		{
			//Constructor.
			public CachedSession(string connectionString) : base(connectionString)
			{
			}

			override public Connection GetConnection()
			{
				if (this.ayd == null)
				{
					this.ayd = new SqlTypeMap(this);
				}

				return this.ayd;
			}
		}
	}
}
