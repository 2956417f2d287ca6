/*
 * Wraps a cache database file and its connection so the file is refreshed on every OpenConnection.
 * RefreshCacheFile deletes a file last accessed more than 30 minutes ago, closing the given
 * connection first and re-initializing it afterwards even if the delete fails. If a file then
 * exists, its access time is set to now, so regular opens keep it from aging out.
 */
using System.IO;

namespace DataProvider
{
	internal class FileCacheConnection
	{
		private ITransactionalDatabase connection;

		private string path;
		
		public FileCacheConnection(string path)
		{
			this.path = path;
		}

		public void RefreshCacheFile(ITransactionalDatabase conn, string cacheLocation)
		{
			FileInfo fInfo = new FileInfo(cacheLocation);

		    if (fInfo.Exists && System.DateTime.Now.Subtract(fInfo.LastAccessTime).TotalMinutes > 30) {
				if (conn != null) {
					conn.Close();
				}
				try {
					fInfo.Delete();
				} catch (System.Exception ex) {
                    throw ErrorFactory5.d("CacheException", "The metadata used for additional design-time integration could not be loaded.", ex.Message);
				} finally {
					if (conn != null) {
						conn.Initialize();	
					}
				}
			}

			fInfo = new FileInfo(cacheLocation);

			if (fInfo.Exists) {
				fInfo.LastAccessTime = System.DateTime.Now;
			}
		}

		public void SetConnectionTarget(ITransactionalDatabase value)
		{
			this.connection = value;
		}

		public ITransactionalDatabase OpenConnection()
		{
			RefreshCacheFile(this.connection, path);
			
			ITransactionalDatabase r = this.connection;
                        
			return r;
		}
	}
}
