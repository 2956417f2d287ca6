using System;

namespace Compression
{
    internal sealed class ArchiveItemProvider:
		IEntryInfo, IArchiveCallback
    {
        private IExtractContext context = null;
		private ByteMap metadata = new ByteMap();
        public ArchiveItemProvider(IExtractContext openOp)
        {
            context = openOp;
        }

        /// <summary>
        /// CoderConfigurator uses the returned value to choose the main coder. An entry value of -1
        /// means unset; for example, w() returning -1 makes the context's w() apply.
        /// </summary>
        public int GetItemAttributes(int folIndex)
        {
            if (folIndex >= 0 && folIndex < context.qCR().Count)
            {
                ArchiveEntry fol = (ArchiveEntry)context.qCR()[folIndex];
                int codeID = fol.w();
                if (codeID != -1)
                {
                    return codeID;
                }
            }
            return context.w();
        }

        /// <summary>
        /// Only values from 1 to 5 are taken from the entry; 0, negative values or 6 fall back to
        /// context.s(). CoderConfigurator passes the result to SetLevel of the LZMA and LZMA2
        /// encoders.
        /// </summary>
        public int GetItemHostSystem(int folIndex)
        {
            if (folIndex >= 0 && folIndex < context.qCR().Count)
            {
                ArchiveEntry fol = (ArchiveEntry)context.qCR()[folIndex];
                if (fol != null)
                {
                    int bpd = fol.B();
                    if (bpd > 0 && bpd <= 5)
                    {
                        return bpd;
                    }
                }
            }
            return ((IProgressSink)context).s();
        }

        public bool IsSolid()
        {
            bool isEncrypt = context.f();
            return isEncrypt;
        }

        public bool IsMultiVolume()
        {
            bool check = context.Li();
            return check;
        }

        public bool IsEncrypted()
        {
            bool check = context.Lw();
            return check;
        }

        /// <summary>
        /// When context.c() is true the real bytes are forwarded; otherwise a null notification is
        /// sent. The context is then polled with St(0), and a pending abort stops the run with
        /// UserAbortException.
        /// </summary>
        public void WriteChunk(byte[] buf, int bpos, int count)
        {
            if (context != null)
            {
                bool update = context.c();
                if (update)
                {
                    context.pt(buf, bpos, count);
                }
                else
                {
                    context.pt(null, 0, 0);
                }
                context.St(0);
                if (context.B())
                {
                    throw new UserAbortException("User aborted.");
                }
            }
        }

        /// <summary>
        /// Checks for an abort before counting. The bytes themselves are never read; only count is
        /// added to progress.
        /// </summary>
        public void SkipChunk(byte[] buf, int bpos, int count)
        {
            if (context != null)
            {
                if (context.B())
                {
                    throw new UserAbortException("User aborted.");
                }
                ((IProgressSink)context).i(context.l() + count);
            }
        }

        public ByteStream OpenItemStream(int memIndex)
        {
            if (context != null)
            {
                return context.h(memIndex);
            }
            return null;
        }

        /// <summary>
        /// Relies on GetItemName, so a non-empty context-wide fallback also counts as a name.
        /// </summary>
        public bool HasItemName(int folIndex)
        {
            string pwd = GetItemName(folIndex);
            bool check = pwd != null && pwd.Length > 0;
            return check;
        }
		
        /// <summary>
        /// The entry's own tm() wins when it is non-empty; otherwise context.i() is returned, and
        /// that value may itself be null or empty.
        /// </summary>
        public string GetItemName(int folIndex)
        {
            if (folIndex >= 0 && folIndex < context.qCR().Count)
            {
                ArchiveEntry fol = (ArchiveEntry)context.qCR()[folIndex];
                if (fol != null)
                {
                    string p = fol.tm();
                    if (p != null && p.Length > 0)
                    {
                        return p;
                    }
                }
            }
			return context.i();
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
