/*
 * Builds translated exception messages, and provides a reader/writer gate backed either by an
 * in-process ReaderWriterLock or by named system synchronization objects. Translator keeps one
 * static current language. Translate runs text through the resolver when that language is not
 * "en", then fills in format arguments, and CreateException wraps the result in a
 * MetadataException. ReaderWriterGate picks its backing once in its constructor. In named mode,
 * read calls go to NamedReaderWriterLock's AcquireWriter/ReleaseReader pair and write calls to its
 * AcquireReader/ReleaseWriter pair, so each acquire must be matched by the release of the same
 * kind.
 */
using System;
using System.Data.Common;

namespace QueryEngine
{
    internal class Translator
    {
        public static readonly string DefaultLanguage = "en";
        public static readonly string JapaneseLanguage = "jp";
        /// <summary>
        /// Shared by every Translate call; it starts as the default, so no localization happens
        /// until SetLanguage stores another value.
        /// </summary>
        private static string currentLanguage = Translator.DefaultLanguage;

        internal static void SetLanguage(string language)
        {
            lock (currentLanguage)
            {
                currentLanguage = language;
            }
        }

        private static string FormatArguments(string format, object[] args)
        {
            string e = "";
            // When MetadataHelper.Hs(format) is true, the empty string is returned without
            // formatting; otherwise String.Format throws FormatException if a placeholder index
            // exceeds the arguments.
            if (!MetadataHelper.Hs(format))
            {
                e = String.Format(format, args);
            }
            return e;
        }

        public static string Translate(IPathResolver resolver, string text, object[] args)
        {
            // Localization runs before formatting, so the resolver's result becomes the format
            // string and must keep the {0}-style placeholders. args must not be null because its
            // Length is read; with an empty array the text is returned unformatted.
            string c = text;
            if (resolver != null && !currentLanguage.Equals(DefaultLanguage))
            {
                c = resolver.Localize(currentLanguage, c);
            }

            if (args.Length > 0)
            {
                c = FormatArguments(c, args);
            }
            return c;
        }

        public static MetadataException Create(IPathResolver resolver, string str1, string str2, object[] args)
        {
            MetadataException jmsg = CreateException(resolver, str1, str2, null, args);
            return jmsg;
        }

        public static MetadataException CreateException(IPathResolver resolver, string str1, string str2, Exception e, object[] args)
        {

            // The translated str2 becomes the message and str1 the first constructor value; when e
            // is non-null, the result of MetadataHelper.QB(e) is also handed to the new
            // exception's n method.
            String b = Translate(resolver, str2, args);
            MetadataException jmsg = new MetadataException(str1, b, e);
            
            if (e != null)
            {
                jmsg.n(MetadataHelper.QB(e));
            }
                               
            return jmsg;

        }

    }

    class LocalizedException : global::QueryEngine.MetadataException
    {
        public LocalizedException(string message) : base("", message)
        {
        }

        /// <summary>
        /// inner must be non-null because its Message is read for the base call; the first base
        /// argument is always empty.
        /// </summary>
        public LocalizedException(Exception inner)
            : base("", inner.Message, inner)
        {
        }

    }
     class ReaderWriterGate
    {
        /// <summary>
        /// A value of 1 selects the named lock, which other processes can open by the same name;
        /// any other value selects the in-process ReaderWriterLock.
        /// </summary>
        int b_type = 0;
        System.Threading.ReaderWriterLock lk = new System.Threading.ReaderWriterLock();
        global::QueryEngine.NamedReaderWriterLock namedLock;
        public ReaderWriterGate() : this(0, null) { }

        public ReaderWriterGate(int met, string lockName)
        {
            b_type = met;

            if (b_type == 1)
            {
                namedLock = new NamedReaderWriterLock(lockName);
            }
            else
            {
                lk = new System.Threading.ReaderWriterLock();
            }
        }

        public void AcquireRead()
        {
            // Waits up to 1000 ms; on timeout both backings throw ApplicationException,
            // ReaderWriterLock by its own contract and the named lock through WaitOrThrow.
            AcquireReadTimeout(1000);
        }

        public void AcquireReadTimeout(int timeout)
        {
            if (b_type == 1)
            {
                // This takes one semaphore slot, so many holders can share access at once.
                namedLock.AcquireWriter(timeout);
            }
            else
            {
                lk.AcquireReaderLock(timeout);
            }
        }

