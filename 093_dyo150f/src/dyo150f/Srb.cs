/*
 * Wraps a Stream behind a small read/write API, with implicit conversions to and from Stream that
 * map null to null. The parameterless constructor backs it with a MemoryStream, whose bytes H can
 * return. Subclasses override the virtual methods to redirect reads, writes, flushing and closing.
 */
using System.IO;
namespace dyo150f
{
    using MemoryStream = System.IO.MemoryStream;

    internal class Srb
    {
        protected internal Stream t;

        internal Srb(Stream st)
        {
            t = st;
        }

        internal Srb() : this(new MemoryStream())
        {
        }

        public static implicit operator Stream(Srb s)
        {
            Stream st = s != null ? s.t : null;
            return st;
        }

        public static implicit operator Srb(Stream s)
        {
            Srb st = s == null ? null : new Srb(s);
            return st;
        }

        public virtual bool qb()
        {
            bool result = t.CanSeek;
            return result;
        }

        public virtual int qp()
        {
            // Subtraction binds before &, so the remaining byte count is masked to 0..268435455.
            // For example, Length 100 at Position 40 gives 60.
            int result = (int) (t.Length - t.Position & 268435455L);
            return result;
        }

        public virtual long qt(long N)
        {
            long result = t.Seek(N, SeekOrigin.Current);
            return result;
        }

        public virtual int qX()
        {
            int result = t.ReadByte();
            return result;
        }

        public virtual int qr(byte[] buf)
        {
            int result = ps(buf, 0, buf.Length);
            return result;
        }

        public virtual int ps(byte[] buf, int ofset, int l)
        {
            int bytesRd = t.Read(buf, ofset, l);
            // A read of zero bytes is reported as -1, so callers loop until -1 rather than until
            // 0.
            int result = bytesRd == 0 ? -1 : bytesRd;
            return result;
        }

        public virtual void qW(string s)
        {
            qW(Sun.E(s));
        }

        /// <summary>
        /// Only the low 8 bits are written, as with the long and char overloads below. For example,
        /// 300 writes 44.
        /// </summary>
        public virtual void qW(int i)
        {
            t.WriteByte((byte) i);
        }

        public virtual void qW(long l)
        {
            t.WriteByte((byte) l);
        }

        public virtual void qW(char c)
        {
            t.WriteByte((byte) c);
        }

        public virtual void py(byte[] buf, int ofs, int l)
        {
            t.Write(buf, ofs, l);
        }

        public virtual void qW(byte[] buf)
        {
            py(buf, 0, buf.Length);
        }

        public virtual byte[] H()
        {
            // Contents are available only for a MemoryStream; any other stream yields null.
            byte[] result = t is MemoryStream ? ((MemoryStream) t).ToArray() : null;
            return result;
        }

        public virtual void qJ()
        {
            // Close is skipped when no stream is set, while qh makes no such check.
            if (t != null)
                t.Close();
        }

        public virtual void qh()
        {
            t.Flush();
        }
    }
}
