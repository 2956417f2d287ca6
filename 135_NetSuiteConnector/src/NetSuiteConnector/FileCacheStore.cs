/*
 * Keeps a key-to-row map in one file, encrypted through Cryptography with the given registration.
 * Every Get and Put reads, decrypts and parses the whole file; Put then serialises the updated map
 * and rewrites the file from the start. A static lock makes Get and Put wait for each other across
 * all instances in the process. Open has to be called first, because the stream is null until
 * then.
 */
using System;


using System.IO;

using System.Text;

using System.Threading;



namespace NetSuiteConnector

{
    sealed class FileCacheStore : ICacheStore

    {

        private FileStream stream;



        private string path;



        private FileUtilityRegistration encryptionKey;



        /// <summary>
        /// Static, so the lock is shared by every FileCacheStore in the process whatever its path.
        /// </summary>
        private static object LockObject = new object();



        public FileCacheStore(string path, FileUtilityRegistration encryptionKey)

        {

            this.stream = null;

            this.path = path;

            this.encryptionKey = encryptionKey;

        }



        /// <summary>
        /// Reopening closes any earlier stream first. OpenOrCreate creates a missing file, and
        /// FileShare.ReadWrite lets other handles open it as well. An IOException is reported with
        /// the path, or "null" when no path was given.
        /// </summary>
        public void Open()

        {

            try

            {

                if (this.stream != null)

                {

                    this.stream.Close();

                }

                this.stream = File.Open(this.path, FileMode.OpenOrCreate, FileAccess.ReadWrite, FileShare.ReadWrite);

            }

            catch (IOException ex)

            {

                throw new ConnectorException2("SharedStorage", StringUtil.kl(ex) + " - Path: [" + ((this.path == null) ? "null" : this.path) + "]", ex);

            }

        }



        /// <summary>
        /// The stream is reset to null, so a second Close does nothing.
        /// </summary>
        public void Close()

        {

            try

            {

                if (this.stream != null)

                {

                    this.stream.Close();

                    this.stream = null;

                }

            }

            catch (IOException ex)

            {

                throw new ConnectorException2("SharedStorage", StringUtil.kl(ex), ex);

            }

        }



        /// <summary>
        /// Returns null for an unknown key; the row is freshly parsed on each call.
        /// </summary>
        public SearchRow Get(string key)

        {

            object syncRoot;

            Monitor.Enter(syncRoot = FileCacheStore.LockObject);

            SearchRow result;

            try

            {

                string text = this.ReadContent();

                LookupTable<string, SearchRow> entries = this.ParseEntries(text);

                if (entries.ContainsKey(key))

                {

                    result = entries.w(key);

                }

                else

                {

                    result = null;

                }

            }

            finally

            {

                Monitor.Exit(syncRoot);

            }

            return result;

        }



        /// <summary>
        /// Read-modify-write under the lock: the existing entries are loaded, this key is set and
        /// the whole map is written back.
        /// </summary>
        public void Put(string key, SearchRow row)

        {

            object syncRoot;

            Monitor.Enter(syncRoot = FileCacheStore.LockObject);

            try

            {

                string text = this.ReadContent();

                LookupTable<string, SearchRow> entries = this.ParseEntries(text);

                entries.J(key, row);

                text = this.SerializeEntries(entries);

                this.WriteContent(text);

            }

            finally

            {

                Monitor.Exit(syncRoot);

            }

        }



        /// <summary>
        /// The content is split on NUL characters, one entry per segment. The first name/value
        /// pair's value becomes the key, and the remaining pairs with non-null values fill the row.
        /// A segment with no pairs, or a null key, adds nothing. Any failure is rethrown as
        /// ConnectorException2.
        /// </summary>
        private LookupTable<string, SearchRow> ParseEntries(string content)

        {

            LookupTable<string, SearchRow> entries = new LookupTable<string, SearchRow>();

            try

            {

                string[] array = TextSlicer.cL(content, "\0");

                string[] array2 = array;

                for (int i = 0; i < array2.Length; i++)

                {

                    string text = array2[i];

                    ConnectionStringNavigator navigator = new ConnectionStringNavigator(text);

                    ConnectionStringNode node = navigator.O();

                    if (node != null)

                    {

                        string key = node.C;

                        SearchRow row = TableDataFactory.CreateEmpty();

                        while (true)

                        {

                            node = navigator.O();

                            if (node == null)

                            {

                                break;

                            }

                            if (node.C != null)

                            {

                                row.qB(node.u, node.C);

                            }

                        }

                        if (key != null)

                        {

                            entries.J(key, row);

                        }

                    }

                }

            }

            catch (Exception ex)

            {

                throw new ConnectorException2("ShareStorage", ErrorMessages.K(ex), ex);

            }

            return entries;

        }



        /// <summary>
        /// The key is written first as "key" so that ParseEntries reads it back as the key. Null
        /// values are left out, and each entry is followed by a NUL separator.
        /// </summary>
        private string SerializeEntries(LookupTable<string, SearchRow> entries)

        {

            PathTracker builder = new PathTracker();

            ConnectionStringCursor cursor = entries.J();

            while (cursor.Ea())

            {

                ConnectionStringWriter writer = new ConnectionStringWriter();

                string key = (string)cursor.EL();

                writer.u("key", key);

                SearchRow row = entries.w(key);

                string[] array = row.Ph();

                for (int i = 0; i < array.Length; i++)

                {

                    string name = array[i];

                    string value = row.Fa(name);

                    if (value != null)

                    {

                        writer.u(name, value);

                    }

                }

                builder.FX(writer.y()).FX("\0");

            }

            string result = builder.ToString();

            return result;

        }



        /// <summary>
        /// Reads from offset 0 in 255-byte chunks until Read returns 0. It then decrypts the
        /// collected bytes as one block and decodes them as UTF-8.
        /// </summary>
        private string ReadContent()

        {

            string result;

            try

            {

                this.stream.Seek(0L, SeekOrigin.Begin);

                byte[] buffer = new byte[255];

                ByteBuffer2 content = new ByteBuffer2();

                int num;

                while (true)

                {

                    num = this.stream.Read(buffer, 0, 255);

                    if (num <= 0)

                    {

                        break;

                    }

                    content.p(buffer, 0, num);

                }

                byte[] decrypted = Cryptography.A(this.encryptionKey, content.K(), 1);

                result = Encoding.UTF8.GetString(decrypted);

            }

            catch (IOException ex)

            {

                throw new ConnectorException2("ShareStorage", ErrorMessages.K(ex), ex);

            }

            return result;

        }



        /// <summary>
        /// The file is truncated to zero before writing, so a shorter new content leaves no old
        /// bytes behind. Flush pushes the bytes to the file before the lock is released.
        /// </summary>
        private void WriteContent(string content)

        {

            try

            {

                this.stream.Seek(0L, SeekOrigin.Begin);

                this.stream.SetLength(0L);

                byte[] encrypted = Cryptography.p(this.encryptionKey, StringUtil.Sf(content, "utf-8"), 1);

                this.stream.Write(encrypted, 0, encrypted.Length);

                this.stream.Flush();

            }

            catch (IOException ex)

            {

                throw new ConnectorException2("ShareStorage", ErrorMessages.K(ex), ex);

            }

        }

    }

}
