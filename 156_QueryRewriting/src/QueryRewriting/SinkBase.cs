/*
 * Renders content into a writer between two section hooks that subclasses supply, then returns
 * what accumulated in Buffer. WriteChunk adds kind-1 chunks to Buffer. A LogException raised while
 * buffering is kept in PendingError rather than thrown, and Complete raises it at the end.
 * WriteHeaderLine and WriteFlags are empty virtual hooks. Every other Write method except
 * WriteChunk has an empty body.
 */
using System;

namespace QueryRewriting
{
    internal abstract class SinkBase
    {
        /// <summary>
        /// Set by WriteChunk when buffering fails; Complete throws it.
        /// </summary>
        protected internal LogException PendingError;

        protected internal abstract void BeginSection(RawHttpWriter writer);

        protected internal abstract void EndSection(RawHttpWriter writer);

        protected internal ArrayHelper Buffer = new ArrayHelper();

        public string Render(RawHttpWriter writer, string content)
        {
            return this.RenderTo(writer, content, null);
        }

        public string RenderTo(RawHttpWriter writer, string content, string encoding)
        {
            // Begin, content and end run in this order before Complete reads the buffer.
            this.BeginSection(writer);
            writer.N(content);
            this.EndSection(writer);
            return this.Complete(encoding);
        }

        public string Complete(string encoding)
        {
            // A deferred buffering error takes precedence over any output.
            bool flag = this.PendingError != null;
            if (flag)
            {
                throw this.PendingError;
            }

            flag = global::QueryRewriting.StringUtil2.CZ(encoding);
            string result;
            // When CZ holds for the encoding (Render passes null), I() supplies the result.
            // Otherwise l receives the encoding before b() is read.
            if (flag)
            {
                result = this.Buffer.I();
            }
            else
            {
                this.Buffer.l(encoding);
                result = this.Buffer.b();
            }

            return result;
        }

        public void WriteStatus(int status, string text)
        {
        }

        public void WriteField(string name, int index, string value)
        {
        }

        public void WriteCode(int code, string text)
        {
        }

        public void WriteCount(int count)
        {
        }

        public void WriteReason(int code, string reason)
        {
        }

        public virtual void WriteHeaderLine(string name, string value)
        {
        }

        public void WriteTrailer(int code, string name, string value)
        {
        }

        public virtual void WriteFlags(string name, bool[] flags)
        {
        }

        public void WriteCookie(string name, string value, string domain, string path, string expires, bool secure)
        {
        }

        public void WriteFile(byte[] data, string name, string fileName, string contentType, bool[] flags)
        {
        }

        public void WriteText(string text)
        {
        }

        public void WriteNumber(int value)
        {
        }

        public void WriteEntry(string name, int index, string value)
        {
        }

        public virtual void WriteChunk(int kind, byte[] data, int offset, int count)
        {
            // Only kind 1 is buffered. Once an error is pending, later chunks are dropped, so the
            // first failure is the one reported.
            bool flag = kind == 1 && this.PendingError == null;
            if (flag)
            {
                try
                {
                    this.Buffer.l(data, offset, count);
                }
                catch (LogException ex)
                {
                    // Stored rather than thrown, so the caller keeps writing chunks and the error
                    // surfaces in Complete.
                    this.PendingError = ex;
                }
            }
        }
    }
}
