using System;
using System.IO;
namespace QueryEngine
{
    /// <summary>
    /// A dedicated connection to the file-based SQLite cache.
    /// </summary>
    internal class CacheFileConnection
    {
        private BaseSchemaProvider LOBConnection;
        private string CacheFileLocation;

        public CacheFileConnection(string CacheFileLocation)
        {
            this.CacheFileLocation = CacheFileLocation;
        }

        /// <summary>
        /// We need to check the location of the cache and refresh it if it is too old.
        /// </summary>
        public void RefreshFile(BaseSchemaProvider LOBConnection, string location)
        {
            System.IO.FileInfo cacheFile = new System.IO.FileInfo(location);
            // A file not accessed for more than 30 minutes is deleted so that the next use starts
            // from an empty cache.
            if (cacheFile.Exists && System.DateTime.Now.Subtract(
                cacheFile.LastAccessTime).TotalMinutes > 30)
            {
                // Close the cache.
                if (LOBConnection != null)
                {
                    // The connection is savepointed before the delete and rolled back after it, so
                    // the file is not held open while it is removed.
                    LOBConnection.Savepoint();
                }
                try
                {
                    cacheFile.Delete();
                }
                catch (Exception ex)
                {
                    throw ErrorFactory.q("CacheException", "The metadata used for additional design-time integration could not be loaded.", new object[1] { ex.Message });  
                }
                finally
                {
                    // Reopen the cache.
                    if (LOBConnection != null)
                    {
                        LOBConnection.Rollback();
                    }
                }
            }
            // The file info is re-read because the file may have been deleted above, in which case
            // no timestamp is set.
            cacheFile = new System.IO.FileInfo(location);
            if (cacheFile.Exists)
            {
                //Last accessed time needs to be updated even if the file
                //was deleted by another thread or process. 
                cacheFile.LastAccessTime = DateTime.Now; 
            }
        }

        public void SetConnection(BaseSchemaProvider LOBConnection)
        {
            this.LOBConnection = LOBConnection;
        }

        public BaseSchemaProvider RefreshAndGetConnection()
        {
            // Every call ages-out and refreshes the file first, so holding this connection across
            // calls can observe a recreated file.
            this.RefreshFile(LOBConnection, CacheFileLocation);
            return LOBConnection;
        }
    }
}
