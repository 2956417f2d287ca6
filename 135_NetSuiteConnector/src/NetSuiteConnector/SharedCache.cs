/*
 * Fronts an ICacheStore chosen at creation. Create uses the in-memory store (mode 0) with a
 * default OperationScope. Open uses a file store (mode 1) whose lock file is fileName + ".lock" in
 * the same directory, which defaults to the system temp path. Flush calls y(60000) on the lock
 * scope and then opens the store, and Close closes the store before calling T() on the scope. Get
 * and Put pass straight through, so they belong between Flush and Close.
 */
using System.IO;



namespace NetSuiteConnector

{
    class SharedCache

    {

        private int mode;



        private OperationScope fileLock;



        private ICacheStore store;



        /// <summary>
        /// Private, so instances come only from Create or Open.
        /// </summary>
        private SharedCache()

        {

        }



        public static SharedCache Create()

        {

            SharedCache cache = new SharedCache();

            cache.InitializeMemory();

            return cache;

        }



        public static SharedCache Open(string fileName, string directory, FileUtilityRegistration key)

        {

            SharedCache cache = new SharedCache();

            cache.InitializeFile(fileName, directory, key);

            return cache;

        }



        public void Flush()

        {

            this.fileLock.y(60000);

            this.store.Open();

        }



        public void Close()

        {

            this.store.Close();

            this.fileLock.T();

        }



        public SearchRow Get(string key)

        {

            return this.store.Get(key);

        }



        public void Put(string key, SearchRow row)

        {

            this.store.Put(key, row);

        }



        private void InitializeMemory()

        {

            this.mode = 0;

            this.fileLock = new OperationScope();

            this.store = new MemoryCacheStore();

        }



        private void InitializeFile(string fileName, string directory, FileUtilityRegistration key)

        {

            this.InitializeFileStore(fileName, directory, key, 0);

        }



        /// <summary>
        /// InitializeFile passes 0 for staleLockSeconds, so on that path an existing lock file is
        /// never deleted here. Example with 30: a lock time of 1000000 is removed once Clock.u()
        /// exceeds 1030000. The store is built only after the lock scope reports no error from N().
        /// </summary>
        private void InitializeFileStore(string fileName, string directory, FileUtilityRegistration key, int staleLockSeconds)

        {

            this.mode = 1;

            // An empty directory argument, as judged by StringUtil.Ot, is replaced by the temp
            // path. If that is also empty, the bare file names are used.
            directory = ((!StringUtil.Ot(directory)) ? directory : SharedCache.GetTempDirectory());

            string lockPath = fileName + ".lock";

            string storePath = fileName;

            if (!StringUtil.Ot(directory))

            {

                lockPath = StringUtil.C(directory, lockPath);

                storePath = StringUtil.C(directory, storePath);

            }

            if (StringUtil.hO(lockPath))

            {

                if (staleLockSeconds > 0)

                {

                    try

                    {

                        long lockTime = StringUtil.C(lockPath);

                        if (staleLockSeconds * 1000 + lockTime < Clock.u())

                        {

                            StringUtil.hv(lockPath);

                        }

                    }

                    catch (global::System.IO.IOException ex)

                    {

                        throw new ConnectorException2("SharedStorage", StringUtil.kl(ex), ex);

                    }

                }

            }

            this.fileLock = new OperationScope(this.mode, lockPath);

            ConnectorException2 error = this.fileLock.N();

            if (error != null)

            {

                throw error;

            }

            this.store = new FileCacheStore(storePath, key);

        }



        private static string GetTempDirectory()

        {

            string result = Path.GetTempPath();

            return result;

        }

    }

}