        public void ReleaseRead()
        {
            if (b_type == 1)
            {
                namedLock.ReleaseReader();
            }
            else
            {
                lk.ReleaseReaderLock();
            }
        }


        public void AcquireWrite()
        {
            AcquireWriteTimeout(1000);
        }


        public void AcquireWriteTimeout(int timeout)
        {
            if (b_type == 1)
            {
                 // This keeps the writer mutex until ReleaseWrite, so the release must come from
                 // the same thread, since mutex ownership belongs to a thread.
                 namedLock.AcquireReader(timeout);
            }
            else
            {
                lk.AcquireWriterLock(timeout);
            }
        }

        public void ReleaseWrite()
        {
            if (b_type == 1)
            {
                namedLock.ReleaseWriter();
            }
            else
            {
                lk.ReleaseWriterLock();
            }
        }

    }
    sealed class NamedReaderWriterLock
    {
        readonly System.Threading.Mutex writerLock;
        readonly System.Threading.Mutex counterLock;
        readonly System.Threading.Semaphore readerCounter;
        readonly System.Threading.EventWaitHandle readersDone;
        readonly static int MaxReaders = Int32.MaxValue;
        readonly bool available;

        /// <summary>
        /// Four objects are named from one base name, so every instance built with the same name
        /// coordinates through the same objects.
        /// </summary>
        public NamedReaderWriterLock(string name)
        {
            try
            {

                writerLock = new System.Threading.Mutex(false, name + ".writerlock");
                readersDone = new System.Threading.EventWaitHandle(true, System.Threading.EventResetMode.ManualReset, name + ".waitreaders");
                counterLock = new System.Threading.Mutex(false, name + ".readercounterlock");
                // Starts full at MaxReaders; each shared holder takes one slot, so the count
                // equals MaxReaders minus the number of holders.
                readerCounter = new System.Threading.Semaphore(MaxReaders, MaxReaders, name + ".readercounter");
                available = true;
            }
            catch
            {
                writerLock = null;
                readersDone = null;
                counterLock = null;
                readerCounter = null;
                available = false;
            }
        }

        public void AcquireWriter(int timeout)
        {
            if (!available)
                return;

            // Passing through the writer mutex keeps shared holders out while an exclusive holder,
            // which keeps that mutex, is inside; it is released before returning.
            WaitOrThrow(writerLock, timeout);
            try
            {
                // counterLock serializes this Reset with the Set in ReleaseReader, so a slot
                // change and its event update cannot interleave with another.
                WaitOrThrow(counterLock, -1);
                try
                {
                    // obtain the read lock (=decrease readers)
                    WaitOrThrow(readerCounter, timeout);
                    // stop writers until all read locks are released
                    readersDone.Reset();
                }
                finally { counterLock.ReleaseMutex(); }
            }
            finally { writerLock.ReleaseMutex(); }
        }

        public void ReleaseReader()
        {
            if (!available)
                return;


            WaitOrThrow(counterLock, -1);
            try
            {
                // release the read lock and remember new number of read locks
                int prevCounter = readerCounter.Release();

                // if this is the last read lock then allow write locks
                if (prevCounter == MaxReaders - 1)
                {
                    readersDone.Set();
                }
            }
            finally
            {
                counterLock.ReleaseMutex();
            }
        }

        public void AcquireReader(int timeout)
        {
            if (!available)
                return;

            // 1. Wait for exclusive right to write (other threads might currently write)
            WaitOrThrow(writerLock, timeout);
            // 2. Wait for readers to finish and disallow new readers
            try
            {
                // readersDone is a manual-reset event that starts signaled, so with no shared
                // holders this returns at once; on timeout the mutex is released before rethrowing
                // so it is not left held.
                WaitOrThrow(readersDone, timeout);
            }
            catch
            {
                writerLock.ReleaseMutex();
                throw;
            }
            // 3. We do not release the exclusive write lock, so other threads cannot write
        }

        public void ReleaseWriter()
        {
            if (!available)
                return;

            writerLock.ReleaseMutex();
        }

        // throws ApplicationException if time runs out
        static void WaitOrThrow(System.Threading.WaitHandle handle, int timeout)
        {
            // timeout is in milliseconds, and -1 waits without limit.
            bool success = handle.WaitOne(timeout);
            if (!success)
            {
                throw new System.ApplicationException("This operation returned because the timeout period expired.");
            }
        }
    }   
}
