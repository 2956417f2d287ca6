/*
 * Keeps named cipher objects in a lookup table, and one lock guards every add, lookup, removal and
 * bulk close so they never interleave. CloseAll closes each registered cipher, logs and swallows
 * any failure, and then empties the table, so the registry can be filled again afterwards.
 */
using System.Collections.Generic;

namespace QueryRewriting {
    internal class CipherRegistry : IResultWriter
    {
        private LookupTable<string, BaseCipher> ciphers;
        private CommandContext context;

        private readonly object syncRoot = new object();
        public CipherRegistry(CommandContext a)
        {
            ciphers = new LookupTable<string, BaseCipher>();
            context = a;
        }
        public void Add(string a, BaseCipher b)
        {
            lock (syncRoot)
            {
                ciphers.Put(a, b);
            }
        }
        /// <summary>
        /// An unknown name yields null rather than an exception.
        /// </summary>
        public BaseCipher Get(string a)
        {
            lock (syncRoot)
            {
                return ciphers.ContainsKey(a) ? ciphers.Get(a) : null;
            }
        }
        public void Remove(string a)
        {
            lock (syncRoot)
            {
                ciphers.Remove(a);
            }
        }
        public void CloseAll()
        {
            lock (syncRoot)
            {
                IStreamSource keys = ciphers.Keys();
                while (keys.MoveNext())
                {
                    BaseCipher cipher = ciphers.Get((string)keys.Current());
                    // A failing Close is logged at level 4 when a context exists and is not
                    // rethrown. The remaining ciphers are therefore still closed and the table is
                    // still cleared.
                    try
                    {
                        cipher.Close();
                    }
                    catch (System.Exception e)
                    {
                        if (context != null)
                        {
                            context.Log(4, LogCategory.Core, ErrorMessages.GetMessage(e));
                        }
                    }
                }
                ciphers.Clear();
            }
        }

    }
}
