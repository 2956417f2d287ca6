/*
 * Holds one transactional connection for reuse. RemoveParameter ignores names failing the
 * StringUtil.vO test and does nothing while no parameter set exists.
 */
namespace DataProvider
{
	internal class ConnectionHolder
	{
		private ITransactionalDatabase connection;

		private CookieJar parameters;
		
		public void SetConnection(ITransactionalDatabase value)
		{
			this.connection = value;
		}

		public ITransactionalDatabase GetConnection()
		{
			ITransactionalDatabase c = this.connection;
			
			return c;
		}

		public void RemoveParameter(string name)
		{
			if (!StringUtil.vO(name) && parameters != null) {
				parameters.Remove(name);
			}
		}
	}
}
