/*
 * Base writer built on a BufferedRowWriter. Initialize calls h(request) and q.U(eab), then creates
 * a BufferedRowWriter only if RowWriter is still null, so a subclass that assigns its own writer
 * before calling base.Initialize keeps it. Values, text and characters are forwarded to RowWriter;
 * WriteRecord passes q and then eaa, and Finish calls Ed.
 */
namespace QueryRewriting
{
    internal class RowWriterBase : ColumnWriterBase
    {
        public BufferedRowWriter RowWriter;

        public RowWriterBase() : base()
        {
        }

        public override void Reset()
        {
            base.Reset();
        }

        public override void WriteText(string text)
        {
            ((ITextSink) RowWriter).L(text);
        }

        public override void Initialize(ImportRequest request)
        {
            h(request);
            q.U(eab);
            if (RowWriter == null)
            {
                RowWriter = new BufferedRowWriter(request);
            }
        }

        public override void SetValue(object value)
        {
            // Values that do not implement IColumnValue are ignored.
            if (value is IColumnValue)
            {
                RowWriter.i((IColumnValue) value);
            }
        }

        public override void WriteRecord()
        {
            RowWriter.qC(q);
            RowWriter.qr(eaa);
        }

        public override void WriteChars(char[] chars, int start, int length)
        {
            RowWriter.L(chars, start, length);
        }

        public override void Finish()
        {
            // Finish does nothing when no writer was ever created.
            if (RowWriter != null)
            {
                RowWriter.Ed();
            }
        }
    }
}
