/*
 * Bundles a DbConnection with OwnsConnection and Pooled flags; the one-argument constructor passes
 * true, and the two-argument one copies its includingViews argument into OwnsConnection while
 * Pooled stays true.
 */
using System.Data.Common;
namespace DataProvider
{
	class ConnectionWrapper
	{
		public System.Data.Common.DbConnection Connection;

		public bool OwnsConnection = true;
		public bool Pooled = true;


		public ConnectionWrapper(System.Data.Common.DbConnection connection) : this(connection, true)
		{
		}
        public ConnectionWrapper(System.Data.Common.DbConnection connection, bool includingViews)
		{
			this.Connection = connection;
			this.OwnsConnection = includingViews;

		}

	}
}
