/*
 * Connects an extraction run to an IExtractContext. It keeps one flag per archive entry in
 * isNoLzma and opens an output file for each entry that is written. It also passes data and
 * progress to the context, then closes, CRC-checks and timestamps the file when the entry
 * finishes. For each entry the calls go OpenExtractStream, then WriteExtractedData once per chunk,
 * then FinishItem. stream_ and outFile carry the current entry between those calls, so only one
 * entry can be in progress at a time. Metadata byte arrays are kept by name for the whole life of
 * the object.
 */
using System;

namespace Compression
{
    internal sealed class ArchiveExtractCallback:
		IArchiveExtractor, IArchiveCallback
    {
        private IExtractContext context = null;
		/// <summary>
		/// Name-keyed byte arrays served by StoreMetadata and LoadMetadata. Entries are never
		/// removed.
		/// </summary>
		private ByteMap metadata = new ByteMap();
		/// <summary>
		/// Output stream of the entry currently being written. It is set in OpenExtractStream and
		/// closed and cleared in FinishItem.
		/// </summary>
		private ByteStream stream_ = null;
		/// <summary>
		/// One flag per entry, indexed like context.qCR(). Flagged entries count toward
		/// ComputeTotalSize, and WriteExtractedData forwards their data to the context.
		/// </summary>
		private BoolVector isNoLzma = new BoolVector();
		/// <summary>
		/// File of the current entry, kept so FinishItem can check, timestamp and hand it to the
		/// context, and so an abort can call u() on it.
		/// </summary>
		private FileHelper outFile = null;
        /// <summary>
        /// Adds one false flag per entry in context.qCR(), so later indexed calls on isNoLzma stay
        /// in range. Entries added to qCR afterwards get no flag.
        /// </summary>
        public ArchiveExtractCallback(IExtractContext foldList)
        {
            this.context = foldList;
            for (int i = 0; i < foldList.qCR().Count; i++)
            {
                isNoLzma.e(false);
            }
        }

        /// <summary>
        /// Sets the flag of every entry to true.
        /// </summary>
        public void MarkAllSkipped()
        {
            for (int i = 0; i < context.qCR().Count; i++)
            {
                isNoLzma.l(i, true);
            }
        }
        
        /// <summary>
        /// No bounds check is made, so folIndex must be a valid entry index.
        /// </summary>
        public void SetSkip(int folIndex, bool nolzma)
        {
            isNoLzma.l(folIndex, nolzma);
        }

        public bool IsSkipped(int memIndex)
        {
            bool run = isNoLzma.m(memIndex);
            return run;
        }
        
        /// <summary>
        /// Resets both totals through X(0) and i(0). Then, for each flagged entry, it writes i()
        /// plus that entry's k() into X.
        /// </summary>
        public void ComputeTotalSize()
        {
            context.X(0L);
            ((IProgressSink)context).i(0L);
            for (int i = 0; i < context.qCR().Count; i++)
            {
                ArchiveEntry mem = (ArchiveEntry)context.qCR()[i];
                bool nolzma = !isNoLzma.m(i);
                if (!nolzma)
                {
                    context.X(((IProgressSink)context).i() + mem.k());
                }
            }
        }

        /// <summary>
        /// Returns null whenever no file stream is needed: the entry is filtered out, checkfileFlag
        /// is set, or context.c() is true. WriteExtractedData still runs for such entries and
        /// reports through the context instead.
        /// </summary>
        public ByteStream OpenExtractStream(int memIndex, bool checkfileFlag)
        {
            ArchiveEntry mem = (ArchiveEntry)context.qCR()[memIndex];
            bool nolzma = !isNoLzma.m(memIndex);
            // One-element array used as an out parameter. context.f may flip the initial choice,
            // which starts as the inverse of the entry's flag.
            bool[] filtered = new bool[1];
			filtered[0] = nolzma;
            context.f(memIndex, filtered);
            // Progress jumps by the entry's k() only when context.f overrode the flag. For
            // example, a flagged entry starts with filtered false; if f sets it true, the call
            // returns null and k() is added to progress.
            if (filtered[0])
            {
                if (!nolzma)
                {
                    ((IProgressSink)context).i(context.l() + mem.k());
                }
                return null;
            }
            else
            {
                if (nolzma)
                {
                    ((IProgressSink)context).i(context.l() + mem.k());
                }
                // When context.j() is true, the entry's stored path is replaced by Ki(path) before
                // any file path is built. The change persists on the entry, so FinishItem sees it
                // too.
                if(context.j())
                {
                    mem.c(context.Ki(mem.c()));
                }
                // In this mode only the entry's directory chain is created, and no stream is
                // returned. A failure is reported to the context with code 113 and is not thrown.
                if (checkfileFlag)
                {
                    if (mem.c().Length > 0 && context.y())
                    {
                        // The full path is the provider's base directory joined directly to the
                        // entry path, with no separator added. This happens only for non-empty
                        // paths when context.y() is true.
                        string path = ((IDirectoryProvider)context).i() + mem.c();
                        if (!new FileHelper(path).Q())
                        {
                            bool dirOK = new FileHelper(path).Vo();
                            if (!dirOK)
                            {
                                context.i(113, "Failed to create necessary directories.");
                            }
                        }
                    }
                    return null;
                }
                else if (context.c())
                {
                    return null;
                }

                // Kept in a field because FinishItem needs the same file after the data is
                // written.
                outFile = this.GetOutputFile(memIndex);
                if (outFile != null)
                {
                    try
                    {
                        // After the stream opens, the context is told about the entry with no data
                        // (null, 0, 0). A FileNotFoundException is rethrown as PgpException.
                        stream_ = new FileOutputStream(outFile);
                        context.i(memIndex, null, 0, 0);
                        return stream_;
                    }
                    catch (System.IO.FileNotFoundException ie)
                    {
                        throw new PgpException(ie);
                    }
                }
                else
                {
                    return null;
                }
            }
        }

        /// <summary>
        /// Builds the target path the same way OpenExtractStream does and reports it through
        /// context.m. context.D may then rewrite the path through the one-element array or refuse
        /// it. Returning false gives null, so no file is written.
        /// </summary>
        private FileHelper GetOutputFile(int memIndex)
        {
            ArchiveEntry mem = (ArchiveEntry)context.qCR()[memIndex];
            string path = mem.c();
            if (!path.Equals("") && context.y())
            {
                path = ((IDirectoryProvider)context).i() + path;
            }

            context.m(path);
            string[] tmpPath = new string[1];
			tmpPath[0] = path;
            try
            {
                // An IOException from the context is wrapped in PgpException instead of being
                // returned as null.
                bool ok = context.D(tmpPath, memIndex, false);
                if (!ok)
                {
                    return null;
                }
            }
			catch (System.IO.IOException ex) {
                throw new PgpException(ex);
            }

            path = tmpPath[0];
            FileHelper file = new FileHelper(path);
            return file;
        }

        /// <summary>
        /// Progress grows by memSize when a stream is open or context.c() is true. Flagged entries
        /// have their bytes forwarded when c() is false; otherwise a null notification is sent.
        /// After every chunk the context is polled with St(0) and B(), and an abort closes the
        /// stream, calls u() on the file, and throws UserAbortException.
        /// </summary>
        public void WriteExtractedData(int memIndex, byte[] bytes, int count, int memSize)
        {
            if (context != null)
            {
                bool output = stream_ == null && !context.c();
                if (!output)
                {
                    ((IProgressSink)context).i(context.l() + memSize);
                }
                
                // Unflagged entries send nothing to the context here, only progress.
                bool create = isNoLzma.m(memIndex);
                if (create)
                {
                    bool pass = !context.c();
                    if (pass)
                    {
                        context.i(memIndex, bytes, count, memSize);
                    }
                    else
                    {
                        context.i(memIndex, null, 0, 0);
                    }
                }

                context.St(0);
                if (context.B())
                {
                    if (stream_ != null)
                    {
						try {
                            stream_.ZZ();
                            stream_.ZA();
                        }
                        catch (System.IO.IOException ex) {
                            throw new PgpException(ex);
                        }
                    }
                    if (outFile != null)
                    {
                        outFile.u();
                    }
                    throw new UserAbortException("User aborted.");
                }
            }
        }
		
		/// <summary>
		/// Always closes the open stream and clears it first. If the file was written and no abort
		/// is pending, the method checks the CRC, optionally sets the file time, and hands the file
		/// to context.v. context.c(memIndex) is called last in every case.
		/// </summary>
		public void FinishItem(int memIndex, int crc)
        {
            if (stream_ != null)
            {
				try {
                    stream_.ZZ();
                    stream_.ZA();
                    stream_ = null;
                }
                catch (System.IO.IOException e) {
                    throw new PgpException(e);
                }
            }

            ArchiveEntry mem = (ArchiveEntry)context.qCR()[memIndex];
            if (outFile != null)
            {
                if (!context.B())
                {
                    // Only the low 32 bits of r() are compared, and a stored value of 0 means no
                    // check. For example, if r() is 0 the file is accepted whatever crc is passed.
                    int check = (int)(mem.r() & 0xffffffff);
                    if (check != 0 && check != crc)
                    {
                        throw new PgpException("The CRC check is incorrect.");
                    }
                    // A failed or throwing timestamp update is reported as a warning with code 128
                    // and does not stop the item.
                    if (context.T())
                    {
                        try
                        {
                            long time = mem.v();
                            if (time != 0)
                            {
                                time = FileTimeConverter.m(time);
                                bool set = outFile.N(time);
                                if (!set)
                                {
                                    context.D("Unable to set file date.", 128, memIndex, mem.c());
                                }
                            }
                        }
                        catch (System.Exception)
                        {
                            context.D("Unable to set file date.", 128, memIndex, mem.c());
                        }
                    }
					
					try { 
						context.v(outFile, mem.G());
                    }
                    catch (System.IO.IOException e)
                    {
                        throw new PgpException(e);
                    }
                    // Cleared so the next entry starts without a leftover file. When an abort is
                    // pending this line is not reached.
                    outFile = null;
                }
            }
            context.c(memIndex);
        }

        /// <summary>
        /// nameType is ignored, and the context's i() value is returned for every call.
        /// </summary>
        public string GetItemPath(int nameType)
        {
            string tmp = context.i();
            return tmp;
        }

        public void StoreMetadata(string fname, byte[] buf)
        {
            metadata.P(fname, buf);
        }

        public byte[] LoadMetadata(string fname)
        {
            byte[] value = metadata.Q(fname);
            return value;
        }
    }
}
